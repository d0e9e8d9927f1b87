/*
 * Maps home layout and setting type values to their display strings from the app's string
 * resources. Any value without a case, such as an Undefined layout, maps to an empty string.
 */
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Managers.Preferences;

public static class PreferencesExtensions
{
    public static string LayoutToString(this HomeLayoutType homeLayoutType)
    {
        return homeLayoutType switch
        {
            HomeLayoutType.Separate => AppStrings.Separate,
            HomeLayoutType.Combined => AppStrings.Combined,
            _ => string.Empty
        };
    }
    
    public static string SettingTypeToString(this SettingType settingType)
    {
        return settingType switch
        {
            SettingType.HomeViewLayout => AppStrings.HomeViewLayout,
            _ => string.Empty
        };
    }
}
