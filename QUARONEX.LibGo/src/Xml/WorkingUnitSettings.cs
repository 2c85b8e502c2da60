/*
 * Keeps at most one WorkingUnitSetting per column name, keyed by the lower-cased name, so lookups
 * ignore the caller's casing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Xml
{
    public class WorkingUnitSettings : IEnumerable<WorkingUnitSetting>
    {
        private readonly Dictionary<string, WorkingUnitSetting> settings = new Dictionary<string, WorkingUnitSetting>();
        
        public bool ContainsSetting(string columnName)
        {
            return settings.ContainsKey(columnName.ToLower());
        }

        public bool TryGetSetting(string columnName, out WorkingUnitSetting setting)
        {
            return settings.TryGetValue(columnName.ToLower(), out setting);
        }

        public void AddSetting(WorkingUnitSetting setting)
        {
            var key = setting.ColumnName.ToLower();
            // A setting whose column name matches an existing one in any casing replaces it.
            if (!settings.TryAdd(key, setting))
                settings[key] = setting;
        }

        public IEnumerator<WorkingUnitSetting> GetEnumerator()
        {
            // Both enumerators yield the stored settings in the dictionary's own order.
            return settings.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return settings.Values.GetEnumerator();
        }
    }
}
