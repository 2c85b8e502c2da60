/*
 * Keeps a process-wide registry of borehole column names, counting how many loaded tables carry
 * each name and the widest min/max range seen for it. DataBorehole adds its table when constructed
 * and removes it in Dispose, and a name disappears when its last table is removed. Every method
 * locks the shared dictionary, so calls may come from any thread.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Misc;

public static class BoreholeColumns
{
    private static readonly Dictionary<string, BoreholeColumns.ColEntry> columns = new Dictionary<string, BoreholeColumns.ColEntry>();

    public static void addCols(Dictionary<string, DataBorehole.FloatArray> table)
    {
      if (table == null)
        return;
      lock (BoreholeColumns.columns)
      {
        foreach (string key in table.Keys)
        {
          DataBorehole.FloatArray floatArray = table[key];
          // An existing name only widens its range: tables with 0..10 and then 5..20 leave 0..20.
          if (BoreholeColumns.columns.TryGetValue(key, out BoreholeColumns.ColEntry entry))
          {
            ++entry.cnt;
            entry.min = Math.Min(entry.min, floatArray.min);
            entry.max = Math.Max(entry.max, floatArray.max);
          }
          else
            BoreholeColumns.columns.Add(key, new BoreholeColumns.ColEntry(floatArray.min, floatArray.max));
        }
      }
    }

    public static void removeCols(Dictionary<string, DataBorehole.FloatArray> table)
    {
      if (table == null)
        return;
      lock (BoreholeColumns.columns)
      {
        foreach (string key in table.Keys)
        {
          // A name that was never added throws, so each removal must match an earlier addCols of
          // the same table.
          if (BoreholeColumns.columns.TryGetValue(key, out BoreholeColumns.ColEntry entry))
          {
            // A count of 1 means this is the last table holding the name, so the entry is dropped
            // rather than left at zero.
            if (entry.cnt == 1)
              BoreholeColumns.columns.Remove(key);
            else
              --entry.cnt;
          }
          else
            throw new Exception("Problem in BoreholeFolder.Columns");
        }
      }
    }

    public static List<string> getColumns()
    {
      // Returns a copy, so callers can iterate it without holding the lock while tables are added
      // or removed.
      List<string> columns = new List<string>();
      lock (BoreholeColumns.columns)
      {
        foreach (string key in BoreholeColumns.columns.Keys)
          columns.Add(key);
      }
      return columns;
    }

    public static void getMinMax(string column, out float min, out float max)
    {
      lock (BoreholeColumns.columns)
      {
        // The dictionary indexer throws KeyNotFoundException for a name no loaded table has.
        BoreholeColumns.ColEntry entry = BoreholeColumns.columns[column];
        min = entry.min;
        max = entry.max;
      }
    }

    /// <summary>
    /// Per-name record: cnt is the number of registered tables with this column, starting at 1 for
    /// the first.
    /// </summary>
    private class ColEntry
    {
      public int cnt;
      public float min;
      public float max;

      public ColEntry(float _min, float _max)
      {
        this.cnt = 1;
        this.min = _min;
        this.max = _max;
      }
    }
}
