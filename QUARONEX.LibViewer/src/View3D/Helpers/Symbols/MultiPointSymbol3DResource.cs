/*
 * Groups the point symbol resources of one multi point symbol. The constructor obtains one shared
 * usage per contained symbol from the content. The other members loop over those usages to merge
 * bounding boxes by scale unit, gather maximum sizes per unit, render, and hit-test for the
 * nearest hit. Dispose disposes each usage.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    public sealed class MultiPointSymbol3DResource : IDisposable
    {
        public readonly MultiPointSymbol3D MultiPointSymbol;
        readonly SharedUsage<PointSymbol3DResource>[] pointSymbolUsages;

        public MultiPointSymbol3DResource(DXContent content, MultiPointSymbol3D symbol)
        {
            MultiPointSymbol = symbol;
            // A symbol with no entries gets an empty array, so IsEmpty and every loop work without
            // null checks.
            if (symbol.SymbolCount > 0)
            {
                var usages = new SharedUsage<PointSymbol3DResource>[symbol.SymbolCount];
                for (int i = 0; i < usages.Length; i++)
                {
                    usages[i] = content.GetSymbolResource(symbol[i]);
                }
                pointSymbolUsages = usages;
            }
            else
            {
                pointSymbolUsages = Array.Empty<SharedUsage<PointSymbol3DResource>>();
            }
        }

        public bool IsEmpty => pointSymbolUsages.Length == 0;

        /// <summary>
        /// Merges the boxes of the symbols with the given unit, starting from the empty box;
        /// returns false, with bbox left empty, when no symbol uses that unit.
        /// </summary>
        public bool TryGetBoundingBox(SizeUnit unit, out BoundingBox bbox)
        {
            bool found = false;
            bbox = BoundingBoxEx.Empty;
            foreach (var pointSymbolResource in Symbols)
            {
                if (pointSymbolResource.ScaleUnit == unit)
                {
                    bbox = BoundingBox.CreateMerged(bbox, pointSymbolResource.BoundingBox);
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Lazy projection that is evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<PointSymbol3DResource> Symbols => pointSymbolUsages.Select(u => u.Resource);

        /// <summary>
        /// Only raises the three fields of the caller's value, so the incoming values act as
        /// minimums and several resources can be combined into one SymbolSize.
        /// </summary>
        public void GetSymbolSize(ref SymbolSize symbolSize)
        {
            foreach (var pointSymbolResource in Symbols)
            {
                switch (pointSymbolResource.ScaleUnit)
                {
                    case SizeUnit.Meter:
                        symbolSize.SizeMeter = Math.Max(symbolSize.SizeMeter, pointSymbolResource.MaxDistanceToOrigin);
                        break;
                    case SizeUnit.Scene:
                        symbolSize.SizeScene = Math.Max(symbolSize.SizeScene, pointSymbolResource.MaxDistanceToOrigin);
                        break;
                    case SizeUnit.Pixel:
                        symbolSize.SizePixel = Math.Max(symbolSize.SizePixel, pointSymbolResource.MaxDistanceToOrigin);
                        break;
                }
            }
        }

        public bool Render(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in SymbolRenderOptions symbolRenderOptions,
            ref SymbolRenderData symbolRenderData, out BoundingBox symbolBBox)
        {
            bool ret = false;
            symbolBBox = BoundingBoxEx.Empty;
            // IsInDistanceRange is set to true only for an empty resource; otherwise it starts
            // false before the point symbols render.
            symbolRenderData.IsInDistanceRange = pointSymbolUsages.Length == 0;
            foreach (var pointSymbolUsage in pointSymbolUsages)
            {
                // The result is true if any point symbol's Render returned true; each render
                // leaves its box in TempBoundingBox, which is merged when requested.
                ret |= pointSymbolUsage.Resource.Render(view, context, effectMode, symbolRenderOptions, ref symbolRenderData);
                if (symbolRenderOptions.DetermineBBox)
                {
                    symbolBBox = BoundingBox.CreateMerged(symbolBBox, symbolRenderData.TempBoundingBox);
                }
            }

            return ret;
        }

        /// <summary>
        /// Keeps the smallest hit distance over all point symbols. Without a hit it returns false
        /// and closestDist stays float.MaxValue; the box is merged for every symbol, hit or not.
        /// </summary>
        public bool Intersects(ViewSettings view, in SymbolRenderOptions symbolRenderOptions,
            ref SymbolRenderData symbolRenderData, out BoundingBox symbolBBox, in Ray ray, out float closestDist)
        {
            closestDist = float.MaxValue;
            bool ret = false;
            symbolBBox = BoundingBoxEx.Empty;
            foreach (var pointSymbolUsage in pointSymbolUsages)
            {
                if (pointSymbolUsage.Resource.Intersects(view, in symbolRenderOptions, ref symbolRenderData, in ray, out var hitDist))
                {
                    if (hitDist < closestDist)
                    {
                        closestDist = hitDist;
                        ret = true;
                    }
                }
                if (symbolRenderOptions.DetermineBBox)
                {
                    symbolBBox = BoundingBox.CreateMerged(symbolBBox, symbolRenderData.TempBoundingBox);
                }
            }
            return ret;
        }

        public void Dispose()
        {
            foreach (var pointSymbolUsage in pointSymbolUsages)
            {
                pointSymbolUsage.Dispose();
            }
        }
    }
}
