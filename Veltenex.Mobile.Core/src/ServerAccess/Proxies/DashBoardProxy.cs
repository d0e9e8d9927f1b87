/*
 * Fetches the worklist for a UTC date range. DashBoardWrapper is the shape of the payload, and it
 * can merge scheduled and unscheduled orders into one list on demand.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Newtonsoft.Json;

using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Utils;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class DashBoardProxy : SMBaseProxy
    {
        private const string WorkListEndPoint = "mobile/schedules/v2/worklist";
        
        public DashBoardProxy()
        {
        }

        public async Task<RestResponse<Entities.Response.Response<DashBoardWrapper>>> GetDashBoardAsync(
            DateTimeRange schedDatesUtc)
        {
            // Both range bounds are formatted with Constants.SqlDateTimeFormat. The whole
            // RestResponse is returned, so callers can check the status as well as the data.
            string endPoint = $"{WorkListEndPoint}?startDate={schedDatesUtc.Start.ToString(Constants.SqlDateTimeFormat)}&endDate={schedDatesUtc.End.ToString(Constants.SqlDateTimeFormat)}";
            string url = BuildRequestUri(endPoint);
            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url))
            {
                return await RestClient.RequestAsync<Entities.Response.Response<DashBoardWrapper>>(httpRequest);
            }
        }

        /// <summary>
        /// Payload inside the response envelope; any of its lists may be null if the server leaves
        /// them out.
        /// </summary>
        public class DashBoardWrapper
        {
            public List<WorkOrder> Orders { get; set; }
            public List<Appointment> Appointments { get; set; }
            
            public List<WorkOrder> UnscheduledOrders { get; set; }

            /// <summary>
            /// Returns a new list with scheduled orders first, then unscheduled ones, skipping null
            /// lists, so the result is never null. For example, 2 Orders and 1 UnscheduledOrder
            /// give 3 entries, and no duplicates are removed.
            /// </summary>
            public List<WorkOrder> GetAllOrders()
            {
                var allOrders = new List<WorkOrder>();
                if (Orders != null)
                {
                    allOrders.AddRange(Orders);
                }
                if (UnscheduledOrders != null)
                {
                    allOrders.AddRange(UnscheduledOrders);
                }
                return allOrders;
            }

        }
    }
}
