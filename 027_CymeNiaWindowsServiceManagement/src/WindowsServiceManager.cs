/*
 * Manages Windows services from within the current process. The queries read services through
 * ServiceController, install and uninstall go through ManagedInstallerClass, and start and stop
 * drive a ServiceController until it reaches the target status. The four mutating methods are
 * virtual and run their blocking work on a task via Task.Factory.StartNew. They report failures as
 * Failed or false rather than as exceptions, except that ThrowIfExceptionTypeIsNotCatchable
 * rethrows three fatal exception types. AdminPrivilegeWindowsServiceManager overrides those four
 * methods.
 */
namespace CymeNia.WindowsServiceManagement
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Linq;
    using System.ServiceProcess;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The <see cref="WindowsServiceManager"/> handles the installation, uninstallation, starting and stopping
    /// of a Windows Service.
    /// <remarks>
    /// This class has a dependency on <see cref="ManagedInstallerClass" />  thus it will fail if the process
    /// does not have administrator rights.
    /// </remarks>
    /// </summary>
    public class WindowsServiceManager : IWindowsServiceManager
    {
        public bool CheckIfServiceIsInstalled(string serviceName)
        {
            // Enumerates every installed service and compares ServiceName with ordinal,
            // case-sensitive equality, so a name that differs only in case counts as not
            // installed.
            return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
        }

        public WindowsServiceStatus GetWindowsServiceState(string serviceName)
        {
            ServiceController serviceController = new ServiceController(serviceName);

            // Paused and every pending state except StopPending count as Running, and StopPending
            // counts as Stopped. The default branch only catches a value outside the seven listed
            // ServiceControllerStatus members.
            switch (serviceController.Status)
            {
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.Running:
                case ServiceControllerStatus.ContinuePending:
                case ServiceControllerStatus.PausePending:
                case ServiceControllerStatus.Paused:
                    {
                        return WindowsServiceStatus.Running;
                    }

                case ServiceControllerStatus.Stopped:
                case ServiceControllerStatus.StopPending:
                    {
                        return WindowsServiceStatus.Stopped;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException("Status");
                    }
            }
        }

        public virtual async Task<WindowsServiceInstallationStatus> InstallServiceAsync(string serviceExecutablePath)
        {
            try
            {
                // InstallHelper runs on a task so the caller's thread is not blocked; its
                // exceptions surface here when the task is awaited.
                await Task.Factory.StartNew(() => ManagedInstallerClass.InstallHelper(new[] { serviceExecutablePath }));

                return WindowsServiceInstallationStatus.SuccessfullyInstalled;
            }
            catch (InvalidOperationException ex)
            {
                // Only the direct inner exception is checked here, whereas uninstall looks at the
                // innermost one through GetBaseException.
                var win32Exception = ex.InnerException as Win32Exception;
                if (win32Exception != null)
                {
                    // 1073 = already installed
                    if (win32Exception.NativeErrorCode == 1073)
                    {
                        return WindowsServiceInstallationStatus.AlreadyInstalled;
                    }
                }

                // Any other InvalidOperationException, including one without a Win32Exception
                // inside, is reported as Failed.
                return WindowsServiceInstallationStatus.Failed;
            }
            catch (Exception ex)
            {
                // The fatal exception types propagate; every other exception becomes Failed.
                ThrowIfExceptionTypeIsNotCatchable(ex);
                return WindowsServiceInstallationStatus.Failed;
            }
        }

        public virtual async Task<bool> UninstallServiceAsync(string serviceExecutablePath)
        {
            try
            {
                await Task.Factory.StartNew(() =>
                    {
                        // The "/u" argument makes InstallHelper uninstall the executable's
                        // installers instead of installing them.
                        ManagedInstallerClass.InstallHelper(new[] { serviceExecutablePath, "/u" });
                    });

                return true;
            }
            catch (InvalidOperationException ex)
            {
                // A missing service counts as successfully uninstalled, so repeating an uninstall
                // returns true; any other error code, or no Win32Exception at all, returns false.
                var win32Exception = ex.GetBaseException() as Win32Exception;
                // 1060 = service doesnt exist.
                return win32Exception?.NativeErrorCode == 1060;
            }
            catch (Exception ex)
            {
                ThrowIfExceptionTypeIsNotCatchable(ex);
                return false;
            }
        }

        /// <summary>
        /// Starts a Windows Service
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <returns>A task that represents the work queued to execute</returns>
        public virtual async Task<bool> StartServiceAsync(string serviceName)
        {
            // The controller calls and the wait both run inside the task and its exceptions are
            // caught there, so the awaited task yields false instead of faulting, except for the
            // fatal types.
            return await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var serviceController = new ServiceController(serviceName);
                        // Start is skipped when the service is already Running or StartPending, so
                        // a second call only waits instead of asking for another start.
                        if (serviceController.Status != ServiceControllerStatus.Running &&
                            serviceController.Status != ServiceControllerStatus.StartPending)
                        {
                            serviceController.Start();
                        }

                        // WaitForStatus is called without a timeout, so the result arrives only
                        // once the service reports Running or an exception is thrown.
                        serviceController.WaitForStatus(ServiceControllerStatus.Running);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        ThrowIfExceptionTypeIsNotCatchable(ex);
                        return false;
                    }
                });
        }

        /// <summary>
        /// Stops a Windows Service
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <returns>A task that represents the work queued to execute</returns>
        public virtual async Task<bool> StopServiceAsync(string serviceName)
        {
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    var serviceController = new ServiceController(serviceName);
                    // Mirrors StartServiceAsync: Stop is skipped when the service is already
                    // Stopped or StopPending, and the method then waits without a timeout for
                    // Stopped.
                    if (serviceController.Status != ServiceControllerStatus.StopPending &&
                        serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                    }

                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    return true;
                }
                catch (Exception ex)
                {
                    ThrowIfExceptionTypeIsNotCatchable(ex);
                    return false;
                }
            });
        }

        /// <summary>
        /// A method to check if an exception of a certain type can be catched or not.
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> to be checked</param>
        /// <exception cref="StackOverflowException"></exception>
        /// <exception cref="OutOfMemoryException"></exception>
        /// <exception cref="ThreadAbortException"></exception>
        private static void ThrowIfExceptionTypeIsNotCatchable(Exception ex)
        {
            // The comparison matches exact types, so exceptions derived from these three are not
            // rethrown and the callers treat them as ordinary failures.
            var type = ex.GetType();
            if ((type == typeof(StackOverflowException)) || (type == typeof(OutOfMemoryException))
                || (type == typeof(ThreadAbortException)))
            {
                throw ex;
            }
        }
    }
}
