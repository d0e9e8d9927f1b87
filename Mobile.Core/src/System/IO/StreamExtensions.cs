/*
 * Deserializes JSON read from a stream into T with Json.NET, ignoring null values, replacing
 * rather than merging existing collections, and adding any extra converters.
 */
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using System.IO;

namespace System.IO
{
    public static class StreamExtensions
    {
        public static T ToJson<T>(this Stream stream, params JsonConverter[] converters)
        {
            var serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            if (converters != null)
            {
                foreach (var converter in converters)
                {
                    serializer.Converters.Add(converter);
                }
            }

            // Disposing the StreamReader also closes the caller's stream, so it cannot be read
            // again after this call.
            using (var streamReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                return serializer.Deserialize<T>(jsonTextReader);
            }
        }
    }
}
