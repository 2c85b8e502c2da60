/*
 * Lets the user describe a datum shift to WGS 84 in one of two ways: as seven Helmert parameters,
 * or as a pair of grid rasters with a band chosen for each. The two radio buttons switch which set
 * of fields is visible, and callers read the result back through the getter that matches
 * Parametric. Callers should call SetSourceSpatRef before the user browses in parametric mode.
 * That browse queries proj.db through the static GetOperation, which builds an SQL query from the
 * two coordinate systems and an optional extent, then lets the user pick one matching operation in
 * a grid dialog.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.Controls
{
    public partial class ToWgs84Control : UserControl
    {
        /// <summary>
        /// Stays null until SetSourceSpatRef is called; a parametric browse then only shows a
        /// message asking for a spatial reference.
        /// </summary>
        private ISpatRef spatRef = null;
        /// <summary>
        /// The default returns null, so GetOperation runs with no area filter unless a caller
        /// supplies an extent source.
        /// </summary>
        private Func<DGeometry> getExtentFunc = () => null;

        public ToWgs84Control()
        {
            InitializeComponent();
        }

        public void SetSourceSpatRef(ISpatRef spatRef, Func<DGeometry> getExtentFunc = null)
        {
            this.spatRef = spatRef;
            // A null argument is replaced with a function returning null, so the browse handler
            // can call it without checking.
            this.getExtentFunc = getExtentFunc ?? (() => null);
        }

        /// <summary>
        /// Expects at least seven values in the order TX, TY, TZ, RX, RY, RZ, scale difference; a
        /// shorter array throws. Checking the parametric button first raises CheckedChanged, which
        /// shows the parameter fields.
        /// </summary>
        public void SetToWgs84Parameter(double[] parameters)
        {
            radioButton_Parametric.Checked = true;
            textBox_XTrans.Text = parameters[0].ToString();
            textBox_YTrans.Text = parameters[1].ToString();
            textBox_ZTrans.Text = parameters[2].ToString();
            textBox_XRot.Text = parameters[3].ToString();
            textBox_YRot.Text = parameters[4].ToString();
            textBox_ZRot.Text = parameters[5].ToString();
            textBox_ScaleDif.Text = parameters[6].ToString();
        }

        /// <summary>
        /// Returns the values in the same order SetToWgs84Parameter takes them. Parsing uses the
        /// current culture, and an empty or non-numeric box throws FormatException.
        /// </summary>
        public double[] GetToWgs84Parameter()
        {
            return [
                double.Parse(textBox_XTrans.Text),
                double.Parse(textBox_YTrans.Text),
                double.Parse(textBox_ZTrans.Text),
                double.Parse(textBox_XRot.Text),
                double.Parse(textBox_YRot.Text),
                double.Parse(textBox_ZRot.Text),
                double.Parse(textBox_ScaleDif.Text)
                ];
        }


        public bool Parametric => radioButton_Parametric.Checked;

        /// <summary>
        /// Switches to grid mode, then fills each path and its band list. For a file with several
        /// bands, the LOS band defaults to 2 and the LAS band to 1.
        /// </summary>
        public void SetLosLas(string los, string las)
        {
            radioButton_Grid.Checked = true;

            setLosFile(los);
            setLasFile(las);
        }

        /// <summary>
        /// The combo box shows 1-based band numbers, but the out value is 0-based: "2" becomes 1.
        /// Text that is not a number throws.
        /// </summary>
        public void GetLOS(out string file, out int band)
        {
            file = textBox_los.Text;
            band = int.Parse(comboBox_losBand.Text) - 1;
        }

        public void GetLAS(out string file, out int band)
        {
            file = textBox_las.Text;
            band = int.Parse(comboBox_lasBand.Text) - 1;
        }

        /// <summary>
        /// Both radio buttons share this handler. Each chained assignment gives every listed
        /// control the same value, so one group is shown and the other hidden. button_browse_los is
        /// in neither list and stays visible in both modes, which is why its click handler branches
        /// on the mode.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            comboBox_losBand.Visible = comboBox_lasBand.Visible = label_las.Visible = label_los.Visible = textBox_los.Visible = textBox_las.Visible = button_browse_las.Visible = radioButton_Grid.Checked;

            textBox_XTrans.Visible = label_XTrans.Visible = textBox_YTrans.Visible = label_YTrans.Visible = textBox_ZTrans.Visible = label_ZTrans.Visible = textBox_XRot.Visible = label_XRot.Visible = textBox_YRot.Visible = label_YRot.Visible = textBox_ZRot.Visible = label_ZRot.Visible = textBox_ScaleDif.Visible = label_ScaleDif.Visible = radioButton_Parametric.Checked;
        }

        private void button_browse_los_Click(object sender, EventArgs e)
        {
            // Every exception is logged rather than shown, including the one GetOperation throws
            // when proj.db is missing.
            try
            {
                if (radioButton_Parametric.Checked)
                {
                    if (spatRef == null)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Spatial_Reference_has_to_be_set_, ResLibViewerStrings.Reproject_Data, MessageBoxExButtons.OK, MessageBoxExIcon.INFORMATION);
                    }
                    else
                    {
                        // allowReverse is false, so only operations defined from this system to
                        // WGS 84 are offered. The parameters are copied unchanged, with no
                        // inversion for the reverse direction.
                        var coordOperation = GetOperation(spatRef, SpatRefHelpers.GcsWgs84, getExtentFunc(), allowReverse: false, helmertOnly: true);
                        // The result is null when the user cancels, when nothing matches, or when
                        // the spatial references are missing; the text boxes are then left
                        // untouched.
                        if (coordOperation != null)
                        {
                            textBox_XTrans.Text = coordOperation.TX.ToString();
                            textBox_YTrans.Text = coordOperation.TY.ToString();
                            textBox_ZTrans.Text = coordOperation.TZ.ToString();
                            textBox_XRot.Text = coordOperation.RX.ToString();
                            textBox_YRot.Text = coordOperation.RY.ToString();
                            textBox_ZRot.Text = coordOperation.RZ.ToString();
                            textBox_ScaleDif.Text = coordOperation.ScaleDifference.ToString();
                        }
                    }
                }
                else
                {
                    // Grid mode: with a single multi-band file, both grids come from it.
                    // setLosFile has already chosen band 2 for LOS, and setLasFile keeps band 1
                    // for LAS.
                    string newFile = GuiHelpers.BrowseFile("Raster|" + RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter() + "|" + ResLibViewerStrings.All + "|*.*", 1, FileHelpers.FolderNameWithFinalBSlash(SpatRefSelection.GetInitialDatumShiftGridsDirectory()), "ToWgs84ShiftGrids");
                    if (newFile != null)
                    {
                        var info = setLosFile(newFile);
                        if (info.BandCount > 1)
                        {
                            setLasFile(newFile);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                GlobalLog.LogError(exc);
            }
        }

        /// <summary>
        /// Clears the band list and resets the band to "1" before opening the raster. The reader is
        /// opened with NeverCreatePyramid, only to count bands. For a missing file the text stays
        /// "1" with an empty list, and the method returns null.
        /// </summary>
        private RasterInformation setLosFile(string file)
        {
            textBox_los.Text = file;
            comboBox_losBand.Items.Clear();
            comboBox_losBand.Text = "1";
            if (File.Exists(file))
            {
                using (var mosaic = RasterCreator.OpenRasterReader(file, false, NeverCreatePyramid.Instance))
                {
                    for (int i = 1; i <= mosaic.Info.BandCount; ++i)
                    {
                        comboBox_losBand.Items.Add(i.ToString());
                    }
                    if (mosaic.Info.BandCount > 1)
                    {
                        comboBox_losBand.Text = "2";
                    }
                    return mosaic.Info;
                }
            }

            return null;
        }

        /// <summary>
        /// Works like setLosFile, but always keeps band 1 as the default, even for multi-band
        /// files.
        /// </summary>
        private RasterInformation setLasFile(string file)
        {
            textBox_las.Text = file;
            comboBox_lasBand.Items.Clear();
            comboBox_lasBand.Text = "1";
            if (File.Exists(file))
            {
                using (var mosaic = RasterCreator.OpenRasterReader(file, false, NeverCreatePyramid.Instance))
                {
                    for (int i = 1; i <= mosaic.Info.BandCount; ++i)
                    {
                        comboBox_lasBand.Items.Add(i.ToString());
                    }
                    return mosaic.Info;
                }
            }

            return null;
        }

        /// <summary>
        /// This button is visible only in grid mode, so it has no parametric branch.
        /// </summary>
        private void button_browse_las_Click(object sender, EventArgs e)
        {
            string newFile = GuiHelpers.BrowseFile("Raster|" + RasterCreator.GetSupportedFileExtensions().GetOpenFileFilter() + "|" + ResLibViewerStrings.All + "|*.*", 1, FileHelpers.FolderNameWithFinalBSlash(SpatRefSelection.GetInitialDatumShiftGridsDirectory()), "ToWgs84ShiftGrids");
            if (newFile != null)
            {
                setLasFile(newFile);
            }
        }

        /// <param name="helmertOnly">Provides the 7 parameters instead of an Epsg method name and operation code</param>
        public static CoordOperation GetOperation(ISpatRef sourceSpatRef, ISpatRef targetSpatRef, DGeometry extent = null, bool allowReverse = true, bool helmertOnly = false)
        {
            // Returns null when either spatial reference is null, when the dialog is cancelled, or
            // when nothing is found. It throws when proj.db is absent.
            if (sourceSpatRef != null && targetSpatRef != null)
            {
                // transformation is between two geographic systems, not two projections
                if (!sourceSpatRef.IsGeographic())
                {
                    // Projected systems are reduced to their base geographic system, so the query
                    // matches on geographic CRS codes.
                    sourceSpatRef = sourceSpatRef.GetGcs();
                }
                if (!targetSpatRef.IsGeographic())
                {
                    targetSpatRef = targetSpatRef.GetGcs();
                }
                string sourceEpsg = sourceSpatRef.GetEPSG().ToString();
                string targetEpsg = targetSpatRef.GetEPSG().ToString();

                if (extent != null)
                {
                    // The extent is converted to WGS 84 longitude and latitude so it can be
                    // compared with the west_lon, east_lon, south_lat and north_lat columns.
                    extent = extent.To(SpatRefHelpers.GcsWgs84);
                }

                // from https://epsg.org/files/gfx_datumtransformation-chart-v010-8_en.pdf
                string table = "coordinate_operation_view";
                if (helmertOnly)
                {
                    table = "helmert_transformation_table";
                }

                string file = Path.Combine(SpatRefSelection.GetInitialDatumShiftGridsDirectory(), "proj.db");
                if (File.Exists(file))
                {
                    var list = new List<CoordOperation>();

                    string sql = $"SELECT {table}.code, {table}.name, {table}.description, extent.name as area_name, {table}.source_crs_code, {table}.target_crs_code, scope.scope, {table}.deprecated";
                    if (helmertOnly)
                    {
                        sql += $", {table}.tx, {table}.ty, {table}.tz, {table}.rx, {table}.ry, {table}.rz, {table}.scale_difference";
                    }
                    else
                    {
                        sql += $", {table}.method_name";
                    }
                    // usage and extent are inner-joined to supply the area name. The LEFT JOIN
                    // keeps rows whose usage has no matching scope, with scope left null.
                    sql += $" FROM {table}, usage, extent LEFT JOIN scope ON scope.code = usage.scope_code WHERE {table}.code = usage.object_code AND usage.extent_code = extent.code";
                    // The opening double parenthesis is closed either by the reverse branch's "))"
                    // or by the single ")" below.
                    sql += $" AND (({table}.source_crs_code = '{sourceEpsg}' AND {table}.target_crs_code = '{targetEpsg}')";
                    if (allowReverse)
                    {
                        sql += $" OR ({table}.target_crs_code = '{sourceEpsg}' AND {table}.source_crs_code = '{targetEpsg}'))";
                    }
                    else
                    {
                        sql += ")";
                    }

                    if (extent != null)
                    {
                        // Two ranges overlap when the larger start is no greater than the smaller
                        // end. Example: extent X 5 to 10 against west_lon 8 and east_lon 20 gives
                        // MAX 8 <= MIN 10, so the row is kept. Invariant culture keeps the decimal
                        // point valid in SQL.
                        sql += $" AND (MAX({extent.Extent.Min.X.ToString(CultureInfo.InvariantCulture)}, west_lon) <= MIN({extent.Extent.Max.X.ToString(CultureInfo.InvariantCulture)}, east_lon) AND MAX({extent.Extent.Min.Y.ToString(CultureInfo.InvariantCulture)}, south_lat) <= MIN({extent.Extent.Max.Y.ToString(CultureInfo.InvariantCulture)}, north_lat))";
                    }

                    using (var table1 = FeatureTableLoader.CreateLoader(file, "{tableName}", sql).OpenExisting(ProcessInfo.NoDialog))
                    {
                        list.AddRange(table1.Features.OrderBy(f => (string)f["code"], Comparer<string>.Create(StringLogicalComparer.Compare)).Select(f =>
                        {
                            // Reversed is true when the row's source code is not found in
                            // sourceEpsg, meaning the row runs from target to source. Contains is
                            // a substring test. Deprecated is true only for an integer value of 1.
                            var operation = new CoordOperation()
                            {
                                Code = (string)f["code"],
                                Name = (string)f["name"],
                                Description = f["description"] as string,
                                Area = (string)f["area_name"],
                                Scope = f["scope"] as string,
                                Reversed = !sourceEpsg.Contains((string)f["source_crs_code"]),
                                Deprecated = f["deprecated"] as int? == 1
                            };
                            if (helmertOnly)
                            {
                                // A null parameter column becomes 0.0, so a row with only
                                // translations yields zero rotations and zero scale difference.
                                operation.TX = f.IsNull("tx") ? 0.0 : (double)f["tx"];
                                operation.TY = f.IsNull("ty") ? 0.0 : (double)f["ty"];
                                operation.TZ = f.IsNull("tz") ? 0.0 : (double)f["tz"];
                                operation.RX = f.IsNull("rx") ? 0.0 : (double)f["rx"];
                                operation.RY = f.IsNull("ry") ? 0.0 : (double)f["ry"];
                                operation.RZ = f.IsNull("rz") ? 0.0 : (double)f["rz"];
                                operation.ScaleDifference = f.IsNull("scale_difference") ? 0.0 : (double)f["scale_difference"];
                            }
                            else
                            {
                                operation.Method = f["method_name"] as string;
                            }
                            return operation;
                        }));
                    }

                    // Column headers match the CoordOperation property names; the parameter
                    // columns are added only in Helmert mode, and the Method column otherwise. A
                    // cancelled dialog falls through to return null.
                    if (list.Count > 0)
                    {
                        var columnHeader = new List<string> { "Code", "Name", "Area", "Description", "Scope", "Reversed", "Deprecated" };
                        if (helmertOnly)
                        {
                            columnHeader.AddRange(["TX", "TY", "TZ", "RX", "RY", "RZ", "ScaleDifference"]);
                        }
                        else
                        {
                            columnHeader.Add("Method");
                        }
                        using (var form = new SelectFromDataGridViewForm(ResLibViewerStrings.Select_Operation, list.Cast<object>().ToList(), columnHeader))
                        {
                            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                            {
                                return (CoordOperation)form.SelectedObject;
                            }
                        }
                    }
                    else
                    {
                        // try without extents
                        if (extent != null)
                        {
                            // The recursive call passes no extent, so at most one retry happens.
                            // Both references are already geographic by this point.
                            return GetOperation(sourceSpatRef, targetSpatRef, allowReverse: allowReverse, helmertOnly: helmertOnly);
                        }
                        // Reached when there are no rows and no extent to drop; the method then
                        // returns null.
                        MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, ResLibViewerStrings.Select_Operation, MessageBoxExButtons.OK, MessageBoxExIcon.WARNING);
                    }
                }
                else
                {
                    throw new Exception("proj.db not found.");
                }
            }
            return null;
        }

        /// <summary>
        /// One row from proj.db as shown in the selection dialog. TX through ScaleDifference are
        /// filled only in Helmert mode, and Method only otherwise.
        /// </summary>
        public class CoordOperation
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Scope { get; set; }
            public string Method { get; set; }
            public string Area { get; set; }
            public bool Reversed { get; set; }
            public bool Deprecated { get; set; }
            public double TX { get; set; }
            public double TY { get; set; }
            public double TZ { get; set; }
            public double RX { get; set; }
            public double RY { get; set; }
            public double RZ { get; set; }
            public double ScaleDifference { get; set; }
        }
    }
}
