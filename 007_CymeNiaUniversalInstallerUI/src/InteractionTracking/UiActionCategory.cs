/*
 * Action groupings for analytics; every value needs a display name in the tracker's table.
 */
namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    public enum UiActionCategory
    {
        Authentication,
        Installation,
        Reporting,
        Settings
    }
}
