/*
 * Holds session state: a flag to skip the geolocation warning, read-only form and price access,
 * two re-download flags for today's data, and a schedule cap given as an on/off flag plus its
 * value.
 */
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.SessionStorageManager;

public interface ISmSessionStorage
{
    bool SkipGeolocationPermissionWarning { get; set; }
    bool HasAccessToForms { get; }
    bool DisplayPrices { get; }
    bool NeedReDownloadTodayWorkListData { get; set; }
    bool NeedReDownloadTodayPurchaseOrderData { get; set; }
    (bool isDisplayMaxSchedules, int value) GetDisplayMaxSchedulesRule();
    void UpdateAccessCacheInfo(Employee employeeInfo);
    void Reset();
}
