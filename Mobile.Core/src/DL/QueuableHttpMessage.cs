/*
 * An HTTP request stored as a SQLite row so it can be queued and sent later. The constructors
 * chain down to the parameterless one, which stamps the UTC creation time. Each one on the way
 * adds a body, media bytes, form fields or a file. Build turns the stored fields back into an
 * HttpRequestMessage, merging the JSON body, media and multipart form data into one content, and
 * copies the stored headers onto it.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Mobile.Core.BL;
using Newtonsoft.Json;
using System.Linq;
using SQLiteNetExtensions.Attributes;
using SQLite;

namespace Mobile.Core.DL
{
    public class QueuableHttpMessage
    { 
        /// <summary>
        /// Assigned by SQLite on insert and zero until the row is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Stored as the method name, for example POST, and turned back into an HttpMethod in
        /// Build.
        /// </summary>
        public string Method { get; set; }

        public string Url { get; set; }

        public string Body { get; set; }

        public byte[] MediaData { get; set; }

        public string MediaFilename { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTime? OriginalFailureTime { get; set; }

        public DateTime? LastAttemptTime { get; set; }
        
        public bool IsMediaFile { get; set; }

        /// <summary>
        /// Defaults to true under every constructor, including the parameterless one used when rows
        /// are read back.
        /// </summary>
        public bool RetryOnFailure { get; set; } = true;

        public byte[] ContentData { get; set; }

        public string ContentDataFileName { get; set; }

        /// <summary>
        /// Form fields as a JSON list of key/value pairs; BuildMultipartFormData deserializes it
        /// again.
        /// </summary>
        public string MpFormDataContent { get; set; }

        public string ErrorData { get; set; }

        public string ErrorStackTrace { get; set; }

        /// <summary>
        /// SQLiteNetExtensions stores this dictionary as text in the HeadersBlobbed column.
        /// </summary>
        [TextBlob("HeadersBlobbed")]
        public Dictionary<string, string> Headers { get; set; }

        public string HeadersBlobbed { get; set; }

        /// <summary>
        /// Every other constructor chains here, so TimeStamp is the UTC time of construction unless
        /// overwritten later.
        /// </summary>
        public QueuableHttpMessage()
            => this.TimeStamp = DateTime.UtcNow;

        public QueuableHttpMessage(string url, HttpMethod method)
            : this()
        {
            this.Url = url;
            this.Method = method.Method;
        }

        public QueuableHttpMessage(string url, HttpMethod method, bool isMediaFile)
            : this(url, method)
            => this.IsMediaFile = isMediaFile;

        public QueuableHttpMessage(string url, HttpMethod method, string body)
            : this(url, method)
            => this.Body = body;

        public QueuableHttpMessage(string url, HttpMethod method, string body, bool isMediaFile)
            : this(url, method, body)
            => this.IsMediaFile = isMediaFile;

        public QueuableHttpMessage(
            string url, 
            HttpMethod method, 
            string body,
            byte[] mediaData)
            : this(url, method, body)
            => this.MediaData = mediaData;

        public QueuableHttpMessage(
            string url, 
            HttpMethod method, 
            string body,
            byte[] mediaData,
            string mediaFilename)
            : this(url, method, body, mediaData)
            => this.MediaFilename = mediaFilename;

        /// <summary>
        /// values is serialized even when null, which stores the JSON text null;
        /// BuildMultipartFormData reads that back as a null list and adds no fields.
        /// </summary>
        public QueuableHttpMessage(
            string url,
            HttpMethod method,
            string body,
            byte[] mediaData,
            List<KeyValuePair<string, string>> values,
            byte[] contentData,
            string filename)
            : this(url, method, body, mediaData)
        {
            ContentData = contentData;
            MpFormDataContent = JsonConvert.SerializeObject(values);
            ContentDataFileName = filename;
        }

        /// <summary>
        /// The media bytes arrive as imageData and reach MediaData through the seven-argument
        /// constructor; only MediaFilename is set here.
        /// </summary>
        public QueuableHttpMessage(
            string url,
            HttpMethod method,
            string body,
            byte[] imageData,
            string mediaFilename,
            List<KeyValuePair<string, string>> values,
            byte[] contentData,
            string filename)
            : this(url, method, body, imageData, values, contentData, filename)
        {
            MediaFilename = mediaFilename;
        }

        /// <summary>
        /// True if either byte array is present or the media flag is set, so the flag alone counts
        /// even with no bytes stored.
        /// </summary>
        public bool HasMediaData()
            => this.MediaData != null || this.ContentData != null || this.IsMediaFile;

        /// <summary>
        /// Builds a multipart/form-data body: one string part per stored field, then at most one
        /// file part taken from ContentData.
        /// </summary>
        private MultipartFormDataContent BuildMultipartFormData()
        {
            var values = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(MpFormDataContent);

            var form = new MultipartFormDataContent();

            if (values != null)
                foreach (var x in values)
                    form.Add(new StringContent(x.Value), "\"" + x.Key + "\"");

            if (ContentData != null)
            {
                var fileContent = new ByteArrayContent(ContentData, 0, ContentData.Length);

                // With a filename, the file part gets the MIME type looked up from it; without
                // one, it is named file.misc and carries no explicit content type.
                if (ContentDataFileName != null)
                {
                    var mimeType = MimeTypes.GetMimeType(ContentDataFileName);

                    fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(mimeType);

                    form.Add(fileContent, "file", ContentDataFileName);
                }
                else
                    form.Add(fileContent, "file", "file.misc");
            }

            return form;
        }

        /// <summary>
        /// Parts are gathered into a list, then collapsed into the request in the finally block: a
        /// single part is used directly and several are wrapped in one MultipartContent. For
        /// example, Body plus MediaData plus form fields gives a media multipart holding the image
        /// and the JSON body. The form-data part follows it, and both sit inside an outer
        /// multipart.
        /// </summary>
        public HttpRequestMessage Build()
        {
            // Method and Url must be set; new HttpMethod rejects a null or empty method name.
            var request = new HttpRequestMessage(new HttpMethod(Method), Url);
            var contents = new List<HttpContent>();

            try
            {
                if (Body != null)
                {
                    // The body is always sent as UTF-8 application/json.
                    StringContent content = new StringContent(Body, System.Text.Encoding.UTF8, "application/json");


                    contents.Add(content);
                }

                if (MediaData != null)
                {
                    var byteArrayContent = new ByteArrayContent(MediaData);
                    // With no filename the bytes are labelled image/png; with one, the type comes
                    // from the file name and the part is marked as an attachment under that name.
                    if (MediaFilename.IsNull() || MediaFilename.IsEmpty())
                    {
                        byteArrayContent.Headers.ContentType =
                            System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/png");
                    }
                    else
                    {
                        byteArrayContent.Headers.ContentType =
                            System.Net.Http.Headers.MediaTypeHeaderValue.Parse(MimeTypes.GetMimeType(MediaFilename));

                        byteArrayContent.Headers.ContentDisposition =
                            new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = MediaFilename };
                    }

                    var mpc = new MultipartContent();

                    // Media goes first and the JSON body, if any, second inside this multipart;
                    // the list is then reduced to that one multipart so the body is not sent
                    // twice.
                    mpc.Add(byteArrayContent);

                    if (contents.Any())
                        mpc.Add(contents.First());

                    contents.Clear();
                    contents.Add(mpc);
                }

                // The form-data part is added beside whatever was built so far, never inside the
                // media multipart.
                if (MpFormDataContent != null || ContentData != null)
                    contents.Add(BuildMultipartFormData());
            }
            finally
            {
                // With no body, media or form data the request is left without content.
                if (contents.Count == 1)
                    request.Content = contents[0];
                else if (contents.Count > 0)
                {
                    var mpc = new MultipartContent();
                    foreach (var content in contents)
                        mpc.Add(content);
                    request.Content = mpc;
                }

                // TryAddWithoutValidation skips format checks on the stored values, and its result
                // is not checked.
                if (!Headers.IsEnumerableNullOrEmpty())
                    foreach (var header in Headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return request;
        }

    }
}
