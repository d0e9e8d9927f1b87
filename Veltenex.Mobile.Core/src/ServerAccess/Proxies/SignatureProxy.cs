/*
 * Loads a stored signature image as raw bytes and uploads new ones. An upload turns the drawn
 * points into text lines and queues them, with the signature's metadata, as a PUT against the
 * order.
 */
using System.Drawing;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class SignatureProxy : SMBaseProxy
    {
        private const string DocumentLoadEndPoint = "mobile/orders/signature/";

        public async Task<byte[]> LoadSignature(Guid signatureId)
        {
            var uri = BuildRequestUri($"{DocumentLoadEndPoint}{signatureId}");
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
            var response = await RestClient.RequestBinaryAsync(httpRequest);
            return response.Content;
        }

        public async Task UploadSignature(Guid orderId, Entities.Signature newSignature, Point[] points)
        {
            // Each point becomes X,Y on its own line using the platform newline, and the origin is
            // replaced, so points (0,0) and (5,7) give -1,-1 then 5,7.
            var signNoTrail = string.Join(Environment.NewLine, points.Select(SanitizePointToString));

            var param = new UploadSignatureParam
            {
                Id = newSignature.Id,
                Signer = newSignature.Signer,
                Date = newSignature.Date,
                SigType = newSignature.SigType,
                SigDesc = newSignature.SigDesc,
                SignData = signNoTrail
            };

            await QueuePutRequest($"{DocumentLoadEndPoint}{orderId}", param);
        }

        private string SanitizePointToString(Point p)
        {
            if(p.X == 0 && p.Y == 0)
            {
                return "-1,-1";
            }

            return $"{p.X},{p.Y}";
        }

        /// <summary>
        /// PUT body: the signature's own fields copied over, plus SignData holding the joined point
        /// lines.
        /// </summary>
        private class UploadSignatureParam
        {
            public Guid Id { get; set; }
            public string Signer { get; set; }
            public DateTime Date { get; set; }

            public string SigDesc { get; set; }
            public string SigType { get; set; }
            public string SignData { get; set; }
        }
    }
}
