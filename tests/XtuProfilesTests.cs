using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using IronCity.Common;
using IronCity.Core.Client;
using Xunit;

namespace ProfilesApi.Tests
{
    /// <summary>
    /// One class, so one xunit collection: the tests share the stand-in's state (the IoC
    /// registrations, the live control values and the environment) and run one at a time.
    /// </summary>
    public class XtuProfilesTests
    {
        /// <summary>
        /// These IDs must match profiles in sample.xml. DefaultId is the built-in profile that
        /// GetProfiles lists first, and HiddenId is a saved profile that is not user visible.
        /// </summary>
        private const string DefaultId = "b482f422-8810-4d32-acfe-fd4a2d93ab24";
        private const string PerformanceId = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";
        private const string HiddenId = "d2b7c9e0-1a4f-4c3b-8e6d-5f0a9b2c7d13";
        /// <summary>
        /// A well-formed GUID that matches no profile, so it gets past the ID check and fails only
        /// at the lookup.
        /// </summary>
        private const string UnknownId = "00000000-0000-0000-0000-000000000001";

        private static readonly string SamplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml");

        public XtuProfilesTests()
        {
            // Xunit builds a new instance for every test, so this puts the data path back for each
            // one, even after a test has pointed it at a missing file.
            Environment.SetEnvironmentVariable(StandInData.PathVariable, SamplePath);
        }

        private static XtuProfiles Initialized()
        {
            XtuProfiles profiles = new XtuProfiles();
            Assert.True(profiles.Initialize());
            return profiles;
        }

        /// <summary>
        /// The settings are returned even on failure, so callers can assert that they are null.
        /// </summary>
        private static ProfileSettings Settings(XtuProfiles profiles, string profileID, XtuProfileReturnCode expected)
        {
            XtuProfileReturnCode result;
            ProfileSettings settings = profiles.GetProfileSettings(profileID, out result);
            Assert.Equal(expected, result);
            return settings;
        }

        private static void AssertApply(XtuProfiles profiles, string profileID, XtuProfileReturnCode expected)
        {
            XtuProfileReturnCode result;
            // ApplyProfile must return true exactly when the code is Success.
            Assert.Equal(expected == XtuProfileReturnCode.Success, profiles.ApplyProfile(profileID, out result));
            Assert.Equal(expected, result);
        }

        /// <summary>
        /// Checks that all three calls refuse and report InitilizeMethodNotCalled, and that two of
        /// them give null.
        /// </summary>
        private static void AssertNotInitialized(XtuProfiles profiles)
        {
            XtuProfileReturnCode result;
            Assert.Null(profiles.GetProfiles(out result));
            Assert.Equal(XtuProfileReturnCode.InitilizeMethodNotCalled, result);
            Assert.Null(Settings(profiles, DefaultId, XtuProfileReturnCode.InitilizeMethodNotCalled));
            AssertApply(profiles, DefaultId, XtuProfileReturnCode.InitilizeMethodNotCalled);
        }

        private static decimal[] LiveValues(params uint[] ids)
        {
            return ids.Select(id => IoC.Resolve<IClientLibrary>().Tuning.GetAvailableControls().Single(c => c.Id == id).ProposedValue).ToArray();
        }

        [Fact]
        public void EveryCallWaitsForASuccessfulInitialize()
        {
            XtuProfiles profiles = new XtuProfiles();
            AssertNotInitialized(profiles);

            // With no data file the stand-in has no tuning service to start.
            Environment.SetEnvironmentVariable(StandInData.PathVariable, "missing.xml");
            Assert.False(profiles.Initialize());
            AssertNotInitialized(profiles);

            Environment.SetEnvironmentVariable(StandInData.PathVariable, SamplePath);
            profiles = Initialized();
            // Uninitilize puts the instance back into the state where every call is refused.
            Assert.True(profiles.Uninitilize());
            AssertNotInitialized(profiles);
        }

