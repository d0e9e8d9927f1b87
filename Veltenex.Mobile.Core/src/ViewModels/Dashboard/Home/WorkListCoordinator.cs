using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Veltenex.Mobile.Core.Managers.Dashboard;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// Coordinates the work orders list and appointments list.
/// It refreshes the dashboard for the selected date and then updates
/// all registered sub pages.
/// </summary>
[SuppressMessage(
    "ReSharper",
    "ClassNeverInstantiated.Global",
    Justification = "Instantiated via TinyIoC")]
public class WorkListCoordinator
{
	private readonly ConcurrentDictionary<Type, IHomeSubPage> Subpages = new();

	/// <summary>
	/// Gets or sets the <see cref="IDashBoardManager"/> injected.
	/// </summary>
	[Inject]
	public IDashBoardManager DashBoardManager { get; set; } = null!;

	/// <summary>
	/// Initializes a new instance of the <see cref="WorkListCoordinator"/>.
	/// </summary>
	public WorkListCoordinator()
    {
        // BuildUp is called to resolve dependencies
        // as WorkListCoordinator may have been created before the container initialization
        TinyIoCContainer.Current.BuildUp(this);
    }

    /// <summary>
    /// Refreshes the dashboard and updates all child lists.
    /// </summary>
    /// <param name="selectedDateLocal">Selected date.</param>
    public async Task Refresh(DateTime selectedDateLocal)
    {
        var range = DateTimeRange.Create(selectedDateLocal);

        // Today uses GetOrDownloadDashBoardAsync, while any other date always uses
        // DownloadDashBoardAsync. The day is compared against the device's local date.
        if (selectedDateLocal.Date == DateTime.Now.Date)
        {
            await DashBoardManager.GetOrDownloadDashBoardAsync(range);
        }
        else
        {
            await DashBoardManager.DownloadDashBoardAsync(range);
        }

        // Sub pages update concurrently, and only after the dashboard call finishes. With none
        // registered this completes at once.
        await Task.WhenAll(Subpages.Select(el => el.Value.Update()));
    }

	/// <summary>
	/// Adds a page which reacts to distribution.
	/// </summary>
	/// <param name="subPage">Subpage intance.</param>
	public void AddPage(IHomeSubPage subPage)
    {
        // Keyed by runtime type, so there is at most one sub page per type. TryAdd keeps the first
        // instance and ignores later ones.
        Subpages.TryAdd(subPage.GetType(), subPage);
    }

	/// <summary>
	/// Removes all subpages.
	/// </summary>
	public void ClearPages() => Subpages.Clear();
}
