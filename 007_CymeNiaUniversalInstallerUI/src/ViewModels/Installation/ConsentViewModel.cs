/*
 * Backs the terms-and-consent page. The install command is enabled only while consent is accepted.
 * The install, back and cancel commands forward to callbacks held by the navigation parameter that
 * OnNavigatedTo stores. The terms link opens the configured terms URI through the launcher.
 * OnNavigatedTo must run before install, back or cancel executes, because those commands use the
 * stored parameter.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.UI.Navigation;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Installation
{
    [UsedImplicitly]
    public sealed class ConsentViewModel : BindableBase, INavigationAware
    {
        private readonly ILauncher _launcher;
        private readonly IUniversalInstallerFoundationConfiguration _universalInstallerFoundationConfiguration;
        private readonly DelegateCommand _installCommand;
        private bool _isAccepted;
        private ConsentNavigationParameter _navigationParameter;

        public bool IsAccepted
        {
            get { return _isAccepted; }
            set
            {
                // SetProperty returns true only when the value actually changes, so the install
                // button's enabled state is queried again only on a real toggle.
                if (SetProperty(ref _isAccepted, value))
                {
                    _installCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand InstallCommand { get { return _installCommand; } }

        public ICommand GoBackCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand OpenTermsAndConditionsCommand { get; }

        public ConsentViewModel(ILauncher launcher, IUniversalInstallerFoundationConfiguration universalInstallerFoundationConfiguration)
        {
            _launcher = launcher;
            _universalInstallerFoundationConfiguration = universalInstallerFoundationConfiguration;
            // The can-execute predicate reads IsAccepted, which starts false, so the install
            // command stays disabled until consent is given.
            _installCommand = new DelegateCommand(Install, () => IsAccepted);
            GoBackCommand = new DelegateCommand(GoBack);
            CancelCommand = new DelegateCommand(Cancel);
            OpenTermsAndConditionsCommand = new DelegateCommand(OpenTermsAndConditions);
        }

        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            _navigationParameter = navigationContext.GetParameter<ConsentNavigationParameter>();
        }

        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the region reuse this instance on every navigation, so
            // IsAccepted keeps its last value while only the parameter is replaced.
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void Install()
        {
            _navigationParameter.Accept();
        }

        private void GoBack()
        {
            _navigationParameter.Back();
        }

        private void Cancel()
        {
            _navigationParameter.Close();
        }

        private void OpenTermsAndConditions()
        {
            _launcher.LaunchUri(_universalInstallerFoundationConfiguration.TermsUri);
        }
    }
}
