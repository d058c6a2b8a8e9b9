/*
 * Asks the utility to start a Windows service named at construction. This step sends a command
 * word plus the service name, with no settings lookup.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class StartWindowsServiceStep : InstallationStep
    {
        #region Fields

        private readonly string _windowsServiceName;

        #endregion

        #region Constructors

        /// <summary>
        /// Example: new StartWindowsServiceStep("AppSvc") yields the two tokens
        /// start-windows-service and AppSvc, appended in that order by Installer.
        /// </summary>
        public StartWindowsServiceStep(string windowsServiceName)
        {
            _windowsServiceName = windowsServiceName;
        }

        #endregion

        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "start-windows-service", _windowsServiceName
            };
        }

        #endregion
    }
}
