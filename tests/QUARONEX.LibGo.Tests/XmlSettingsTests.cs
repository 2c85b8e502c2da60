/*
 * Round-trips a PropBag of string, double, bool and enum properties through ExportPropertiesToXml,
 * an XML file on disk and ImportPropertiesFromXml into a bag with other starting values. It also
 * checks that a read-only property is neither written nor overwritten. A second test checks
 * ExportImportSettings path handling: paths under the project folder become prefixed relative
 * paths, while paths outside stay absolute. The relative paths resolve against whatever folder a
 * later settings object names.
 */
using System.Xml;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Tests;

// Saving and reopening a project: settings travel through PropBag and XmlHelper into the project
// XML, and file paths inside the project folder are stored relative to it.
public class XmlSettingsTests
{
    private static PropBag CreateBag(string name, double opacity, bool visible, DayOfWeek day, string secret)
    {
        var bag = new PropBag();
        bag.addProperty(null, "Name", "Name", null, null, typeof(string), name, false, false, null);
        bag.addProperty(null, "Opacity", "Opacity", null, null, typeof(double), opacity, false, false, null);
        bag.addProperty(null, "Visible", "Visible", null, null, typeof(bool), visible, false, false, null);
        bag.addProperty(null, "Day", "Day", null, null, typeof(DayOfWeek), day, false, false, null);
        // Read-only values are computed, never saved.
        bag.addProperty(null, "Computed", "Computed", null, null, typeof(string), secret, true, false, null);
        return bag;
    }

    [Fact]
    public void PropBag_values_survive_a_project_save_and_load()
    {
        var folder = Path.Combine(Path.GetTempPath(), "xmlsettings-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            var settings = new ExportImportSettings(folder);
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("Project"))!;
            // The name holds a comma and a space, checking that such text comes back unchanged.
            CreateBag("Roads, 2024", 0.25, false, DayOfWeek.Friday, "saved").ExportPropertiesToXml(settings, doc, root);

            var file = Path.Combine(folder, "project.xml");
            // Saving and reloading makes the import read the serialized text rather than the
            // in-memory nodes.
            doc.Save(file);
            var loaded = new XmlDocument();
            loaded.Load(file);

            // Every starting value differs from the saved one, so each assertion shows an imported
            // value, not a leftover.
            var target = CreateBag("", 1.0, true, DayOfWeek.Monday, "default");
            var errors = new ImportErrorLogger();
            target.ImportPropertiesFromXml(new ExportImportSettings(folder), loaded.DocumentElement!, errors);

            Assert.Equal("Roads, 2024", target["Name"].Value);
            Assert.Equal(0.25, target["Opacity"].Value);
            Assert.Equal(false, target["Visible"].Value);
            Assert.Equal(DayOfWeek.Friday, target["Day"].Value);
            // Computed keeps its starting value, and the text "saved" appears nowhere in the file.
            Assert.Equal("default", target["Computed"].Value);
            Assert.DoesNotContain("saved", loaded.OuterXml);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Paths_inside_the_project_folder_are_stored_relative_and_resolved_back()
    {
        var folder = Path.Combine(Path.GetTempPath(), "xmlsettings-" + Guid.NewGuid().ToString("N"));
        var data = Path.Combine(folder, "data", "dem.tif");
        var outside = Path.Combine(Path.GetTempPath(), "elsewhere", "dem.tif");

        // The data file lies in a subfolder of the project folder, so it is stored with the
        // relative prefix and without the folder's own path.
        var relative = new ExportImportSettings(folder).GetRelativePath(data);
        Assert.StartsWith(SpecialFolders.RelativeFolderPrefix, relative);
        Assert.DoesNotContain(folder, relative);
        // A path outside the project folder comes back unchanged.
        Assert.Equal(outside, new ExportImportSettings(folder).GetRelativePath(outside));

        // The project moved: the stored path follows it.
        var moved = Path.Combine(Path.GetTempPath(), "moved-" + Guid.NewGuid().ToString("N"));
        // Resolving against the moved folder puts that folder in place of the prefix, giving
        // moved/data/dem.tif.
        Assert.Equal(Path.Combine(moved, "data", "dem.tif"), new ExportImportSettings(moved).GetAbsolutePath(relative));
    }
}
