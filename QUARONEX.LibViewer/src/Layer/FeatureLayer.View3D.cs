/*
 * Adds the 3D view side of a feature layer: symbology settings shown in the property grid, and a
 * drawable object that does the actual rendering, hit testing and bounding-box work. The drawable
 * is created on the first render that finds view3DExtent set, with its concrete type picked from
 * ShapeType, and it is released in disposeResources. Most members forward to it and fall back to
 * Empty, null or a no-op while it does not exist. Setters for scaling inputs tell the drawable to
 * recompute its cached maximum scale, but only when the current ScalingMode uses that input.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Ray = Vortice.Mathematics.Ray;

namespace QUARONEX.LibViewer.Layer;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.Helpers;

public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, DataColumn>
{
    /// <summary>
    /// Bit flags meant to be combined with |, e.g. OnlyUnLocked | Locked gives 1 | 2 = 3.
    /// </summary>
    [Flags]
    public enum ExportColumnHelpersOptions
    {
        None = 0,
        OnlyUnLocked = 1,
        Locked = 1 << 1,
        Pack = 6,
    }

    public delegate void FilterChangedEventHandler(FeatureLayer featureLayer);

    /// <summary>
    /// Maps the bool onto DrawLinesMode. Get returns true for any mode other than Off. Set true
    /// always stores On, so a different non-Off mode is replaced when written through this
    /// property.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Obsolete]
    [NotExportable]
    [Browsable(false)]
    public bool DrawLines
    {
        get => DrawLinesMode != DrawSymbolMode.Off;
        set => DrawLinesMode = value ? DrawSymbolMode.On : DrawSymbolMode.Off;
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    public DrawSymbolMode DrawLinesMode { [MethodImpl(MethodImplOptions.AggressiveInlining)] get; set; }

    [PropGridAttribute]
    [Category("Symbology3D")]
    public AdditionalLineScalingMode LineScalingMode { [MethodImpl(MethodImplOptions.AggressiveInlining)] get; set; }

    /// <summary>
    /// Backed by the scaleLineExpression object. Unlike the size and scale expressions below,
    /// setting it never invalidates the cached maximum scale.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string ScaleLineExpression { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.scaleLineExpression.ExpressionString; [MethodImpl(MethodImplOptions.AggressiveInlining)] set => this.scaleLineExpression.ExpressionString = value; }

    /// <summary>
    /// Same bool-to-mode mapping as DrawLines, applied to DrawPointsMode.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Obsolete]
    [NotExportable]
    [Browsable(false)]
    public bool DrawPoints
    {
        get => DrawPointsMode != DrawSymbolMode.Off;
        set => DrawPointsMode = value ? DrawSymbolMode.On : DrawSymbolMode.Off;
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    public DrawSymbolMode DrawPointsMode { [MethodImpl(MethodImplOptions.AggressiveInlining)] get; set; }

    /// <summary>
    /// The cached maximum scale is invalidated only when the mode actually changes. Assigning the
    /// current value does nothing.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    public AdditionalScalingMode ScalingMode
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => scalingMode;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            if (scalingMode != value)
            {
                scalingMode = value;
                invalidateMaxScale();
            }
        }
    }

    /// <summary>
    /// Changing the unit invalidates the maximum scale only while ScalingMode is ScaleToSize or
    /// ScaleToSizeZ. In any other mode the new unit is only stored.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    public SizeUnit ScaleToSizeUnit
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => scaleToSizeUnit;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            if (scaleToSizeUnit != value)
            {
                scaleToSizeUnit = value;
                switch (scalingMode)
                {
                    case AdditionalScalingMode.ScaleToSizeZ:
                    case AdditionalScalingMode.ScaleToSize:
                        invalidateMaxScale();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Every assignment invalidates the maximum scale, even one with an unchanged string, but only
    /// in ScaleToSize mode. ScaleToSizeZ is not matched here, unlike in ScaleToSizeUnit. The Y and
    /// Z size setters follow the same rule.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string SizeXExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.sizeXExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.sizeXExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.ScaleToSize:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string SizeYExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.sizeYExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.sizeYExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.ScaleToSize:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string SizeZExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.sizeZExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.sizeZExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.ScaleToSize:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    /// <summary>
    /// Scale expressions invalidate the maximum scale only in Scale mode. The Y and Z setters below
    /// behave the same way.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string ScaleXExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.scaleXExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.scaleXExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.Scale:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string ScaleYExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.scaleYExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.scaleYExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.Scale:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string ScaleZExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.scaleZExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set
        {
            this.scaleZExpression.ExpressionString = value;
            switch (scalingMode)
            {
                case AdditionalScalingMode.Scale:
                    invalidateMaxScale();
                    break;
            }
        }
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    public AdditionalRotationMode RotationMode
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => rotationMode;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        set => rotationMode = value;
    }

    /// <summary>
    /// Rotation expressions and RotationMode only store values. None of them invalidates anything
    /// on the drawable.
    /// </summary>
    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string RotateXExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.rotateXExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)] set => this.rotateXExpression.ExpressionString = value;
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string RotateYExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.rotateYExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)] set => this.rotateYExpression.ExpressionString = value;
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Editor(typeof(AttributeListAndExpressionTypeEditor),
        typeof(System.Drawing.Design.UITypeEditor))]
    public string RotateZExpression
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.rotateZExpression.ExpressionString;
        [MethodImpl(MethodImplOptions.AggressiveInlining)] set => this.rotateZExpression.ExpressionString = value;
    }

    [PropGridAttribute]
    [Category("Shadows/View Obstruction")]
    public bool CastAndReceiveShadows
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] get => castAndReceiveShadows;
        [MethodImpl(MethodImplOptions.AggressiveInlining)] set => castAndReceiveShadows = value;
    }

    [PropGridAttribute]
    [Category("Symbology3D")]
    [Obsolete]
    [NotExportable]
    [Browsable(false)]
    public float Metallic { [MethodImpl(MethodImplOptions.AggressiveInlining)] get; [MethodImpl(MethodImplOptions.AggressiveInlining)] set; }

    /// <summary>
    /// Empty until the drawable has been created on first render.
    /// </summary>
    public override DBoundingBox WorldBBox { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.drawable?.WorldBBox ?? DBoundingBox.Empty; }

    /// <summary>
    /// Unlike WorldBBox, this also requires the layer to be checked in the 3D layer tree. An
    /// unchecked layer yields Empty, so it adds nothing to a zoom extent.
    /// </summary>
    public override DBoundingBox ZoomToBBox
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            return this.drawable != null && Main.View3dExtension.Layer3DNodeStates.IsChecked(this) ? this.drawable.WorldBBox : DBoundingBox.Empty;
        }
    }

    public bool IntersectLabels { [MethodImpl(MethodImplOptions.AggressiveInlining)] get; [MethodImpl(MethodImplOptions.AggressiveInlining)] set; }

    /// <summary>
    /// Does nothing before the drawable exists.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void invalidateMaxScale()
    {
        this.drawable?.invalidateMaxScale();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void invalidateBBox()
    {
        this.drawable?.invalidateBBox();
    }

    /// <summary>
    /// Three outcomes: null when the drawable exists but reports no hit (closestii is then whatever
    /// the drawable wrote), this layer on a hit, and BaseLayer.NoIntersection when there is no
    /// drawable, which also supplies closestii.
    /// </summary>
    public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
    {
        if (this.drawable != null)
        {
            if (!this.drawable.Intersect(view, in ray, isecMode, out closestii))
            {
                return null;
            }
            return this;
        }
        else
        {
            return BaseLayer.NoIntersection(out closestii);
        }
    }

    /// <summary>
    /// Returns null, not an empty selection, while no drawable exists, so callers must handle null.
    /// </summary>
    public FeatureLayerSelection GetFeaturesInside(ViewSettings activeView, in Ray centerRay, in BoundingFrustumEx frustum)
    {
        return this.drawable?.GetFeaturesInside(activeView, in centerRay, in frustum);
    }

    public override bool IsIn3DExtent { [MethodImpl(MethodImplOptions.AggressiveInlining)] get => this.isIn3DExtent; }

    /// <summary>
    /// Runs only when extent checking is enabled for this layer and the session clips to the loaded
    /// world extent. View3DStarted re-evaluates isIn3DExtent, and the tree is invalidated only when
    /// that flag flips, e.g. from false to true once the camera's loaded extent reaches the layer.
    /// </summary>
    public override void PrepareRender(View3DSession session)
    {
        if (this.checkView3DExtent && session.Transform.ClipWithLoadedWorldExtent)
        {
            bool prev = this.isIn3DExtent;
            View3DStarted(session);
            if (prev != this.isIn3DExtent)
            {
                session.Tree.Invalidate();
            }
        }
    }

    /// <summary>
    /// Creates the drawable lazily on the first render after view3DExtent gets a value, then
    /// renders it.
    /// </summary>
    protected override void render(ViewSettings view, ID3D11DeviceContext context)
    {
        // For a ShapeType outside the four cases the drawable stays null, so this block runs again
        // on every render.
        if (this.drawable == null && this.view3DExtent != null)
        {
            View3DSession session = Main.View3dExtension.Session;
            switch (this.ShapeType)
            {
                case GeometryType.Point:
                    this.drawable = new PointFeatClassDrawable(session, this, this.view3DExtent.Value);
                    break;
                case GeometryType.MultiPoint:
                    this.drawable = new MultiPointFeatClassDrawable(session, this, this.view3DExtent.Value);
                    break;
                case GeometryType.Polyline:
                    this.drawable = new LineFeatClassDrawable(session, this, this.view3DExtent.Value);
                    break;
                case GeometryType.Polygon:
                    this.drawable = new PolygonFeatClassDrawable(session, this, this.view3DExtent.Value);
                    break;
            }
            // Runs right after creation so the new drawable recomputes its bounding box.
            invalidateBBox();
        }

        this.drawable?.Render(view, context);
    }

    public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
    {
        this.drawable?.DetermineShadowMapBBox(ref bbox, ref preferredResolution, ref viewDependent);
    }

    public override void LocalScalingChanged()
    {
        this.drawable?.LocalScalingChanged();
    }

    /// <summary>
    /// The drawable is passed by ref to MiscHelpers.Dispose.
    /// </summary>
    protected override void disposeResources()
    {
        MiscHelpers.Dispose(ref drawable);
    }

    /// <summary>
    /// Method to get feature bbox in world coordinates
    /// </summary>
    public DBoundingBox GetFeatureWorldBBox(FeatureRow feature)
    {
        // The drawable's per-feature world box is used only when it exists and the layer is
        // checked in the 3D tree. Otherwise the box comes from the feature geometry's
        // GetBoundingBox, or Empty when Geometry is null.
        if (this.drawable != null && Main.View3dExtension.Layer3DNodeStates.IsChecked(this))
        {
            return this.drawable.GetFeatureWorldBBox(feature);
        }
        return feature.Geometry == null ? DBoundingBox.Empty : feature.Geometry.GetBoundingBox();
    }

    /// <summary>
    /// Explicit interface implementation that builds the expression against this layer through the
    /// generic field-calculator expression factory, passing true as its last argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    FeatureExpression<FeatureRow> IExpressionCreator.CreateExpression(string expression)
    {
        return GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(expression, this, true);
    }

    /// <summary>
    /// Returns false when p is the UniqueValueIsEnabled or ClassBreakIsEnabled filter. A new
    /// delegate is built for each comparison, which works because delegate equality compares target
    /// instance and method, not delegate identity.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool isNotSymbologyFilter(Func<FeatureRow, bool> p)
    {
        return p != new Func<FeatureRow, bool>(UniqueValueIsEnabled) && p != new Func<FeatureRow, bool>(ClassBreakIsEnabled);
    }
}
