/*
 * Persists per-session flags and display limits in device preferences under fixed keys, so they
 * outlive the process. No property caches anything in memory: each get and set reads or writes the
 * preference store directly. The access-derived values have private setters and change only
 * through UpdateAccessCacheInfo, which computes them from an Employee. Integers are stored as
 * invariant-culture strings and read back as 0 when the key is missing or does not parse. Reset
 * writes false or an empty string to every key, so the getters return their defaults afterwards.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using System.Globalization;

namespace Veltenex.Mobile.Core.Managers.SessionStorageManager;

public class SmSessionStorage : SMBaseManager, ISmSessionStorage
{
    #region Fields
    private const string SkipGeolocationPermissionWarningKey = "sm.session_storage.location.skip_warning";
    private const string FormsLookupFailedDownloadKey = "sm.session_storage.forms.redownload_lookups";
    private const string DashboardReDownloadDataKey = "sm.session_storage.dashboard.redownload";
    private const string PurchaseOrderReDownloadDataKey = "sm.session_storage.purchase_orders.redownload";

    // Feature flags
    private const string FormsFeatureFlagKey = "sm.session_storage.forms.can_access";
    /// <summary>
    /// These keys hold values computed from the Employee, and their properties are written only
    /// through UpdateAccessCacheInfo.
    /// </summary>
    private const string PricesDisplayFlagKey = "sm.session_storage.prices.display";
    private const string PastDaysDisplayFlagKey = "sm.session_storage.previous_days.display";
    private const string FutureDaysDisplayFlagKey = "sm.session_storage.future_days.display";
    private const string MaxScheduleDisplayFlagKey = "sm.session_storage.max_schedule.display";

    #endregion

    #region Properties Injection

    /// <summary>
    /// This is the only backing store, so values set here can be read by other instances that use
    /// the same preferences.
    /// </summary>
    [TinyIoC.Inject]
    public global::Mobile.Core.Utilities.IPreference Preferences { get; set; }

    #endregion

    #region Public Properties

    public bool SkipGeolocationPermissionWarning
    {
        // Reads false when the key has never been written.
        get => Preferences.GetBoolPreference(SkipGeolocationPermissionWarningKey, false);
        set => Preferences.SaveBoolPreference(SkipGeolocationPermissionWarningKey, value);
    }

    public bool NeedReDownloadFormsLookupData
    {
        get => Preferences.GetBoolPreference(FormsLookupFailedDownloadKey, false);
        set => Preferences.SaveBoolPreference(FormsLookupFailedDownloadKey, value);
    }

    // -- Cached flags -- //
    public bool HasAccessToForms
    {
        get => Preferences.GetBoolPreference(FormsFeatureFlagKey, false);
        private set => Preferences.SaveBoolPreference(FormsFeatureFlagKey, value);
    }

    public bool DisplayPrices
    {
        get => Preferences.GetBoolPreference(PricesDisplayFlagKey, false);
        private set => Preferences.SaveBoolPreference(PricesDisplayFlagKey, value);
    }

    public int DisplayPastDays
    {
        // For example, a stored "7" reads as 7, while a missing or empty entry fails TryParse and
        // reads as 0.
        get => int.TryParse(Preferences.GetStringPreference(PastDaysDisplayFlagKey), out var value) ? value : 0;
        // The value is formatted with the invariant culture so that the same string is written on
        // every device locale.
        private set => Preferences.SaveStringPreference(PastDaysDisplayFlagKey, value.ToString(CultureInfo.InvariantCulture));
    }

    public int DisplayFutureDays
    {
        get => int.TryParse(Preferences.GetStringPreference(FutureDaysDisplayFlagKey), out var value) ? value : 0;
        private set => Preferences.SaveStringPreference(FutureDaysDisplayFlagKey, value.ToString(CultureInfo.InvariantCulture));
    }

    public int DisplayMaxSchedules
    {
        get => int.TryParse(Preferences.GetStringPreference(MaxScheduleDisplayFlagKey), out var value) ? value : 0;
        private set => Preferences.SaveStringPreference(MaxScheduleDisplayFlagKey, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// This re-download marker and the next one can be set publicly and are cleared back to false
    /// by Reset.
    /// </summary>
    public bool NeedReDownloadTodayWorkListData
    {
        get => Preferences.GetBoolPreference(DashboardReDownloadDataKey, false);
        set => Preferences.SaveBoolPreference(DashboardReDownloadDataKey, value);
    }

    public bool NeedReDownloadTodayPurchaseOrderData
    {
        get => Preferences.GetBoolPreference(PurchaseOrderReDownloadDataKey, false);
        set => Preferences.SaveBoolPreference(PurchaseOrderReDownloadDataKey, value);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// A maximum of 0 (the default, or Reset) means the work list is not capped.
    /// </summary>
    public (bool isDisplayMaxSchedules, int value) GetDisplayMaxSchedulesRule() => (DisplayMaxSchedules > 0, DisplayMaxSchedules);

    /// <summary>
    /// Parse the employee's information to extract feature access flags and save to session storage (see constants).
    /// Should be called after sign-in (user info is downloaded for the first time)
    /// </summary>
    public void UpdateAccessCacheInfo(Employee employeeInfo)
    {
        // Check forms feature flag
        HasAccessToForms = employeeInfo.GetFormsFeatureAccessLevel() == FeatureAccessLevel.FullAccess;

        // Check display prices flag
        var accessLvl = employeeInfo.GetPriceVisibility();
        // Only EmployeeView and Both turn prices on; every other visibility stores false.
        DisplayPrices = accessLvl == PriceVisibility.EmployeeView || accessLvl == PriceVisibility.Both;

        // Each limit is clamped to 0–99 before it is saved; for example, a Smm2Prev of 150 is
        // stored as 99 and -3 as 0.
        DisplayPastDays = Math.Clamp(employeeInfo.Smm2Prev, 0, 99);
        DisplayFutureDays = Math.Clamp(employeeInfo.Smm2Days, 0, 99);
        // A Smm2Ords of 0 or below is stored as 0, which GetDisplayMaxSchedulesRule reports as no
        // cap.
        DisplayMaxSchedules = Math.Clamp(employeeInfo.Smm2Ords, 0, 99);
    }

    /// <summary>
    /// Default values are written over every key instead of removing it, which leaves each getter
    /// returning the same result as for a key that was never set.
    /// </summary>
    public void Reset()
    {
        Preferences.SaveBoolPreference(SkipGeolocationPermissionWarningKey, false);
        Preferences.SaveBoolPreference(FormsLookupFailedDownloadKey, false);
        Preferences.SaveBoolPreference(DashboardReDownloadDataKey, false);
        Preferences.SaveBoolPreference(PurchaseOrderReDownloadDataKey, false);

        Preferences.SaveBoolPreference(FormsFeatureFlagKey, false);
        Preferences.SaveBoolPreference(PricesDisplayFlagKey, false);
        // An empty string fails int.TryParse, so DisplayPastDays, DisplayFutureDays and
        // DisplayMaxSchedules all read 0 after a reset.
        Preferences.SaveStringPreference(PastDaysDisplayFlagKey, string.Empty);
        Preferences.SaveStringPreference(FutureDaysDisplayFlagKey, string.Empty);
        Preferences.SaveStringPreference(MaxScheduleDisplayFlagKey, string.Empty);
    }

    #endregion
}
