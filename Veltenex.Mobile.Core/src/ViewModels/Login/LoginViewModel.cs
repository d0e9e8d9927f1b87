/*
 * Runs the login screen. It holds the company id, employee id and password the user types, and
 * enables the login command only when all three have text. InitializeAsync fills the employee and
 * company ids from the last logged-in user, and LoginAsync later compares the entered values with
 * that user. A login checks connectivity first, then asks about pending messages, then calls the
 * login facade, and either opens the main screen or shows a banner through ErrorText and
 * IsBannerShown. Nearly every user action hides that banner first.
 */
using Microsoft.Maui.Networking;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Common.Services;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Language;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using System;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Login;

/// <summary>
/// When Param is true, the screen opens showing the logged-out banner.
/// </summary>
public class LoginViewModel : SMBasePageViewModel, IPageParameter<bool>
{
    [Inject] public ISupportInformation SupportInformation { get; set; }
    [Inject] public IWebBrowser WebBrowser { get; set; }
    [Inject] public IDialog Dialog { get; set; }
    [Inject] public IUserManager UserManager { get; set; }
    [Inject] public ILanguageManager LanguageManager { get; set; }
    [Inject] public ILoginFacade LoginFacade { get; set; }
    [Inject] public IConnectivityStatus ConnectivityStatus { get; set; }
    [Inject] public PersistentClient PersistentClient { get; set; }

    private string _employeeId;
    private string _password;
    private string _companyId;
    private bool _isBannerShown;
    private string _errorText;

    /// <summary>
    /// Set by InitializeAsync and read by CheckPendingMessagesAsync to detect a change of user or
    /// company, so initialization must run before the first login attempt.
    /// </summary>
    private LastLoggedInUser LastLoggedInUser;

    public LoginViewModel()
    {
        LanguageManager.SetLocale();
        // The command's can-execute check is CanExecuteLoginCommand. The credential setters and
        // the connectivity handler call NotifyCanExecuteChanged so the button state is queried
        // again.
        LoginCommand = new SafeAsyncCommand(LoginAsync, () => CanExecuteLoginCommand);
        EnvironmentSelectCommand = new RelayCommand(NavigateEnvironmentSelectAsync);
        InfoButtonCommand = new RelayCommand(ToggleInfoButtonPressed);
        ForgotButtonCommand = new RelayCommand(ToggleForgotCredentialsDialog);
        RemoveFailedLoginBannerCommand = new RelayCommand(RemoveFailedBanner);
        // Static platform event; the login command's state is re-evaluated whenever the network
        // changes.
        Microsoft.Maui.Networking.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
    }

    /// <summary>
    /// Read only in InitializeAsync, so it must be assigned before initialization to have any
    /// effect.
    /// </summary>
    public bool Param { get; set; }
    public IAsyncRelayCommand LoginCommand { get; }
    public IRelayCommand EnvironmentSelectCommand { get; }

    public IRelayCommand InfoButtonCommand { get; }

    public IRelayCommand ForgotButtonCommand { get; }
    public IRelayCommand RemoveFailedLoginBannerCommand { get; }
    public string CompanyIdString => AppStrings.CompanyId;
    public string EmployeeIdString => AppStrings.EmployeeId;
    public string PasswordString => AppStrings.Password;
    public string LoginString => AppStrings.LogIn;
    public string ForgotString => AppStrings.Forgot;
    public string ApplicationName => AppStrings.ApplicationNameMobile;
    /// <summary>
    /// Joins the localized label and the full version name with a single space between them.
    /// </summary>
    public string Version => AppStrings.Version + " " + SupportInformation.FullVersionName;
    /// <summary>
    /// The link labels and actions are matched by position: TermsOfUse opens ShowCopyrights and
    /// PrivacyPolicy opens ShowPrivacyPolicy. A new instance is built on every read.
    /// </summary>
    public LinkedText PrivacyText => new LinkedText(
        AppStrings.LoginCopyrightTextPattern,
        new[] { AppStrings.TermsOfUse, AppStrings.PrivacyPolicy },
        new[] { new Action(ShowCopyrights), new Action(ShowPrivacyPolicy) }
    );

    public string ErrorText
    {
        get => _errorText;
        set => SetProperty(ref _errorText, value);
    }

    /// <summary>
    /// Editing any credential hides the failure banner and re-checks whether login is allowed.
    /// </summary>
    public string CompanyId
    {
        get => _companyId;
        set
        {
            // The banner is removed and the command re-checked on every assignment, even when the
            // value does not change.
            SetProperty(ref _companyId, value);
            RemoveFailedBanner();
            LoginCommand.NotifyCanExecuteChanged();
        }
    }

