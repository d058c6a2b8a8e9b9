/*
 * Represents one navigation entry for binding: it holds a display name, target view and
 * availability flag, and its command asks the navigation service to show that view in the region
 * given at construction.
 */
using System.Windows.Input;
using CymeNia.Common.Annotations;
using CymeNia.Wpf.Infrastructure;
using Prism.Commands;
using Prism.Mvvm;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Navigation
{
	public class NavigationCommandViewModel : BindableBase
	{
		private readonly INavigationService _navigationService;
		private bool _isAvailable;
		private readonly string _region;

		[UsedImplicitly]
		public bool IsAvailable
		{
			get
			{
				return _isAvailable;
			}
			set
			{
				// SetProperty raises a change notification only when the value actually differs.
				SetProperty(ref _isAvailable, value);
			}
		}
		[UsedImplicitly]
		public string DisplayName { get; private set; }

		public string View { get; }
		public ICommand Command { get; private set; }

		public NavigationCommandViewModel(string region, string view, string displayName, INavigationService navigationService, bool isAvailable = true)
		{
			_navigationService = navigationService;
			_region = region;
			View = view;
			DisplayName = displayName;
			IsAvailable = isAvailable;
			// No can-execute predicate is given, so IsAvailable does not stop the command from
			// running.
			Command = new DelegateCommand(Navigate);
		}

		private void Navigate()
		{
			// Region and view never change after construction, so every execution targets the same
			// place.
			_navigationService.Navigate(_region, View);
		}
	}
}
