/*
 * Builds a layer around a data volume and draws it in the 3D view. The constructor holds the
 * manager's lock while it sets up the layer's state. It derives the world box and extent from the
 * volume's origin and diagonal, and sets default symbology, transfer functions, isolevel and slice
 * positions. It then registers the properties, and only after that updates visibility and the
 * icon. Each frame RenderItem maps the world box into local coordinates relative to the view
 * origin and hands its corner and size to the shaders, so every plane it builds stays in texture
 * space; texNormal is shared by the camera slice and the volume slices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Color=System.Drawing.Color;
using Brain=System.Numerics.Vector3;
using BoundingBox=Vortice.Mathematics.BoundingBox;
using DBoundingBox=QUARONEX.LibGo.Vector.DBoundingBox;
using DGeometry=QUARONEX.LibGo.Vector.DGeometry;
using DMath=System.Math;
using DVector2=QUARONEX.LibGo.Vector.DVector2;
using DVector3=QUARONEX.LibGo.Vector.DVector3;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// Construction, map extent and 3D drawing of the volume layer. Isosurface vertices, volume
/// slices and slicing planes all live in the volume's texture space (0..1 on each axis), which the
/// shaders map into the local box through origin and diag.
/// </summary>
public partial class VolumeLayer
{
  /// <summary>
  /// Every field below is assigned before propbag.addProperties runs on this instance.
  /// </summary>
  private VolumeLayer(DataVolume volumeData, MapViewerManager main, string name)
    : base(main, name, false)
  {
    // The lock is taken before any state is set and released in the finally, so a throwing step
    // does not leave it held; UpdatePropertyVisibility and setLayerIcon run only after release.
    main.EnterLock();
    try
    {
      VolumeData = volumeData;
      DataSource = volumeData.FilePath;
      Size = $"{volumeData.Width} x {volumeData.Height} x {volumeData.Depth}";

      // The diagonal may have negative components, so the box takes per-axis min and max: origin
      // (10, 0, 5) with diagonal (-4, 2, -1) gives corner (6, 2, 4), Min (6, 0, 4) and Max (10, 2,
      // 5).
      DVector3 corner = volumeData.wOrigin + volumeData.wDiagonal;
      worldBBox = new DBoundingBox(
        new DVector3(Math.Min(volumeData.wOrigin.X, corner.X), Math.Min(volumeData.wOrigin.Y, corner.Y), Math.Min(volumeData.wOrigin.Z, corner.Z)),
        new DVector3(Math.Max(volumeData.wOrigin.X, corner.X), Math.Max(volumeData.wOrigin.Y, corner.Y), Math.Max(volumeData.wOrigin.Z, corner.Z)));
      // Built from the ordered box, so its Min never exceeds its Max on any axis.
      VolumeExtent = new DEnvelope(worldBBox.Min, worldBBox.Max, volumeData.SpatialReference);

      symbPropType = SymbologyPropertyType.Polygon;
      Symbology = Symbology.GetDefaultPolygonSymbology(null, ColorHelpers.getRandomColor(), Color.Transparent);
      SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(propbag, this, Symbology, symbPropType, main.SymbolLists);

      tfAttr = new RasterTransferFunctionsAttribute();
      tfAlphaAttr = new RasterTransferFunctionsAttribute();
      ColorRamp = DEFAULT_COLORRAMP;
      tfAlphaAttr.ColorRamp = tfAttr.ColorRamp;
      TransferFunction = null;
      TransferAlpha = null;

      // Starts halfway through the data range, e.g. Minimum 0 and Maximum 200 give 100.
      isolevel = (volumeData.Minimum + volumeData.Maximum) / 2;
      color = new Color4(1f, 1f, 1f, 1f);
      isoSurfaceMaterial = new MaterialShaderData(new Color3(1f, 1f, 1f));
      volumeEnabled = true;
      // Number of view-aligned slices RenderItem adds for the volume each frame.
      planeCount = 256;
      Alpha = 1;
      // 0.5 places each axis-aligned slicing plane through the middle of texture space.
      SliceX = SliceY = SliceZ = 0.5f;

      propbag.addProperties(this, "General", new Attribute[] { new PropGridAttribute() }, false, false);
      // Needs the entries created by addProperties above, so it must follow it; Localize runs last
      // over the finished bag.
      propbag["TransferFunction"].setAttribute(tfAttr);
      propbag["TransferAlpha"].setAttribute(tfAlphaAttr);
      propbag.Localize(BaseLayer.LocalizedLayerProperties);
    }
    finally
    {
      main.ExitLock();
    }

    UpdatePropertyVisibility();
    setLayerIcon();
  }

  /// <summary>
  /// The footprint of the volume's box in the volume's spatial reference.
  /// </summary>
  public DEnvelope VolumeExtent { get; }

  public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
  {
    // A null provider counts as checked; an unchecked layer adds nothing to the map extent.
    return nodeStates == null || nodeStates.IsChecked(this) ? VolumeExtent.Extent : Extent.Empty;
  }

  /// <summary>
  /// Draws, in this order, the slicing planes, the isosurface and the volume itself (view aligned
  /// slices from back to front, blended), then the box outline when selected or asked for.
  /// </summary>
  public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
  {
    var tr = view.Transform;
    // Recomputed every frame relative to view.vOrigin, so the local box follows a moved view
    // origin; box.Min and diag are what the shaders use to map texture space back into it.
    BoundingBox box = tr.getLocalFromWorld(in view.vOrigin, in worldBBox);
    Vector3 diag = box.Max - box.Min;
    var shared = view.Content.SharedShaderParameters;
    // Planes are placed through origin and diag rather than a world matrix, so identity is set
    // first; the outline below changes it and restores identity afterwards.
    shared.SetWorldMatrixToIdentity(context);

    if (slicingEnabled || volumeEnabled)
    {
      // The 3D texture is built once and kept while tex3D is set; createColorTrans is called every
      // frame before colorTrans is bound.
      if (tex3D == null)
        createTexture3D();
      createColorTrans();

      var effect = view.Content.EffectDirectVolume;
      effect.texColTrans.SetResource(context, colorTrans);
      effect.texData.SetResource(context, tex3D);
      var data = new DirectVolumeShaderData { origin = new Vector4(box.Min, 1f), diag = new Vector4(diag, 0f) };

      if (slicingEnabled)
      {
        // The list is kept across frames and cleared, so planes from the previous frame are not
        // drawn again.
        bufferSingle ??= new List<VertexPosition>();
        bufferSingle.Clear();
        compPlane ??= new ComputePlane();
        // Each axis plane sits at its slice value along that axis, e.g. SliceX 0.5 cuts the box
        // through its middle in X.
        compPlane.AddPlane(bufferSingle, Vector3.UnitX, SliceX);
        compPlane.AddPlane(bufferSingle, Vector3.UnitY, SliceY);
        compPlane.AddPlane(bufferSingle, Vector3.UnitZ, SliceZ);
        if (SliceCamera > 0)
        {
          // A plane facing the camera, SliceCamera / 5 of the way through the box from its front.
          Vector3 n = texNormal(view.vLook, diag);
          compPlane.GetRange(n, out float dMin, out float dMax);
          // Example: SliceCamera 2 gives 0.4, so with dMin 0.2 and dMax 1.7 the plane sits at 0.8;
          // values of 5 or more clamp to dMax, and values of 0 or less add no camera plane.
          compPlane.AddPlane(bufferSingle, n, dMin + (dMax - dMin) * Math.Clamp(SliceCamera / 5f, 0f, 1f));
        }
        // Slicing planes use alpha 1, useAlphaFac 0 and no alpha blending, whereas the volume pass
        // below sets Alpha, 1 and blending.
        data.alpha = 1f;
        data.useAlphaFac = 0f;
        effect.Data.SetValue(context, in data);
        effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.NoShadowOrViewshed());
        effect.DrawUserPrimitives(context, CollectionsMarshal.AsSpan(bufferSingle));
      }

      // Drawn between the opaque slices and the blended volume, so the volume slices blend over
      // both.
      if (isosurfaceEnabled)
        renderIsosurface(view, context, effectMode, box, diag);

      // Shadow map passes skip the blended slices; slicing planes and the isosurface are still
      // drawn in them.
      if (volumeEnabled && view.vpType != VPType.vpShadowMap)
      {
        buffer ??= new List<VertexPosition>();
        buffer.Clear();
        compPlane ??= new ComputePlane();
        // Planes facing the camera, added from the back to the front for the blending.
        Vector3 n = texNormal(view.vLook, diag);
        compPlane.GetRange(n, out float dMin, out float dMax);
        // The half step keeps every plane strictly inside the range: planeCount 4 puts planes at
        // 7/8, 5/8, 3/8 and 1/8 of the way from dMin, in that order.
        for (int i = planeCount - 1; i >= 0; i--)
          compPlane.AddPlane(buffer, n, dMin + (dMax - dMin) * (i + 0.5f) / planeCount);
        // data still holds origin and diag from above; only alpha and useAlphaFac change.
        data.alpha = Alpha;
        data.useAlphaFac = 1f;
        effect.Data.SetValue(context, in data);
        effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.NoShadowOrViewshed().AddAlphaBlending(true));
        effect.DrawUserPrimitives(context, CollectionsMarshal.AsSpan(buffer));
      }
    }
    else if (isosurfaceEnabled)
    {
      // Without slicing or volume the 3D texture is neither created nor bound; the isosurface
      // needs only the color transfer texture.
      renderIsosurface(view, context, effectMode, box, diag);
    }

    if ((ShowBoundingBox || IsSelected) && view.vpType != VPType.vpShadowMap)
    {
      // The selection color wins over plain white when both apply.
      shared.SetMaterialParameters(context, IsSelected ? view.RenderOptions.SelectedColor : new Color3(1f, 1f, 1f));
      // Scales the unit box lines by diag and moves them to box.Min, so VbBoxLines01 outlines the
      // local box.
      shared.SetWorldMatrix(context, diag, box.Min);
      var position = view.Content.EffectPosition;
      position.SetShaders(context, PrimitiveTopology.LineList, effectMode.NoShadowOrViewshed());
      position.Draw(context, view.Content.VbBoxLines01);
      shared.SetWorldMatrixToIdentity(context);
    }
  }

  private void renderIsosurface(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in BoundingBox box, Vector3 diag)
  {
    // If vb is still null after createIsosurfaces there is nothing to draw, and the color transfer
    // texture is not touched.
    createIsosurfaces();
    if (vb == null)
      return;
    createColorTrans();

    var shared = view.Content.SharedShaderParameters;
    // The layer color drives the material on every draw: its RGB becomes the albedo and its alpha
    // the opacity.
    isoSurfaceMaterial.AlbedoFactor = new Color3(color.R, color.G, color.B);
    isoSurfaceMaterial.OpacityFactor = color.A;
    shared.Material.SetValue(context, in isoSurfaceMaterial);

    var effect = view.Content.EffectIsoSurface;
    effect.texColTrans.SetResource(context, colorTrans);
    var data = new IsoSurfaceShaderData
    {
      origin = new Vector4(box.Min, 1f),
      diag = new Vector4(diag, 0f),
      useTransfer = !ConstColor,
      MAXLEN = MAXLEN
    };
    effect.Data.SetValue(context, in data);
    // Blending is turned on only for a translucent color (alpha below 1); opaque surfaces are
    // drawn without it.
    effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AddAlphaBlending(color.A < 1f));
    effect.Draw(context, vb);
  }

  /// <summary>
  /// The plane normal in texture space of a local direction: scaled by the box size, since
  /// texture coordinates are local coordinates divided by it.
  /// </summary>
  private static Vector3 texNormal(Vector3 localDirection, Vector3 diag)
  {
    // Example: diag (100, 50, 10) with direction (0, 0, 1) gives (0, 0, 10), normalized (0, 0, 1);
    // a zero product, from a zero direction or a box flat along that axis, falls back to UnitZ
    // instead of normalizing a zero vector.
    var n = localDirection * diag;
    return n.LengthSquared() > 0 ? Vector3.Normalize(n) : Vector3.UnitZ;
  }
}
