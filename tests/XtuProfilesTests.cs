using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ProfilesApi.Tests
{
    /// <summary>
    /// One class, so one xunit collection: the tests share the stand-in's state (the IoC
    /// registrations, the live control values and the environment) and run one at a time.
    /// </summary>
    public class XtuProfilesTests
    {
        private const string DefaultId = "b482f422-8810-4d32-acfe-fd4a2d93ab24";

        public XtuProfilesTests()
        {
            Environment.SetEnvironmentVariable("XTU_STANDIN_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml"));
        }

        private static XtuProfiles Initialized()
        {
            XtuProfiles profiles = new XtuProfiles();
            Assert.True(profiles.Initialize());
            return profiles;
        }

        [Fact]
        public void GetProfilesListsDefaultFirstThenVisibleSavedProfiles()
        {
            XtuProfileReturnCode result;
            List<ProfileInfo> list = Initialized().GetProfiles(out result);

            Assert.Equal(XtuProfileReturnCode.Success, result);
            Assert.Equal(new[] { "Default", "Performance", "Quiet" }, list.ConvertAll(p => p.ProfileName));
            Assert.Equal(DefaultId, list[0].ProfileID);
        }
    }
}