        [Fact]
        public void GetProfilesListsDefaultFirstThenVisibleSavedProfiles()
        {
            XtuProfileReturnCode result;
            List<ProfileInfo> list = Initialized().GetProfiles(out result);

            Assert.Equal(XtuProfileReturnCode.Success, result);
            // The hidden saved profile is left out of the list.
            Assert.Equal(new[] { "Default", "Performance", "Quiet" }, list.Select(p => p.ProfileName));
            Assert.Equal(DefaultId, list[0].ProfileID);
        }

        [Fact]
        public void GetProfileSettingsCopiesASavedProfile()
        {
            // The upper-cased ID still matches, so ID comparison does not depend on case.
            ProfileSettings settings = Settings(Initialized(), PerformanceId.ToUpperInvariant(), XtuProfileReturnCode.Success);

            Assert.Equal("Performance", settings.Name);
            Assert.Equal("2450", settings.Score);
            Assert.Equal(new Guid(PerformanceId), settings.Id);
            Assert.Equal(new DateTime(2026, 2, 1, 12, 30, 0), settings.ModifiedDate);
            // Control settings keep the saved profile's order and IDs, including uint.MaxValue.
            Assert.Equal(new uint[] { 11, 12, 15, 99, uint.MaxValue }, settings.ControlSettings.Select(c => c.Id));
            Assert.Equal(new[] { false, false, true, false, false }, settings.ControlSettings.Select(c => c.ReadOnly));
            // Each copied control carries the profile's Guid.
            Assert.All(settings.ControlSettings, c => Assert.Equal(settings.Id, c.ProfileId));

            ControlSetting power = settings.ControlSettings[0];
            // Value is the saved number as text, and DisplayValue is the saved display string as
            // it stands.
            Assert.Equal(new[] { "Power Limit", "150", "150.00 W", "W" }, new[] { power.Name, power.Value, power.DisplayValue, power.Units });
            Assert.False(settings.ControlSettings[4].Enabled);
        }

        [Fact]
        public void DefaultProfileHoldsTheWritableLiveControlsFormatted()
        {
            ProfileSettings settings = Settings(Initialized(), DefaultId, XtuProfileReturnCode.Success);

            Assert.Equal("Default", settings.Name);
            Assert.Equal("N/A", settings.Score);
            // Only writable live controls appear, ordered by ID.
            Assert.Equal(new uint[] { 10, 11, 12, 13, 14, 110, 120 }, settings.ControlSettings.Select(c => c.Id));
            // Formatted from the defaults: ratio, TrailLength with units, enumeration, Auto with a
            // ratio, undefined, zero on a core control, memory timing.
            Assert.Equal(new[] { "100.000 MHz", "125.00 W", "Enabled", "Auto", "N/A", "Default", "Default" }, settings.ControlSettings.Select(c => c.DisplayValue));
            // The value is the control's default, while it runs at 16.
            Assert.Equal("0", settings.ControlSettings[6].Value);
            // Control 14 is listed even though it is disabled.
            Assert.False(settings.ControlSettings[4].Enabled);
        }

        [Fact]
        public void GetProfileSettingsRejectsMalformedUnknownAndHiddenIds()
        {
            XtuProfiles profiles = Initialized();

            // Parsing comes first: a string that is not a GUID never reaches the profile lookup.
            Assert.Null(Settings(profiles, "not-a-guid", XtuProfileReturnCode.InvalidProfileID));
            // Unknown and hidden IDs give the same code here, unlike ApplyProfile, which treats
            // them differently.
            Assert.Null(Settings(profiles, UnknownId, XtuProfileReturnCode.ProfileNotAvailable));
            Assert.Null(Settings(profiles, HiddenId, XtuProfileReturnCode.ProfileNotAvailable));
        }

        [Fact]
        public void ApplyProfileSetsTheLiveValuesAndDefaultRestoresThem()
        {
            XtuProfiles profiles = Initialized();

            AssertApply(profiles, PerformanceId, XtuProfileReturnCode.Success);
            // Performance holds 150, 0 and 45 for controls 11, 12 and 15, and those now become the
            // running values.
            Assert.Equal(new[] { 150m, 0m, 45m }, LiveValues(11, 12, 15));
            // The Default profile still shows the defaults.
            Assert.Equal(new[] { "125.00 W", "Enabled" }, Settings(profiles, DefaultId, XtuProfileReturnCode.Success).ControlSettings.Skip(1).Take(2).Select(c => c.DisplayValue));

            AssertApply(profiles, DefaultId, XtuProfileReturnCode.Success);
            // Applying Default writes back the control defaults: 125 for the power limit and 1 for
            // the control shown as Enabled.
            Assert.Equal(new[] { 125m, 1m }, LiveValues(11, 12));
        }

