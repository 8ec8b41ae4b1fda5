/*
 * Exposes tuning profiles from a client library through a facade that depends on a Windows
 * service. Initialize makes sure the service named by ServiceName is running, gets or creates the
 * client library, registers helper types with IoC and sets a flag that the other public calls
 * check first. GetProfiles lists a synthesized Default profile ahead of the library's user-visible
 * profiles. GetProfileSettings copies one profile into ProfileSettings and ControlSetting values,
 * and ApplyProfile turns a profile's control values into tuning proposals and applies them. The
 * Default profile is built on demand from the currently available writable controls at their
 * default values. Failures are reported through an XtuProfileReturnCode out parameter rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IronCity.Common;
using IronCity.Core.Client;
using IntelOverclockingSDK.Common;
using Intel.Overclocking.SDK.Tuning;
using Intel.Overclocking.SDK.Profile;
using System.ServiceProcess;
using System.Globalization;
using System.Reflection;

namespace ProfilesApi
{
    public class XtuProfiles : IXtuProfiles
    {
        /// <summary>
        /// Compared against each installed service name upper-cased with the invariant culture, so
        /// the match ignores the case of the installed name.
        /// </summary>
        private const string ServiceName = "XTUSERVICE";
        /// <summary>
        /// Name of the synthesized profile, and also the text FormatDisplayValue shows for zero or
        /// reset values of certain controls.
        /// </summary>
        private const string DefaultProfileName = "Default";
        
        /// <summary>
        /// Set only by a successful Initialize and cleared by Uninitilize; GetProfiles,
        /// GetProfileSettings and ApplyProfile return InitilizeMethodNotCalled while it is false.
        /// </summary>
        private bool initilizeCalled;
        /// <summary>
        /// Assigned in Initialize, either resolved from IoC or newly created; it stays assigned
        /// after Uninitilize.
        /// </summary>
        private IClientLibrary clientLibrary;

        /// <summary>
        /// Fixed ID of the synthesized Default profile. Its ToString form is lowercase and
        /// hyphenated, without braces, and ID checks elsewhere compare against that exact text,
        /// ignoring case.
        /// </summary>
        private static Guid defaultProfileGuid = new Guid("{B482F422-8810-4D32-ACFE-FD4A2D93AB24}");

        /// <summary>
        /// Construction does not touch the service or the library; it only hooks the assembly
        /// resolver, so Initialize must still be called.
        /// </summary>
        public XtuProfiles()
        {
            initilizeCalled = false;

            // Hook to AssemblyResolve event to load our dependancy assemblies from arbitrary locations
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // {0} receives the Program Files folder and {1} the simple assembly name.
            string baseDir = @"{0}\Intel\Extreme Tuning Utility\Client\{1}.dll";

            AssemblyName requestedAssemblyName = new AssemblyName(args.Name);
            String assemblyName = requestedAssemblyName.Name;

            string xtuAssmPath = string.Empty;

            // On a 64-bit OS the 64-bit Program Files folder is used, otherwise the x86 folder, or
            // Program Files where a 32-bit OS has no x86 folder.
            if (GetProcessorArchitecture() == 64)
            {
                xtuAssmPath = string.Format(baseDir, Environment.GetEnvironmentVariable("ProgramFiles"), assemblyName);
            }
            else
            {
                xtuAssmPath = string.Format(baseDir, Environment.GetEnvironmentVariable("ProgramFiles(x86)") ?? Environment.GetEnvironmentVariable("ProgramFiles"), assemblyName);
            }

            try
            {
                return Assembly.LoadFrom(xtuAssmPath);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Returns 64 when either variable contains 64. A 64-bit process sees
        /// PROCESSOR_ARCHITECTURE such as AMD64, while a 32-bit process on a 64-bit OS sees x86
        /// there but AMD64 in PROCESSOR_ARCHITEW6432. Plain x86 with the second variable unset
        /// gives 32, as does neither being set.
        /// </summary>
        public static int GetProcessorArchitecture()
        {

            string arch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            string wow64 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");

            if ((arch != null && arch.Contains("64")) || (wow64 != null && wow64.Contains("64")))
            {
                return 64;
            }

            return 32;
        }

        /// <summary>
        /// The service must be running before the client library is touched; if it cannot be
        /// started, the method returns false and the flag stays false. Resolving an existing
        /// IClientLibrary is tried first so that an already registered instance is reused.
        /// </summary>
        public bool Initialize()
        {
            if (!StartXtuService())
            {
                return false;
            }

            try
            {
                clientLibrary = IoC.Resolve<IClientLibrary>();
            }
            catch (Exception)
            {
                // It is OK to setup for all platforms, but some features won't be reported until the tuning engine is initialized
                clientLibrary = new ClientLibrary();
                // Only this newly created instance is initialized and registered here; a resolved
                // instance is used as it is.
                clientLibrary.Initialize(false, string.Empty);

                IoC.RegisterInstance(typeof(IClientLibrary), clientLibrary);
            }

            // These registrations, including the platform detection type below, run on every
            // successful call. GetDefaultProfile resolves that detection type, so it depends on
            // Initialize having run.
            IoC.RegisterSingleton(typeof(IRegistryAbstraction), typeof(RegistryAbstraction));

            //NOTE: These being here allow this to work before UI entry point has done this.
            IoC.RegisterSingleton(typeof(XtuCoreClient.IUiPlatformDetect), typeof(XtuCoreClient.UiPlatformDetect));

            // Reached only after the service start and all registrations succeed; an exception
            // from a registration propagates out of the method with the flag still false.
            initilizeCalled = true;
            return true;
        }

        /// <summary>
        /// Clears the flag only; the client library and IoC registrations are kept, and this method
        /// is not part of IXtuProfiles.
        /// </summary>
        public bool Uninitilize()
        {
            initilizeCalled = false;
            return true;
        }


        /// <summary>
        /// On success the Default entry comes first, followed by the user-visible library profiles
        /// in library order. Any exception discards the partial list: InvalidOperationException
        /// gives AccessRestricted, any other exception gives FailedToGetProfile, and both return
        /// null.
        /// </summary>
        public List<ProfileInfo> GetProfiles(out XtuProfileReturnCode result)
        {
            if (!initilizeCalled)
            {
                result = XtuProfileReturnCode.InitilizeMethodNotCalled;
                return null;
            }

            result = XtuProfileReturnCode.Success;
            List<ProfileInfo> profileInfoList = new List<ProfileInfo>();

            try
            {
                profileInfoList.Add(new ProfileInfo(DefaultProfileName, defaultProfileGuid.ToString()));

                foreach (XtuTuningProfile profileInfo in clientLibrary.ProfileLibrary.GetProfiles())
                {
                    if (profileInfo.IsUserVisible)
                    {
                        profileInfoList.Add(new ProfileInfo(profileInfo.ProfileName, profileInfo.ProfileId));
                    }
                }
            }
            catch (InvalidOperationException)
            {
                profileInfoList = null;
                result = XtuProfileReturnCode.AccessRestricted;
            }
            catch (Exception)
            {
                profileInfoList = null;
                result = XtuProfileReturnCode.FailedToGetProfile;
            }

            return profileInfoList;
        }

        /// <summary>
        /// The ID must parse as a GUID before any lookup. A null ID throws ArgumentNullException
        /// before result moves on, so the call returns null with InvalidProfileID. Default is
        /// matched only by its hyphenated text without braces, so the same GUID written in braces
        /// parses but is then searched for among the library profiles.
        /// </summary>
        public ProfileSettings GetProfileSettings(string profileID, out XtuProfileReturnCode result)
        {
            if (!initilizeCalled)
            {
                result = XtuProfileReturnCode.InitilizeMethodNotCalled;
                return null;
            }

            bool profileFound = false;

            // Starts as InvalidProfileID; once the ID parses, errors not matched below give
            // FailedToGetProfile while the profile becomes null.
            result = XtuProfileReturnCode.InvalidProfileID;

            ProfileSettings profile = new ProfileSettings();

            try
            {
                // Parsed only for validation; a badly formatted ID throws FormatException, which
                // is caught below as InvalidProfileID.
                new Guid(profileID);
                result = XtuProfileReturnCode.FailedToGetProfile;

                if (profileID.Equals(defaultProfileGuid.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    XtuTuningProfile defaultProf = GetDefaultProfile();

                    if (null == defaultProf)
                    {
                        result = XtuProfileReturnCode.FailedToGetProfile;
                        return null;
                    }

                    if (defaultProf.IsUserVisible)
                    {

                        profile = CopyProfileData(defaultProf);
                    }

                    result = XtuProfileReturnCode.Success;

                    profileFound = true;

                }
                else
                {
                    // Only the first user-visible profile whose ID matches as text, ignoring case,
                    // is copied. A match whose copy fails still counts as found, so the result is
                    // FailedToGetProfile rather than ProfileNotAvailable.
                    foreach (XtuTuningProfile profileInfo in clientLibrary.ProfileLibrary.GetProfiles())
                    {

                        if (profileInfo.IsUserVisible && profileInfo.ProfileId.Equals(profileID, StringComparison.InvariantCultureIgnoreCase))
                        {
                            profile = CopyProfileData(profileInfo);
                            profileFound = true;
                            result = profile != null ? XtuProfileReturnCode.Success : XtuProfileReturnCode.FailedToGetProfile;
                            break;
                        }
                    }
                }

                // Reached when no visible profile matched, including when the ID names a hidden
                // profile.
                if (!profileFound)
                {
                    result = XtuProfileReturnCode.ProfileNotAvailable;
                    profile = null;
                }
            }
            catch (FormatException)
            {
                result = XtuProfileReturnCode.InvalidProfileID;
                profile = null;
            }
            catch (Exception)
            {
                // result keeps its last value: InvalidProfileID if the GUID construction threw
                // something other than FormatException, otherwise FailedToGetProfile.
                profile = null;
            }

            return profile;
        }

        /// <summary>
        /// Returns true only after ProposeChange and ApplyChanges complete without throwing. The
        /// service is started again if needed before the lookup, so a service that stopped after
        /// Initialize and cannot be restarted gives FailedToStartService.
        /// </summary>
        public bool ApplyProfile(string profileID, out XtuProfileReturnCode result)
        {
            if (!initilizeCalled)
            {
                result = XtuProfileReturnCode.InitilizeMethodNotCalled;
                return false;
            }

            result = XtuProfileReturnCode.Success;

            List<ClientTuningProposal> proposals = new List<ClientTuningProposal>();

            try
            {
                // Validation only: FormatException maps to InvalidProfileID, while a null ID
                // throws ArgumentNullException, which ends as FailedToGetProfile.
                new Guid(profileID);

                if (!StartXtuService())
                {
                    result = XtuProfileReturnCode.FailedToStartService;
                    return false;
                }

                XtuTuningProfile profileInfo;

                if (profileID.Equals(defaultProfileGuid.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // The Default profile holds every writable available control at its default
                    // value, so applying it proposes those defaults.
                    profileInfo = GetDefaultProfile();
                }
                else
                {
                    // SingleOrDefault throws if two profiles share an ID, and that exception gives
                    // false with FailedToGetProfile.
                    profileInfo = clientLibrary.ProfileLibrary.GetProfiles().SingleOrDefault(p => p.ProfileId.Equals(profileID, StringComparison.InvariantCultureIgnoreCase));
                }

                // Null here means no library profile had the ID, since GetDefaultProfile always
                // returns a profile.
                if (profileInfo == null)
                {
                    result = XtuProfileReturnCode.FailedToGetProfile;
                    return false;
                }

                // A hidden profile is found but refused.
                if (!profileInfo.IsUserVisible)
                {
                    result = XtuProfileReturnCode.ProfileNotAvailable;
                    return false;
                }

                // Each stored control is matched to a live control by comparing the live uint ID's
                // decimal text to the stored ID exactly, so a stored ID such as "059" or one with
                // spaces finds no match and is skipped.
                List<TuningControlItem> controlItems = profileInfo.Controls;
                List<ClientTuningControl> tuningControls = clientLibrary.Tuning.GetAvailableControls();

                foreach (TuningControlItem curItem in controlItems)
                {
                    ClientTuningControl tuningCtrl = tuningControls.FirstOrDefault(ctrl => ctrl.Id.ToString().Equals(curItem.Id));

                    // skip controls that are not available.
                    if ((tuningCtrl != null) && !tuningCtrl.ReadOnly)
                    {
                        // A control matched above has an ID equal to a uint's decimal text, so the
                        // parse succeeds and controlId becomes that number.
                        uint controlId = uint.MaxValue;

                        uint.TryParse(curItem.Id, out controlId);

                        // Only ActiveValue.Value is proposed; the display text plays no part in
                        // applying.
                        proposals.Add(new ClientTuningProposal() { Id = controlId, Value = curItem.ActiveValue.Value });
                    }
                }

                bool restartRequired;

                // All proposals go in one call, then ApplyChanges commits them; the list is passed
                // on even when no control matched and it is empty.
                clientLibrary.Tuning.ProposeChange(proposals, out _, out restartRequired, false, false);

                clientLibrary.Tuning.ApplyChanges(false);

            }
            catch (ArgumentOutOfRangeException)
            {
                // An ArgumentOutOfRangeException from anywhere in the try, including the library
                // calls, is reported as ProfileNotAvailable.
                result = XtuProfileReturnCode.ProfileNotAvailable;
                return false;
            }
            catch (FormatException)
            {
                result = XtuProfileReturnCode.InvalidProfileID;
                return false;
            }
            catch (Exception)
            {
                // Any other exception, such as a null ID or a library failure while proposing or
                // applying, ends as FailedToGetProfile.
                result = XtuProfileReturnCode.FailedToGetProfile;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds display text from the control's default value, not from a profile value. The
        /// steps run in order and later ones override earlier ones: scale by Ratio, format, then
        /// replace the text with Auto, Default, the undefined text or an enumeration name, or
        /// append units. Example: default 20 with Ratio 0.5 and units MHz gives 10, then "10.000
        /// MHz"; with Ratio 0 and TrailLength 2, a value of 1.5 gives "1.50".
        /// </summary>
        private string FormatDisplayValue(ClientTuningControl clientTuningCtrl)
        {
            uint controlId = clientTuningCtrl.Id;
            decimal controlValue = clientTuningCtrl.DefaultValue;
            string controlUnits = clientTuningCtrl.Units;
            string controlEnumerator = clientTuningCtrl.Enumeration;
            decimal controlRatio = clientTuningCtrl.Ratio;
            uint controlTrailLength = clientTuningCtrl.TrailLength;

            // Override IDs of the package, performance-core and efficient-core voltage controls; a
            // zero value on any of them shows as Default.
            var allPackageAndRingControlIds =
                ControlIdHelper.PackageVoltageControls.Select(x => x.OverrideId).Concat(
                    ControlIdHelper.PerformanceCoreVoltageControls.Select(x => x.OverrideId)).Concat(
                        ControlIdHelper.EfficientCoreVoltageControls.Select(x => x.OverrideId)).ToList();

            // IDs 59 and 76 plus the CoreMaxTurboRatio IDs, which also show as Default when zero.
            var coreControlIds = new List<uint>
                                                       {
                                                           59u,
                                                           76u
                                                       }.Concat(ControlIdHelper.CoreMaxTurboRatio).ToList();

            // if ratio available multiple ratio by value, but keep the automatic value unscaled
            if (!controlRatio.Equals(decimal.Zero) && !controlValue.Equals(decimal.MaxValue))
            {
                controlValue = controlValue * controlRatio;
            }

            string displayValue = controlValue.ToString("G29");

            // Any nonzero Ratio forces three decimals; otherwise TrailLength sets the number of
            // decimals, so TrailLength 0 gives a whole number such as "7".
            if (!controlRatio.Equals(decimal.Zero))
            {
                displayValue = controlValue.ToString("F3");
            }
            else
            {
                displayValue = controlValue.ToString("F" + controlTrailLength);
            }

            // decimal.MaxValue is checked before every other replacement, so it shows Auto even
            // for controls in the Default lists.
            if (controlValue.Equals(decimal.MaxValue))
            {
                displayValue = "Auto";
            }
            else if ((controlValue.Equals(decimal.Zero) && (coreControlIds.Contains(controlId) || allPackageAndRingControlIds.Contains(controlId) || ((controlId & 0xD0000000) == 0xD0000000)) ||
                      ControlIdHelper.MemoryPointTimingControls.Contains(controlId)) || (controlId == 1))
            {
                // Reached for zero values of the listed core and voltage IDs, or of IDs with all
                // 0xD0000000 bits set (0xD0000005 and 0xF0000000 qualify, 0x90000000 does not). It
                // is also reached for memory point timing controls and for control 1, whatever
                // their value.
                displayValue = DefaultProfileName;
            }
            else if (controlValue.Equals((decimal)IntelOverclockingSDK.Common.Constants.TuningControlUndefinedValue))
            {
                displayValue = IntelOverclockingSDK.Common.Constants.TuningControlUndefinedDisplayValue;
            }
            else
            {
                // The value indexes the pipe-separated names after truncation, so "Off|On" with 1
                // gives On, and 1.7 gives On too. A value below zero, or at or above the number of
                // names, keeps the numeric text without units.
                if (controlEnumerator != null && controlEnumerator.Contains("|"))
                {
                    string[] enumerators = controlEnumerator.Split('|');

                    if (controlValue >= decimal.Zero && controlValue < enumerators.Length)
                    {
                        displayValue = enumerators[(int)controlValue];
                    }
                }
                else
                {
                    // An enumeration string with no pipe counts as no enumeration, so units are
                    // appended instead.
                    if (controlUnits != null && controlUnits.Length > 0)
                    {
                        displayValue = displayValue + " " + controlUnits;
                    }
                }
            }

            return displayValue;
        }

        /// <summary>
        /// Builds the Default profile fresh on each call from the live control list; it is never
        /// stored and never null. It requires IoC to resolve IUiPlatformDetect, which Initialize
        /// registers. When IsHWBOTSupported is true, the score and frequency fields are set to N/A
        /// and export is prevented; otherwise those fields are left unset.
        /// </summary>
        private XtuTuningProfile GetDefaultProfile()
        {
            XtuTuningProfile defaultProfile;

            if (IoC.Resolve<XtuCoreClient.IUiPlatformDetect>().IsHWBOTSupported)
            {
                defaultProfile =
                    new XtuTuningProfile
                    {
                        ProfileId = defaultProfileGuid.ToString(),
                        IsUserVisible = true,
                        ProfileName = DefaultProfileName,
                        DisplayOrder = 0,
                        BenchmarkScore = "N/A",
                        MaxPcoreFrequency = "N/A",
                        MaxEcoreFrequency = "N/A",
                        HighestCPUTemperature = "N/A",
                        PreventExport = true,
                        OverclockingRestricted = false,
                        EngineeringSample = false,
                    };
            }
            else
            {
                defaultProfile =
                    new XtuTuningProfile
                    {
                        ProfileId = defaultProfileGuid.ToString(),
                        IsUserVisible = true,
                        ProfileName = DefaultProfileName,
                        DisplayOrder = 0,
                    };
            }

            foreach (ClientTuningControl clientTuningCtrl in clientLibrary.Tuning.GetAvailableControls())
            {
                // Read-only controls are left out, so IsSettable below is always true and
                // ApplyProfile never proposes them.
                if (!clientTuningCtrl.ReadOnly)
                {
                    TuningControlItem controlItem = new TuningControlItem();

                    controlItem.Id = clientTuningCtrl.Id.ToString();
                    controlItem.Name = clientTuningCtrl.Name;
                    // Both the value and the display text come from the control's default.
                    controlItem.ActiveValue = new TuningValue() { Value = clientTuningCtrl.DefaultValue, Display = FormatDisplayValue(clientTuningCtrl) };
                    controlItem.Units = clientTuningCtrl.Units;
                    controlItem.IsSettable = !clientTuningCtrl.ReadOnly;
                    controlItem.IsEnabled = clientTuningCtrl.Enabled;

                    defaultProfile.Controls.Add(controlItem);
                }
            }
            return defaultProfile;
        }

        /// <summary>
        /// Any exception during the copy makes the whole result null, which callers map to
        /// FailedToGetProfile. A profile ID that is not a GUID becomes Guid.Empty, and a control ID
        /// that is not a uint stays uint.MaxValue, since the field is set only when TryParse
        /// succeeds. Each setting repeats the profile's parsed Id.
        /// </summary>
        private ProfileSettings CopyProfileData(XtuTuningProfile profileData)
        {
            ProfileSettings profile = new ProfileSettings();
            try
            {
                profile.Name = profileData.ProfileName;
                profile.Score = profileData.BenchmarkScore;

                Guid tmpGuid = Guid.Empty;
                profile.Id = Guid.Empty;

                if (Guid.TryParse(profileData.ProfileId, out tmpGuid))
                {
                    profile.Id = tmpGuid;
                }

                profile.ModifiedDate = profileData.ModifiedDate;
                profile.CreationDate = profileData.CreationDate;

                foreach (TuningControlItem tuningCtrl in profileData.Controls)
                {
                    ControlSetting setting = new ControlSetting();

                    uint tmpUint = uint.MaxValue;

                    setting.Id = uint.MaxValue;

                    if (uint.TryParse(tuningCtrl.Id, out tmpUint))
                    {
                        setting.Id = tmpUint;
                    }

                    setting.Name = tuningCtrl.Name;
                    // Decimal ToString without a format uses the current culture, so the decimal
                    // separator in Value can differ from machine to machine.
                    setting.Value = tuningCtrl.ActiveValue.Value.ToString();
                    setting.DisplayValue = tuningCtrl.ActiveValue.Display;
                    setting.Units = tuningCtrl.Units;
                    // ReadOnly is the inverse of IsSettable; for the Default profile it is always
                    // false.
                    setting.ReadOnly = !tuningCtrl.IsSettable;
                    setting.Enabled = tuningCtrl.IsEnabled;
                    setting.ProfileId = profile.Id;

                    profile.ControlSettings.Add(setting);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return profile;
        }

        /// <summary>
        /// Returns true once the service reports Running. It returns false if the service is not
        /// installed, ends Stopped, does not reach Running within the waits, or any query throws.
        /// Paused and the pause or continue pending states fall through to the polling loop without
        /// a start request.
        /// </summary>
        private bool StartXtuService()
        {
            try
            {
                ServiceController openController = ServiceController.GetServices().FirstOrDefault(p => p.ServiceName.ToUpper(CultureInfo.InvariantCulture) == ServiceName);

                if (openController != null)
                {
                    bool mustStart = false;
                    bool mustWaitForStop = false;

                    switch (openController.Status)
                    {
                        case ServiceControllerStatus.Running:
                            return true;
                        case ServiceControllerStatus.StartPending:
                            break;
                        case ServiceControllerStatus.Stopped:
                            mustStart = true;
                            break;
                        case ServiceControllerStatus.StopPending:
                            mustWaitForStop = true;
                            mustStart = true;
                            break;
                    }

                    // StopPending waits up to one minute for Stopped before starting; a timeout
                    // throws and gives false.
                    if (mustWaitForStop)
                    {
                        try
                        {
                            openController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }

                    if (mustStart)
                    {
                        try
                        {
                            openController.Start();
                        }
                        catch (Exception)
                        {
                            // there seems to be cases/race conditions where calling Start() throws an exception but the 
                            // service actually starts...therefore we'll just keep going even if an exception happens
                            openController = ServiceController.GetServices().FirstOrDefault(p => p.ServiceName.ToUpper(CultureInfo.InvariantCulture) == ServiceName);

                            // If the service is no longer listed, openController is null here, and
                            // the resulting exception is caught by the outermost handler, which
                            // returns false.
                            if (openController.Status == ServiceControllerStatus.Running || openController.Status == ServiceControllerStatus.StartPending)
                            {
                                // we're good...do nothing and let it loop to wait for the complete startup
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    try
                    {
                        // Wait for startup to complete to ensure clients can connect. Total wait time = 60sec.
                        for (int i = 0; i < 60; i++)
                        {
                            // The service is looked up again on each pass; a missing entry throws
                            // inside the try and gives false.
                            ServiceController theController = ServiceController.GetServices().FirstOrDefault(p => p.ServiceName.ToUpper(CultureInfo.InvariantCulture) == ServiceName);

                            if (theController.Status == ServiceControllerStatus.Running)
                            {
                                return true;
                            }
                            else if (theController.Status == ServiceControllerStatus.Stopped)
                            {
                                return false;
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    // Reached when the service is still neither Running nor Stopped after 60
                    // one-second polls, for example when it stays StartPending.
                    return false;

                }
                // No installed service has that name.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Callers must get true from Initialize before the other three methods return anything but
    /// InitilizeMethodNotCalled; Uninitilize is not part of this contract.
    /// </summary>
    public interface IXtuProfiles
    {
        bool Initialize();
        List<ProfileInfo> GetProfiles(out XtuProfileReturnCode result);
        ProfileSettings GetProfileSettings(string profileID, out XtuProfileReturnCode result);
        bool ApplyProfile(string profileID, out XtuProfileReturnCode result);
    }
}
