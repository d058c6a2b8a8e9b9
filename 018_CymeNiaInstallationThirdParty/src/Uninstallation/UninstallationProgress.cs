/*
 * Immutable progress message that carries one UninstallationState, reported by Uninstaller at each
 * stage.
 */
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;

namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public class UninstallationProgress
    {
        public UninstallationState State { get; }
        public UninstallationProgress(UninstallationState state)
        {
            State = state;
        }
    }
}
