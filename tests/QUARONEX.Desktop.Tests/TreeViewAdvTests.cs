using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

public class TreeViewAdvTests
{
    private static ExtensionNode Extension(string description, string version)
        => new(new ExtensionConfig(description, version, null, null, description, null, 0, false, true, null, null,
            ExtensionType.Module, null, null, null, null));

    /// <summary>
    /// A tree with a name and a version column, set up as the viewer's designers do (View3DTreeControl), shows
    /// the add-on model's nodes in model order with each column's property, and a node added to the model later.
    /// </summary>
    [Fact]
    public void TreeWithColumnsShowsTheModelsNodes()
    {
        Ui.Run(() =>
        {
            var root = new ExtensionHiddenRootNode();
            var tools = new ExtensionFolderNode("Tools");
            root.SubNodes.Add(tools);
            tools.SubNodes.Add(Extension("Profile", "2.1"));
            root.SubNodes.Add(Extension("Catalog", "1.0"));

            var nameColumn = new TreeColumn { Header = "Name", Width = 150 };
            var versionColumn = new TreeColumn { Header = "Version", Width = 80 };
            var nameBox = new NodeTextBox { DataPropertyName = "NameEx", ParentColumn = nameColumn };
            var versionBox = new NodeTextBox { DataPropertyName = "Version", ParentColumn = versionColumn };
            var tree = new TreeViewAdv { UseColumns = true, Dock = DockStyle.Fill };
            tree.Columns.Add(nameColumn);
            tree.Columns.Add(versionColumn);
            tree.NodeControls.Add(nameBox);
            tree.NodeControls.Add(versionBox);
            using var form = new Form { ClientSize = new Size(240, 160) };
            form.Controls.Add(tree);
            form.Show();

            tree.SetHiddenRootNode(root, null, null);
            tools.SubNodes.Add(Extension("Measure", "3.0"));

            var rows = tree.AllNodes.Select(n => nameBox.GetLabel(n) + "|" + versionBox.GetLabel(n)).ToArray();
            Assert.Equal(new[] { "Tools|", "Profile|2.1", "Measure|3.0", "Catalog|1.0" }, rows);

            // The rows are drawn: below the column headers, the version column holds dark text pixels.
            tree.FindNodeByTag(tools).Expand();
            using var bitmap = new Bitmap(tree.Width, tree.Height);
            tree.DrawToBitmap(bitmap, new Rectangle(Point.Empty, tree.Size));
            bool textInVersionColumn = false;
            for (int x = 155; x < 230 && !textInVersionColumn; x++)
                for (int y = tree.Font.Height + 10; y < tree.Height && !textInVersionColumn; y++)
                    textInVersionColumn = bitmap.GetPixel(x, y).GetBrightness() < 0.3f;
            Assert.True(textInVersionColumn);
        });
    }
}
