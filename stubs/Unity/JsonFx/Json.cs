// Stand-in for JsonFx: reading and writing JSON hands on to Newtonsoft.Json, with public fields
// as JsonFx maps them.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public T Read<T>(string value) { return JsonConvert.DeserializeObject<T>(value); }
    }

    public class JsonWriter
    {
        public string Write(object value) { return JsonConvert.SerializeObject(value); }
    }
}

namespace JsonFx.IO
{
    /// <summary>The namespace the scripts import; nothing from it is used.</summary>
    internal static class Namespace { }
}
