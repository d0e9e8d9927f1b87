using System.Net.Http;
using System.Text;

namespace Mobile.Core
{
    /// <summary>
    /// A request body holding JSON text (UTF-8, application/json).
    /// </summary>
    public class JsonContent : StringContent
    {
        public JsonContent(string json) : base(json, Encoding.UTF8, "application/json")
        {
        }
    }
}
