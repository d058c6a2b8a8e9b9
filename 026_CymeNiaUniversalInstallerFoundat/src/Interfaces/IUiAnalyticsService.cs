/*
 * UI analytics: a one-time initialization, then view and action tracking with an optional label
 * and value.
 */
namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IUiAnalyticsService
    {
        void Initialize();

        void TrackView(string path, string name);

        void TrackAction(string actionCategory, string action, string viewPath, string viewName, string label = null, int value = 0);
    }
}
