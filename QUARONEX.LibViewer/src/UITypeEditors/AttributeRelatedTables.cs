/*
 * Declares property-level attributes that carry context objects into property-grid type editors:
 * an application config, an editor callback, a feature layer, its columns, a layer-select setup
 * and a viewer manager. Editors find them by type through PropertyDescriptor.Attributes and read
 * their readonly fields. For example, the spatial-reference and click-position editors read
 * MapViewerManagerAttribute, and the cut-lines editor reads LayerSelectAttribute. Three of them
 * also implement ICombineableAttribute.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.UITypeEditors
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AppConfigAttribute : Attribute, ICombineableAttribute
    {
        public readonly QUARONEX.LibGo.Helpers.AppConfig AppConfig;

        public AppConfigAttribute(QUARONEX.LibGo.Helpers.AppConfig appConfig)
        {
            AppConfig = appConfig;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EditorFuncAttribute : Attribute
    {
        /// <summary>
        /// The attribute only stores this callback together with the Disposables passed beside it.
        /// </summary>
        public readonly Func<object,object> EditorFunc;
        public readonly Disposables Disposables;

        public EditorFuncAttribute(Func<object,object> editorFunc, Disposables disposables)
        {
            EditorFunc = editorFunc;
            Disposables = disposables;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FeatureLayerAttribute : Attribute
    {
        /// <summary>
        /// AttributeListAndExpressionTypeEditor reads this as a fallback when the property's own
        /// item is not a feature layer.
        /// </summary>
        public readonly FeatureLayer Layer;

        public FeatureLayerAttribute(FeatureLayer layer)
        {
            this.Layer = layer;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FeatureLayerColumnsAttribute : Attribute
    {
        public readonly IFeatureLayerColumns Layer;

        public FeatureLayerColumnsAttribute(IFeatureLayerColumns layer)
        {
            this.Layer = layer;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LayerSelectAttribute : Attribute, ICombineableAttribute
    {
        public readonly MapViewerManager Main;
        /// <summary>
        /// CutLinesLayerSelectTypeEditor passes this classifier with Main.LayerGroup to build the
        /// tree of layers it shows.
        /// </summary>
        public readonly QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier NodeClassifier;

        public LayerSelectAttribute(MapViewerManager main, QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier nodeClassifier)
        {
            Main = main;
            NodeClassifier = nodeClassifier;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MapViewerManagerAttribute : Attribute, ICombineableAttribute
    {
        public readonly MapViewerManager MapViewerManager;

        public MapViewerManagerAttribute(MapViewerManager mapViewerManager)
        {
            this.MapViewerManager = mapViewerManager;
        }
    }
}
