// Stand-in for the tuning utility's client library: it connects to no service and reads the
// platform flag, the live controls and the saved profiles from the data file instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Intel.Overclocking.SDK.Profile;
using Intel.Overclocking.SDK.Tuning;

namespace IronCity.Core.Client
{
    public interface IClientLibrary
    {
        void Initialize(bool startEngine, string settings);
        ProfileLibrary ProfileLibrary { get; }
        TuningLibrary Tuning { get; }
    }

    public class ClientLibrary : IClientLibrary
    {
        public ProfileLibrary ProfileLibrary { get; private set; }
        public TuningLibrary Tuning { get; private set; }

        /// <summary>
        /// Both arguments are ignored: the stand-in has no engine to start.
        /// </summary>
        public void Initialize(bool startEngine, string settings)
        {
            StandInData data = StandInData.Load();
            ProfileLibrary = new ProfileLibrary(data.Profiles);
            Tuning = new TuningLibrary(data.Controls);
        }
    }

    /// <summary>
    /// The stand-in's data file, whose path is in the environment variable XTU_STANDIN_DATA.
    /// </summary>
    public class StandInData
    {
        public const string PathVariable = "XTU_STANDIN_DATA";

        public StandInData()
        {
            Controls = new List<ClientTuningControl>();
            Profiles = new List<XtuTuningProfile>();
        }

        public bool IsHWBOTSupported { get; set; }
        public List<ClientTuningControl> Controls { get; set; }
        public List<XtuTuningProfile> Profiles { get; set; }

        public static bool Exists()
        {
            return File.Exists(Environment.GetEnvironmentVariable(PathVariable));
        }

        public static StandInData Load()
        {
            using (FileStream stream = File.OpenRead(Environment.GetEnvironmentVariable(PathVariable)))
            {
                return (StandInData)new XmlSerializer(typeof(StandInData)).Deserialize(stream);
            }
        }
    }
}
