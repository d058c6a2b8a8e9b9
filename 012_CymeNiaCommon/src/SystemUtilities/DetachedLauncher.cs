/*
 * Starts a program through the WMI Win32_Process.Create method, with a startup object whose
 * CreateFlags carries the detached-process bit, so the new process is created without the
 * launcher's console. It returns true only when Create reports 0, and on any exception it logs and
 * returns false.
 */
using System;
using System.Management;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;

namespace CymeNia.Common.SystemUtilities
{
    [UsedImplicitly]
    public class DetachedLauncher : IDetachedLauncher
    {
        private const int DetachedProcessFlag = 0x00000008;

        public bool LaunchFileAndDetach(string path, string arguments = null)
        {
            try
            {
                using (var processClass = new ManagementClass("Win32_Process"))
                {
                    using (var startupClass = new ManagementClass("Win32_ProcessStartup"))
                    {
                        // The flag is set on the startup object, which is then passed in as
                        // ProcessStartupInformation.
                        startupClass.Properties["CreateFlags"].Value = DetachedProcessFlag;

                        var inParameters = processClass.GetMethodParameters("Create");
                        // The path is quoted so a path with spaces stays whole; with null
                        // arguments a trailing space is sent.
                        inParameters["CommandLine"] = "\"" + path + "\" " + arguments;
                        inParameters["ProcessStartupInformation"] = startupClass;

                        // No invoke options are passed, and a null result is treated as failure.
                        var outParameters = processClass.InvokeMethod("Create", inParameters, null);

                        if (outParameters == null)
                        {
                            return false;
                        }

                        // ReturnValue arrives boxed and is unboxed as uint; any nonzero code
                        // counts as failure.
                        return (uint)outParameters.Properties["ReturnValue"].Value == 0;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerContext.Current.LogError("Failed to launch file: " + path + ", arguments: " + arguments, ex);
                return false;
            }
        }
    }
}
