/*
 * Reads satellite element sets from a text file in groups of three lines (a name, then two element
 * lines), and can rename duplicate satellite names so each one is distinct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

public static class TleData
{
    public static List<TleEntry> Load(string url)
    {
        
        using var stream = FS.OpenFile(url);
        
        var tleData = new List<TleEntry>();

        // ANSI is used unless a byte-order mark says otherwise. Because leaveOpen is true, the
        // underlying stream is closed by disposing stream, not the reader.
        using var reader = new StreamReader(stream.Stream, AdditionalEncodings.GetDefaultAnsiEncoding(), true, -1, true);
            
        // Lese Datei-Inhalt ein:
        while (!reader.EndOfStream)
        {
            // Each pass consumes three lines, so a line count that is not a multiple of three
            // gives the last entry null lines. Only the name is trimmed.
            var tleName = reader.ReadLine()?.Trim();
            var tleLine1 = reader.ReadLine();
            var tleLine2 = reader.ReadLine();
            tleData.Add(new TleEntry(tleName, tleLine1, tleLine2));
        }

        return tleData;
    }

    /// <summary>
    /// Later duplicates get " (2)", " (3)" and so on, checked against every name taken so far,
    /// including generated ones. A, A, A becomes A, A (2), A (3). Renamed entries are replaced in
    /// the list by copies.
    /// </summary>
    public static void MakeNamesUnique(List<TleEntry> entries)
    {
        var names = new UniqueList<string>();
        for (var i = 0; i < entries.Count; i++)
        {
            var tle = entries[i];
            var satname = tle.SatelliteName;
            var n = satname;
            var k = 2;
            while (names.Contains(n))
            {
                n = satname + " (" + k++ + ")";
            }

            if (k>2)
            {
                entries[i] = tle with {SatelliteName = n};
            }
            names.Add(n);
        }
    }
}
