/*
 * Loads a database table, a query result or a file as a feature layer, and lets the user choose
 * how geometry is read and which columns hold derived measurements. Data passes through a chain:
 * fillTables opens a table source from the connection text or a saved entry, GetTableInfo reads
 * one table or query into info and checks the matching geometry radio, SetColumns lists the
 * converters for that geometry, FormatChanged fills the column combos for the chosen converter,
 * and SpecialFieldsChanged fills the measurement combos. Each step clears the state below it
 * before rebuilding, so a failure anywhere leaves empty lists instead of stale ones. btnOk_Click
 * reads the final choices into a loader and adds the layer to the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.Forms
{
  /// <summary>
  /// Tool window for adding layers from a connection. Whether it stays open after a successful load
  /// depends on main.OtherSettings.
  /// </summary>
  public class QueryLayerForm : Form
  {
    /// <summary>
    /// Always true, so SetColumns drops every converter that cannot read any column of the current
    /// table.
    /// </summary>
    readonly bool onlyShowPossibleFormats = true;

    /// <summary>
    /// Names preselected in the geometry combo. FormatChanged walks the combo items in their own
    /// order and stops at the first one found in this set, so the combo order, not the order of
    /// this array, decides between two matches.
    /// </summary>
    readonly string[] commonGeometryFields = new string[] { "shape", "geometry", "geom", "geography" };

    /// <summary>
    /// Set while a saved connection is in use and null otherwise. When it is set, txtConnection
    /// shows the entry's name and is read-only, and fillTables and btnOk_Click ask the entry for
    /// the connection string.
    /// </summary>
    private ConnectionStringEntry connectionStringEntry;

    /// <summary>
    /// Column lists for one table or query. Unique and auto-increment columns are left out of both
    /// lists, so they are never offered as geometry, coordinate or measurement sources.
    /// numberFields is the numeric subset of allFields.
    /// </summary>
    private class QueryTableInfo
    {
      /// <summary>
      /// Description from the table source. Its geometry type, Z flag, spatial reference, filter
      /// support and columns drive the controls.
      /// </summary>
      public readonly FeatureTableInfo Info;

      public readonly List<string> numberFields = new List<string>();

      /// <summary>
      /// Each name is kept with its type, so converters can be filtered with IsPossibleSourceType.
      /// </summary>
      public readonly List<Tuple<string, Type>> allFields = new List<Tuple<string, Type>>();

      public QueryTableInfo(FeatureTableInfo info)
      {
        this.Info = info;

        for (int i = 0; i < info.ColumnCount; i++)
        {
          DataColumn column = info[i];
          if (!column.Unique && !column.AutoIncrement)
          {
            // A numeric column goes into both lists. Every other kept column goes only into
            // allFields.
            if (DataTableHelpers.IsNumericType(column.DataType))
              numberFields.Add(column.ColumnName);
            allFields.Add(new Tuple<string, Type>(column.ColumnName, column.DataType));
          }
        }
      }
    }

    /// <summary>
    /// Supplies the map's spatial reference and settings, and receives the new layers.
    /// </summary>
    MapViewerManager main;

    /// <summary>
    /// Reference passed to the loader. The map button, the selection dialog and the native format
    /// set it, and GetTableInfo and the Delete key reset it to null.
    /// </summary>
    ISpatRef spatialReference;

    /// <summary>
    /// Null until a connection opens. GetTableInfo reads nothing while it is null.
    /// </summary>
    IFeatureTableInfoSource tableSource;
    /// <summary>
    /// Null until a table or query has been read. Every method that fills controls checks it before
    /// using the columns.
    /// </summary>
    QueryTableInfo info;

    /// <summary>
    /// Connection text last passed to fillTables, so leaving the box without an edit does not
    /// reload.
    /// </summary>
    string lastConnectionStr;

    public QueryLayerForm(MapViewerManager main)
    {
      this.main = main;
      InitializeComponent();

      // Runs after InitializeComponent, because it needs the controls to exist.
      GuiHelpers.FixDpiScalingIssues(this);
      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Builds the column mapping the loader uses from the current selections. Point coordinates map
    /// X, Y and optionally Z, and a generic converter maps one geometry column.
    /// </summary>
    SpecialColumnNames getSpecialColumnNames()
    {
      // Starts from the None defaults, so every mapping below is set explicitly.
      SpecialColumnNamesCreator snc = new SpecialColumnNamesCreator(SpecialColumnNamesDefaultsType.None);
      // X and Y are always mapped for point coordinates. Height is mapped only when the Z checkbox
      // is checked.
      if (comboBox_type.SelectedItem is PointCoordinatesConverterEntry)
      {
        snc[SpecialColumn.Point_X] = comboBox_1.SelectedItem.ToString();
        snc[SpecialColumn.Point_Y] = comboBox_2.SelectedItem.ToString();
        if (checkBox_zaware.Checked)
          snc[SpecialColumn.Point_Z] = comboBox_3.SelectedItem.ToString();

      }
      else
      {
        GenericGeometryConverterEntry converterEntry = comboBox_type.SelectedItem as GenericGeometryConverterEntry;
        // A generic converter reads a single column, chosen in comboBox_1, and that column is
        // mapped to the converter's first special column.
        if (converterEntry != null)
          snc[converterEntry.SpecialColumns[0]] = comboBox_1.SelectedItem.ToString();
      }

      // Measurement columns are added only when special fields are on. Combos with no selection
      // are skipped, so each mapping is optional.
      if (checkBox_specialFields.Checked)
      {
        // A line maps its plain length, its metre and kilometre lengths, and its part count.
        if (radioButton_Line.Checked)
        {
          if (comboBox_shapeLength.SelectedItem != null)
            snc[SpecialColumn.Polyline_Length] = comboBox_shapeLength.SelectedItem.ToString();
          if (comboBox_shapeLengthM.SelectedItem != null)
            snc[SpecialColumn.Metric_LengthM] = comboBox_shapeLengthM.SelectedItem.ToString();
          if (comboBox_shapeLengthKm.SelectedItem != null)
            snc[SpecialColumn.Metric_LengthKm] = comboBox_shapeLengthKm.SelectedItem.ToString();

          if (comboBox_shapeLineCount.SelectedItem != null)
            snc[SpecialColumn.Polyline_PartCount] = comboBox_shapeLineCount.SelectedItem.ToString();
        }
        if (radioButton_Polygon.Checked)
        {
          // For polygons, the plain length combo maps to the circumference column. The metre and
          // kilometre combos map to the same length columns as for lines.
          if (comboBox_shapeLength.SelectedItem != null)
            snc[SpecialColumn.Polygon_Perimeter] = comboBox_shapeLength.SelectedItem.ToString();
          if (comboBox_shapeLengthM.SelectedItem != null)
            snc[SpecialColumn.Metric_LengthM] = comboBox_shapeLengthM.SelectedItem.ToString();
          if (comboBox_shapeLengthKm.SelectedItem != null)
            snc[SpecialColumn.Metric_LengthKm] = comboBox_shapeLengthKm.SelectedItem.ToString();

          if (comboBox_shapeArea.SelectedItem != null)
            snc[SpecialColumn.Polygon_Area] = comboBox_shapeArea.SelectedItem.ToString();
          if (comboBox_shapeAreaM2.SelectedItem != null)
            snc[SpecialColumn.Metric_AreaM2] = comboBox_shapeAreaM2.SelectedItem.ToString();
          if (comboBox_shapeAreaHa.SelectedItem != null)
            snc[SpecialColumn.Metric_AreaHa] = comboBox_shapeAreaHa.SelectedItem.ToString();
          if (comboBox_shapeAreaKm2.SelectedItem != null)
            snc[SpecialColumn.Metric_AreaKm2] = comboBox_shapeAreaKm2.SelectedItem.ToString();

          if (comboBox_shapeOutRingCount.SelectedItem != null)
            snc[SpecialColumn.Polygon_OuterRingCount] = comboBox_shapeOutRingCount.SelectedItem.ToString();
          if (comboBox_shapeInRingCount.SelectedItem != null)
            snc[SpecialColumn.Polygon_InnerRingCount] = comboBox_shapeInRingCount.SelectedItem.ToString();

          if (comboBox_shapeVertexCount.SelectedItem != null)
            snc[SpecialColumn.Geometry_VertexCount] = comboBox_shapeVertexCount.SelectedItem.ToString();
        }
      }

      return snc.Create();
    }

    private void txtConnection_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter moves focus to the next control. The resulting Leave event then reloads the tables.
      if (e.KeyChar == '\r')
        ProcessTabKey(true);
    }

    private void txtConnection_Leave(object sender, EventArgs e)
    {
      // A read-only box means a saved entry is in use and its text is not a connection string.
      // Reloading happens only when the text changed since the last load.
      if (!txtConnection.ReadOnly)
        if (lastConnectionStr != txtConnection.Text)
          fillTables();
    }

    /// <summary>
    /// Opens a table source for the current connection, fills the table list, and then rereads the
    /// column information. It runs after every change of connection: leaving the edited box,
    /// picking a saved entry, browsing, or reset.
    /// </summary>
    private void fillTables()
    {
      // Clear all dependent state before loading, so a connection that fails to open leaves no
      // table source, table list or query from the previous connection.
      tableSource = null;
      info = null;
      comboBox_Tables.DataSource = null;
      txtQuery.Text = string.Empty;
      try
      {
        // lastConnectionStr stores the text box value even when a saved entry supplies the real
        // connection string, so txtConnection_Leave compares like with like.
        string conn_text = lastConnectionStr = txtConnection.Text;
        if (connectionStringEntry != null)
        {
          conn_text = connectionStringEntry.GetConnectionString();
        }
        // An empty connection loads nothing, and the cleared controls stay empty.
        if (!string.IsNullOrEmpty(conn_text))
        {
          // A null source means the connection was not recognised, and the form then keeps no
          // source.
          IFeatureTableInfoSource newTableSource = FeatureTableLoader.GetFeatureTableInfoSource(conn_text);
          if (newTableSource != null)
          {
            // The names are sorted, so the list and the default query use a stable order.
            string[] tables = newTableSource.GetTableNames().Order().ToArray();
            // && binds tighter than ||: a source without query support always goes to table mode,
            // and one with query support goes to table mode only if it lists at least one table;
            // otherwise query mode is chosen.
            if (!newTableSource.SupportsQuery || tables != null && tables.Length > 0)
            {
              radioButton_Table.Checked = true;
              comboBox_Tables.DataSource = tables;
              // The default query targets the first sorted table. For tables roads and parcels it
              // becomes SELECT * FROM parcels.
              if (newTableSource.SupportsQuery)
                txtQuery.Text = "SELECT * FROM " + tables[0];
              else txtQuery.Text = null;
            }
            else radioButton_Query.Checked = true;
            // Assigned only after the radio and list changes above, so the GetTableInfo calls
            // those changes trigger find no source and read nothing. The final GetTableInfo below
            // then reads the table with the source in place.
            tableSource = newTableSource;
            // The query box and query mode are usable only when the source supports queries.
            txtQuery.Enabled = tableSource.SupportsQuery;
            radioButton_Table.Enabled = tables != null;
            radioButton_Query.Enabled = tableSource.SupportsQuery;
          }
        }
      } catch (Exception ex)
      {
        // This message for an Access file in a 64-bit process is replaced by a hint about the
        // 64-bit Access driver. Every other error is logged unchanged.
        if (ex.Message == "Could not open TableSource." && txtConnection.Text != null &&
            (txtConnection.Text.Contains(".mdb") || txtConnection.Text.Contains(".accdb")) &&
            Environment.Is64BitProcess)
          GlobalLog.LogError(new Exception(ResLibViewerStrings.Unable_to_initialize_Microsoft_Access_Driver_for_64_bit_, ex));
        else
          GlobalLog.LogError(ex);
      }
      // Runs after both success and failure, so the column controls always match the current
      // tableSource, including when it is null.
      GetTableInfo();
    }

    /// <summary>
    /// Shared by the Table and Query radios.
    /// </summary>
    private void radioButton_Query_Table_CheckedChanged(object sender, EventArgs e)
    {
      // Both radio buttons fire when the choice changes. Only the one becoming checked reacts, so
      // the table info is read once.
      if (((RadioButton)sender).Checked)
      {
        // The table list and the filter work only in table mode, and the query box only in query
        // mode.
        comboBox_Tables.Enabled = textBox_filter.Enabled = radioButton_Table.Checked;
        txtQuery.Enabled = radioButton_Query.Checked;
        GetTableInfo();
      }
    }

    /// <summary>
    /// A new table selection rereads its columns.
    /// </summary>
    private void comboBox_Tables_SelectedIndexChanged(object sender, EventArgs e)
    {
      GetTableInfo();
    }

    /// <summary>
    /// As in the connection box, Enter moves focus on, and the Leave handler then runs.
    /// </summary>
    private void txtQuery_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r')
        ProcessTabKey(true);
    }

    /// <summary>
    /// Unlike the connection box, leaving the query box always rereads, even when the text did not
    /// change.
    /// </summary>
    private void txtQuery_Leave(object sender, EventArgs e)
    {
      GetTableInfo();

    }

    /// <summary>
    /// Reads the columns of the selected table or the query result into info and checks the
    /// matching geometry radio. The spatial reference and the geometry controls are reset first.
    /// </summary>
    private void GetTableInfo()
    {
      info = null;
      spatialReference = null;
      textBox_SpatRef.Text = string.Empty;
      // Checking "none" first fires radioButton_CheckedChanged, which clears the converter and
      // column choices before the new table is read.
      radioButton_none.Checked = true;
      try
      {
        if (tableSource != null)
        {
          FeatureTableInfo tableInfo = null;
          // In table mode with no table selected, the query text is used instead if there is any.
          // The query text serves as both the name and the query.
          if (radioButton_Table.Checked && comboBox_Tables.SelectedItem != null)
            tableInfo = tableSource.GetTableInfoByName((string)comboBox_Tables.SelectedItem);
          else if (!string.IsNullOrEmpty(txtQuery.Text))
            tableInfo = tableSource.GetQueryTableInfo(txtQuery.Text, txtQuery.Text);

          if (tableInfo != null)
          {
            // This local shadows the field on purpose. Checking a radio button below runs
            // SetColumns while the field is still null, and the field is only assigned after all
            // radio changes, so the final SetColumns call sees the new info.
            QueryTableInfo info = new QueryTableInfo(tableInfo);
            // A source type not matched here leaves none checked from above.
            if (info.Info.GeometryType == GeometryType.MultiPoint)
              radioButton_Point.Checked = true;
            else if (info.Info.GeometryType == GeometryType.Polyline || info.Info.GeometryType == GeometryType.Line)
              radioButton_Line.Checked = true;
            else if (info.Info.GeometryType == GeometryType.Polygon || info.Info.GeometryType == GeometryType.MultiPolygon)
              radioButton_Polygon.Checked = true;
            else if (info.Info.GeometryType == GeometryType.Unknown)
              radioButton_unknown.Checked = true;
            else if (info.Info.GeometryType == GeometryType.None)
              radioButton_none.Checked = true;

            this.info = info;
            // The filter box follows the table's own filter support.
            textBox_filter.Enabled = tableInfo.SupportsFilterWhereClause;
          }
        }
      } catch (Exception ex)
      { GlobalLog.LogError(ex); }
      // Always runs, even after a failure, so the geometry type, converter and column controls
      // never keep values from the previous table.
      SetColumns();
    }

    /// <summary>
    /// Takes the map's reference and shows it as WKT.
    /// </summary>
    private void button_mapSpatRef_Click(object sender, EventArgs e)
    {
      spatialReference = main.SpatialReference;
      textBox_SpatRef.Text = spatialReference.GetSpatRefWkt();
    }

    /// <summary>
    /// The dialog starts from the current reference.
    /// </summary>
    private void button_selSpatRef_Click(object sender, EventArgs e)
    {
      spatialReference = SelectSpatialReferenceForm.SelectSpatialReference(spatialReference, main);
      textBox_SpatRef.Text = spatialReference.GetSpatRefWkt();
    }

    private void radioButton_CheckedChanged(object sender, EventArgs e)
    {
      // Same pattern as above: only the newly checked geometry radio rebuilds the columns.
      if (((RadioButton)sender).Checked)
        SetColumns();
    }

    /// <summary>
    /// Rebuilds the converter choices for the checked geometry radio, then the column and
    /// special-field controls that depend on them. With none checked, every geometry control is
    /// hidden.
    /// </summary>
    private void SetColumns()
    {
      // Clearing the source drops the old converter before the new list is built.
      comboBox_type.DataSource = null;
      comboBox_type.SelectedItem = null;
      GeometryType geometryType = getGeometryType();
      if (geometryType != GeometryType.None)
      {
        label4.Visible = comboBox_type.Visible = true;

        List<GeometryConverterEntry> dataSource = new List<GeometryConverterEntry>();

        // The native reader is offered only when the chosen type matches the source type (a multi
        // type also accepts its single form) or when the source type is unknown.
        if (info != null)
          if (geometryType == info.Info.GeometryType ||
              (geometryType == GeometryType.Polyline && info.Info.GeometryType == GeometryType.Line) ||
              (geometryType == GeometryType.MultiPolygon && info.Info.GeometryType == GeometryType.Polygon) ||
              info.Info.GeometryType == GeometryType.Unknown
              )
            dataSource.Add(new NativeGeometryConverterEntry());
        // When the native reader is offered it comes first, so it becomes the default selection
        // below.
        dataSource.AddRange(GeometryConverterEntry.GetGeometryConverterEntries(geometryType));

        // check if format can be read
        if (onlyShowPossibleFormats && info != null && info.allFields.Count > 0)
        {
          // Keeps only converters that can read at least one remaining column type.
          dataSource = dataSource.Where(e => info.allFields.Exists(col => e.IsPossibleSourceType(col.Item2))).ToList();
        }


        comboBox_type.DataSource = dataSource;

        // The first converter is selected when any remain. An empty list leaves no converter
        // selected.
        if (comboBox_type.Items.Count > 0)
          comboBox_type.SelectedItem = comboBox_type.Items[0];

        // Points have no length or area, so special-field mapping is switched off.
        if (geometryType == GeometryType.MultiPoint)
          checkBox_specialFields.Checked = false;
      }
      else
      {
        comboBox_type.Visible = label4.Visible = comboBox_1.Visible = label_1.Visible = comboBox_2.Visible = label_2.Visible =
          label_3.Visible = comboBox_3.Visible = checkBox_zaware.Visible = false;
      }
      // Runs in both branches, so the column combos always match the final converter.
      FormatChanged();


      // getGeometryType only returns the multi forms, so these two values cover the line and
      // polygon choices.
      panel_specialFields.Enabled = geometryType == GeometryType.MultiPolygon || geometryType == GeometryType.Polyline;
      // Refilled after the panel state changes, so its combos match the current info.
      SpecialFieldsChanged();
    }

    private void comboBox_type_SelectedIndexChanged(object sender, EventArgs e)
    {
      FormatChanged();
    }

    /// <summary>
    /// The third combo holds Z only for point coordinates. Other converters keep it hidden.
    /// </summary>
    private void checkBox_zaware_CheckedChanged(object sender, EventArgs e)
    {
      if (comboBox_type.SelectedItem is PointCoordinatesConverterEntry)
        label_3.Visible = comboBox_3.Visible = checkBox_zaware.Checked;
    }

    /// <summary>
    /// Fills and shows the column combos for the selected converter: numeric X, Y and Z for point
    /// coordinates, none for the native reader, and a compatible geometry column for a generic
    /// converter. It also sets the Z checkbox and, for the native reader, the spatial reference.
    /// </summary>
    private void FormatChanged()
    {
      comboBox_1.DataSource = null;
      comboBox_2.DataSource = null;
      if (comboBox_type.SelectedItem is PointCoordinatesConverterEntry)
      {
        // label_1 is shared with generic converters, which relabel it as the geometry column.
        label_1.Text = "X:";

        if (info != null)
        {
          // Separate arrays keep the X, Y and Z selections independent, as in
          // SpecialFieldsChanged.
          comboBox_1.DataSource = info.numberFields.ToArray();
          // The checks run in order, so the last match wins: "Longitude" beats "Lon", which beats
          // "X". If none of these names exists, the combo keeps its default first item.
          if (comboBox_1.Items.Contains("X"))
            comboBox_1.SelectedItem = "X";
          if (comboBox_1.Items.Contains("Lon"))
            comboBox_1.SelectedItem = "Lon";
          if (comboBox_1.Items.Contains("Longitude"))
            comboBox_1.SelectedItem = "Longitude";

          comboBox_2.DataSource = info.numberFields.ToArray();
          if (comboBox_2.Items.Contains("Y"))
            comboBox_2.SelectedItem = "Y";
          if (comboBox_2.Items.Contains("Lat"))
            comboBox_2.SelectedItem = "Lat";
          if (comboBox_2.Items.Contains("Latitude"))
            comboBox_2.SelectedItem = "Latitude";

          comboBox_3.DataSource = info.numberFields.ToArray();
          if (comboBox_3.Items.Contains("Z"))
            comboBox_3.SelectedItem = "Z";
          if (comboBox_3.Items.Contains("Height"))
            comboBox_3.SelectedItem = "Height";
        }

        // Z is optional for point coordinates, so the checkbox always stays editable.
        checkBox_zaware.Visible = true;
        checkBox_zaware.Enabled = true;

        label_1.Visible = comboBox_1.Visible = true;
        label_2.Visible = comboBox_2.Visible = true;
        // The Z combo shows only while Z is checked. checkBox_zaware_CheckedChanged keeps this in
        // step afterwards.
        label_3.Visible = comboBox_3.Visible = checkBox_zaware.Checked;
      }
      else if (comboBox_type.SelectedItem is NativeGeometryConverterEntry)
      {
        checkBox_zaware.Visible = true;
        // The Z flag can only be edited when the source's geometry type is unknown. Otherwise it
        // is copied from the source.
        checkBox_zaware.Enabled = info == null || info.Info.GeometryType == GeometryType.Unknown;
        if (info != null && info.Info.GeometryType != GeometryType.Unknown)
        {
          // Z follows the source, and any state the user set earlier is overwritten.
          checkBox_zaware.Checked = info.Info.ZAware;
        }

        label_1.Visible = comboBox_1.Visible = false;
        label_2.Visible = comboBox_2.Visible = false;
        label_3.Visible = comboBox_3.Visible = false;

        // Choosing the native format replaces any spatial reference picked earlier with the one
        // the source declares, if it declares one.
        if (info?.Info.SpatialReference != null)
        {
          spatialReference = info.Info.SpatialReference;
          textBox_SpatRef.Text = spatialReference.GetSpatRefWkt();
        }
      }
      else
      {
        // Null means no converter is selected, and the controls then keep their current state.
        var converterEntry = comboBox_type.SelectedItem as GenericGeometryConverterEntry;
        if (converterEntry != null)
        {
          label_1.Text = ResLibGoStrings.Geometry + ":";

          if (info != null)
          {
            // Only columns whose type the converter can read are offered.
            comboBox_1.DataSource = info.allFields.Where(t =>
            converterEntry.IsPossibleSourceType(t.Item2)).Select(t => t.Item1).ToArray();
            // Preselects the first column whose name is a common geometry name, compared
            // case-insensitively. For example, a column named "GEOM" is selected.
            foreach (string item in comboBox_1.Items)
            {
              if (commonGeometryFields.Contains(item, StringComparer.InvariantCultureIgnoreCase))
              {
                comboBox_1.SelectedItem = item;
                break;
              }
            }
          }

          // A converter with a fixed Z setting forces the checkbox and hides it. btnOk_Click then
          // sends no Z value, because it only reads a visible, enabled checkbox.
          if (converterEntry.ZAware.HasValue)
          {
            checkBox_zaware.Checked = converterEntry.ZAware.Value;
            checkBox_zaware.Visible = false;
            checkBox_zaware.Enabled = false;
          }
          else
          {
            checkBox_zaware.Visible = true;
            checkBox_zaware.Enabled = true;
          }

          label_1.Visible = comboBox_1.Visible = true;
          label_2.Visible = comboBox_2.Visible = false;
          label_3.Visible = comboBox_3.Visible = false;
        }
      }
    }

    private void checkBox_specialFields_CheckedChanged(object sender, EventArgs e)
    {
      SpecialFieldsChanged();
    }

    /// <summary>
    /// Refills every measurement combo from info and enables each group for the geometry it applies
    /// to. The selections reset to none on every call, so changing the table, the geometry or the
    /// checkbox drops earlier mappings.
    /// </summary>
    private void SpecialFieldsChanged()
    {
      comboBox_shapeLength.DataSource = null;
      comboBox_shapeLengthM.DataSource = null;
      comboBox_shapeLengthKm.DataSource = null;

      comboBox_shapeArea.DataSource = null;
      comboBox_shapeAreaM2.DataSource = null;
      comboBox_shapeAreaHa.DataSource = null;
      comboBox_shapeAreaKm2.DataSource = null;

      comboBox_shapeOutRingCount.DataSource = null;
      comboBox_shapeInRingCount.DataSource = null;

      comboBox_shapeLineCount.DataSource = null;

      comboBox_shapeVertexCount.DataSource = null;


      // The length and vertex-count controls are enabled whenever special fields are on, for lines
      // and polygons alike.
      label_shapeVertexCount.Enabled =
      comboBox_shapeVertexCount.Enabled =
      label_shapeLengthKm.Enabled =
      comboBox_shapeLengthKm.Enabled =
      label_shapeLengthM.Enabled =
      comboBox_shapeLengthM.Enabled =
      label_shapeLength.Enabled =
        comboBox_shapeLength.Enabled =
        checkBox_specialFields.Checked;

      // Area and ring counts apply only to polygons.
      label_shapeAreaKm2.Enabled =
      comboBox_shapeAreaKm2.Enabled =
      label_shapeAreaHa.Enabled =
      comboBox_shapeAreaHa.Enabled =
      label_shapeAreaM2.Enabled =
      comboBox_shapeAreaM2.Enabled =
      label_shapeArea.Enabled =
        comboBox_shapeArea.Enabled =
        label_shapeOutRingCount.Enabled =
        comboBox_shapeOutRingCount.Enabled =
        comboBox_shapeInRingCount.Enabled =
        label_shapeInRingCount.Enabled =
        checkBox_specialFields.Checked && radioButton_Polygon.Checked;

      // Part count applies only to lines.
      label_shapeLineCount.Enabled =
        comboBox_shapeLineCount.Enabled = checkBox_specialFields.Checked && radioButton_Line.Checked;

      // Without info the combos stay empty.
      if (info != null)
      {
        comboBox_shapeLength.DataSource = info.numberFields.ToArray();
        // No field is mapped by default. The user must choose each special field explicitly.
        comboBox_shapeLength.SelectedItem = null;


        comboBox_shapeLengthM.DataSource = info.numberFields.ToArray();
        comboBox_shapeLengthM.SelectedItem = null;

        comboBox_shapeLengthKm.DataSource = info.numberFields.ToArray();
        comboBox_shapeLengthKm.SelectedItem = null;


        comboBox_shapeArea.DataSource = info.numberFields.ToArray();
        comboBox_shapeArea.SelectedItem = null;

        comboBox_shapeAreaM2.DataSource = info.numberFields.ToArray();
        comboBox_shapeAreaM2.SelectedItem = null;

        comboBox_shapeAreaHa.DataSource = info.numberFields.ToArray();
        comboBox_shapeAreaHa.SelectedItem = null;

        comboBox_shapeAreaKm2.DataSource = info.numberFields.ToArray();
        comboBox_shapeAreaKm2.SelectedItem = null;

        comboBox_shapeOutRingCount.DataSource = info.numberFields.ToArray();
        comboBox_shapeOutRingCount.SelectedItem = null;

        comboBox_shapeInRingCount.DataSource = info.numberFields.ToArray();
        comboBox_shapeInRingCount.SelectedItem = null;


        comboBox_shapeLineCount.DataSource = info.numberFields.ToArray();
        comboBox_shapeLineCount.SelectedItem = null;

        comboBox_shapeVertexCount.DataSource = info.numberFields.ToArray();
        comboBox_shapeVertexCount.SelectedItem = null;

      }
    }

    private void textBox_SpatRef_KeyDown(object sender, KeyEventArgs e)
    {
      // The spatial reference box is read-only, so Delete is the only way to clear the reference.
      if (e.KeyCode == Keys.Delete)
      {
        spatialReference = null;
        textBox_SpatRef.Text = "";
      }
    }

    /// <summary>
    /// Maps the checked radio to the type used for converters. The default None covers both the
    /// none radio and the case where no radio is checked.
    /// </summary>
    private GeometryType getGeometryType()
    {
      GeometryType geomType = GeometryType.None;
      if (radioButton_Point.Checked)
        geomType = GeometryType.MultiPoint;
      else if (radioButton_Line.Checked)
        geomType = GeometryType.Polyline;
      else if (radioButton_Polygon.Checked)
        geomType = GeometryType.MultiPolygon;
      else if (radioButton_unknown.Checked)
        geomType = GeometryType.Unknown;
      return geomType;
    }

    /// <summary>
    /// Turns the current choices into a loader call and adds the resulting layer to the map.
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
      try
      {
        string tableName;
        string query;
        string filter;

        // In table mode the filter applies and no query is sent. In query mode the query text is
        // also used as the table name and any filter is ignored.
        if (radioButton_Table.Checked)
        {
          tableName = ((string)comboBox_Tables.SelectedItem);
          filter = textBox_filter.Text;
          query = null;
        }
        else
        {
          tableName = (txtQuery.Text);
          filter = null;
          query = txtQuery.Text;
        }

        // Each Setting stays default-constructed unless a branch below gives it a value.
        Setting<GeometryType> geometryType = new Setting<GeometryType>();
        Setting<bool> zaware = new Setting<bool>();
        Setting<ISpatRef> spatRef = new Setting<ISpatRef>();


        // Geometry type and Z are overridden only when the source has a geometry. The spatial
        // reference is always set explicitly to null.
        if (this.radioButton_none.Checked)
        {
          // A source that already has no geometry needs no override.
          if (info.Info.GeometryType != GeometryType.None)
          {
            geometryType = new Setting<GeometryType>(GeometryType.None);
            zaware = new Setting<bool>(false);
          }
          spatRef = new Setting<ISpatRef>(null);
        }
        else
        {
          // only change options if they are new and relevant
          bool native = comboBox_type.SelectedItem is NativeGeometryConverterEntry;
          GeometryType _geometryType = getGeometryType();
          // With the native reader, the source's geometry type is kept unless the source reports
          // Unknown and the user picked a concrete type.
          if (!native ||
          info.Info.GeometryType == GeometryType.Unknown &&
                     _geometryType != GeometryType.Unknown)
          {
            // Example: the native reader on a source that reports Unknown, with Line checked,
            // passes Polyline. The native reader on a Polygon source passes nothing.
            geometryType = new Setting<GeometryType>(_geometryType);
          }
          // The Z setting is passed only when the user could actually edit it.
          if (checkBox_zaware.Visible && checkBox_zaware.Enabled)
          {
            zaware = new Setting<bool>(this.checkBox_zaware.Checked);
          }
          // The spatial reference is passed for non-native converters, or when it differs from the
          // one the native source declares.
          if (!native || !spatialReference.IsEqual(info.Info.SpatialReference))
          {
            spatRef = new Setting<ISpatRef>(spatialReference);
          }
        }

        ProcessInfo pi;
        // The progress scope covers both creating the layer and adding it to the map.
        using (ProcessInfo.Create(out pi, ResLibGoDataStrings.Loading_Data___))
        {
          // When a saved entry is in use, the text box shows the entry's name rather than a
          // connection string, so the entry must supply the real string.
          string conn_text = txtConnection.Text;
          if (connectionStringEntry != null)
          {
            conn_text = connectionStringEntry.GetConnectionString();
          }

          // getSpecialColumnNames is read here, at load time, from the current combo selections.
          FeatureLayer layer = FeatureLayer.CreateFromLoader(pi, FeatureTableLoader.CreateLoader(conn_text, tableName, query, getSpecialColumnNames(), filter, null, null, geometryType, zaware, spatRef), main);
          main.AddLayers(layer);
        }
        // If the setting is off, the form stays open so more layers can be added.
        if (main.OtherSettings.CloseToolWindowsOnSuccess)
          Close();
      } catch (Exception ex)
      {
        // Errors are logged and the form stays open, so the user can correct the input and try
        // again.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        GlobalLog.LogError(ex);
        return;
      }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Picks a saved connection and switches the form to saved mode: a read-only box showing the
    /// name, Reset shown in place of Open, and Save disabled. Browsing and reset switch back.
    /// </summary>
    private void button_Open_Click(object sender, EventArgs e)
    {
      SelectConnectionStringForm form = new SelectConnectionStringForm(ConnectionStore.Instance);
      if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
      {
        // A dialog closed with OK but without a choice changes nothing.
        if (form.ConnectionString != null)
        {
          txtConnection.ReadOnly = true;
          txtConnection.Text = form.ConnectionString.Value.Item1;
          connectionStringEntry = form.ConnectionString.Value.Item2;
          this.button_Open.Visible = false;
          this.buttonReset.Visible = true;
          this.buttonSaveConnection.Enabled = false;
          fillTables();
        }
      }
    }

    /// <summary>
    /// Browses for a data file in the configured default directory and uses it as the connection.
    /// </summary>
    private void button_browse_Click(object sender, EventArgs e)
    {
      string connStr = GuiHelpers.BrowseFile(filter: null, filterIndex: 1, restoreKey: GuiHelpers.VectorInputRestoreKey, initialDirectory: main.OtherSettings.DefaultDataDirectory);
      if (connStr != null)
      {
        string newConn;
        // When the loader can build a full connection string from the path, that string replaces
        // the path. Otherwise the path is used as it is.
        if (FeatureTableLoader.TryGetFullConnectionString(connStr, out newConn))
          connStr = newConn;
        // Browsing for a file drops any saved entry and makes the connection editable again.
        if (connectionStringEntry != null)
        {
          txtConnection.ReadOnly = false;
          connectionStringEntry = null;
          this.button_Open.Visible = true;
          this.buttonReset.Visible = false;
          this.buttonSaveConnection.Enabled = true;
        }
        txtConnection.Text = connStr;
        fillTables();
      }
    }

    /// <summary>
    /// Leaves saved mode and clears the connection. fillTables then finds the text empty and clears
    /// every dependent control.
    /// </summary>
    private void buttonReset_Click(object sender, EventArgs e)
    {
      txtConnection.ReadOnly = false;
      txtConnection.Text = string.Empty;
      connectionStringEntry = null;
      this.button_Open.Visible = true;
      this.buttonReset.Visible = false;
      this.buttonSaveConnection.Enabled = true;
      fillTables();
    }

    private void comboBox_specialField_KeyDown(object sender, KeyEventArgs e)
    {
      // The special-field combos use DropDownList style and accept no typing, so Back or Delete
      // clears the mapping instead.
      if (e.KeyValue == (char)Keys.Back || e.KeyValue == (char)Keys.Delete)
      {
        // The same handler serves every special-field combo.
        ComboBox cb = sender as ComboBox;
        if (cb != null)
          cb.SelectedItem = null;
      }
    }

    /// <summary>
    /// Opens the where-clause builder over the current columns with the existing clause. Nothing
    /// happens before a table has been read.
    /// </summary>
    private void textBox_filter_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (info != null)
      {

        WhereClauseBuilderForm form = new WhereClauseBuilderForm(info.Info.GetColumns(), false, oldWhereClause: textBox_filter.Text);
        if (GuiHelpers.ShowDialogEx(form, this) == DialogResult.OK)
          textBox_filter.Text = form.WhereClause;
      }

    }

    /// <summary>
    /// Row object for the column grid, which shows its Name and Type properties.
    /// </summary>
    class DataTableColumnInformation
    {
      readonly DataColumn column;

      /// <summary>
      /// Localized names of the field types, used by Type.
      /// </summary>
      LibGo.PropertyBag.Localization.LocalizedList<FeatureFieldType> localizedFieldTypes = LibGo.PropertyBag.Localization.LocalizedEnums.Default.GetEnumLocalization<FeatureFieldType>();

      public DataTableColumnInformation(DataColumn column)
      {
        this.column = column;
      }

      public string Name
      {
        get { return column.ColumnName; }
      }

      /// <summary>
      /// Example: a string column with MaxLength 50 shows the localized string type name followed
      /// by "(50)". The DataColumn default MaxLength of -1 adds no suffix. Types without a
      /// field-type mapping show their CLR type name.
      /// </summary>
      public string Type
      {
        get
        {
          FeatureFieldType type = column.DataType.GetFieldType();
          string typeStr;
          if (type == FeatureFieldType.Other)
            typeStr = column.DataType.Name;
          else
            typeStr = localizedFieldTypes.GetText(type);
          string typeLen = "";
          if (column.DataType == typeof(string) && column.MaxLength > 0)
            typeLen = "(" + column.MaxLength.ToString() + ")";
          return typeStr + typeLen;
        }
      }
    }

    /// <summary>
    /// Lists the current table's columns in a grid. Nothing happens before a table has been read.
    /// </summary>
    private void buttonColumnInfo_Click(object sender, EventArgs e)
    {
      if (info != null)
      {
        List<object> values = new List<object>();
        foreach (DataColumn column in info.Info.GetColumns())
          values.Add(new DataTableColumnInformation(column));
        // These strings name the DataTableColumnInformation properties shown as grid columns, so
        // they must match those property names.
        List<string> propNames = new List<string>();
        propNames.Add("Name");
        propNames.Add("Type");

        List<string> labels = new List<string>();
        labels.Add(ResLibViewerStrings.Name);
        labels.Add(ResLibViewerStrings.type);

        // The localized labels head the grid columns in the same order as propNames.
        DataGridViewForm buiForm = new DataGridViewForm(ResLibViewerStrings.Columns, values, propNames, labels, true);
        GuiHelpers.ShowOnTopOf(buiForm, this);
      }
    }

    /// <summary>
    /// Shared by all combos, so long entries fit when the list opens.
    /// </summary>
    private void comboBox_DropDown(object sender, EventArgs e)
    {
      GuiHelpers.AdjustComboBoxDropDownWidth(sender);
    }
    /// <summary>
    /// Stores the current connection under a name the user chooses and switches the form to saved
    /// mode.
    /// </summary>
    private void buttonSaveConnection_Click(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(txtConnection.Text))
      {
        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text);
      }
      else
      {
        // An empty or blank name cancels the save.
        string name = ManageCredentialsControl.GetName(ConnectionStore.Instance);
        if (!string.IsNullOrWhiteSpace(name))
        {
          ConnectionStringEntry connStrEntry;
          // An existing saved entry is stored again under the new name. Otherwise the typed text
          // becomes a generic entry.
          if (connectionStringEntry != null)
          {
            connStrEntry = connectionStringEntry;
          }
          else
          {
            connStrEntry = new GenericConnectionString() { ConnectionString = txtConnection.Text };
          }
          // The entry is added to the store and then written to the user folder under that name.
          ConnectionStore.Instance.AddEntry(name, connStrEntry);
          ConnectionStore.Instance.SaveToUserFolder(name);


          // From here on, the box shows the saved name and is locked, and the entry supplies the
          // connection string.
          txtConnection.ReadOnly = true;
          txtConnection.Text = name;
          connectionStringEntry = connStrEntry;
          this.button_Open.Visible = false;
          this.buttonReset.Visible = true;
          this.buttonSaveConnection.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Holds toolTip1, so Dispose releases it together with the form.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and wires the handlers. The point, line, polygon, none and unknown
    /// radios sit in panel1 and exclude only each other, while the Table and Query radios sit on
    /// the form itself. radioButton_Table is checked before its handler is attached, so no event
    /// fires at that point.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryLayerForm));
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.txtConnection = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.txtQuery = new System.Windows.Forms.TextBox();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.button_browse = new System.Windows.Forms.Button();
      this.button_mapSpatRef = new System.Windows.Forms.Button();
      this.button_selSpatRef = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.textBox_SpatRef = new System.Windows.Forms.TextBox();
      this.radioButton_Point = new System.Windows.Forms.RadioButton();
      this.radioButton_Line = new System.Windows.Forms.RadioButton();
      this.radioButton_Polygon = new System.Windows.Forms.RadioButton();
      this.comboBox_type = new System.Windows.Forms.ComboBox();
      this.comboBox_1 = new System.Windows.Forms.ComboBox();
      this.comboBox_2 = new System.Windows.Forms.ComboBox();
      this.comboBox_3 = new System.Windows.Forms.ComboBox();
      this.checkBox_zaware = new System.Windows.Forms.CheckBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label_1 = new System.Windows.Forms.Label();
      this.label_2 = new System.Windows.Forms.Label();
      this.label_3 = new System.Windows.Forms.Label();
      this.checkBox_specialFields = new System.Windows.Forms.CheckBox();
      this.label_shapeArea = new System.Windows.Forms.Label();
      this.label_shapeLength = new System.Windows.Forms.Label();
      this.comboBox_shapeArea = new System.Windows.Forms.ComboBox();
      this.comboBox_shapeLength = new System.Windows.Forms.ComboBox();
      this.panel_specialFields = new System.Windows.Forms.Panel();
      this.label_shapeVertexCount = new System.Windows.Forms.Label();
      this.comboBox_shapeVertexCount = new System.Windows.Forms.ComboBox();
      this.label_shapeLineCount = new System.Windows.Forms.Label();
      this.comboBox_shapeLineCount = new System.Windows.Forms.ComboBox();
      this.label_shapeInRingCount = new System.Windows.Forms.Label();
      this.comboBox_shapeInRingCount = new System.Windows.Forms.ComboBox();
      this.label_shapeOutRingCount = new System.Windows.Forms.Label();
      this.comboBox_shapeOutRingCount = new System.Windows.Forms.ComboBox();
      this.label_shapeLengthKm = new System.Windows.Forms.Label();
      this.comboBox_shapeLengthKm = new System.Windows.Forms.ComboBox();
      this.label_shapeLengthM = new System.Windows.Forms.Label();
      this.comboBox_shapeLengthM = new System.Windows.Forms.ComboBox();
      this.label_shapeAreaKm2 = new System.Windows.Forms.Label();
      this.comboBox_shapeAreaKm2 = new System.Windows.Forms.ComboBox();
      this.label_shapeAreaHa = new System.Windows.Forms.Label();
      this.comboBox_shapeAreaHa = new System.Windows.Forms.ComboBox();
      this.label_shapeAreaM2 = new System.Windows.Forms.Label();
      this.comboBox_shapeAreaM2 = new System.Windows.Forms.ComboBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.radioButton_none = new System.Windows.Forms.RadioButton();
      this.radioButton_unknown = new System.Windows.Forms.RadioButton();
      this.comboBox_Tables = new System.Windows.Forms.ComboBox();
      this.radioButton_Table = new System.Windows.Forms.RadioButton();
      this.radioButton_Query = new System.Windows.Forms.RadioButton();
      this.textBox_filter = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.button_Open = new System.Windows.Forms.Button();
      this.button_ColumnInfo = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.buttonReset = new System.Windows.Forms.Button();
      this.buttonSaveConnection = new System.Windows.Forms.Button();
      this.panel_specialFields.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnOk
      // 
      resources.ApplyResources(this.btnOk, "btnOk");
      this.btnOk.Name = "btnOk";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // txtConnection
      // 
      resources.ApplyResources(this.txtConnection, "txtConnection");
      this.txtConnection.Name = "txtConnection";
      this.txtConnection.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtConnection_KeyPress);
      this.txtConnection.Leave += new System.EventHandler(this.txtConnection_Leave);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // txtQuery
      // 
      resources.ApplyResources(this.txtQuery, "txtQuery");
      this.txtQuery.Name = "txtQuery";
      this.txtQuery.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtQuery_KeyPress);
      this.txtQuery.Leave += new System.EventHandler(this.txtQuery_Leave);
      // 
      // btnShowHelp
      // 
      resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
      this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnShowHelp.FlatAppearance.BorderSize = 0;
      this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
      this.btnShowHelp.Name = "btnShowHelp";
      this.btnShowHelp.TabStop = false;
      this.btnShowHelp.UseVisualStyleBackColor = false;
      // 
      // button_browse
      // 
      resources.ApplyResources(this.button_browse, "button_browse");
      this.button_browse.Name = "button_browse";
      this.button_browse.UseVisualStyleBackColor = true;
      this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
      // 
      // button_mapSpatRef
      // 
      resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
      this.button_mapSpatRef.Name = "button_mapSpatRef";
      this.button_mapSpatRef.UseVisualStyleBackColor = true;
      this.button_mapSpatRef.Click += new System.EventHandler(this.button_mapSpatRef_Click);
      // 
      // button_selSpatRef
      // 
      resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
      this.button_selSpatRef.Name = "button_selSpatRef";
      this.button_selSpatRef.UseVisualStyleBackColor = true;
      this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // textBox_SpatRef
      // 
      resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
      this.textBox_SpatRef.BackColor = System.Drawing.Color.White;
      this.textBox_SpatRef.Name = "textBox_SpatRef";
      this.textBox_SpatRef.ReadOnly = true;
      this.textBox_SpatRef.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_SpatRef_KeyDown);
      // 
      // radioButton_Point
      // 
      resources.ApplyResources(this.radioButton_Point, "radioButton_Point");
      this.radioButton_Point.Name = "radioButton_Point";
      this.radioButton_Point.TabStop = true;
      this.radioButton_Point.UseVisualStyleBackColor = true;
      this.radioButton_Point.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // radioButton_Line
      // 
      resources.ApplyResources(this.radioButton_Line, "radioButton_Line");
      this.radioButton_Line.Name = "radioButton_Line";
      this.radioButton_Line.TabStop = true;
      this.radioButton_Line.UseVisualStyleBackColor = true;
      this.radioButton_Line.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // radioButton_Polygon
      // 
      resources.ApplyResources(this.radioButton_Polygon, "radioButton_Polygon");
      this.radioButton_Polygon.Name = "radioButton_Polygon";
      this.radioButton_Polygon.TabStop = true;
      this.radioButton_Polygon.UseVisualStyleBackColor = true;
      this.radioButton_Polygon.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // comboBox_type
      // 
      this.comboBox_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_type.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_type, "comboBox_type");
      this.comboBox_type.Name = "comboBox_type";
      this.comboBox_type.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_type.SelectedIndexChanged += new System.EventHandler(this.comboBox_type_SelectedIndexChanged);
      // 
      // comboBox_1
      // 
      this.comboBox_1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_1.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_1, "comboBox_1");
      this.comboBox_1.Name = "comboBox_1";
      this.comboBox_1.DropDown += new System.EventHandler(this.comboBox_DropDown);
      // 
      // comboBox_2
      // 
      this.comboBox_2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_2, "comboBox_2");
      this.comboBox_2.Name = "comboBox_2";
      this.comboBox_2.DropDown += new System.EventHandler(this.comboBox_DropDown);
      // 
      // comboBox_3
      // 
      this.comboBox_3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_3.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_3, "comboBox_3");
      this.comboBox_3.Name = "comboBox_3";
      this.comboBox_3.DropDown += new System.EventHandler(this.comboBox_DropDown);
      // 
      // checkBox_zaware
      // 
      resources.ApplyResources(this.checkBox_zaware, "checkBox_zaware");
      this.checkBox_zaware.Name = "checkBox_zaware";
      this.checkBox_zaware.UseVisualStyleBackColor = true;
      this.checkBox_zaware.CheckedChanged += new System.EventHandler(this.checkBox_zaware_CheckedChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label_1
      // 
      resources.ApplyResources(this.label_1, "label_1");
      this.label_1.Name = "label_1";
      // 
      // label_2
      // 
      resources.ApplyResources(this.label_2, "label_2");
      this.label_2.Name = "label_2";
      // 
      // label_3
      // 
      resources.ApplyResources(this.label_3, "label_3");
      this.label_3.Name = "label_3";
      // 
      // checkBox_specialFields
      // 
      resources.ApplyResources(this.checkBox_specialFields, "checkBox_specialFields");
      this.checkBox_specialFields.Name = "checkBox_specialFields";
      this.checkBox_specialFields.UseVisualStyleBackColor = true;
      this.checkBox_specialFields.CheckedChanged += new System.EventHandler(this.checkBox_specialFields_CheckedChanged);
      // 
      // label_shapeArea
      // 
      resources.ApplyResources(this.label_shapeArea, "label_shapeArea");
      this.label_shapeArea.Name = "label_shapeArea";
      // 
      // label_shapeLength
      // 
      resources.ApplyResources(this.label_shapeLength, "label_shapeLength");
      this.label_shapeLength.Name = "label_shapeLength";
      // 
      // comboBox_shapeArea
      // 
      this.comboBox_shapeArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeArea.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeArea, "comboBox_shapeArea");
      this.comboBox_shapeArea.Name = "comboBox_shapeArea";
      this.comboBox_shapeArea.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeArea.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // comboBox_shapeLength
      // 
      this.comboBox_shapeLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeLength.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeLength, "comboBox_shapeLength");
      this.comboBox_shapeLength.Name = "comboBox_shapeLength";
      this.comboBox_shapeLength.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeLength.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // panel_specialFields
      // 
      this.panel_specialFields.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panel_specialFields.Controls.Add(this.label_shapeVertexCount);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeVertexCount);
      this.panel_specialFields.Controls.Add(this.label_shapeLineCount);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeLineCount);
      this.panel_specialFields.Controls.Add(this.label_shapeInRingCount);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeInRingCount);
      this.panel_specialFields.Controls.Add(this.label_shapeOutRingCount);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeOutRingCount);
      this.panel_specialFields.Controls.Add(this.label_shapeLengthKm);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeLengthKm);
      this.panel_specialFields.Controls.Add(this.label_shapeLengthM);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeLengthM);
      this.panel_specialFields.Controls.Add(this.label_shapeAreaKm2);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeAreaKm2);
      this.panel_specialFields.Controls.Add(this.label_shapeAreaHa);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeAreaHa);
      this.panel_specialFields.Controls.Add(this.label_shapeAreaM2);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeAreaM2);
      this.panel_specialFields.Controls.Add(this.label_shapeArea);
      this.panel_specialFields.Controls.Add(this.label_shapeLength);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeArea);
      this.panel_specialFields.Controls.Add(this.comboBox_shapeLength);
      this.panel_specialFields.Controls.Add(this.checkBox_specialFields);
      resources.ApplyResources(this.panel_specialFields, "panel_specialFields");
      this.panel_specialFields.Name = "panel_specialFields";
      // 
      // label_shapeVertexCount
      // 
      resources.ApplyResources(this.label_shapeVertexCount, "label_shapeVertexCount");
      this.label_shapeVertexCount.Name = "label_shapeVertexCount";
      // 
      // comboBox_shapeVertexCount
      // 
      this.comboBox_shapeVertexCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeVertexCount.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeVertexCount, "comboBox_shapeVertexCount");
      this.comboBox_shapeVertexCount.Name = "comboBox_shapeVertexCount";
      this.comboBox_shapeVertexCount.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeVertexCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeLineCount
      // 
      resources.ApplyResources(this.label_shapeLineCount, "label_shapeLineCount");
      this.label_shapeLineCount.Name = "label_shapeLineCount";
      // 
      // comboBox_shapeLineCount
      // 
      this.comboBox_shapeLineCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeLineCount.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeLineCount, "comboBox_shapeLineCount");
      this.comboBox_shapeLineCount.Name = "comboBox_shapeLineCount";
      this.comboBox_shapeLineCount.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeLineCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeInRingCount
      // 
      resources.ApplyResources(this.label_shapeInRingCount, "label_shapeInRingCount");
      this.label_shapeInRingCount.Name = "label_shapeInRingCount";
      // 
      // comboBox_shapeInRingCount
      // 
      this.comboBox_shapeInRingCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeInRingCount.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeInRingCount, "comboBox_shapeInRingCount");
      this.comboBox_shapeInRingCount.Name = "comboBox_shapeInRingCount";
      this.comboBox_shapeInRingCount.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeInRingCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeOutRingCount
      // 
      resources.ApplyResources(this.label_shapeOutRingCount, "label_shapeOutRingCount");
      this.label_shapeOutRingCount.Name = "label_shapeOutRingCount";
      // 
      // comboBox_shapeOutRingCount
      // 
      this.comboBox_shapeOutRingCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeOutRingCount.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeOutRingCount, "comboBox_shapeOutRingCount");
      this.comboBox_shapeOutRingCount.Name = "comboBox_shapeOutRingCount";
      this.comboBox_shapeOutRingCount.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeOutRingCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeLengthKm
      // 
      resources.ApplyResources(this.label_shapeLengthKm, "label_shapeLengthKm");
      this.label_shapeLengthKm.Name = "label_shapeLengthKm";
      // 
      // comboBox_shapeLengthKm
      // 
      this.comboBox_shapeLengthKm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeLengthKm.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeLengthKm, "comboBox_shapeLengthKm");
      this.comboBox_shapeLengthKm.Name = "comboBox_shapeLengthKm";
      this.comboBox_shapeLengthKm.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeLengthKm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeLengthM
      // 
      resources.ApplyResources(this.label_shapeLengthM, "label_shapeLengthM");
      this.label_shapeLengthM.Name = "label_shapeLengthM";
      // 
      // comboBox_shapeLengthM
      // 
      this.comboBox_shapeLengthM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeLengthM.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeLengthM, "comboBox_shapeLengthM");
      this.comboBox_shapeLengthM.Name = "comboBox_shapeLengthM";
      this.comboBox_shapeLengthM.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeLengthM.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeAreaKm2
      // 
      resources.ApplyResources(this.label_shapeAreaKm2, "label_shapeAreaKm2");
      this.label_shapeAreaKm2.Name = "label_shapeAreaKm2";
      // 
      // comboBox_shapeAreaKm2
      // 
      this.comboBox_shapeAreaKm2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeAreaKm2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeAreaKm2, "comboBox_shapeAreaKm2");
      this.comboBox_shapeAreaKm2.Name = "comboBox_shapeAreaKm2";
      this.comboBox_shapeAreaKm2.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeAreaKm2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeAreaHa
      // 
      resources.ApplyResources(this.label_shapeAreaHa, "label_shapeAreaHa");
      this.label_shapeAreaHa.Name = "label_shapeAreaHa";
      // 
      // comboBox_shapeAreaHa
      // 
      this.comboBox_shapeAreaHa.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeAreaHa.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeAreaHa, "comboBox_shapeAreaHa");
      this.comboBox_shapeAreaHa.Name = "comboBox_shapeAreaHa";
      this.comboBox_shapeAreaHa.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeAreaHa.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // label_shapeAreaM2
      // 
      resources.ApplyResources(this.label_shapeAreaM2, "label_shapeAreaM2");
      this.label_shapeAreaM2.Name = "label_shapeAreaM2";
      // 
      // comboBox_shapeAreaM2
      // 
      this.comboBox_shapeAreaM2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_shapeAreaM2.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_shapeAreaM2, "comboBox_shapeAreaM2");
      this.comboBox_shapeAreaM2.Name = "comboBox_shapeAreaM2";
      this.comboBox_shapeAreaM2.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_shapeAreaM2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_specialField_KeyDown);
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
      this.panel1.Controls.Add(this.radioButton_none);
      this.panel1.Controls.Add(this.radioButton_unknown);
      this.panel1.Controls.Add(this.radioButton_Point);
      this.panel1.Controls.Add(this.radioButton_Line);
      this.panel1.Controls.Add(this.comboBox_3);
      this.panel1.Controls.Add(this.label_3);
      this.panel1.Controls.Add(this.comboBox_2);
      this.panel1.Controls.Add(this.radioButton_Polygon);
      this.panel1.Controls.Add(this.comboBox_1);
      this.panel1.Controls.Add(this.label_2);
      this.panel1.Controls.Add(this.comboBox_type);
      this.panel1.Controls.Add(this.checkBox_zaware);
      this.panel1.Controls.Add(this.label_1);
      this.panel1.Controls.Add(this.label4);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // radioButton_none
      // 
      resources.ApplyResources(this.radioButton_none, "radioButton_none");
      this.radioButton_none.Name = "radioButton_none";
      this.radioButton_none.TabStop = true;
      this.radioButton_none.UseVisualStyleBackColor = true;
      this.radioButton_none.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // radioButton_unknown
      // 
      resources.ApplyResources(this.radioButton_unknown, "radioButton_unknown");
      this.radioButton_unknown.Name = "radioButton_unknown";
      this.radioButton_unknown.TabStop = true;
      this.radioButton_unknown.UseVisualStyleBackColor = true;
      this.radioButton_unknown.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // comboBox_Tables
      // 
      this.comboBox_Tables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_Tables.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_Tables, "comboBox_Tables");
      this.comboBox_Tables.Name = "comboBox_Tables";
      this.comboBox_Tables.DropDown += new System.EventHandler(this.comboBox_DropDown);
      this.comboBox_Tables.SelectedIndexChanged += new System.EventHandler(this.comboBox_Tables_SelectedIndexChanged);
      // 
      // radioButton_Table
      // 
      this.radioButton_Table.Checked = true;
      resources.ApplyResources(this.radioButton_Table, "radioButton_Table");
      this.radioButton_Table.Name = "radioButton_Table";
      this.radioButton_Table.TabStop = true;
      this.radioButton_Table.UseVisualStyleBackColor = true;
      this.radioButton_Table.CheckedChanged += new System.EventHandler(this.radioButton_Query_Table_CheckedChanged);
      // 
      // radioButton_Query
      // 
      resources.ApplyResources(this.radioButton_Query, "radioButton_Query");
      this.radioButton_Query.Name = "radioButton_Query";
      this.radioButton_Query.UseVisualStyleBackColor = true;
      this.radioButton_Query.CheckedChanged += new System.EventHandler(this.radioButton_Query_Table_CheckedChanged);
      // 
      // textBox_filter
      // 
      resources.ApplyResources(this.textBox_filter, "textBox_filter");
      this.textBox_filter.Name = "textBox_filter";
      this.textBox_filter.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBox_filter_MouseDoubleClick);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // button_Open
      // 
      resources.ApplyResources(this.button_Open, "button_Open");
      this.button_Open.Image = ResLibViewerImages.ConnectionStore;
      this.button_Open.Name = "button_Open";
      this.toolTip1.SetToolTip(this.button_Open, resources.GetString("button_Open.ToolTip"));
      this.button_Open.UseVisualStyleBackColor = true;
      this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
      // 
      // button_ColumnInfo
      // 
      this.button_ColumnInfo.Image = ResLibViewerImages.Info;
      resources.ApplyResources(this.button_ColumnInfo, "button_ColumnInfo");
      this.button_ColumnInfo.Name = "button_ColumnInfo";
      this.button_ColumnInfo.UseVisualStyleBackColor = true;
      this.button_ColumnInfo.Click += new System.EventHandler(this.buttonColumnInfo_Click);
      // 
      // buttonReset
      // 
      resources.ApplyResources(this.buttonReset, "buttonReset");
      this.buttonReset.Image = ResLibViewerImages.delete;
      this.buttonReset.Name = "buttonReset";
      this.toolTip1.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
      this.buttonReset.UseVisualStyleBackColor = true;
      this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
      // 
      // buttonSaveConnection
      // 
      resources.ApplyResources(this.buttonSaveConnection, "buttonSaveConnection");
      this.buttonSaveConnection.Image = ResLibViewerImages.Save;
      this.buttonSaveConnection.Name = "buttonSaveConnection";
      this.toolTip1.SetToolTip(this.buttonSaveConnection, resources.GetString("buttonSaveConnection.ToolTip"));
      this.buttonSaveConnection.UseVisualStyleBackColor = true;
      this.buttonSaveConnection.Click += new System.EventHandler(this.buttonSaveConnection_Click);
      // 
      // QueryLayerForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.buttonSaveConnection);
      this.Controls.Add(this.button_ColumnInfo);
      this.Controls.Add(this.button_Open);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.buttonReset);
      this.Controls.Add(this.textBox_filter);
      this.Controls.Add(this.radioButton_Query);
      this.Controls.Add(this.radioButton_Table);
      this.Controls.Add(this.comboBox_Tables);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.panel_specialFields);
      this.Controls.Add(this.button_mapSpatRef);
      this.Controls.Add(this.button_selSpatRef);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.textBox_SpatRef);
      this.Controls.Add(this.button_browse);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.txtQuery);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.txtConnection);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOk);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "QueryLayerForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.panel_specialFields.ResumeLayout(false);
      this.panel_specialFields.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.TextBox txtConnection;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox txtQuery;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_browse;
    private System.Windows.Forms.Button button_mapSpatRef;
    private System.Windows.Forms.Button button_selSpatRef;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox textBox_SpatRef;
    private System.Windows.Forms.RadioButton radioButton_Point;
    private System.Windows.Forms.RadioButton radioButton_Line;
    private System.Windows.Forms.RadioButton radioButton_Polygon;
    /// <summary>
    /// Its items are GeometryConverterEntry objects built in SetColumns.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBox_type;
    /// <summary>
    /// Holds X for point coordinates, or the geometry column for generic converters.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBox_1;
    /// <summary>
    /// Holds Y for point coordinates and is hidden otherwise.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBox_2;
    /// <summary>
    /// Holds Z for point coordinates and is shown only while Z is checked.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBox_3;
    private System.Windows.Forms.CheckBox checkBox_zaware;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label_1;
    private System.Windows.Forms.Label label_2;
    private System.Windows.Forms.Label label_3;
    private System.Windows.Forms.CheckBox checkBox_specialFields;
    private System.Windows.Forms.Label label_shapeArea;
    private System.Windows.Forms.Label label_shapeLength;
    private System.Windows.Forms.ComboBox comboBox_shapeArea;
    private System.Windows.Forms.ComboBox comboBox_shapeLength;
    private System.Windows.Forms.Panel panel_specialFields;
    private System.Windows.Forms.Panel panel1;
    /// <summary>
    /// Bound to the sorted array of table names from fillTables.
    /// </summary>
    private System.Windows.Forms.ComboBox comboBox_Tables;
    private System.Windows.Forms.RadioButton radioButton_Table;
    private System.Windows.Forms.RadioButton radioButton_Query;
    /// <summary>
    /// Checked at the start of every GetTableInfo call, which clears the geometry controls.
    /// </summary>
    private System.Windows.Forms.RadioButton radioButton_none;
    private System.Windows.Forms.RadioButton radioButton_unknown;
    private System.Windows.Forms.TextBox textBox_filter;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button button_Open;
    private System.Windows.Forms.Label label_shapeLengthKm;
    private System.Windows.Forms.ComboBox comboBox_shapeLengthKm;
    private System.Windows.Forms.Label label_shapeLengthM;
    private System.Windows.Forms.ComboBox comboBox_shapeLengthM;
    private System.Windows.Forms.Label label_shapeAreaKm2;
    private System.Windows.Forms.ComboBox comboBox_shapeAreaKm2;
    private System.Windows.Forms.Label label_shapeAreaHa;
    private System.Windows.Forms.ComboBox comboBox_shapeAreaHa;
    private System.Windows.Forms.Label label_shapeAreaM2;
    private System.Windows.Forms.ComboBox comboBox_shapeAreaM2;
    private System.Windows.Forms.Button button_ColumnInfo;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Label label_shapeLineCount;
    private System.Windows.Forms.ComboBox comboBox_shapeLineCount;
    private System.Windows.Forms.Label label_shapeInRingCount;
    private System.Windows.Forms.ComboBox comboBox_shapeInRingCount;
    private System.Windows.Forms.Label label_shapeOutRingCount;
    private System.Windows.Forms.ComboBox comboBox_shapeOutRingCount;
    private System.Windows.Forms.Button buttonReset;
    private System.Windows.Forms.Button buttonSaveConnection;
    private System.Windows.Forms.Label label_shapeVertexCount;
    private System.Windows.Forms.ComboBox comboBox_shapeVertexCount;
  }
}
