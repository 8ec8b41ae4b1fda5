/*
 * Profile details returned to callers: name, score text, parsed GUID, dates and control settings,
 * with ControlSettings starting as an empty list so settings can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace ProfilesApi
{
    public class ProfileSettings
    {
        public ProfileSettings()
        {
            ControlSettings = new List<ControlSetting>();

        }

        public string Name { get; set; }
        public string Score { get; set; }
        public Guid Id { get; set; }
        public DateTime ModifiedDate { get; set; }
        public DateTime CreationDate { get; set; }
        public List<ControlSetting> ControlSettings { get; set; }
    }
}
