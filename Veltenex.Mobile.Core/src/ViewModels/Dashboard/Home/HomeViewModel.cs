using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.Preferences.Messages;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// ViewModel that holds a list of pendings and all orders separated by subtitle.
/// </summary>
public class HomeViewModel : SMBasePageViewModel
{
    private int appointmentsCount;
    private string currentDateStringLocalTime;

	private HomeLayoutType layoutType;

	/// <summary>
	/// Gets or sets the <see cref="IMobilePreferencesManager"/>
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public IMobilePreferencesManager MobilePreferencesManager { get; set; } = null!;

	/// <summary>
	/// Gets or sets the <see cref="RunWithConnectivityVeltenex"/> instance
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public RunWithConnectivityVeltenex RunWithConnectivity { get; set; } = null!;

	/// <summary>
	/// Gets or sets the <see cref="IAppointmentManager"/>
	/// injected via TinyIoC.
	/// </summary>
	[Inject]
	public IAppointmentManager AppointmentManager { get; set; } = null!;

	/// <summary>
	/// Gets or sets the <see cref="WorkListCoordinator"/>.
	/// Injected via TinyIoC.
	/// </summary>
	[Inject]
	public WorkListCoordinator WorkListCoordinator { get; set; } = null!;

	/// <summary>
	/// Gets formatted current date local time.
	/// </summary>
	public string CurrentDateStringLocalTime
    {
        get => this.currentDateStringLocalTime;
        set => SetProperty(ref this.currentDateStringLocalTime, value);
    }

    /// <summary>
    /// Gets the appointments count. Used in badge on FlyOutPages.
    /// </summary>
    public int AppointmentsCount
    {
        get => this.appointmentsCount;
        set => SetProperty(ref this.appointmentsCount, value);
	}

	/// <summary>
	/// Gets or sets the selected day.
	/// </summary>
	public DateTime CurrentDateLocal { get; set; }

	/// <summary>
	/// Command executed when <see cref="CurrentDateLocal"/> was changed from XAML's calendar.
	/// </summary>
	public IRelayCommand ChangeDateCommand { get; }

	/// <summary>
	/// Gets the Select date text.
	/// </summary>
	public string SelectDateText => AppStrings.SelectDateText;

    /// <summary>
    /// Gets the Pending tab title.
    /// </summary>
    public string PendingTabTitle => AppStrings.MyWork;

    /// <summary>
    /// Gets the appointments tab title.
    /// </summary>
    public string AppointmentsTabTitle => AppStrings.Appointments;

	/// <summary>
	/// Gets the <see cref="HomeLayoutType"/> for display.
	/// Updated from the related message.
	/// </summary>
	public HomeLayoutType LayoutType
	{
		get => layoutType;
		private set
		{
			if (SetProperty(ref layoutType, value))
			{
				// Refreshes only when the layout actually changes. The task is started rather than
				// awaited because a setter cannot await.
				WorkListCoordinator.Refresh(CurrentDateLocal).RunAsync();
			}
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="HomeViewModel"/> class.
	/// </summary>
	public HomeViewModel()
    {
		// Writing the field skips the setter, so construction does not trigger a refresh.
		layoutType = MobilePreferencesManager.HomeLayoutType;

		ChangeDateCommand = new AsyncRelayCommand<DateTime>(ChangeDateAsync);

		BusManager.Subscribe<HomeLayoutUpdatedMessage>(this, m =>
		{
			LayoutType = m.NewLayoutType;
		});

		BusManager.Subscribe<CurrentDateUpdatedMessage>(this, TryUpdateWorkList);
    }

	private void TryUpdateWorkList(CurrentDateUpdatedMessage message)
	{
		// Manual updates are left to their sender. ChangeDateAsync publishes and then refreshes
		// itself, so refreshing here would repeat the work.
		if (message.IsManualUpdate)
		{
			return;
		}

		// The date is reloaded from preferences first so the refresh targets the new day.
		InitializeCurrentDate();
		RefreshDataWithGifLoadingAnimation();
	}

	/// <inheritdoc/>
	[SuppressMessage("ReSharper", "UnusedMemberHierarchy.Global")]
	public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

		// Update the date before the first update
		InitializeCurrentDate();

		RefreshDataWithGifLoadingAnimation();
    }

	private void RefreshDataWithGifLoadingAnimation()
	{
		RunWithConnectivity.RunWithGifLoadingAnimation(RefreshAsync).RunAsync();
	}

	private async Task ChangeDateAsync(DateTime selectedDate)
	{
		//Suppose always local.
		var selectedDateLocal = DateTime.SpecifyKind(selectedDate, DateTimeKind.Local);

		if (selectedDateLocal.Date == CurrentDateLocal)
		{
			return;
		}

		await RunWithConnectivity.RunWithGifLoadingAnimation(async() =>
		{
			// Persist before InitializeCurrentDate, which reads the date back from preferences.
			// Reversing them would refresh the old day.
			MobilePreferencesManager.SelectedDateLocal = selectedDateLocal;

			BusManager.Publish(new CurrentDateUpdatedMessage(true, this));

			InitializeCurrentDate();

			await RefreshAsync();
		});
	}

	private async Task RefreshAsync()
	{
		// The badge count is queried separately from the work list. It therefore counts every
		// appointment of the day, whatever the layout, availability or trimming.
		await WorkListCoordinator.Refresh(CurrentDateLocal);
		await UpdateAppointmentsCount(CurrentDateLocal);
	}

	private async Task UpdateAppointmentsCount(DateTime filterDateLocal)
	{
		var appointments =
			await AppointmentManager.GetAppointmentsByDateAsync(
				DateTimeRange.Create(filterDateLocal));
        AppointmentsCount = appointments.Count();
    }

	private void InitializeCurrentDate()
	{
		this.CurrentDateLocal = MobilePreferencesManager.SelectedDateLocal;
		this.CurrentDateStringLocalTime =
			CurrentDateLocal.ToString(Constants.DateFormat);
	}

	/// <inheritdoc/>
	protected override void Dispose(bool isDisposing)
	{
		base.Dispose(isDisposing);
		// Empties the coordinator's registry so it stops updating sub pages once this view model
		// is disposed.
		WorkListCoordinator.ClearPages();
	}
}
