/*
 * Initializes XtuProfiles, prints the result of each call, and prints each listed profile's name
 * and ID followed by its settings. If a profile ID is given as the first argument, it applies that
 * profile, then uninitializes. The Initialize result is only printed, not checked, so when
 * initialization fails the later calls report InitilizeMethodNotCalled.
 */
using System;
using System.Collections.Generic;
using ProfilesApi;

namespace Example
{
    /// <summary>
    /// Calls every job of ProfilesApi and prints what comes back; given a profile ID, applies it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            XtuProfiles xtuProfiles = new XtuProfiles();
            Console.WriteLine("Initialize: " + xtuProfiles.Initialize());

            XtuProfileReturnCode result;
            List<ProfileInfo> profiles = xtuProfiles.GetProfiles(out result);
            Console.WriteLine("GetProfiles: " + result);

            // GetProfiles gives null when Initialize has not succeeded, so the empty list keeps
            // the loop from throwing.
            foreach (ProfileInfo info in profiles ?? new List<ProfileInfo>())
            {
                Console.WriteLine("  " + info.ProfileName + " " + info.ProfileID);
                PrintSettings(xtuProfiles, info.ProfileID);
            }

            if (args.Length > 0)
            {
                // The argument is passed unchecked; a malformed or unknown ID comes back as false
                // with a failure code rather than an exception.
                bool applied = xtuProfiles.ApplyProfile(args[0], out result);
                Console.WriteLine("ApplyProfile " + args[0] + ": " + applied + " " + result);
            }

            xtuProfiles.Uninitilize();
        }

        private static void PrintSettings(XtuProfiles xtuProfiles, string profileID)
        {
            XtuProfileReturnCode result;
            ProfileSettings settings = xtuProfiles.GetProfileSettings(profileID, out result);
            Console.WriteLine("GetProfileSettings " + profileID + ": " + result);

            // A failure code comes with null settings, so there is nothing more to print.
            if (settings == null)
            {
                return;
            }

            Console.WriteLine("  " + settings.Name + ", score " + settings.Score);

            foreach (ControlSetting control in settings.ControlSettings)
            {
                Console.WriteLine(string.Format("    {0} {1}: Value {2}, DisplayValue {3}, Units {4}, ReadOnly {5}, Enabled {6}",
                    control.Id, control.Name, control.Value, control.DisplayValue, control.Units, control.ReadOnly, control.Enabled));
            }
        }
    }
}
