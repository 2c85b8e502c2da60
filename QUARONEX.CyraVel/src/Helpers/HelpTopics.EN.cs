/*
 * Registers the English PDF manual as help topics. A dictionary is built that maps a first-page
 * key and, for every title in chaptersEN, a key taken from the chapter number with dots turned
 * into underscores. That dictionary and the PDF path are then handed to linkTopics. Nothing is
 * built or passed on when the PDF file is missing.
 */
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.CyraVel.Helpers
{
    public static partial class HelpTopics
    {
        /// <summary>
        /// The English manual's chapters that linkTopics links (the German table's chapters in the
        /// English manual); a chapter's topic key is its number with underscores ("3.1.5.2" is
        /// topic_3_1_5_2).
        /// </summary>
        private static readonly string[] chaptersEN =
        {
            "2.3.1.1 Opening Projects",
            "3.1.5.2 From File Tree", "3.1.5.4 With URL/Connection", "3.1.5.5 Vector Data", "3.1.5.6 CSV Point Data",
            "3.1.5.7.3 With Connection String", "3.1.5.8 From Table Query", "3.1.5.9 Raster Data", "3.1.5.10 Raster from Folder",
            "3.1.5.11 Mosaic Layer", "3.1.5.12 LAS/LAZ/PLY Point Cloud", "3.1.5.13 ASCII Point Cloud", "3.1.5.14 CyraVel® Mobile Data",
            "3.1.5.15.1 Custom WMS", "3.1.5.15.2 Custom WMTS", "3.1.5.16 Web Feature Services (WFS)",
            "3.1.5.17 Download OpenStreetMap Data", "3.1.5.18 Download GeoNames Data",
            "3.3.1.1 Create Hillshade", "3.3.1.2 Create Slope", "3.3.1.3 Create Aspect", "3.3.1.4 Create Viewshed",
            "3.3.1.5 Create Isolines", "3.3.1.6 Calculate Volume", "3.3.1.7 Calculate Zonal Statistics", "3.3.1.8 Count Overlaps",
            "3.3.1.9 Create Density Raster",
            "3.3.2.1 Raster Calculator", "3.3.2.2 Advanced Raster Calculator", "3.3.2.3 Set NoData Value", "3.3.2.4 Reclassify Pixels",
            "3.3.2.5 Change Pixel Type", "3.3.2.6 Create Mosaic", "3.3.2.8 Stack Raster Bands", "3.3.2.9 Split Raster Bands",
            "3.3.2.10 Clip Raster", "3.3.2.11 Filter Raster", "3.3.2.12 Pan Sharpening", "3.3.2.13 Prepare Raster", "3.3.2.14 Process XYZ",
            "3.3.3.1 Buffer Features", "3.3.3.2 Dissolve Features", "3.3.3.3 Merge Vector Layers", "3.3.3.4 Spatial Join",
            "3.3.3.5 Union Polygons", "3.3.3.6 Intersect Vector Layers", "3.3.3.7 Symmetric Difference of Vector Layers",
            "3.3.3.8 Clip Vector Layers", "3.3.3.9 Union Vector Layers", "3.3.3.10 Split Features",
            "3.3.3.11 Split Vector Layer by Geometries", "3.3.3.12 Split Vector Layer by Attributes",
            "3.3.3.13 Create Vector Layer with Heights from DEM", "3.3.3.14 Correct Worklayer", "3.3.3.15 Convert Points to Line",
            "3.3.3.16 Convert Points to Polygon", "3.3.3.17 Convert Line to Polygon", "3.3.3.18 Convert Inner Rings to Polygons",
            "3.3.3.19 Convert Polygon to Line", "3.3.3.20 Convert Polygon to Point", "3.3.3.21 Convert Line to Point",
            "3.3.4.1 Check Geometries", "3.3.4.2 Clean Geometries", "3.3.4.3 Check for Gaps", "3.3.4.4 Check for Overlaps",
            "3.3.4.5 Remove Gaps and Overlaps", "3.3.4.6 Remove Line Overlaps", "3.3.4.7 Find Acute Angles",
            "3.3.4.8 Find Undershoots/Overshoots", "3.3.4.9 Select Points", "3.3.4.10 Select Lines", "3.3.4.11 Select Polygons",
            "3.3.4.12 Select by Geometry", "3.3.4.13 Select by Join", "3.3.4.14 Snap Vertices", "3.3.4.15 Find Neighbors",
            "3.3.5.1 Reproject Data", "3.3.5.2 Change Vertical Coordinate System", "3.3.5.3 Create Polygons from Classification Raster",
            "3.3.5.4 Create Raster from Polygon", "3.3.5.5 Create Interpolated Raster", "3.3.5.6 Create Raster Footprint",
            "3.3.5.7 Create Layer Extent", "3.3.6.1 Metadata Creation with Template", "3.3.7.1 Create Grid Pattern",
            "3.4.4 Create GPX", "3.4.6 Sky Plot", "3.4.7 Start/Stop Navigation",
            "3.5.1 Settings", "3.5.1.1 Settings Elevation Models", "3.5.1.2 Settings Search Layers", "3.5.1.3 Settings Symbology",
            "3.5.1.4 Settings Elevation Classes", "3.5.1.5 Settings Slope Classes", "3.5.1.6 Settings GPS", "3.5.1.7 Settings Viewing",
            "3.5.1.8 Settings Editing", "3.5.1.9 Settings Snapping Layers", "3.5.1.10 Settings Keyboard Shortcuts",
            "3.5.1.11 Settings Toolbars", "3.5.1.12 Settings Credentials", "3.5.1.13 Settings Other", "3.5.2 Extensions",
            "3.5.5 Cache Display",
            "4.1.11 Go to Coordinate", "4.1.14 Identify", "4.1.15.1 Pixel Info", "4.1.15.2 Raster Inspector", "4.1.15.3 Spectral Diagram",
            "4.1.16 Split Button Measure", "4.1.16.4 Measure Distance to Selected Features", "4.1.17.1 Create Profile",
            "4.1.17.2 Create Multi-Profile",
            "4.2.1 Create Vector File", "4.2.2 Show Attributes", "4.2.3 Show Coordinates", "4.2.7.1 Show Feature Selection",
            "4.2.7.2 Show Feature List", "4.2.8 Compare Attributes", "4.2.13 Brush", "4.2.15.8 Typed Seed&Grow", "4.2.16.11 Merge",
            "4.2.17.1 Copy Selected Features", "4.2.17.2 Move", "4.2.17.3 Multi-Move", "4.2.17.6 Smooth", "4.2.17.7 Simplify",
            "4.2.17.8 Densify", "4.2.17.9 Buffer", "4.2.17.10 Create Buffered Features", "4.2.17.11 Fill Angle Attribute",
            "4.2.17.13 Height from Shadow",
            "4.3.2.1 Add Predefined Attributes", "4.3.2.2 Edit Predefined Attributes", "4.3.2.3 Add Predefined Attributes from Field",
            "4.3.2.4 Sort Predefined Attributes", "4.3.2.5 Remove Predefined Attributes",
            "4.5.5 Timeline", "4.7 Weather Forecast Toolbar", "4.8.12 Export Map", "4.9.15 Add Multimedia",
            "4.9.16 Convert Features to Multimedia Layer", "4.9.18 Open Multimedia",
            "5.1.3 Set Coordinate System (Map Coordinate System)", "5.2.1.9.1 To XGL/KML", "5.2.1.9.2 To SHP/GPKG",
            "5.2.1.10.2 From WKT/JSON/GML Geometry String", "5.3.6 Sort Layers", "5.3.14 Export Properties", "5.3.16 Apply Properties to",
            "5.4.1 Open Attribute Table", "5.4.1.2 Select by Attribute", "5.4.1.4 Select with Expression", "5.4.1.5 Select Duplicates",
            "5.4.1.10 Add New Field", "5.4.1.11 Copy Fields from", "5.4.1.12 Add/Update Geometry Fields", "5.4.1.13 Add Timestamp Fields",
            "5.4.1.14 Delete Field", "5.4.1.17 Attribute Calculator", "5.4.1.18 Attribute Statistics", "5.4.1.19 Scatter Plot",
            "5.4.1.21 Show Attribute Helpers", "5.4.1.21.1 (Conditional) Choice List", "5.4.1.21.2 (Conditional) Lookup List",
            "5.4.1.21.3 LookUp Table", "5.4.1.21.4 File Selection", "5.4.1.21.5 Select and Copy File to Layer",
            "5.4.1.21.6 SubType Domain", "5.4.1.21.7 Not Null Helper", "5.4.1.21.8 Hide Helper", "5.4.1.21.9 Read-Only Helper",
            "5.4.3 Export Data", "5.4.4 Export Table", "5.4.6 Georeferencing", "5.4.8.1 Show List of Dangling Ends",
            "5.4.8.2 Show List of Unconnected Lines", "5.4.9 Create Joined Feature Layer",
            "5.5.3 Definition Query", "5.5.4.1 Editing Constraint", "5.5.4.1.5 No Overlaps", "5.5.7 Labeling",
            "5.5.8.4.2 Unique Values", "5.5.8.4.3 Class Breaks",
            "5.6.3 Zoom to Specific Pyramid Level", "5.6.4 Export Raster", "5.6.5 Georeferencing", "5.6.8 Download TMS Cache",
            "5.6.10 Show Histogram", "5.7.5.2.3 Class Breaks", "5.7.5.2.4 Unique Values", "5.7.5.3 Stretch", "5.8.1.9 Create Cut Lines Layer",
            "6.1 Point Symbols", "6.1.2 Point Symbol \"Symbol\"", "6.2 Line Symbols", "6.2.1 Line Type \"Simple\"",
            "6.2.2 Line Type \"Pattern\"", "6.3 Fill Symbols", "6.4 Labeling", "6.5 Color Selection",
            "7.1 Map Layout Window", "7.2.1.1 Open Layout", "7.2.1.3 Page Setup", "7.2.1.4.2 Print to File",
            "7.2.1.4.4 Batch Print Vector Layer", "7.2.1.4.5 Batch Print Multiple Layers", "7.2.3.3.1 Add Feature Attribute",
            "7.2.3.3.2 Add Feature Attribute Block", "8 Explanations and Examples of Expressions",
        };

        /// <summary>
        /// Returns -1 when the manual cannot be found; otherwise it returns whatever linkTopics
        /// returns for helpProvider. The dictionary is rebuilt on every call, so calling it twice
        /// does not collide with keys from an earlier call.
        /// </summary>
        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {
            // The path is fixed below the program folder's Help subfolder. The file name is a
            // literal, so a manual shipped under another name is treated as missing.
            string pdfPath = MiscHelpers.ProgramFolder + @"\Help\CyraVel_Manual_3.2.pdf";
            // This existence check is the only guard before linking. A file deleted after this
            // point is not handled here.
            if (File.Exists(pdfPath) == false)
            {
                // The warning names the full path that was tried, and helpProvider is left
                // untouched on this path.
                GlobalLog.LogWarning("Could not find " + pdfPath);
                return -1;
            }

            // The keys are the topic keys linkTopics receives. The values are passed through
            // exactly as written: "page_1" for the first page, and the full chapter title for each
            // chapter.
            Dictionary<string, string> topics = new Dictionary<string, string>();
            // Added before the chapters. A chapter whose derived key equals topic_FirstPage would
            // make the later Add throw.
            topics.Add(HelpTopics.topic_FirstPage, "page_1");
            // Entries are added in array order, and every entry must start with its number
            // followed by a space.
            foreach (string chapter in chaptersEN)
            {
                // The key is the text before the first space with '.' replaced by '_'. For
                // example, "3.1.5.15.1 Custom WMS" becomes "3_1_5_15_1", and "8 Explanations and
                // Examples of Expressions" becomes "8". An entry without a space makes IndexOf
                // return -1, and Substring then throws ArgumentOutOfRangeException. Two entries
                // with the same number make Dictionary.Add throw ArgumentException. In both cases
                // the method ends without calling linkTopics.
                topics.Add(chapter.Substring(0, chapter.IndexOf(' ')).Replace('.', '_'), chapter);
            }

            // The same path checked above is passed on, so linkTopics always receives an existing
            // file.
            return linkTopics(helpProvider, topics, pdfPath);
        }
    }
}
