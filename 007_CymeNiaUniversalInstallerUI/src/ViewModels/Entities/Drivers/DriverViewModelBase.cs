/*
 * Holds the display name and install state shared by leaf and composite drivers, both fixed at
 * construction; DriverSorting uses DisplayName as its lookup key.
 */
using System.Diagnostics;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities.Drivers
{
    [DebuggerDisplay("{DisplayName}")]
    public abstract class DriverViewModelBase : BindableBase
    {
        public string DisplayName { get; }
        public bool IsInstalled { get; }

        protected DriverViewModelBase(string displayName, bool isInstalled)
        {
            DisplayName = displayName;
            IsInstalled = isInstalled;
        }
    }
}
