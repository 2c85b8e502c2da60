/*
 * Maps a JSON token to a value for one DataColumn of a table.
 */
using System.Data;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Json.Feature
{
    public interface IJsonColumnMapping
    {
        DataColumn Column { get; }

        object GetValue(JToken jToken);
    }
}
