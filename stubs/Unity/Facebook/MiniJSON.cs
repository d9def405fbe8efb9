// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: Deserialize turns JSON text into
// Dictionary<string, object>, List<object>, string, long, double, bool or null, as MiniJSON does;
// it hands the parsing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Null when the text is null or not JSON, as MiniJSON answers.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return Convert(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })); }
            catch (JsonException) { return null; }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties()) dict[property.Name] = Convert(property.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token) list.Add(Convert(item));
                    return list;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return (string)token;
            }
        }
    }
}
