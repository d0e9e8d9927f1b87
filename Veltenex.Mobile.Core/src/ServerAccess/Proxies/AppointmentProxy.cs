/*
 * Reads and edits appointments through the "mobile/appointments" endpoint. Detail lookups are
 * posted at once and their response body is deserialized. Each of the three update methods builds
 * an UpdateAppointment holding the Id and only the fields it changes, then passes it to
 * QueuePutRequest on the same endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Mobile.Core;

using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Inputs;


namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class AppointmentProxy : SMBaseProxy
    {
        private const string AppointmentEndPoint = "mobile/appointments";

        public async Task<Entities.Response.Response<List<ApppointmentDetail>>> GetAppointmentsDetailAsync(List<Guid> appointmentGuids)
        {
            string url = this.BuildRequestUri(AppointmentEndPoint);

            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // The body is the bare JSON array of GUIDs; an empty list is sent as [].
                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(appointmentGuids));
                var response = await this.RestClient.RequestAsync(httpRequest);
                // The raw response string is deserialized here rather than through a typed
                // RestClient call. A body that does not fit this envelope therefore fails inside
                // JsonConvert.
                return JsonConvert.DeserializeObject<Entities.Response.Response<List<ApppointmentDetail>>>(response.Content);
            }
        }

        public async Task UpdateNoteAsync(Guid apptGuid, string note)
        {
            // Only Id and Note are set, so the other UpdateAppointment properties stay at their
            // defaults in this payload.
            var updateAppointment = new UpdateAppointment
            {
                Id = apptGuid,
                Note = note
            };

            await this.QueuePutRequest(AppointmentEndPoint, updateAppointment);
        }

        public async Task UpdateAppointmentAsync(Guid id, string newTypeCode, string contact, string phone)
        {
            // The newTypeCode argument is sent as ActivityCode.
            var updateAppointment = new UpdateAppointment
            {
                Id = id,
                ActivityCode = newTypeCode,
                Contact = contact,
                Phone = phone
            };

            await this.QueuePutRequest(AppointmentEndPoint, updateAppointment);
        }

        public async Task UpdateAppointmentStatusAsync(Guid id, string status)
        {
            var updateAppointment = new UpdateAppointment
            {
                Id = id,
                Status = status
            };

            await this.QueuePutRequest(AppointmentEndPoint, updateAppointment);
        }
    }
}
