/*
 * Handles order line items: catalog search, price calculation, warehouse inventory lookup, and
 * replacing or removing an order's detail rows, along with the DTOs a search returns. Reads POST a
 * small anonymous JSON body straight through RestClient and unwrap two layers, the RestResponse's
 * Data and then the server Response's Data. Changes to order details go through the base class's
 * queue helpers instead of being sent at once.
 */
using Mobile.Core;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.Entities.Response.Warehouse;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class ItemsProxy : SMBaseProxy
    {
        private const string ItemsEndPoint = "mobile/orders/detail";
        private const string SearchEndPoint = "mobile/items";
        private const string PricebookEndPoint = "Pricebook/ItemPriceCalculation";
        private const string InventoryEndPoint = "mobile/inventory";

        /// <summary>
        /// Deletes mobile/orders/detail/{itemId}, where the id is a detail row;
        /// UpdateDetailItemAsync uses the same path with an order id instead.
        /// </summary>
        public async Task RemoveItemAsync(Guid itemId)
        {
            await QueueDeleteRequest($"{ItemsEndPoint}/{itemId}");
        }

        public async Task<SearchResponse[]> SearchAsync(string searchField, string searchStr, string primaryCategory, string subCategory, string manufacturer, string itemType)
        {
            var uri = BuildRequestUri(SearchEndPoint);
            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
            // JSON property names come from the parameter names, and NullValueHandling.Ignore
            // drops any argument passed as null, so a null manufacturer leaves that key out of the
            // body rather than sending it as null.
            httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(new
            {
                searchField,
                searchStr,
                primaryCategory,
                subCategory,
                manufacturer,
                itemType
            }, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            }));

            var itemsResponse = await RestClient.RequestAsync<Response<SearchResponse[]>>(httpRequest);

            return itemsResponse.Data.Data;
        }

        /// <summary>
        /// The whole array of details for the order goes in one PUT body.
        /// </summary>
        public async Task UpdateDetailItemAsync(Guid orderId, Detail[] details)
        {
            await QueuePutRequest($"{ItemsEndPoint}/{orderId}", details);
        }

        /// <summary>
        /// Posts item number, quantity and order id to the pricebook calculation and returns the
        /// single decimal the server computes.
        /// </summary>
        public async Task<decimal> UpdatePricingAsync(string orderId, string itemNo, int quantity)
        {
            var uri = BuildRequestUri(PricebookEndPoint);
            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
            httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(new
            {
                itemNo,
                quantity,
                orderId
            }, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            }));

            var taxResponse = await RestClient.RequestAsync<Response<decimal>>(httpRequest);

            return taxResponse.Data.Data;
        }

        public async Task<WarehouseInventory[]> GetWarehouseInventoryAsync(string itemNo)
        {
            var uri = BuildRequestUri(InventoryEndPoint);
            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, uri);
            // Serialized without NullValueHandling.Ignore, so a null itemNo is sent as an explicit
            // null.
            httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(new
            {
                itemNo
            }));

            var taxResponse = await RestClient.RequestAsync<Response<WarehouseInventory[]>>(httpRequest);

            return taxResponse.Data.Data;
        }
    }

    /// <summary>
    /// One catalog item from SearchAsync, with its price columns, any component items in ChildItems
    /// and per-vendor costs in VendPrcs.
    /// </summary>
    public class SearchResponse
    {
        public Guid Id { get; set; }
        public string ItemNo { get; set; }
        public string Desc { get; set; }
        public string Type { get; set; }

        public decimal Retail { get; set; }
        public decimal Cost { get; set; }
        public decimal MinordQty { get; set; }
        public decimal FrlPrcsa { get; set; }
        public decimal FrlPrcsaa { get; set; }
        public decimal FrlPrcpr { get; set; }
        public decimal FrlPrcad { get; set; }
        public decimal FrlPrcot { get; set; }
        public decimal FrlPrcota { get; set; }

        public string PriceOp { get; set; }

        public List<SearchRepsonseComponents> ChildItems { get; set; }
        public VendorPriceBookEntry[] VendPrcs { get; set; }
    }

    /// <summary>
    /// One vendor's cost for an item, identified by both VendorId and VendorGuid, with VitemNo
    /// alongside the shared ItemNo.
    /// </summary>
    public class VendorPriceBookEntry
    {
        public string VendorId { get; set; }
        public Guid VendorGuid { get; set; }
        public string ItemNo { get; set; }
        public string VitemNo { get; set; }
        public decimal Cost { get; set; }
    }

    /// <summary>
    /// One component of a search result, pairing its item number, quantity, unit and flags with the
    /// component's item fields in CItem.
    /// </summary>
    public class SearchRepsonseComponents
    {
        public string CItemNo { get; set; }
        public decimal Qty { get; set; }
        public string Uom { get; set; }
        public string SeqNo { get; set; }
        public string PriceOvrd { get; set; }
        public string Default { get; set; }
        public string Phase { get; set; }

        public SearchRepsonseComponentCItem CItem { get; set; }
    }


    /// <summary>
    /// Item fields for a component; it repeats SearchResponse's price fields but has no Id, Cost,
    /// PriceOp or nested lists.
    /// </summary>
    public class SearchRepsonseComponentCItem
    {
        public string ItemNo { get; set; }
        public string Desc { get; set; }
        public string Type { get; set; }

        public decimal Retail { get; set; }
        public decimal MinordQty { get; set; }
        public decimal FrlPrcsa { get; set; }
        public decimal FrlPrcsaa { get; set; }
        public decimal FrlPrcpr { get; set; }
        public decimal FrlPrcad { get; set; }
        public decimal FrlPrcot { get; set; }
        public decimal FrlPrcota { get; set; }
    }
}
