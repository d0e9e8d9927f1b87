/*
 * Dashboard for a UTC schedule range: use or download it, force a download, or process schedule
 * changes.
 */
using Veltenex.Mobile.Core.Utils;

namespace Veltenex.Mobile.Core.Managers.Dashboard;

public interface IDashBoardManager
{
    Task GetOrDownloadDashBoardAsync(DateTimeRange schedDatesUtc);
    Task DownloadDashBoardAsync(DateTimeRange schedDatesUtc);
    Task ProcessDashBoardScheduleChangeAsync(DateTimeRange schedDatesUtc);
}
