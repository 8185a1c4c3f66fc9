using System;
using System.ServiceProcess;

namespace ZALRELIN.Device.Interop.NativeMethods
{
    /// <summary>
    /// How the system starts a service; Unknown when it has no such service.
    /// </summary>
    public enum ServiceStartType
    {
        Unknown,
        Boot,
        System,
        Automatic,
        Manual,
        Disabled,
    }

    /// <summary>
    /// Queries, starts and stops system services (Windows).
    /// </summary>
    public static class ServiceHelper
    {
        private const int StatusTimeout = 30 * 1000;

        public static ServiceStartType GetStartType(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    switch (service.StartType)
                    {
                        case ServiceStartMode.Boot: return ServiceStartType.Boot;
                        case ServiceStartMode.System: return ServiceStartType.System;
                        case ServiceStartMode.Automatic: return ServiceStartType.Automatic;
                        case ServiceStartMode.Manual: return ServiceStartType.Manual;
                        case ServiceStartMode.Disabled: return ServiceStartType.Disabled;
                    }
                }
            }
            catch (Exception)
            {
            }
            return ServiceStartType.Unknown;
        }

        /// <summary>
        /// A task that starts the service and waits until it runs; stateChanged tells whether it
        /// was not running before.
        /// </summary>
        public static AsyncTask StartService(string serviceName, out bool stateChanged)
        {
            return ChangeService(serviceName, ServiceControllerStatus.Running, out stateChanged);
        }

        public static AsyncTask StopService(string serviceName, out bool stateChanged)
        {
            return ChangeService(serviceName, ServiceControllerStatus.Stopped, out stateChanged);
        }

        private static AsyncTask ChangeService(string serviceName, ServiceControllerStatus wanted, out bool stateChanged)
        {
            stateChanged = false;
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    stateChanged = service.Status != wanted;
                }
            }
            catch (Exception)
            {
            }
            return AsyncTask.NewTask("service " + serviceName, (AsyncTask task) =>
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    if (service.Status != wanted)
                    {
                        if (wanted == ServiceControllerStatus.Running)
                            service.Start();
                        else
                            service.Stop();
                        service.WaitForStatus(wanted, TimeSpan.FromMilliseconds(StatusTimeout));
                    }
                    return service.Status == wanted;
                }
            }, null, null);
        }
    }
}
