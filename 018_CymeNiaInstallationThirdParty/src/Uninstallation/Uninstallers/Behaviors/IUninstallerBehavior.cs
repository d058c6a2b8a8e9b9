/*
 * Runs an uninstall, returning a nullable exit code, and lists the exit codes that count as
 * success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors
{
    public interface IUninstallerBehavior
    {
        IReadOnlyCollection<int> SuccessfulExitCodes { get; }

        Task<int?> UninstallAsync(string arguments = null);
    }
}