        [Fact]
        public void ApplyProfileRejectsMalformedUnknownAndHiddenIds()
        {
            XtuProfiles profiles = Initialized();

            AssertApply(profiles, "not-a-guid", XtuProfileReturnCode.InvalidProfileID);
            // For an unknown ID, ApplyProfile reports FailedToGetProfile, where GetProfileSettings
            // reports ProfileNotAvailable.
            AssertApply(profiles, UnknownId, XtuProfileReturnCode.FailedToGetProfile);
            AssertApply(profiles, HiddenId, XtuProfileReturnCode.ProfileNotAvailable);
        }

        [Fact]
        public void AssemblyResolveLoadsFromTheClientFolderOfTheOsArchitecture()
        {
            string[] names = { "ProgramFiles", "ProgramFiles(x86)", "PROCESSOR_ARCHITECTURE", "PROCESSOR_ARCHITEW6432" };
            // The originals are saved so the finally block can restore them; other tests share
            // this environment.
            string[] saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The test relies on construction alone to put the assembly resolve handler in place
            // before the Assembly.Load calls below.
            new XtuProfiles();

            try
            {
                Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(root, "64"));
                Environment.SetEnvironmentVariable("ProgramFiles(x86)", Path.Combine(root, "32"));
                // With this cleared, only PROCESSOR_ARCHITECTURE decides the architecture until
                // the last case.
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITEW6432", null);

                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
                SaveAssembly(Path.Combine(root, "64"), "ResolveProbe64");
                // With AMD64, the probe is found under ProgramFiles, in the Client folder.
                Assert.Equal("ResolveProbe64", Assembly.Load("ResolveProbe64").GetName().Name);

                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "x86");
                SaveAssembly(Path.Combine(root, "32"), "ResolveProbe32");
                // With x86, the probe is found under ProgramFiles(x86).
                Assert.Equal("ResolveProbe32", Assembly.Load("ResolveProbe32").GetName().Name);
                // An assembly that is in no Client folder resolves to null rather than throwing.
                Assert.Null(XtuProfiles.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("ResolveMissing, Version=1.0.0.0")));

                // A 32-bit OS has no x86 folder.
                Environment.SetEnvironmentVariable("ProgramFiles(x86)", null);
                SaveAssembly(Path.Combine(root, "64"), "ResolveProbeNoX86");
                // Without ProgramFiles(x86), an x86 architecture falls back to the ProgramFiles
                // folder.
                Assert.Equal("ResolveProbeNoX86", Assembly.Load("ResolveProbeNoX86").GetName().Name);

                // A 32-bit process on a 64-bit OS.
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITEW6432", "AMD64");
                // PROCESSOR_ARCHITEW6432 takes precedence: AMD64 there gives 64 even though
                // PROCESSOR_ARCHITECTURE still says x86.
                Assert.Equal(64, XtuProfiles.GetProcessorArchitecture());
            }
            finally
            {
                for (int i = 0; i < names.Length; i++)
                {
                    Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
                // Removes every probe folder and file under the random temp root.
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Writes an empty assembly named name.dll into programFiles, in the Intel\Extreme Tuning
        /// Utility\Client folder, where the resolver looks. AssemblyBuilderAccess.Save needs a
        /// runtime that can save dynamic assemblies, such as .NET Framework or Mono.
        /// </summary>
        private static void SaveAssembly(string programFiles, string name)
        {
            string folder = Path.Combine(programFiles, "Intel", "Extreme Tuning Utility", "Client");
            Directory.CreateDirectory(folder);
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll");
            builder.Save(name + ".dll");
        }
    }
}
