/*
 * Lets the user pick a .prj file and turns its WKT text into an ISpatRef, and finds the default
 * folders used by such dialogs.
 */
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

public static class SpatRefSelection
{
    public static ISpatRef BrowseSpatialReference(ISpatRef oldSpatRef)
    {
        // The old reference is returned unchanged when BrowseFile returns null.
        ISpatRef newSpatRef = oldSpatRef;

        string initialDirectory = GetInitialDirectory();

        var outputFile = GuiHelpers.BrowseFile("Coordinate Systems|*.prj", 1, initialDirectory);

        if (outputFile != null)
        {
            StreamReader reader = new StreamReader(outputFile);
            newSpatRef = SpatRefHelpers.CreateFromWkt(reader.ReadToEnd(), true);
            reader.Close();
        }

        return newSpatRef;
    }


    /// <summary>
    /// Returns null when the folder below the program folder does not exist.
    /// </summary>
    public static string GetInitialDirectory()
    {
        string initialDirectory = null;

        if (Directory.Exists(Path.Combine(MiscHelpers.ProgramFolder, "Coordinate Systems")))
        {
            initialDirectory = Path.Combine(MiscHelpers.ProgramFolder, "Coordinate Systems");
        }

        return initialDirectory;
    }

    public static string GetInitialDatumShiftGridsDirectory()
    {
        string initialDirectory = null;

        // Returns the PROJ data folder only when it exists, otherwise null.
        var path = SpatRefHelpers.GetProjDataFolderPath();
        if (Directory.Exists(path))
        {
            initialDirectory = path;
        }

        return initialDirectory;
    }
}
