/*
 * Sends work-order operations to the server for the mobile app. Reads, which are order details and
 * stored cards, go out at once through RestClient, and this class deserializes the returned JSON
 * itself. Writes, which are status changes, contact and header updates, receipts, new quotes and
 * schedule changes, are wrapped as queuable messages and handed to PersistentClient for later
 * delivery. Every URL is the RedirectUrl of the SessionInfo in SecureStore followed by an
 * endpoint, built either by the base class helpers or inline, so a session must be stored before
 * any call.
 */
using Newtonsoft.Json;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Entities.Response;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using JsonContent = Mobile.Core.JsonContent;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class WorkOrderProxy : SMBaseProxy
    {
        #region Service EndPoints

        /// <summary>
        /// The value has no trailing slash, so callers add "/…" themselves. The bare value is the
        /// target of both the detail POST and the quote PUT.
        /// </summary>
        private const string WorkOrderEndPoint = "mobile/orders"; 
        private const string UnscheduleEndpoint = "mobile/unschedule";
        private const string ScheduleEndpoint = "mobile/schedule";
        private const string StoredCardsEndpoint = "mobile/clientcc";
        #endregion

        #region Public Methods

        /// <summary>
        /// Posts the order ids as a JSON array body and deserializes the raw response content here
        /// instead of using the typed RequestAsync overload. It returns the whole Response wrapper,
        /// not just its Data.
        /// </summary>
        public async Task<Response<List<WorkOrderDetail>>> GetWorkOrderDetailAsync(List<Guid> workOrderGuids)
        {
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
            var requestUrl = $"{session.RedirectUrl}{WorkOrderEndPoint}";

            using var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, requestUrl);

            httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(workOrderGuids));

            var response = await RestClient.RequestAsync(httpRequest);

            return JsonConvert.DeserializeObject<Response<List<WorkOrderDetail>>>(response.Content);
        }

        public async Task ChangeOrderStatusAsync(Guid orderId, Guid statusId, LocationPosition location = null)
        {
            // A single UtcNow reading fills both RemoteDateTime and StatusDateTime, so the two
            // values are identical.
            var scheduleDateTime = DateTime.UtcNow;
            var orderStatusRequest = new OrdStsRequest
            {
                Id = orderId,
                StatusId = statusId,
                RemoteDateTime = scheduleDateTime,
                StatusDateTime = scheduleDateTime
            };

            // When no location is given, Lat, Long and GeoAcc are left unset.
            if (location != null)
            {
                // Coordinates are sent as strings formatted with Constants.SerializationCulture
                // rather than the current thread culture.
                orderStatusRequest.Lat = location.Latitude.ToString(Constants.SerializationCulture);
                orderStatusRequest.Long = location.Longitude.ToString(Constants.SerializationCulture);
                orderStatusRequest.GeoAcc = location.Accuracy;
            }

            // Goes through the base class queue helper, so null properties of the request are left
            // out of the body.
            await QueuePostRequest($"mobile/orders/status", orderStatusRequest);
        }

        /// <summary>
        /// This request is used to update a contact on a work order and save it to db
        /// </summary>
        /// <param name="orderContact"></param>
        public async Task UpsertOrderContactAsync(OrderContact orderContact)
        {
            // The contact's own Id forms the path, and the whole contact is the body.
            await QueuePutRequest($@"{WorkOrderEndPoint}/contact/{orderContact.Id}", orderContact); 
        }
        
        public async Task UpdateOrderSummaryAsync(UpdateOrderSummary updateOrderSummary)
        {
            await QueuePutRequest($@"{WorkOrderEndPoint}/header/{updateOrderSummary.Id}", updateOrderSummary); 
        }


        public async Task SendReceipt(Guid orderId, string[] receivers)
        {
            // The anonymous object serializes with the property names orderId and receivers
            // exactly as written.
            var outParams = new { orderId, receivers };
            await QueuePostRequest($@"mobile/orders/email-receipt", outParams);
        }

        /// <summary>
        /// This request is used to create a work order quote along with its contents on the server
        /// </summary>
        /// <param name="entity"></param>
        public async Task CreateOrderQuote(WorkOrder entity)
        {
            var address = entity.Address;

            // Flattens the WorkOrder into a WorkOrderDetail. Address and order fields are copied
            // onto the header, and the child collections pass through unchanged. Amount comes from
            // GetSubTotal(), while SubTotal copies the stored property. Forms is sent as
            // OrderForms.
            var newQuote = new WorkOrderDetail
            {
                Header = new OrderHeader
                {
                    Id = entity.Id,
                    Type = entity.Type,
                    Company = entity.Company,
                    Address1 = address.Address1,
                    Address2 = address.Address2,
                    Address3 = address.Address3,
                    Phone1 = entity.PhoneNumber,
                    City = address.City,
                    State = address.State,
                    Zip = address.Zip,
                    Status = entity.Status,
                    StatusId = entity.StatusId,
                    WorkType = entity.WorkTypeId,
                    WorkTypeDesc = entity.WorkTypeDesc,
                    DeptId = entity.DeptId,
                    DeptDesc = entity.DeptDesc,
                    Contact = entity.Contact,
                    Request = entity.Request,
                    Amount = entity.GetSubTotal(),
                    Tax = entity.Tax,
                    Freight = entity.Freight,
                    SubTotal = entity.SubTotal,
                    TaxCodePercent = entity.TaxCodePercent,
                    TaxCode2Percent = entity.TaxCode2Percent,
                    TaxCode3Percent = entity.TaxCode3Percent,
                    TaxCode4Percent = entity.TaxCode4Percent,
                    Taxable = entity.Taxable,
                    TermsId = entity.TermsId,
                    RefOrder = entity.RefOrder,
                    DatetimeIn = entity.CreatedDate
                },
                Details = entity.Details,
                OrderContacts = entity.OrderContacts,
                Systems = entity.Systems,
                Payments = entity.Payments,
                Signatures = entity.Signatures,
                Notes = entity.Notes,
                Client = entity.Client,
                Documents = entity.Documents,
                Schedules = entity.Schedules,
                OrderForms = entity.Forms
            };
            // A Job is attached only when JobId has a value, pairing that id with JobNumber.
            if(entity.JobId.HasValue)
                newQuote.Header.Job = new Job() { Id = entity.JobId.Value, JobId = entity.JobNumber };

            // The quote is a PUT to the bare orders endpoint, unlike contact and header updates,
            // which add a sub-path and an id.
            await QueuePutRequest($@"{WorkOrderEndPoint}", newQuote);
        }

        public async Task ClearOrderSchedules(Guid[] scheduleIds)
        {
            // The session is read once and reused for every schedule id.
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
            // Each id becomes its own body-less DELETE to unschedule/{id}. All enqueues start
            // together, and the method finishes when every one has completed. An empty array
            // queues nothing.
            await Task.WhenAll(scheduleIds.Select(el =>
            {
                var requestUrl = $"{session.RedirectUrl}{UnscheduleEndpoint}/{el}";

                return PersistentClient.QueueRequestAsync(
                    new global::Mobile.Core.DL.QueuableHttpMessage(requestUrl, HttpMethod.Delete));
            }));
        }

        public async Task AddOrderQuoteSchedules(Guid orderId, Schedule schedule)
        {
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
            var requestUrl = $"{session.RedirectUrl}{ScheduleEndpoint}";
            // The body is built by hand rather than through QueuePostRequest. The start time uses
            // the round-trip "O" format, and the duration uses invariant culture, so the text does
            // not depend on device settings.
            var scheduleBody = new
            {
                schedule.Id,
                StTime = schedule.StartTime.ToString("O"),
                schedule.EmployeeId,
                WoId = orderId.ToString(),
                Dur = schedule.Duration.ToString(CultureInfo.InvariantCulture)
            };

            var req = new global::Mobile.Core.DL.QueuableHttpMessage(requestUrl, HttpMethod.Post);
            // Null properties are dropped from the JSON, matching the base class BuildRequest.
            req.Body = JsonConvert.SerializeObject(scheduleBody,new JsonSerializerSettings() {NullValueHandling = NullValueHandling.Ignore});
            await PersistentClient.QueueRequestAsync(req);
        }

        public async Task<StoredCard[]> GetOrderStoredCards(Guid clientId)
        {
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
            var requestUrl = $"{session.RedirectUrl}{StoredCardsEndpoint}/{clientId}";

            using var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, requestUrl);

            var response = await RestClient.RequestAsync(httpRequest);

            // The raw content is deserialized here. If that yields no wrapper, the
            // null-conditional returns null instead of throwing.
            return JsonConvert.DeserializeObject<Response<StoredCard[]>>(response.Content)?.Data;
        }

        #endregion
    }
}
