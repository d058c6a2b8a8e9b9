/*
 * Asks the utility to stop a Windows service named at construction. It sends only a command word
 * plus the name; placing it before other steps in the array makes its tokens come first.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CymeNia.Installation.Steps
{
    [SuppressMessage("Sonar", "HiddenField")]
    public class StopWindowsServiceStep : InstallationStep
    {
        #region Fields

        private readonly string _windowsServiceName;

        #endregion

        #region Constructors

        /// <summary>
        /// Example: new StopWindowsServiceStep("AppSvc") yields the two tokens stop-windows-service
        /// and AppSvc.
        /// </summary>
        public StopWindowsServiceStep(string windowsServiceName)
        {
            _windowsServiceName = windowsServiceName;
        }

        #endregion

        #region Methods

        internal override IReadOnlyCollection<string> GetArguments()
        {
            return new[]
            {
                "stop-windows-service", _windowsServiceName
            };
        }

        #endregion
    }
}
