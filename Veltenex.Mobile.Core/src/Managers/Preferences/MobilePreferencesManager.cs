/*
 * Keeps the user's selected working date and home layout in one JSON string under a single
 * preference key. Every read of a setting deserializes that string afresh. Every write goes
 * through UpdateSetting, which reads the whole container, changes one field and saves it back, so
 * the two settings never overwrite each other. When the stored string is empty, as after
 * ClearCurrentSettings, the next read saves and returns defaults of today and the Separate layout.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Managers.Preferences.Messages;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Mobile.Core.Bus;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Preferences;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Local")]
public class MobilePreferencesManager : SMBaseManager, IMobilePreferencesManager
{
    private const string UserSettingsKey = "sm.session_storage.user_settings";
    
    [Inject] public IPreference Preferences { get; set; }
    [Inject] public BusManager BusManager { get; set; }
    [Inject] public ISmSessionStorage SmSessionStorage { get; set; }

    public DateTime SelectedDateLocal
    {
        get => UserPreferences.SelectedDate;
        set => UpdateSetting(s => s.SelectedDate = value);
    }

    public HomeLayoutType HomeLayoutType
    {
        get => UserPreferences.HomeLayoutType;
        set => UpdateSetting(s => s.HomeLayoutType = value);
    }
    
    public void ClearCurrentSettings()
    {
        // Instead of remove it, just override with an empty value.
        SavePreferencesRaw(string.Empty);
    }
    
    /// <summary>
    /// If the selected day is before today, moves it to today, marks today's work list and purchase
    /// order data to be downloaded again, and publishes a non-manual date message. A selected day
    /// of today or later is left unchanged.
    /// </summary>
    public void AlignSelectedDate()
    {
        var today = DateTime.Now.Date;
        var selectedDate = SelectedDateLocal.Date;

        if (today > selectedDate)
        {
            SelectedDateLocal = today;
            SmSessionStorage.NeedReDownloadTodayWorkListData = true;
            SmSessionStorage.NeedReDownloadTodayPurchaseOrderData = true;
            BusManager.Publish(new CurrentDateUpdatedMessage(false, this));
        }
    }

    public void EnsureDefaultPreferences()
    {
        // Only an Undefined layout read from the stored JSON is replaced; a new container already
        // defaults to Separate.
        if (HomeLayoutType == HomeLayoutType.Undefined)
            HomeLayoutType = HomeLayoutType.Separate;
    }
    
    //--Auxiliar Methods--//
    private void UpdateSetting(Action<UserPreferencesContainer> updateFunc)
    {
        var container = UserPreferences;
        updateFunc(container);
        UserPreferences = container;
    }

    private UserPreferencesContainer UserPreferences
    {
        get
        {
            var rawValue = Preferences.GetStringPreference(UserSettingsKey);
            if (string.IsNullOrEmpty(rawValue))
            {
                var defaultPreferences = new UserPreferencesContainer();
                UserPreferences = defaultPreferences;
                return defaultPreferences;
            }
            
            return JsonConvert.DeserializeObject<UserPreferencesContainer>(rawValue);
        }
        set => SavePreferencesRaw(JsonConvert.SerializeObject(value));
    }

    private void SavePreferencesRaw(string value) =>
        Preferences.SaveStringPreference(UserSettingsKey, value);

    // We need to save all the preference as JSON so we can save it with a simple IPreferenceStorage
    private class UserPreferencesContainer
    {
        private DateTime _selectedDate = DateTime.Now.Date;
        
        public DateTime SelectedDate
        {
            // SpecifyKind changes only the kind to Local and keeps the clock time as stored.
            get => DateTime.SpecifyKind(_selectedDate, DateTimeKind.Local);
            set => _selectedDate = value;
        }
        
        public HomeLayoutType HomeLayoutType { get; set; } = HomeLayoutType.Separate;
    }
}
