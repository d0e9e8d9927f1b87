/*
 * Backs the side menu with logout, about and settings actions. Logout runs both logout calls
 * before switching to the login route. About gathers user, device, app and back-office versions
 * and the last sync time into one message dialog. Settings only navigates.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Microsoft.Maui.Devices;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class MenuViewModel : SMBasePageViewModel
{
    [Inject]
    public IUserManager UserManager { get; set; }

    [Inject]
    public IDialog Dialog { get; set; }

    [Inject]
    public ISupportInformation SupportInformation { get; set; }

    [Inject]
    public ILoginFacade LoginFacade { get; set; }
    
    [Inject]
    public IPreference Preferences { get; set; }

    public MenuViewModel()
    {
        LogoutCommand = new SafeAsyncCommand(LogoutAsync);
        AboutCommand = new RelayCommand(ShowAbout);
        SettingsCommand = new RelayCommand(OpenSettings);
    }

    public string ApplicationName => AppStrings.ApplicationNameMobile;
    public string LogoutString => AppStrings.Logout;
    public string AboutString => AppStrings.About;
    public string SettingsString => AppStrings.Settings;
    public IRelayCommand AboutCommand { get; }
    public IRelayCommand SettingsCommand { get; }

    public IAsyncRelayCommand LogoutCommand { get; }
    
    /// <summary>
    /// Both logout calls are awaited before navigating, so the login route opens only after they
    /// complete; an exception from either stops navigation.
    /// </summary>
    private async Task LogoutAsync()
    {
        await UserManager.LogoutAsync();
        await LoginFacade.LogoutAsync();
        
        NavigateTo(NavigationRoutes.Login);
    }

    private void ShowAbout()
    {
        LastLoggedInUser lastLoggedInUser = UserManager.GetLastLoggedInUser();

        string username    = lastLoggedInUser.Username;
        // The company slot is filled with CompanyId, not a display name.
        string companyName = lastLoggedInUser.CompanyId;
        string os          = GetOSVersion();
        string version     = SupportInformation.FullVersionName;
        string backOfficeVersion =
            Preferences.GetStringPreference(Constants.BackOfficeVersion);
        string lastSyncLocalTime = GetLastSyncLocalTime();

        // The arguments are positional, so their order must match the placeholders of
        // AppStrings.AboutTextPattern: user, company, OS, version, back-office version, last sync.
        string aboutMessage =
            string.Format(AppStrings.AboutTextPattern, username, companyName, os, version, backOfficeVersion, lastSyncLocalTime);

        Dialog.WithOkButton(AppStrings.About, aboutMessage, () => { });
    }

    private string GetOSVersion()
    {
        return string.Format(AppStrings.OperatingSystemPattern, DeviceInfo.Platform, DeviceInfo.VersionString);
    }

    private string GetLastSyncLocalTime()
    {
        string lastSyncTimeString =
            Preferences.GetStringPreference(Constants.LastSyncDateTimeUtc);

        // A parseable value is converted to local time and printed in invariant format. An
        // unparseable value, including empty or null, is shown as stored. A value without zone
        // info parses as Unspecified, and ToLocalTime treats it as UTC.
        return DateTime.TryParse(lastSyncTimeString, out DateTime lastSyncTimeUtc)
            ? lastSyncTimeUtc.ToLocalTime().ToString(CultureInfo.InvariantCulture)
            : lastSyncTimeString;
    }

    private void OpenSettings()
    {
        NavigateTo(NavigationRoutes.Settings);
    }
}
