/*
 * Input for the modify-application dialog: the application plus an optional request. When
 * ModifyApplicationParameter is null, the dialog opens its main view; otherwise it goes straight
 * to a driver install or uninstall selection page.
 */
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.ViewModels.Entities;

namespace CymeNia.UniversalInstaller.UI.ViewModels.ApplicationModification
{
    public sealed class ModifyApplicationDialogNavigationParameter
    {
        public IApplicationController Application { get; }
        public ModifyApplicationParameter ModifyApplicationParameter { get; }

        public ModifyApplicationDialogNavigationParameter(
            [NotNull] IApplicationController app, 
            [CanBeNull] ModifyApplicationParameter modifyApplicationParameter)
        {
            Application = app;
            ModifyApplicationParameter = modifyApplicationParameter;
        }
    }
}
