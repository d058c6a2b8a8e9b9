/*
 * Removes a Windows Installer product. It finds the product code by display name through the
 * product code viewer and then runs msiexec with "/x" and that code, followed by the config's
 * arguments, on a thread-pool thread. The success codes default to {0}.
 */
using CymeNia.Common.SystemUtilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    internal sealed class WindowsInstallerUninstallerBehavior : IUninstallerBehavior
    {
        private const string MsiExec = "msiexec.exe";

        private readonly ILauncher _launcher;
        private readonly IProductCodeInfoViewer _productCodeInfoViewer;
        private readonly string _productName;

        public IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        public WindowsInstallerUninstallerBehavior(ILauncher launcher, IProductCodeInfoViewer productCodeInfoViewer, string productName,
                                                   IReadOnlyCollection<int> successfulExitCodes = null)
        {
            _launcher = launcher;
            _productCodeInfoViewer = productCodeInfoViewer;
            _productName = productName;
            SuccessfulExitCodes = successfulExitCodes ?? new List<int> { 0 };
        }

        public async Task<int?> UninstallAsync(string arguments = null)
        {
            var productCode = GetProductCodeFrom(_productName);

            // Returns 1 without running msiexec. With the default list {0}, Uninstaller then
            // reports failure.
            if (productCode == null)
            {
                return 1;
            }

            return await Task.Run(() =>
            {
                // For example, code C and arguments "/q" give "/x C /q". Empty arguments leave a
                // trailing space, which msiexec ignores.
                return _launcher.ExecuteFile(MsiExec, string.Format("/x {0} {1}", productCode, arguments), true, true, true);
            });
        }

        private string GetProductCodeFrom(string productName)
        {
            // Only ProductCode is read from the lookup; a null code is handled by UninstallAsync.
            return _productCodeInfoViewer.GetProductInfo(productName, null).ProductCode;
        }
    }
}
