/*
 * Holds the stored preferences: the selected local date and the home layout, with clearing, date
 * alignment and defaults.
 */
namespace Veltenex.Mobile.Core.Managers.Preferences;

public interface IMobilePreferencesManager
{
    DateTime SelectedDateLocal { get; set; }
    HomeLayoutType HomeLayoutType { get; set; }
    void ClearCurrentSettings();
    void AlignSelectedDate();
    void EnsureDefaultPreferences();
}
