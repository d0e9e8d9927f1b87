/*
 * Hosts the dashboard tabs and a hidden gesture: five taps, each within one second of the last,
 * open a numeric password prompt for sending debug files. DebugManager checks the entered text. A
 * valid entry starts the upload and shows a toast for the outcome. An invalid entry shows a
 * dialog, unless it is one of two codes that show configuration details in a toast instead.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Services.Permissions;
using Veltenex.Mobile.Core.Managers.SmDebug;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.Resources;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class DashboardViewModel : SMBasePageViewModel
{
    private ClickStreakMachine clickStreakMachine;

    // Manager
    [Inject]
    public ISMPermissionService SMPermissionService { get; set; }
    [Inject]
    public DebugManager DebugManager { get; set; }
    
    [Inject]
    public IToast Toast { get; set; }
    
    [Inject]
    public IDialog Dialog { get; set; }

    [Inject]
    public IConfiguration Configuration { get; set; }

    private string InputPassword { get; set; }

    public DashboardViewModel()
    {
        TriggerClicksCountCalculationCommand = new RelayCommand(TriggerClicksCountCalculation);
        clickStreakMachine = new ClickStreakMachine(5, TimeSpan.FromMilliseconds(1000), SendDebugFiles);
    }

    public string HomeTabItemTitle => AppStrings.Home;
    public string PurchaseOrdersTabItemTitle => AppStrings.PurchaseOrders;
    
    public IRelayCommand TriggerClicksCountCalculationCommand { get; }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        SMPermissionService.ShowNotificationPermissionWarningIfNeeded();
    }

    private void TriggerClicksCountCalculation()
    {
        clickStreakMachine.TriggerClick();
    }

    private void SendDebugFiles()
    {
        Dialog.WithNumbersInput(AppStrings.SendMobileLogsTitle,
                                AppStrings.SendMobileLogsMessage,
                                string.Empty,
                                8,
                                passw =>
                                {
                                    // The validator also records the raw input, so
                                    // ShowValidationError, which receives no argument, can inspect
                                    // what was typed.
                                    var validatedPassw = DebugManager.ValidatePassword(passw);

                                    InputPassword = passw;


                                    return validatedPassw;
                                },
                                Send,
                                ShowValidationError);
    }

    private void Send()
    {
        // A failed result and an exception both end in the same generic toast; only success shows
        // the sent message.
        DebugManager
            .SendDebugFiles()
            .RunAsync(
                onSuccess: () => { Toast.ShowToast(AppStrings.SendMobileLogsSentMessage); },
                onFailed : ShowSendingError,
                onException: ShowSendingError);
    }

    private void ShowSendingError()
    {
        Toast.ShowToast(AppStrings.SomethingWrong);
    }

    private void ShowValidationError()
    {
        // Inputs 0001 and 0002 show a long dark toast naming production or test with
        // Configuration.FTNIBaseUrl, and they skip the cannot-send dialog.
        if (InputPassword is "0001" or "0002")
        {
            Toast.ShowToast($"FTNI {(InputPassword == "0001" ? "production" : "test")} enabled. {Configuration.FTNIBaseUrl}", duration: CoreToastLength.Long, CoreToastTheme.Dark);
            return;
        }


        // Any other rejected input gets an OK-only dialog whose callback does nothing.
        Dialog.WithOkButton(AppStrings.SendMobileLogsTitle,
                            AppStrings.SendMobileLogsCantSendMessage,
                            () => { });
    }
}
