/*
 * A single row of the settings list, pairing a SettingType with the label of its current value.
 */
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Settings
{
    /// <summary>
    /// ViewModel for settings items.
    /// </summary>
    public class SettingItemViewModel : SMFeedItemViewModel
    {
        /// <summary>
        /// This determines if the text has special formatting
        /// </summary>
        public bool IsActiveOption => true;

        public SettingType SettingType { get; }

        public string Title { get; }

        public string ActiveOption { get; }
        
        public SettingItemViewModel(SettingType settingType, string activeOption)
        {
            SettingType = settingType;
            ActiveOption = activeOption;
            // Title and ActiveOption are fixed at construction, so showing a changed setting needs
            // a new item, which SettingsViewModel builds on each reload.
            Title = settingType.SettingTypeToString();
        }
    }
}
