// Stand-in for the Windows service manager, which Mono does not implement on Linux: it lists the
// stand-in tuning service only while the stand-in's data file exists. The service is Stopped
// when the process starts, and Start() makes it Running for the rest of the process.
using IronCity.Core.Client;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
    }

    public class ServiceController
    {
        private static bool started;

        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status
        {
            get
            {
                return started ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public static ServiceController[] GetServices()
        {
            if (!StandInData.Exists())
            {
                return new ServiceController[0];
            }
            return new[] { new ServiceController { ServiceName = "XtuService" } };
        }

        public void Start()
        {
            started = true;
        }

        /// <summary>
        /// The stand-in's status changes only through Start(), so waiting for another one fails
        /// at once.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (Status != desiredStatus)
            {
                throw new TimeoutException();
            }
        }
    }
}
