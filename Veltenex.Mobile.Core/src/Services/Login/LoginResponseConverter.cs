/*
 * Turns a login response body into a LoginResult by reading data.jwt and meta.message. CanConvert
 * accepts every type, so the converter acts on whatever type it is asked to read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Services.Login
{
    public class LoginResponseConverter : JsonConverter
    {
        private const string MetaFieldName = "meta";
        private const string MessageFieldName = "message";
        private const string DataFieldName = "data";
        private const string JwtFieldName = "jwt";

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject loginResponse = JObject.Load(reader);

            // For example, {"data":{"jwt":"abc"},"meta":{"message":"ok"}} gives
            // LoginData("abc","ok"). If "data", "meta" or either inner field is missing, the
            // indexer returns null and the chained access throws NullReferenceException.
            var jwt = loginResponse[DataFieldName][JwtFieldName].ToString();
            var message = loginResponse[MetaFieldName][MessageFieldName].ToString();
            
            return new LoginResult(new LoginData(jwt, message));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
 
    }
}
