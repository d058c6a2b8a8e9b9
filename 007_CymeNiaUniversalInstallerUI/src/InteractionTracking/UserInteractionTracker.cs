/*
 * Translates page, dialog and action enum values into path and name strings and forwards them to
 * the analytics service. TrackPage records the page as the current context; TrackAction attributes
 * every action to that recorded page. TrackDialog reports the dialog as a view and returns a
 * session that, when closed, reports again the page that was current when the dialog opened, so
 * analytics see a return to that page. Every lookup uses a dictionary indexer, so an enum value
 * missing from its table throws KeyNotFoundException.
 */
using System.Collections.Generic;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Interfaces;

namespace CymeNia.UniversalInstaller.UI.InteractionTracking
{
    [UsedImplicitly]
    public class UserInteractionTracker : IUserInteractionTracker
    {
        /// <summary>
        /// Paths use a slash to nest a view under its parent, for example Settings/About; each path
        /// is paired with its display name.
        /// </summary>
        private static readonly IReadOnlyDictionary<UiPage, ViewDescription> UiPagesDescriptions = new Dictionary<UiPage, ViewDescription>
        {
            {UiPage.SignIn, new ViewDescription("SignIn", "SignIn")},
            {UiPage.AppSelection, new ViewDescription("ApplicationSelection", "Application Selection")},
            {UiPage.About, new ViewDescription("Settings/About", "About")},
            {UiPage.GeneralSettings, new ViewDescription("Settings/GeneralSettings", "General Settings")}
        };

        /// <summary>
        /// Dialog paths follow the same scheme, nested under the page they open from where one
        /// exists.
        /// </summary>
        private static readonly IReadOnlyDictionary<UiDialog, ViewDescription> UiDialogsDescriptions = new Dictionary<UiDialog, ViewDescription>
        {
            {UiDialog.Installation, new ViewDescription("ApplicationSelection/Installation", "Installation")},
            {UiDialog.Uninstallation, new ViewDescription("ApplicationSelection/Uninstallation", "Uninstallation")},
            {UiDialog.NeedHelp, new ViewDescription("NeedHelp", "Need Help")}
        };

        private static readonly IReadOnlyDictionary<UiActionCategory, string> UiActionCategoriesNames = new Dictionary<UiActionCategory, string>
        {
            {UiActionCategory.Authentication, "Authentication" },
            {UiActionCategory.Installation, "Installation"},
            {UiActionCategory.Reporting, "Reporting"},
            {UiActionCategory.Settings, "Settings"}
        };

        private static readonly IReadOnlyDictionary<UiAction, string> UiActionsNames = new Dictionary<UiAction, string>
        {
            {UiAction.SignIn, "Sign In"},
            {UiAction.InstallApplication, "Install Application"},
            {UiAction.UninstallApplication, "Uninstall Application"},
            {UiAction.SwitchLanguage, "Switch Language"},
            {UiAction.SwitchLanguageOnLogin, "Switch Language On Login"},
            {UiAction.SendReport, "Send Report"},
            {UiAction.SendCrashReport, "Send Crash Report"}
        };

        private readonly IUiAnalyticsService _uiAnalyticsService;
        /// <summary>
        /// Starts as default(UiPage), which is SignIn, so actions tracked before any TrackPage call
        /// are attributed to the SignIn page.
        /// </summary>
        private UiPage _lastTrackedPage;


        public UserInteractionTracker(IUiAnalyticsService uiAnalyticsService)
        {
            _uiAnalyticsService = uiAnalyticsService;
        }


        /// <summary>
        /// Records the page before reporting it, so the recorded page changes even if the analytics
        /// call throws.
        /// </summary>
        public void TrackPage(UiPage uiPage)
        {
            _lastTrackedPage = uiPage;
            ViewDescription viewDescription = UiPagesDescriptions[uiPage];

            _uiAnalyticsService.TrackView(viewDescription.Path, viewDescription.Name);
        }

        public IDialogTrackingSession TrackDialog(UiDialog uiDialog)
        {
            ViewDescription viewDescription = UiDialogsDescriptions[uiDialog];

            _uiAnalyticsService.TrackView(viewDescription.Path, viewDescription.Name);

            // Copied into a local so the closure keeps the page current at dialog open; for
            // example with AppSelection tracked, opening Installation and then tracking About,
            // closing the session re-tracks AppSelection.
            UiPage uiPage = _lastTrackedPage;
            // Closing the session goes through TrackPage, so it both reports the page view and
            // resets _lastTrackedPage to that page.
            return new DelegateDialogTrackingSession(() => TrackPage(uiPage));
        }

        /// <summary>
        /// label and value pass through unchanged, null and 0 when omitted.
        /// </summary>
        public void TrackAction(UiActionCategory actionCategory, UiAction action, string label = null, int value = 0)
        {
            string actionCategoryName = UiActionCategoriesNames[actionCategory];
            string actionName = UiActionsNames[action];
            // Dialogs never change _lastTrackedPage, so actions taken inside a dialog are reported
            // against the page beneath it.
            ViewDescription viewDescription = UiPagesDescriptions[_lastTrackedPage];

            _uiAnalyticsService.TrackAction(actionCategoryName, actionName, viewDescription.Path, viewDescription.Name, label, value);
        }

        /// <summary>
        /// Immutable pair of the analytics path and the human-readable view name.
        /// </summary>
        private sealed class ViewDescription
        {
            public string Path { get; }
            public string Name { get; }

            public ViewDescription(string path, string name)
            {
                Path = path;
                Name = name;
            }
        }
    }
}
