// Stand-in for the tuning utility's tuning library and the hardware it drives: the live controls
// come from the stand-in's data file, and ProposedValue is the value the stand-in hardware runs at.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Intel.Overclocking.SDK.Tuning
{
    public class TuningLibrary
    {
        private readonly List<ClientTuningControl> controls;
        private readonly List<ClientTuningProposal> pending = new List<ClientTuningProposal>();

        public TuningLibrary(List<ClientTuningControl> controls)
        {
            this.controls = controls;
        }

        /// <summary>
        /// Gives the same control objects on each call.
        /// </summary>
        public List<ClientTuningControl> GetAvailableControls()
        {
            return controls;
        }

        /// <summary>
        /// Keeps each proposal for a known writable control as pending and rejects the rest; the
        /// two flags are ignored.
        /// </summary>
        public void ProposeChange(List<ClientTuningProposal> proposals, out List<ClientTuningProposal> rejected, out bool restartRequired, bool validateOnly, bool persist)
        {
            rejected = proposals.Where(p => !controls.Any(c => c.Id == p.Id && !c.ReadOnly)).ToList();
            pending.AddRange(proposals.Except(rejected));
            restartRequired = false;
        }

        /// <summary>
        /// Writes the pending values into their controls and clears them; the flag is ignored.
        /// </summary>
        public void ApplyChanges(bool persist)
        {
            foreach (ClientTuningProposal proposal in pending)
            {
                controls.First(c => c.Id == proposal.Id).ProposedValue = proposal.Value;
            }
            pending.Clear();
        }
    }

    public class ClientTuningControl
    {
        [XmlAttribute] public uint Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool ReadOnly { get; set; }
        [XmlAttribute] public bool Enabled { get; set; }
        [XmlAttribute] public decimal DefaultValue { get; set; }
        [XmlAttribute] public decimal ProposedValue { get; set; }
        [XmlAttribute] public decimal Ratio { get; set; }
        [XmlAttribute] public uint TrailLength { get; set; }
        [XmlAttribute] public string Units { get; set; }
        [XmlAttribute] public string Enumeration { get; set; }
    }

    public class ClientTuningProposal
    {
        public uint Id { get; set; }
        public decimal Value { get; set; }
    }
}
