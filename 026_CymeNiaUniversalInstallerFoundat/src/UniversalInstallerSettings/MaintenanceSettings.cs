/*
 * Holds one maintenance switch, ShouldApplyFixForServiceResponseInvestigation, which is on unless
 * a caller sets it false.
 */
namespace CymeNia.UniversalInstaller.Foundation.UniversalInstallerSettings
{
    public class MaintenanceSettings
    {
        public bool ShouldApplyFixForServiceResponseInvestigation { get; set; }

        public MaintenanceSettings()
        {
            ShouldApplyFixForServiceResponseInvestigation = true;
        }
    }
}
