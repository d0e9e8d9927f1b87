using SQLiteNetExtensions.Attributes;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.WorkOrder;

/// <summary>
/// The service-history pages loaded so far for one client; the records are kept as text in RecordsBlobbed.
/// </summary>
public class ServiceHistoryRecordsCache : VeltenexBusinessEntityBase
{
    public Guid ClientId { get; set; }

    public int TotalCount { get; set; }

    [TextBlob(nameof(RecordsBlobbed))]
    public List<ServiceHistoryRecord> Records { get; set; }

    public string RecordsBlobbed { get; set; }
}
