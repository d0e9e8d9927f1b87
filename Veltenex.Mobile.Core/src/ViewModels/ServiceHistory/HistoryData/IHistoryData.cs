/*
 * Contract for a source of service history records that loads items in batches and reports the
 * loaded records, completeness, emptiness and a counter string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.HistoryData;

public interface IHistoryData
{
    Task Init();

    IEnumerable<ServiceHistoryRecord> GetRecords();
    bool HasAllRecords();
    bool IsEmpty();

    string GetRecordsCounter();

    Task<OptionalResult<IEnumerable<ServiceHistoryRecord>>> LoadMoreItems();
}
