/*
 * Base page view model for a header with a title, an optional status and a kebab menu. Subclasses
 * supply the menu and status-change actions and the rule that enables the status command. The
 * status setter also raises notices for the derived HasStatus and StatusButtonTitle, so bound
 * views update together. The dialog services are set by property injection.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Mobile.Core.Utilities.RadioButtonDialog;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public abstract class BaseHeaderViewModel : SMBasePageViewModel
{
    private string? status;

    [Inject]
    public IActionSheetService ModalActionSheetService { get; set; } = default!;

    [Inject]
    public IRadioButtonDialog RadioButtonDialog { get; set; } = default!;

    public BaseHeaderViewModel()
    {
        ShowKebabMenuCommand = new SafeAsyncCommand(ShowKebabMenuAsync);
        // CanChangeStatus serves as the command's can-execute check.
        ChangeStatusCommand = new SafeAsyncCommand(ChangeStatusAsync, CanChangeStatus);
    }

    public IAsyncRelayCommand ShowKebabMenuCommand { get; }

    public IAsyncRelayCommand ChangeStatusCommand { get; }

    public string Title { get; protected set; } = default!;

    public bool HasStatus => !Status.IsEmpty();

    public string? Status
    {
        get => status;
        protected set
        {
            SetProperty(ref status, value);
            OnPropertyChanged(nameof(HasStatus));
            OnPropertyChanged(nameof(StatusButtonTitle));
        }
    }

    /// <summary>
    /// When there is no status, the localized set-status prompt is shown instead.
    /// </summary>
    public string StatusButtonTitle => HasStatus ? Status! : AppStrings.SetStatus;

    protected abstract Task ShowKebabMenuAsync();

    protected abstract Task ChangeStatusAsync();

    protected abstract bool CanChangeStatus();
}
