/*
 * Lets the user switch the home screen between the Separate and Combined layouts. IsSeparateLayout
 * mirrors the stored HomeLayoutType, and the toggle command flips it. Every actual change is
 * written to MobilePreferencesManager and announced with a HomeLayoutUpdatedMessage.
 */
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.Preferences.Messages;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;
using Mobile.Core.Mvvm.Common.Commands;

namespace Veltenex.Mobile.Core.ViewModels.Settings
{
	/// <summary>
	/// ViewModel for the Home View Layout Settings page.
	/// </summary>
	public class SettingsHomeViewLayoutViewModel : SMBasePageViewModel
	{
		private bool isSeparateLayout = false;
		
		/// <summary>
		/// Worker/service for managing user preferences.
		/// </summary>
		[Inject]
		public IMobilePreferencesManager MobilePreferencesManager { get; set; }

		public string Title => AppStrings.HomeViewTitle;

		public string SeparateTitle => AppStrings.SeparateDefault;
		public string SeparateDescription => AppStrings.SeparateDescription;

		public string CombinedTitle => AppStrings.Combined;
		public string CombinedDescription => AppStrings.CombinedDescription;

		/// <summary>
		/// Trigger for changing the home layout type.
		/// </summary>
		public RelayCommand ToggleHomeLayoutCommand { get; }

		/// <summary>
		/// Indicates if the Home Layout is now separate.
		/// </summary>
		public bool IsSeparateLayout
		{
			get => isSeparateLayout;
			set
			{
				// UpdateAppSettings runs only when SetProperty reports a change, so assigning the
				// current value neither saves nor publishes.
				if (SetProperty(ref isSeparateLayout, value))
				{
					UpdateAppSettings(value);
				}
			}
		}

        public SettingsHomeViewLayoutViewModel()
        {
			ToggleHomeLayoutCommand = new RelayCommand(ToggleHomeLayout);
		}

        /// <inheritdoc/>
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Because the backing field starts false, a stored Separate layout counts as a change
            // here and is saved back and published during initialization, while a stored Combined
            // layout is not.
            IsSeparateLayout = MobilePreferencesManager.HomeLayoutType == HomeLayoutType.Separate;
		}

		private void UpdateAppSettings(bool isNewLayoutSeparate)
		{
			var homeLayout = isNewLayoutSeparate ? HomeLayoutType.Separate : HomeLayoutType.Combined;
			MobilePreferencesManager.HomeLayoutType = homeLayout;
			// The preference is saved before the message goes out, so subscribers that re-read it,
			// such as SettingsViewModel, see the new layout.
			BusManager.Publish(new HomeLayoutUpdatedMessage(homeLayout, this));
		}

		private void ToggleHomeLayout()
		{
			IsSeparateLayout = !IsSeparateLayout;
		}
	}
}
