/*
 * Shows the settings list, which holds a single Home View Layout row, and opens that row's editor
 * when it is selected. The list is built on initialization and rebuilt whenever a
 * HomeLayoutUpdatedMessage arrives, so it reflects changes made on the layout page.
 */
using System.Threading;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.Preferences.Messages;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Mobile.Core.Bus;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Settings
{
	/// <summary>
	/// ViewModel for the Settings page.
	/// </summary>
	public class SettingsViewModel : SMBaseFeedViewModel<SettingItemViewModel>
    {
		/// <summary>
		/// Worker/service for managing user preferences.
		/// </summary>
		[Inject]
		public IMobilePreferencesManager MobilePreferencesManager { get; set; }
		
		public SettingsViewModel()
        {
			// Subscribing in the constructor means the instance reloads on layout changes even
			// before InitializeAsync runs.
			BusManager.Subscribe<HomeLayoutUpdatedMessage>(this, OnSettingsUpdated);
        }
		
		public string Title => AppStrings.Settings;

        /// <inheritdoc/>
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataCommand.ExecuteAsync(CancellationToken.None);
        }

        /// <summary>
        /// Retrieves all of the settings from dependency services.
        /// </summary>
        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);
            // The list is rebuilt from a newly created item rather than by editing the old row,
            // which is read-only after construction.
            ItemsCollection.ReplaceWith(new [] { GetHomeLayoutItem() });
        }

        /// <inheritdoc/>
        protected override async Task OnItemSelectedAsync(SettingItemViewModel item)
        {
            // Rows of any other SettingType are ignored.
            if (item.SettingType == SettingType.HomeViewLayout)
            {
                NavigateTo(NavigationRoutes.SettingsHomeViewLayout);
            }
        }

        private SettingItemViewModel GetHomeLayoutItem()
        {
            var layout = MobilePreferencesManager.HomeLayoutType;
            return new SettingItemViewModel(SettingType.HomeViewLayout, layout.LayoutToString());
        }

		/// <summary>
		/// The handler returns void to fit the bus callback and reruns the same LoadDataCommand
		/// that initialization uses.
		/// </summary>
		private async void OnSettingsUpdated(HomeLayoutUpdatedMessage message)
        {
            await LoadDataCommand.ExecuteAsync(CancellationToken.None);
        }
    }
}
