/*
 * One page of service history records with its index and the total record count.
 */
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Entities.Response
{
    public class ServiceHistoryRecordPage
    {
        [JsonProperty("orderServiceHistory")]
        public ServiceHistoryRecord[] Records { get; set; }

        public int Index { get; set; }

        public int TotalCount { get; set; }
    }
}
