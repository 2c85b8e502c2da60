/*
 * Lets the user pick which .layer files under a folder to load into the map viewer manager, with
 * every file checked at first. On start, the checked files are loaded into one group layer. If the
 * multimedia box is ticked, each .json file under the folder becomes a point marker layer in a
 * separate graphics group. Drawing is suspended for the whole load and resumed in a finally block.
 * Errors go to the process log instead of being thrown.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public class AddCyraVelMobileDataForm : Form
{
    private readonly MapViewerManager main;
    private readonly string directory;
    private IContainer components;
    private Label label1;
    private CheckedListBoxEx checkedListBoxEx1;
    private CheckBox checkBoxMultiMedia;
    private Button button_cancel;
    private Button btnShowHelp;
    private Button button_start;
    private Button button_inv;
    private Button button_none;
    private Button button_all;

    public AddCyraVelMobileDataForm(MapViewerManager main, string directory)
    {
        InitializeComponent();
        this.main = main;
        this.directory = directory;
        Dictionary<string, string> layers = new Dictionary<string, string>();
        // The dictionary is keyed by full path, so layer files with the same name in different
        // subfolders each get their own entry; the list shows only the name without extension.
        Directory.GetFiles(directory, "*.layer", SearchOption.AllDirectories).ForEach(p => layers.Add(p, Path.GetFileNameWithoutExtension(p)));
        // Binding a list of KeyValuePair means CheckedItems later yields KeyValuePair<string,
        // string>, whose Key is the path passed to the loader.
        checkedListBoxEx1.DataSource = layers.ToList();
        checkedListBoxEx1.DisplayMember = "Value";
        // Items exist only after DataSource is set, so checking must come after binding; index i
        // follows the dictionary's order.
        for (int i = 0; i < layers.Count; i++)
        {
            checkedListBoxEx1.SetItemChecked(i, true);
        }

        // The box is pre-ticked only when at least one .json file exists anywhere below the
        // folder; the user can still change it.
        checkBoxMultiMedia.Checked = Directory.EnumerateFiles(this.directory, "*.json", SearchOption.AllDirectories).Any();
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void button_start_Click(object sender, EventArgs e)
    {
        // The using block ends the process entry when the handler exits, whether the load
        // succeeded or failed.
        using (main.AddProcess(Text, out ProcessInfo processInfo))
        {
            main.SuspendDrawing();
            try
            {
                GroupLayer grp = new GroupLayer(main, directory) {};
                ISpatRef spatialReference = main.SpatialReference;
                // spatialReference is passed by ref, starting from the manager's current value, so
                // whatever one layer file sets is carried into the next load.
                foreach (KeyValuePair<string, string> item in checkedListBoxEx1.CheckedItems)
                {
                    grp.SubNodes.Add(main.LoadLayersFromLayerFile(item.Key, ref spatialReference));
                }
                // The group is added even when no item is checked, leaving it empty.
                main.AddLayers(grp);
                GraphicsGroupLayer grpGraphics = new GraphicsGroupLayer(main, directory);
                if (checkBoxMultiMedia.Checked)
                {
                    foreach (var layer in LoadLayersFromFolder(processInfo, directory, "*.json"))
                    {
                        grpGraphics.SubNodes.Add(layer);
                    }
                    main.AddGraphicsLayers(grpGraphics);
                }
                // The dialog closes only after a load without exceptions and only when this
                // setting is on; after an error it stays open.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception exception)
            {
                processInfo.LogError(exception);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
    }

    /// <summary>
    /// Files that fail to parse come back as null and are dropped, so the list holds only usable
    /// layers.
    /// </summary>
    List<BaseGraphicsLayer> LoadLayersFromFolder(ProcessInfo processInfo, string folder, string searchPatterns)
    {
        List<BaseGraphicsLayer> result = new List<BaseGraphicsLayer>();
        foreach (string file in FileHelpers.GetFiles(folder, searchPatterns, SearchOption.AllDirectories))
        {
            var gdbLayer = CreateMultimediaLayer(processInfo, file);
            if (gdbLayer != null)
                result.Add(gdbLayer);
        }
        return result;
    }

    private MultimediaLayer CreateMultimediaLayer(ProcessInfo processInfo, string file)
    {
        try
        {
            JToken o = (JToken) JsonConvert.DeserializeObject(File.ReadAllText(file));
            string icon = o["Media type"].Value<string>();
            string name = o["Name"].Value<string>();
            string filename = o["File name"].Value<string>();
            double lon = o["Longitude"].Value<double>();
            double lat = o["Latitude"].Value<double>();
            double? alt = o["Altitude"].Value<double?>();
            double? heading = null;
            // When the nested token is missing, Convert.ToString gives an empty string and heading
            // stays null. When it is present, the degree sign is stripped before parsing, so
            // "45.5°" becomes 45.5.
            string strHeading = Convert.ToString(o.SelectToken("Orientation.photoDirection"), CultureInfo.InvariantCulture)?.Replace("°", "");
            if (!string.IsNullOrWhiteSpace(strHeading) && double.TryParse(strHeading, NumberStyles.Any, CultureInfo.InvariantCulture, out double h))
            {
                heading = h;
            }
            Symbology symbology = main.GraphicsSymbology.MultimediaSymbology.Create();
            List<PointSymbol> pointSymbols = new List<PointSymbol>();
            // The icon is the png named after the media type in the program's Icons folder, drawn
            // at 32 by 37.
            pointSymbols.Add(ImagePointSymbol.Create(ImageResource.Create(Path.Combine(MiscHelpers.ProgramFolder, "Icons", $"{icon}.png")), 32, 37, 0.5f, 0, 0));
            if (heading.HasValue)
                pointSymbols.Add(FontPointSymbol.Create('Ú', 30, Color.Red, FontFamilyResource.Create("Symbol"), FontStyle.Regular, 0.5f, 0, (int)heading.Value));
            symbology.PointSymbol = MultiPointSymbol.Create("media", "General", pointSymbols.ToArray());
            // The media file is resolved relative to the json file's folder. When altitude is
            // null, the point and Height use 0 and RelativeHeights is set to true.
            return new MultimediaLayer(main, name, Path.Combine(Path.GetDirectoryName(file), filename), new DPoint(lon, lat, alt.GetValueOrDefault(), SpatRefHelpers.GcsWgs84),
                symbology) {OnlyShowFileName = true, RelativeHeights = !alt.HasValue, Height = alt.GetValueOrDefault()};
        }
        catch (Exception e)
        {
            // Any failure while reading or building the layer ends up here; returning null makes
            // the caller skip this file.
            processInfo.LogWarning(e, string.Format(ResLibViewerStrings.__0__is_not_a_valid_json_, file));
            return null;
        }
    }

    private void button_all_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < checkedListBoxEx1.Items.Count; i++)
        {
            checkedListBoxEx1.SetItemChecked(i, true);
        }
    }

    private void button_none_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < checkedListBoxEx1.Items.Count; i++)
        {
            checkedListBoxEx1.SetItemChecked(i, false);
        }
    }

    private void button_inv_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < checkedListBoxEx1.Items.Count; i++)
        {
            // Each item's checked state is flipped on its own, so mixed selections become their
            // complement.
            checkedListBoxEx1.SetItemChecked(i, !checkedListBoxEx1.GetItemChecked(i));
        }
    }
    
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Designer components are released only on explicit disposal, not from a finalizer.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AddCyraVelMobileDataForm));
        label1 = new Label();
        checkedListBoxEx1 = new CheckedListBoxEx();
        checkBoxMultiMedia = new CheckBox();
        button_cancel = new Button();
        btnShowHelp = new Button();
        button_start = new Button();
        button_inv = new Button();
        button_none = new Button();
        button_all = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // checkedListBoxEx1
        // 
        resources.ApplyResources(checkedListBoxEx1, "checkedListBoxEx1");
        checkedListBoxEx1.CheckOnClick = true;
        checkedListBoxEx1.FormattingEnabled = true;
        checkedListBoxEx1.Name = "checkedListBoxEx1";
        // 
        // checkBoxMultiMedia
        // 
        resources.ApplyResources(checkBoxMultiMedia, "checkBoxMultiMedia");
        checkBoxMultiMedia.Name = "checkBoxMultiMedia";
        checkBoxMultiMedia.UseVisualStyleBackColor = true;
        // 
        // button_cancel
        // 
        resources.ApplyResources(button_cancel, "button_cancel");
        button_cancel.Name = "button_cancel";
        button_cancel.UseVisualStyleBackColor = true;
        button_cancel.Click += button_cancel_Click;
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // button_start
        // 
        resources.ApplyResources(button_start, "button_start");
        button_start.Name = "button_start";
        button_start.UseVisualStyleBackColor = true;
        button_start.Click += button_start_Click;
        // 
        // button_inv
        // 
        resources.ApplyResources(button_inv, "button_inv");
        button_inv.Image = ResLibViewerImages.Toggle_Checked;
        button_inv.Name = "button_inv";
        button_inv.UseVisualStyleBackColor = true;
        button_inv.Click += button_inv_Click;
        // 
        // button_none
        // 
        resources.ApplyResources(button_none, "button_none");
        button_none.Image = ResLibViewerImages.Uncheck_All;
        button_none.Name = "button_none";
        button_none.UseVisualStyleBackColor = true;
        button_none.Click += button_none_Click;
        // 
        // button_all
        // 
        resources.ApplyResources(button_all, "button_all");
        button_all.Image = ResLibViewerImages.Check_All;
        button_all.Name = "button_all";
        button_all.UseVisualStyleBackColor = true;
        button_all.Click += button_all_Click;
        // 
        // AddCyraVelMobileDataForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(button_inv);
        Controls.Add(button_none);
        Controls.Add(button_all);
        Controls.Add(button_cancel);
        Controls.Add(btnShowHelp);
        Controls.Add(button_start);
        Controls.Add(checkBoxMultiMedia);
        Controls.Add(checkedListBoxEx1);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AddCyraVelMobileDataForm";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