    public string EmployeeId
    {
        get => _employeeId;
        set
        {
            SetProperty(ref _employeeId, value);
            RemoveFailedBanner();
            LoginCommand.NotifyCanExecuteChanged();
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            SetProperty(ref _password, value);
            RemoveFailedBanner();
            LoginCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// All three fields must contain non-whitespace text.
    /// </summary>
    public bool CanExecuteLoginCommand =>
        !string.IsNullOrWhiteSpace(CompanyId) &&
        !string.IsNullOrWhiteSpace(EmployeeId) &&
        !string.IsNullOrWhiteSpace(Password);

    public bool IsBannerShown
    {
        get => _isBannerShown;
        set => SetProperty(ref _isBannerShown, value);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        LastLoggedInUser = UserManager.GetLastLoggedInUser();
        // These setters clear the banner, so the logged-out banner must be set after them or it
        // would be hidden at once.
        EmployeeId = LastLoggedInUser.Username;
        CompanyId = LastLoggedInUser.CompanyId;
        if (Param)
        {
            ErrorText = AppStrings.LoggedOutMessage;
            IsBannerShown = true;
        }
    }

    /// <summary>
    /// Both legal-link actions hide the banner before opening the page in the web browser.
    /// </summary>
    private void ShowCopyrights()
    {
        RemoveFailedBanner();
        WebBrowser.OpenUrl("https://vendor.example/terms-of-use/");
    }

    private void ShowPrivacyPolicy()
    {
        RemoveFailedBanner();
        WebBrowser.OpenUrl("https://vendor.example/privacy-policy/");
    }

    private async Task LoginAsync()
    {
        RemoveFailedBanner();
        // Offline is checked first, and the password is kept because the credentials were never
        // tried.
        if (!ConnectivityStatus.IsConnected())
        {
            HandleFailedLogin(AppStrings.LoginOfflineErrorMessage, false);
            return;
        }

        // A false result means the user cancelled the pending-message warning, so login stops
        // quietly with no banner.
        var canContinue = await CheckPendingMessagesAsync();
        if (!canContinue)
        {
            return;
        }

        // The employee id is sent upper-cased; the company id and password are sent as typed.
        LoginResult result = await LoginFacade.LoginAsync(CompanyId, EmployeeId.ToUpper(), Password);

        if (result.Success)
        {
            NavigateToMainScreen();
        }
        else
        {
            // Only LookupDownloadError gets its own message. Every other failure reason shows the
            // generic cannot-identify text.
            var bannerMessage = GetBannerMessage(result.FailureReason);
            HandleFailedLogin(bannerMessage, true);
        }
    }

    private static string GetBannerMessage(LoginFailureReason failureReason)
    {
        var bannerMessage = failureReason == LoginFailureReason.LookupDownloadError
            ? AppStrings.LoginFailedLookupsBannerMessage
            : AppStrings.LoginCannotIdentifyYou;
        return bannerMessage;
    }

    private async Task<bool> CheckPendingMessagesAsync()
    {
        // Case is ignored here to match the upper-casing at login, so "abc" and "ABC" count as the
        // same user.
        var userChanged = !string.Equals(EmployeeId, LastLoggedInUser.Username, StringComparison.OrdinalIgnoreCase);

        // Compared the same case-insensitive way as the employee id. Either difference alone is
        // enough to count as a change.
        var companyChanged = !string.Equals(CompanyId, LastLoggedInUser.CompanyId, StringComparison.OrdinalIgnoreCase);

        // A warning appears only when a different user or company logs in while unsent messages
        // remain. Otherwise login proceeds.
        if (!(userChanged || companyChanged) || !PersistentClient.HasPendingMessages)
        {
            return true;
        }

        // The format placeholders take, in order, the pending count, the previous username and the
        // previous company id.
        var warningMessage = string.Format(
            AppStrings.LoginWarningMessage,
            PersistentClient.PendingMessagesCount,
            LastLoggedInUser.Username,
            LastLoggedInUser.CompanyId
        );

        // Bridges the dialog callbacks into an awaitable result. OK purges the pending messages
        // before login continues, and Cancel stops the login.
        var tcs = new TaskCompletionSource<bool>();

        // The arguments are the title, the message, the OK action, the Cancel action, and then the
        // two button labels. The OK button is labelled with the log-in title.
        Dialog.WithOkCancelButtons(
            AppStrings.LogInTitle,
            warningMessage,
            async () => 
            {
                await PersistentClient.PurgeAsync();
                tcs.SetResult(true);
            },
            () => 
            {
                tcs.SetResult(false);
                return Task.CompletedTask;
            },
            AppStrings.LogInTitle,
            AppStrings.CancelButtonTitle
        );

        // Waits until one of the dialog actions sets the result. With OK, that happens only after
        // the purge has finished.
        return await tcs.Task;
    }

    /// <summary>
    /// Clearing Password goes through its setter, which hides the banner. The banner text and flag
    /// are therefore set afterwards so the message stays visible.
    /// </summary>
    private void HandleFailedLogin(string bannerMessage, bool clearPassword)
    {
        if (clearPassword)
        {
            // The password is cleared only after a server-side rejection.
            Password = string.Empty;
        }
        ErrorText = bannerMessage;
        IsBannerShown = true;
    }

    private void NavigateEnvironmentSelectAsync()
    {
        RemoveFailedBanner();
        NavigateTo(NavigationRoutes.EnvironmentSelect);
    }

    private void ToggleInfoButtonPressed()
    {
        RemoveFailedBanner();
        // Shows the application name and the version string on separate lines, with an empty OK
        // action.
        Dialog.WithOkButton(
            AppStrings.ApplicationInfo, ApplicationName+'\n'+Version, () => { });
    }

    private void ToggleForgotCredentialsDialog()
    {
        RemoveFailedBanner();
        Dialog.WithOkButton(
            AppStrings.ForgotCredentials, AppStrings.ToResetYourUserId, () => { });
    }

    private void NavigateToMainScreen()
    {
        NavigateTo(NavigationRoutes.Main);
    }

    /// <summary>
    /// Connectivity does not feed CanExecuteLoginCommand, so this re-query only refreshes the
    /// command's state. The offline case is handled inside LoginAsync.
    /// </summary>
    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        LoginCommand.NotifyCanExecuteChanged();
    }
    
    /// <summary>
    /// Shared by the credential setters, the links, the dialogs, environment selection and login
    /// itself, so any interaction dismisses a shown banner.
    /// </summary>
    private void RemoveFailedBanner()
    {
        IsBannerShown = false;
    }
}
