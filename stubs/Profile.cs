// Stand-in for the tuning utility's profile types and profile library; the saved profiles come
// from the stand-in's data file.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.Overclocking.SDK.Profile
{
    public class ProfileLibrary
    {
        private readonly List<XtuTuningProfile> profiles;

        public ProfileLibrary(List<XtuTuningProfile> profiles)
        {
            this.profiles = profiles;
        }

        public List<XtuTuningProfile> GetProfiles()
        {
            return profiles;
        }
    }

    public class XtuTuningProfile
    {
        public XtuTuningProfile()
        {
            Controls = new List<TuningControlItem>();
        }

        [XmlAttribute] public string ProfileId { get; set; }
        [XmlAttribute] public string ProfileName { get; set; }
        [XmlAttribute] public bool IsUserVisible { get; set; }
        [XmlAttribute] public int DisplayOrder { get; set; }
        [XmlAttribute] public string BenchmarkScore { get; set; }
        [XmlAttribute] public string MaxPcoreFrequency { get; set; }
        [XmlAttribute] public string MaxEcoreFrequency { get; set; }
        [XmlAttribute] public string HighestCPUTemperature { get; set; }
        [XmlAttribute] public bool PreventExport { get; set; }
        [XmlAttribute] public bool OverclockingRestricted { get; set; }
        [XmlAttribute] public bool EngineeringSample { get; set; }
        [XmlAttribute] public DateTime CreationDate { get; set; }
        [XmlAttribute] public DateTime ModifiedDate { get; set; }
        public List<TuningControlItem> Controls { get; set; }
    }

    public class TuningControlItem
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Units { get; set; }
        [XmlAttribute] public bool IsSettable { get; set; }
        [XmlAttribute] public bool IsEnabled { get; set; }
        public TuningValue ActiveValue { get; set; }
    }

    public class TuningValue
    {
        [XmlAttribute] public decimal Value { get; set; }
        [XmlAttribute] public string Display { get; set; }
    }
}
