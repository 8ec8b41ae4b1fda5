/*
 * One control's state copied from a profile: numeric ID, name, raw and display values, units,
 * read-only and enabled flags, and the owning profile's ID.
 */
using System;

namespace ProfilesApi
{
    public struct ControlSetting
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public string Units { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; }
        public Guid ProfileId { get; set; }
    }

}
