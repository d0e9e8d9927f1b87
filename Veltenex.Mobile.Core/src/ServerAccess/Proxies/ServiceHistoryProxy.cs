/*
 * Fetches one page of a client's service history. LoadServiceHistoryPage turns an optional filter
 * into a FetchHistoryRecordsParameter body, posts it to mobile/history/{clientId} with a 30-second
 * timeout, and stamps the requested start index on the page it returns.
 */
using Mobile.Core;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies;

/// <summary>
/// Request body for the history endpoint; SameContract, SameSystems and SameEmployee carry their
/// flags as 1 or 0.
/// </summary>
public class FetchHistoryRecordsParameter
{
    public string OrderId { get; set; }
    public string DeptId { get; set; }
    public string WorkTypeId { get; set; }
    public string StatusId { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public string DocType { get; set; }
    public int SameContract { get; set; }
    public int SameSystems { get; set; }
    public int SameEmployee { get; set; }
    public int RowsOnPage { get; set; }
    public int Index { get; set; }
    public string SortOrder { get; set; }
}

public class ServiceHistoryProxy : SMBaseProxy
{
    private const string HistoryEndpoint = "mobile/history/";
    public async Task<ServiceHistoryRecordPage> LoadServiceHistoryPage(Guid clientId, int startIndex, string sortOrder = "DESC", ServiceHistoryFilter filter = null)
    {
        var uri = BuildRequestUri(HistoryEndpoint + clientId);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
        // Without a filter only Index and SortOrder are set, so string ids and dates serialize as
        // null and flags as 0; with a filter every field except RowsOnPage is copied.
        var p = filter == null ? new FetchHistoryRecordsParameter()
        {
            Index= startIndex,
            SortOrder= sortOrder

        } : new FetchHistoryRecordsParameter()
        {
            Index= startIndex,
            OrderId= filter.OrderId,
            DeptId= filter.DeptId,
            WorkTypeId= filter.WorkTypeId,
            StatusId= filter.StatusId,
            FromDate= filter.FromDate,
            ToDate= filter.ToDate,
            DocType= filter.DocType,
            SameContract= ToIntValue(filter.SameContract),
            SameSystems = ToIntValue(filter.SameSystems),
            SameEmployee = ToIntValue(filter.SameEmployee),
            SortOrder = sortOrder
        };

        httpRequest.Content = new JsonContent(Newtonsoft.Json.JsonConvert.SerializeObject(p));
        var historyResponse = await RestClient.RequestAsync<Response<ServiceHistoryRecordPage>>(httpRequest, TimeSpan.FromSeconds(30));
        var result = historyResponse.Data.Data;
        // Overwrites whatever Index the server sent with the requested start, so a call with
        // startIndex 40 returns a page whose Index is 40.
        result.Index = startIndex;

        return result;
    }

    private static int ToIntValue(bool v) => v ? 1 : 0;
}
