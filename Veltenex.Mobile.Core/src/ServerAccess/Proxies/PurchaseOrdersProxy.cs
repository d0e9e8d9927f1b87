/*
 * Reads and writes purchase orders. Date-range lists and single orders come through the base
 * class's GetResponse, saves and deletions go to the queue helpers, and photos are handed to
 * PersistentClient as a QueuableHttpMessage. An edit is sent only in the parts that hold changes.
 */
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.Utils;
using System.Net.Http;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies;

public class PurchaseOrdersProxy : SMBaseProxy
{
    /// <summary>
    /// The list result splits orders into those scheduled in the range and those added by the
    /// employee; both are required members.
    /// </summary>
    public class PurchaseOrderResponse
    {
        required public PurchaseOrderData[] Scheduled { get; set; }
        required public PurchaseOrderData[] AddedByEmployee { get; set; }
    }

    private const string PurchaseOrdersEndpoint = "PurchaseOrders";
    private const string PurchaseOrderDeleteDetailsEndpoint = "PurchaseOrders/Details";
    private const string PurchaseOrderDocumentsEndpoint = "Documents/PurchaseOrder";

    public async Task<PurchaseOrderResponse> GetPurchaseOrdersAsync(DateTimeRange schedDatesUtc)
    {
        // Start and end are written with Constants.SqlDateTimeFormat into the startDate and
        // endDate query parameters.
        var route = $"{PurchaseOrdersEndpoint}?startDate={schedDatesUtc.Start.ToString(Constants.SqlDateTimeFormat)}&endDate={schedDatesUtc.End.ToString(Constants.SqlDateTimeFormat)}";
        return (await GetResponse<Response<PurchaseOrderResponse>>(route)).Data;
    }

    public async Task<PurchaseOrderData?> GetPurchaseOrderDetailsAsync(Guid guid)
    {
        // The server answers with an array; the first entry is returned, and an empty array gives
        // null.
        return (await GetResponse<Response<PurchaseOrderData[]>>($"{PurchaseOrdersEndpoint}/{guid}")).Data.FirstOrDefault();
    }

    public async Task SaveUpdatedPurchaseOrder(EditPurchaseOrderParameter poData, Guid[] deleteItemIds)
    {
        var po = poData.PoHdr;

        // The PUT goes out only if there are detail rows or any of Status, DeptId, Request or
        // ShiptoWh is set; with no details, all four null and two ids to delete, only the DELETE
        // is sent, its body being the id array.
        if (poData.PoDets.Length > 0 || po.Status != null || po.DeptId != null || po.Request != null || po.ShiptoWh != null)
        {
            await QueuePutRequest(PurchaseOrdersEndpoint, poData);
        }

        if (deleteItemIds.Length > 0)
        {
            await QueueDeleteRequest($"{PurchaseOrderDeleteDetailsEndpoint}/{poData.PoHdr.Id}", deleteItemIds);
        }
    }

    public async Task SaveNewPurchaseOrder(CreatePurchaseOrderParameter newPoData)
    {
        // New orders use PUT on the same path as updates.
        await QueuePutRequest(PurchaseOrdersEndpoint, newPoData);
    }

    public async Task SavePhoto(Guid orderId, string photoName, byte[] photoData)
    {
        var headerList = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("id", orderId.ToString())
        };

        // global:: is needed because inside this namespace Mobile would resolve to
        // Veltenex.Mobile. The order id rides in an id header and the photo bytes are the payload.
        var request = new global::Mobile.Core.DL.QueuableHttpMessage(
            BuildRequestUri(PurchaseOrderDocumentsEndpoint), HttpMethod.Put, null, null, headerList, photoData, photoName);

        await PersistentClient.QueueRequestAsync(request);
    }
}
