// Stand-in for the tuning utility's platform detection: the HWBOT flag comes from the stand-in's
// data file.
using IronCity.Core.Client;

namespace XtuCoreClient
{
    public interface IUiPlatformDetect
    {
        bool IsHWBOTSupported { get; }
    }

    public class UiPlatformDetect : IUiPlatformDetect
    {
        public UiPlatformDetect()
        {
            IsHWBOTSupported = StandInData.Load().IsHWBOTSupported;
        }

        public bool IsHWBOTSupported { get; private set; }
    }
}
