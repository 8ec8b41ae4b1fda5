// Stand-in for the tuning utility's SDK constants and control IDs: the IDs and values are the
// stand-in's own, and the sample data file uses them.
using System.Collections.Generic;

namespace IntelOverclockingSDK.Common
{
    public static class Constants
    {
        public const int TuningControlUndefinedValue = -1;
        public const string TuningControlUndefinedDisplayValue = "N/A";
    }

    public class VoltageControlIds
    {
        public uint OverrideId { get; set; }
    }

    public static class ControlIdHelper
    {
        public static readonly List<VoltageControlIds> PackageVoltageControls = new List<VoltageControlIds> { new VoltageControlIds { OverrideId = 100 } };
        public static readonly List<VoltageControlIds> PerformanceCoreVoltageControls = new List<VoltageControlIds> { new VoltageControlIds { OverrideId = 101 } };
        public static readonly List<VoltageControlIds> EfficientCoreVoltageControls = new List<VoltageControlIds> { new VoltageControlIds { OverrideId = 102 } };
        public static readonly List<uint> CoreMaxTurboRatio = new List<uint> { 110, 111 };
        public static readonly List<uint> MemoryPointTimingControls = new List<uint> { 120 };
    }
}
