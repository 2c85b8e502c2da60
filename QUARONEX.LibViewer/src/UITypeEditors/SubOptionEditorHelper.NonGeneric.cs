/*
 * Builds a property-grid bag for an options object. CreatePropBag reflects over the object's
 * option and value properties, wraps each one in a disposing spec, and attaches an editor, a type
 * converter and helper attributes chosen by the property type. It then adds sub-option properties,
 * whose editor functions come from a generic helper picked at runtime by element type. One
 * AppProperties instance is shared by every spec as its edit callback. It records which
 * column-name properties depend on which table property and rebuilds their column choices from the
 * selected table. All links must be registered before the single SetTableColumnProperties pass,
 * after which the object may adjust the bag through IPropBagUpdater.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using CommandLine;
using System.Reflection;
using System.Drawing.Design;
using System.Linq;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibViewer.UITypeEditors {
  public static class SubOptionEditorHelper {
    /// <summary>
    /// Edit callback shared by all specs of one bag. It keeps column-name properties in step with
    /// the table property they depend on.
    /// </summary>
    public class AppProperties : QUARONEX.LibGo.PropertyBag.Helpers.IProperties {
      /// <summary>
      /// Supplies the open feature layers, so an unloaded table can be matched by file path instead
      /// of loaded.
      /// </summary>
      readonly MapViewerManager main;
      readonly QUARONEX.LibGo.PropertyBag.PropBag propBag;

      public AppProperties(MapViewerManager main, QUARONEX.LibGo.PropertyBag.PropBag propBag) {
        this.main = main;
        this.propBag = propBag;
      }

      /// <summary>
      /// Notifications are suspended while dependent columns and the updater change values, so
      /// those changes are batched. The finally block resumes them even if a step throws.
      /// </summary>
      public void PropValueEdited(PropBag.APropSpec propSpec) {
        propBag.SuspendPropBagChanges();
        try {
          List<string> columnPropNames;
          // Only table properties that have registered column dependents trigger a column refresh.
          if (tableColumnProperties.TryGetValue(propSpec.Name, out columnPropNames))
            checkColumns(propSpec.Name, columnPropNames);
          // The spec's component is the edited object. If it implements IPropBagUpdater, it can
          // reshape the bag after every edit.
          IPropBagUpdater updater = propSpec.Component as IPropBagUpdater;
          if (updater != null)
            updater.Update(propBag);
        } finally {
          propBag.ResumePropBagChanges();
        }
      }
      
      public void PropValueEditing(PropBag.APropSpec propSpec) {
      }

      /// <summary>
      /// Maps a table property name to the names of the column properties filled from it.
      /// Registering the same column property twice lists it twice, and it is then checked twice.
      /// </summary>
      readonly Dictionary<string, List<string>> tableColumnProperties = new Dictionary<string, List<string>>();
      
      /// <summary>
      /// Creates the list on the first link for a table property and appends to it after that.
      /// </summary>
      public void AddTableColumnProperty(string tablePropertyName, string columnPropertyName) {
        List<string> columnPropNames;
        if (!tableColumnProperties.TryGetValue(tablePropertyName, out columnPropNames)) {
          columnPropNames = new List<string>();
          tableColumnProperties.Add(tablePropertyName, columnPropNames);
        }
        columnPropNames.Add(columnPropertyName);
      }
      
      /// <summary>
      /// Resolves a FeatureTable from the current value of the table property, then restricts each
      /// dependent column property to that table's column names. If the table property is missing
      /// or no table resolves, the dependents are left as they are.
      /// </summary>
      void checkColumns(string featureTablePropName, List<string> columnPropNames) {
        PropBag.APropSpec featureTablePropSpec = propBag.getSpecIfAvailable(featureTablePropName);
        if (featureTablePropSpec != null) {
          FeatureTable featureTable = null;
          BaseEventualTable beft = featureTablePropSpec.Value as BaseEventualTable;
          if (beft != null) {
            // An unloaded table that has a path is looked up among the open feature layers,
            // matched case-insensitively; for example "C:\Data\Roads.shp" matches a layer at
            // "c:\data\roads.shp". If no layer matches, featureTable stays null. A loaded table,
            // or one without a path, is fetched through Get().
            if (!beft.IsLoaded && !string.IsNullOrEmpty(beft.Path)) {
              var p = beft.Path;
              if (!string.IsNullOrEmpty(p))
                foreach (var fl in main.FeatureLayers)
                  if (string.Equals(p, fl.FilePath, StringComparison.OrdinalIgnoreCase)) {
                    featureTable = fl.FeatureTable;
                    break;
                  }
            } else
              featureTable = beft.Get();
          }
          // A FeatureLayer value supplies its table directly and overrides any table found above.
          FeatureLayer ffl = featureTablePropSpec.Value as FeatureLayer;
          if (ffl != null)
            featureTable = ffl.FeatureTable;
          if (featureTable != null) {
            List<string> columns = new List<string>();
            if (featureTable != null)
              foreach (DataColumn column in featureTable.Columns)
                columns.Add(column.ColumnName);
            // Column properties not present in the bag are skipped.
            foreach (string columnPropName in columnPropNames) {
              PropBag.APropSpec columnPropSpec = propBag.getSpecIfAvailable(columnPropName);
              if (columnPropSpec != null) {
                // A multi-select column property gets the column names as its list and a checklist
                // editor. Its current selection keeps only names still present, in table order:
                // with columns [A, B, C], the value [C, X, A] becomes [A, C].
                if (columnPropSpec.PropertyType == typeof(List<string>)) {
                  columnPropSpec.SetAttribute(new ListAttribute(columns.ToArray()));
                  columnPropSpec.SetAttribute(new EditorAttribute(typeof(CheckListBoxEditor<string>), typeof(UITypeEditor)));
                  if (columnPropSpec.Value is List<string> columnPropValue) {
                    columnPropSpec.Value = columns.Where(columnPropValue.Contains).ToList();
                    // The change event fires whenever the value is a list, even if filtering
                    // removed nothing.
                    propBag.OnPropBagChanged();
                  }
                } else {
                  // A single-column property gets a list converter over the column names. A value
                  // that is not among them, compared case-sensitively, is cleared to null:
                  // "Height" with columns [Id, Name] becomes null. Empty or null values are kept.
                  columnPropSpec.setListConverter(true, false, columns);
                  var columnPropValue = columnPropSpec.Value as string;
                  if (!string.IsNullOrEmpty(columnPropValue) && !columns.Contains(columnPropValue)) {
                    columnPropSpec.Value = null;
                    propBag.OnPropBagChanged();
                  }
                }
              }
            }
          }
        }
      }
      
      /// <summary>
      /// Initial pass over every registered link, run once after all properties exist. It does
      /// nothing when no column properties were registered.
      /// </summary>
      public void SetTableColumnProperties() {
        if (tableColumnProperties.Count > 0) {
          propBag.SuspendPropBagChanges();
          try {
            foreach (KeyValuePair<string, List<string>> kvp in tableColumnProperties)
              checkColumns(kvp.Key, kvp.Value);
          } finally {
            propBag.ResumePropBagChanges();
          }
        }
      }
    }
    
    /// <summary>
    /// Builds the bag for obj. Editors and converters are attached as attributes, and layer pickers
    /// get main to list the open layers. Disposable editor state is tracked in disposables.
    /// </summary>
    public static PropBag CreatePropBag(MapViewerManager main, object obj, Disposables disposables, string defaultCat) {
      Type type = obj.GetType();
      PropBag propBag = new PropBag();
      AppProperties appProperties = new AppProperties(main, propBag);
      // Descriptors are looked up by each reflected property's name to back its spec.
      PropertyDescriptorCollection propDescriptors = TypeDescriptor.GetProperties(type);
      // Item1 is the reflected property and Item2 its option or value attribute. Hidden ones get
      // no spec.
      foreach (var item in ReflectionHelpers.GetOptionAndValueProperties(type).Where(t => !t.Item2.Hidden)) {
        var prop = new PropBag.DisposingPropSpec(propBag, obj, appProperties, defaultCat, propDescriptors[item.Item1.Name], disposables) {
          Description = item.Item2.HelpText
        };
        // A non-empty long option name replaces the spec's default display name.
        OptionAttribute opt = item.Item2 as OptionAttribute;
        if (opt != null && !string.IsNullOrEmpty(opt.LongName))
          prop.DisplayName = opt.LongName;
        if (prop.PropertyType == typeof(string)) {
          PathPropAttribute pathPropAttr = item.Item1.GetCustomAttribute<PathPropAttribute>();
          if (pathPropAttr != null) {
            // Both file targets get a file editor. A plain FileCreate target opens a save dialog and
            // gets a filter built for saving. Any other combination that includes one of these
            // bits opens the selector.
            const PathType writeable = PathType.FileCreate | PathType.FileOpen;
            if ((pathPropAttr.Target & writeable) != 0) {
              if (pathPropAttr.Target == PathType.FileCreate)
                prop.SetAttribute(new EditorAttribute(typeof(FileSaveTypeEditor), typeof(UITypeEditor)));
              else
                prop.SetAttribute(new EditorAttribute(typeof(FileSelectorTypeEditor), typeof(UITypeEditor)));
              // The filter is built in save form only for a pure FileCreate target, which matches
              // the editor choice above. An empty filter adds no attribute.
              var fileFilter = FileFilterHelper.GetFileFilter(pathPropAttr.FileFilter, pathPropAttr.Target == PathType.FileCreate);
              if (!string.IsNullOrEmpty(fileFilter))
                prop.SetAttribute(new FileFilterAttribute(fileFilter));
            } else if (pathPropAttr.Target == PathType.Directory)
              prop.SetAttribute(new EditorAttribute(typeof(FolderSelectorTypeEditor), typeof(UITypeEditor)));
            // A restore key is attached to every path property, whatever its target.
            prop.SetAttribute(new RestoreKeyAttribute(pathPropAttr.RestoreKey));
          }
          ListAttribute listAttr = item.Item1.GetCustomAttribute<ListAttribute>();
          if (listAttr != null)
            prop.setListConverter(listAttr.Values);
          // String column properties get no choices here. They are registered and filled in later
          // by checkColumns.
          TableColumnAttribute tableColumnAttr = item.Item1.GetCustomAttribute<TableColumnAttribute>();
          if (tableColumnAttr != null)
            appProperties.AddTableColumnProperty(tableColumnAttr.TablePropertyName, prop.Name);
        } else if (prop.PropertyType == typeof(AppExtent)) {
          prop.SetAttribute(new EditorAttribute(typeof(DragAppExtentTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new MapViewerManagerAttribute(main));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(AppIndexExtent)) {
          prop.SetAttribute(new TypeConverterAttribute(typeof(AppIndexExtentConverter)));
        } else if (prop.PropertyType == typeof(AppSpatRef)) {
          prop.SetAttribute(new EditorAttribute(typeof(AppSpatialReferenceSelectorTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new MapViewerManagerAttribute(main));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(AppConnectionStringEntry)) {
          prop.SetAttribute(new EditorAttribute(typeof(ConnectionStringEntrySelectorTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(EventualFeatures)) {
          prop.SetAttribute(new EditorAttribute(typeof(EventualFeaturesSelectTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new LayerSelectAttribute(main, new FeatureLayerClassifier()));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(EventualTable)) {
          prop.SetAttribute(new EditorAttribute(typeof(EventualTableSelectTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new LayerSelectAttribute(main, new FeatureLayerClassifier()));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(EventualRaster)) {
          prop.SetAttribute(new EditorAttribute(typeof(EventualRasterSelectTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new LayerSelectAttribute(main, new RasterLayerClassifier(null)));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType == typeof(EventualRasterLevels)) {
          prop.SetAttribute(new EditorAttribute(typeof(EventualRasterLevelsSelectTypeEditor), typeof(UITypeEditor)));
          prop.SetAttribute(new LayerSelectAttribute(main, new RasterLayerClassifier(null)));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (typeof(BaseLayer).IsAssignableFrom(prop.PropertyType)) {
          prop.SetAttribute(new EditorAttribute(typeof(LayerSelectTypeEditor), typeof(UITypeEditor)));
          PredicateLayerClassifier plyr = new PredicateLayerClassifier(p => p.GetType() == prop.PropertyType);
          prop.SetAttribute(new LayerSelectAttribute(main, plyr));
          prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
        } else if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(EventualXml<>)) {
          prop.SetAttribute(new EditorAttribute(typeof(EditorFuncTypeEditor), typeof(UITypeEditor)));
          prop.setAttribute(new EditorFuncAttribute(EventualXmlEditorHelper.GetEditorFunc(prop.PropertyType.GetGenericArguments()[0], prop.DisplayName), disposables));
        } else if (prop.PropertyType.IsGenericType && (prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>) || prop.PropertyType.GetGenericTypeDefinition() == typeof(IEnumerable<>))) {
          Type itemType = prop.PropertyType.GetGenericArguments()[0];
          // Only the numeric branch clears this flag, so every other list branch also receives
          // ListItemStringConverter after its own attributes.
          bool addedListItemStringConverter = true;
          if (itemType == typeof(EventualFeatures)) {
            prop.SetAttribute(new EditorAttribute(typeof(EventualFeaturesListSelectTypeEditor), typeof(UITypeEditor)));
            prop.SetAttribute(new LayerSelectAttribute(main, new FeatureLayerClassifier()));
            prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
          } else if (itemType == typeof(EventualTable)) {
            prop.SetAttribute(new EditorAttribute(typeof(EventualTableListSelectTypeEditor), typeof(UITypeEditor)));
            prop.SetAttribute(new LayerSelectAttribute(main, new FeatureLayerClassifier()));
            prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
          } else if (itemType == typeof(EventualRaster)) {
            prop.SetAttribute(new EditorAttribute(typeof(EventualRasterListSelectTypeEditor), typeof(UITypeEditor)));
            prop.SetAttribute(new LayerSelectAttribute(main, new RasterLayerClassifier(null)));
            prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
          } else if (itemType == typeof(EventualRasterLevels)) {
            prop.SetAttribute(new EditorAttribute(typeof(EventualRasterLevelsListSelectTypeEditor), typeof(UITypeEditor)));
            prop.SetAttribute(new LayerSelectAttribute(main, new RasterLayerClassifier(null)));
            prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
          } else if (typeof(BaseLayer).IsAssignableFrom(itemType)) {
            prop.SetAttribute(new EditorAttribute(typeof(MultiLayerSelectTypeEditor), typeof(UITypeEditor)));
            // The item type is captured, so only layers of exactly that type are selectable.
            PredicateLayerClassifier plyr = new PredicateLayerClassifier(p => p.GetType() == itemType);
            prop.SetAttribute(new LayerSelectAttribute(main, plyr));
            prop.SetAttribute(new TypeConverterAttribute(typeof(StringObjectConverter)));
          } else if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(EventualXml<>)) {
            prop.SetAttribute(new EditorAttribute(typeof(TypedListEditor<>).MakeGenericType(new Type[] { itemType }), typeof(UITypeEditor)));
            prop.setAttribute(new EditorFuncAttribute(EventualXmlEditorHelper.GetEditorFunc(itemType.GetGenericArguments()[0], prop.DisplayName), disposables));
          } else if (item.Item1.GetCustomAttribute<ListAttribute>() != null) {
            prop.SetAttribute(new EditorAttribute(typeof(CheckListBoxEditor<>).MakeGenericType(new Type[] { itemType }), typeof(UITypeEditor)));
          } else {
            // Table-linked list properties get no editor here. checkColumns later sets a checklist
            // for them when their type is List<string>.
            TableColumnAttribute tableColumnAttr = item.Item1.GetCustomAttribute<TableColumnAttribute>();
            if (tableColumnAttr != null)
              appProperties.AddTableColumnProperty(tableColumnAttr.TablePropertyName, prop.Name);
            else {
              prop.SetAttribute(new EditorAttribute(typeof(TypedListEditor<>).MakeGenericType(new Type[] { itemType }), typeof(UITypeEditor)));
              prop.setAttribute(new EditorFuncAttribute(EditorFuncHelper.CreateEditorFunc(prop.DisplayName, itemType), disposables));
              // Numeric items, including nullable ones such as List<int?>, get a number list
              // converter in place of the string converter.
              if (itemType.IsNumber() || itemType.IsNullable() && Nullable.GetUnderlyingType(itemType).IsNumber()) {
                prop.SetAttribute(new TypeConverterAttribute(typeof(NumberListConverter<>).MakeGenericType(new Type[] { itemType })));
                addedListItemStringConverter = false;
              }
            }
          }
          if (addedListItemStringConverter) 
            prop.SetAttribute(new TypeConverterAttribute(typeof(ListItemStringConverter)));
        }
        // Required options are marked by a trailing " *" and a "(Required)" prefix on the
        // description; "Count" becomes "Count *".
        if (item.Item2.Required) {
          prop.DisplayName += " *";
          prop.Description = "(Required) " + prop.Description;
        }
        propBag.addProperty(prop);
      }
      
      // Sub-option properties found by SubOptionsParser. List entries get a typed list editor, and
      // single entries get a function editor. Both edit through a function built from the element
      // type and the parsed tokens.
      foreach (var item in new SubOptionsParser(type).Properties) {
        var prop = new PropBag.DisposingPropSpec(propBag, obj, appProperties, defaultCat, propDescriptors[item.Property.Name], disposables) {
          Description = item.Attribute.HelpText
        };
        if (item.IsList) {
          prop.SetAttribute(new EditorAttribute(typeof(TypedListEditor<>).MakeGenericType(new Type[] { item.ElementPropertyType }), typeof(UITypeEditor)));
          prop.SetAttribute(new TypeConverterAttribute(typeof(ListItemStringConverter)));
        } else {
          prop.SetAttribute(new EditorAttribute(typeof(EditorFuncTypeEditor), typeof(UITypeEditor)));
        }
        prop.setAttribute(new EditorFuncAttribute(GetEditorFunc(main, item.ElementPropertyType, item.Tokens.ToArray(), prop.DisplayName, disposables), disposables));
        if (item.Attribute.Required) {
          prop.DisplayName += " *";
          prop.Description = "(Required) " + prop.Description;
        }
        propBag.addProperty(prop);
      }
      
      // Runs only after every property has been added, because checkColumns finds the table and
      // column specs by name in the bag.
      appProperties.SetTableColumnProperties();
      
      // Gives the object a final chance to update the bag before it is returned.
      if (obj is IPropBagUpdater updater)
        updater.Update(propBag);
      
      return propBag;
    }

    /// <summary>
    /// Non-generic entry point. Generics.Call invokes GetEditorFunc&lt;T&gt; with T set to
    /// baseType, passed as the type argument array.
    /// </summary>
    public static Func<object, object> GetEditorFunc(MapViewerManager main, Type baseType, Tuple<string, Type>[] types, string displayName, Disposables disposables) =>
      (Func<object, object>)Generics.Call<MapViewerManager, Tuple<string, Type>[], string, Disposables, Func<object, object>>(GetEditorFunc<object>, main, types, displayName, disposables, new Type[] { baseType });

    /// <summary>
    /// One helper is created per call and shared by every edit through the returned function. A
    /// value that is not a T reaches EditValue as null.
    /// </summary>
    public static Func<object, object> GetEditorFunc<T>(MapViewerManager main, Tuple<string, Type>[] types, string displayName, Disposables disposables) where T : class {
      var helper = new SubOptionEditorHelper<T>(main, types, displayName, disposables);
      return obj => helper.EditValue(obj as T);
    }
  }
}
