/*
 * Lists the kinds of user setting; HomeViewLayout is the only one.
 */
namespace Veltenex.Mobile.Core.Managers.Preferences;

public enum SettingType
{
    HomeViewLayout
}
