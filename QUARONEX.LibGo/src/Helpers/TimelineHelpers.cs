/*
 * Stores series of timestamped values as compressed JSON. Each inner list is one series.
 * Newtonsoft.Json turns the whole list into UTF-8 text, which is then compressed, and reading runs
 * the same steps in reverse.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Helpers
{
    public readonly struct TimeAndValue
    {
        public readonly System.DateTime Time;
        public readonly double Value;

        public TimeAndValue(System.DateTime time, double value)
        {
            Time = time;
            Value = value;
        }
    }

    public static class TimelineHelpers
    {
        /// <summary>
        /// Converts a List of List of TimeAndValue into a compressed byte array.
        /// </summary>
        /// <param name="timeline"></param>
        /// <param name="compressionType"></param>
        /// <returns></returns>
        public static byte[] SerializeTimeline(List<List<TimeAndValue>> timeline,
                                               CompressionType compressionType = CompressionType.DeflateFastest)
        {
            // The bytes depend on compressionType, so a blob can only be read back by
            // DeserializeTimeline with the same compression type.
            return CompressionHelper.Compress(compressionType,
                                              Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(timeline)));
        }

        public static List<List<TimeAndValue>> DeserializeTimeline(byte[] data,
                                                                   CompressionType compressionType =
                                                                       CompressionType.DeflateFastest)
        {
            // Decompresses first, then decodes UTF-8, then parses. If the JSON text is the literal
            // null, the returned list is null even though the signature does not say so.
            return
                JsonConvert
                    .DeserializeObject<List<List<TimeAndValue>>>(Encoding.UTF8.GetString(CompressionHelper
                      .Decompress
                      (
                           compressionType,
                           data
                       )))!;
        }
    }
}
