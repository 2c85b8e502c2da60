/*
 * Deserializes a JSON stream into T with Newtonsoft.Json. Disposing the StreamReader also closes
 * the stream passed in.
 */
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Helpers
{
    public static class JsonHelper
    {
        public static T
        DeserializeFromStream<T>(this System.IO.Stream stream)
        {
            using (var sr = new System.IO.StreamReader(stream))
            using (var jtr = new JsonTextReader(sr))
            {
                var js = new JsonSerializer();
                var item = js.Deserialize<T>(jtr);
                return item;
            }
        }
    }
}
