/*
 * Builds and caches Direct3D 11 input layouts for model primitives, keyed by which vertex
 * attributes are present and by their DXGI formats. GetInputLayout first folds each attribute's
 * format into a 64-bit key and counts the elements. Then, under a lock, it looks the key up. On a
 * miss it builds the element descriptions in a fixed order and creates the layout against the
 * vertex shader bytecode given at construction. The counting pass and the building pass must agree
 * on which attributes are present, because the count sizes the array that the second pass fills.
 * The cache owns every layout it creates and releases them in Dispose.
 */
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Collections.Generic;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// isInstanced is fixed for the whole cache, so it stays out of the key. When it is set, every
    /// layout gets seven extra per-instance elements.
    /// </summary>
    public sealed class InputLayoutCache : IDisposable
    {
        /// <summary>
        /// Every layout is created against this bytecode, so the layouts fit only shaders with the
        /// same input signature.
        /// </summary>
        private readonly byte[] vsShaderBytes;
        private readonly bool isInstanced;
        /// <summary>
        /// Keyed by the packed format value built in GetInputLayout and guarded by locking the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<long, ID3D11InputLayout> inputLayouts = [];

        public InputLayoutCache(byte[] vsShaderBytes, bool isInstanced)
        {
            this.vsShaderBytes = vsShaderBytes;
            this.isInstanced = isInstanced;
        }

        /// <summary>
        /// Each attribute's format is added at its own 8-bit offset: positions at bit 0, colors at
        /// 8, texture coordinate slots 0 to 2 at 16, 24 and 32, normals at 40 and tangents at 48.
        /// For example, positions, normals and albedo-textured color coordinates give key = pos +
        /// (texcoord &lt;&lt; 16) + (normal &lt;&lt; 40) and three elements.
        /// </summary>
        public ID3D11InputLayout GetInputLayout(ID3D11Device device, DrawableModel.ModelPrimitives primitives)
        {
            long key = (long)primitives.Positions.Accessor.Format;

            int elementCount = 1, texCoordSlot = 0;

            if (primitives.Colors != null)
            {
                key += (long)primitives.Colors.Accessor.Format << 8;
                elementCount++;
            }

            // Color coordinates count only when the material has an albedo or emissive texture.
            // Otherwise this set is skipped and the next set takes slot 0.
            if (primitives.ColorTexCoords != null)
            {
                if (primitives.Material.AlbedoTexture != null || primitives.Material.EmissiveTexture != null)
                {
                    key += (long)primitives.ColorTexCoords.Accessor.Format << 16;
                    elementCount++;
                    texCoordSlot++;
                }
            }

            if (primitives.OcRoMeTexCoords != null && primitives.Material.OcRoMeTexture != null)
            {
                // The loop runs from the current slot up to slot 1 and repeats this set into every
                // empty slot below that. With no color coordinates it fills slots 0 and 1 (two
                // elements); after color coordinates it fills only slot 1.
                for (int i = texCoordSlot; i < 2; i++)
                {
                    key += (long)primitives.OcRoMeTexCoords.Accessor.Format << (16 + texCoordSlot * 8);
                    elementCount++;
                    texCoordSlot++;
                }
            }

            if (primitives.NormalTexCoords != null && primitives.Material.NormalTexture != null)
            {
                // The same padding runs up to slot 2. With only normal-texture coordinates, slots
                // 0, 1 and 2 all come from this set, which gives three elements.
                for (int i = texCoordSlot; i < 3; i++)
                {
                    key += (long)primitives.NormalTexCoords.Accessor.Format << (16 + texCoordSlot * 8);
                    elementCount++;
                    texCoordSlot++;
                }
            }

            if (primitives.Normals != null)
            {
                key += (long)primitives.Normals.Accessor.Format << 40;
                elementCount++;

                // Tangents are considered only when normals exist, in both passes.
                if (primitives.Tangents != null)
                {
                    key += (long)primitives.Tangents.Accessor.Format << 48;
                    elementCount++;
                }
            }

            // Lookup and creation happen inside one lock, so concurrent callers with the same key
            // create a single layout.
            lock (inputLayouts)
            {
                if (!inputLayouts.TryGetValue(key, out var il))
                {
                    // The seven extra entries are the four INSTANCEMATRIX rows and three
                    // INSTANCEINVMATRIX rows added below.
                    InputElementDescription[] inputElementDescriptions = new InputElementDescription[elementCount + (isInstanced ? 7 : 0)];
                    int index = 0;

                    // The array index is evaluated before index++ runs, so element i lands at
                    // position i and reads from input slot i at offset 0. Each attribute therefore
                    // needs its own vertex buffer bound at the matching slot. The order here
                    // (position, color, normal, tangent, texture coordinates) differs from the key
                    // order, which only has to be unique.
                    inputElementDescriptions[index] = new InputElementDescription(primitives.Positions.Semantic.Value, 0, primitives.Positions.Accessor.Format, 0, (uint)index++);

                    if (primitives.Colors != null)
                    {
                        inputElementDescriptions[index] = new InputElementDescription(primitives.Colors.Semantic.Value, 0, primitives.Colors.Accessor.Format, 0, (uint)index++);
                    }

                    if (primitives.Normals != null)
                    {
                        inputElementDescriptions[index] = new InputElementDescription(primitives.Normals.Semantic.Value, 0, primitives.Normals.Accessor.Format, 0, (uint)index++);

                        if (primitives.Tangents != null)
                        {
                            inputElementDescriptions[index] = new InputElementDescription(primitives.Tangents.Semantic.Value, 0, primitives.Tangents.Accessor.Format, 0, (uint)index++);
                        }
                    }

                    // Reset so that this pass repeats the slot numbering of the counting pass;
                    // each slot number becomes the element's semantic index.
                    texCoordSlot = 0;

                    if (primitives.ColorTexCoords != null)
                    {
                        if (primitives.Material.AlbedoTexture != null || primitives.Material.EmissiveTexture != null)
                        {
                            inputElementDescriptions[index] = new InputElementDescription(primitives.ColorTexCoords.Semantic.Value, (uint)texCoordSlot, primitives.ColorTexCoords.Accessor.Format, 0, (uint)index++);
                            texCoordSlot++;
                        }
                    }

                    if (primitives.OcRoMeTexCoords != null && primitives.Material.OcRoMeTexture != null)
                    {
                        for (int i = texCoordSlot; i < 2; i++)
                        {
                            inputElementDescriptions[index] = new InputElementDescription(primitives.OcRoMeTexCoords.Semantic.Value, (uint)texCoordSlot, primitives.OcRoMeTexCoords.Accessor.Format, 0, (uint)index++);
                            texCoordSlot++;
                        }
                    }

                    if (primitives.NormalTexCoords != null && primitives.Material.NormalTexture != null)
                    {
                        for (int i = texCoordSlot; i < 3; i++)
                        {
                            inputElementDescriptions[index] = new InputElementDescription(primitives.NormalTexCoords.Semantic.Value, (uint)texCoordSlot, primitives.NormalTexCoords.Accessor.Format, 0, (uint)index++);
                            texCoordSlot++;
                        }
                    }

                    // All instance elements share one buffer slot, the one after the last
                    // per-vertex slot, use append-aligned offsets (unchecked -1) and step once per
                    // instance. With three per-vertex elements that is slot 3.
                    if (isInstanced)
                    {
                        for (int m = 0; m < 4; m++)
                            inputElementDescriptions[index + m] = new InputElementDescription("INSTANCEMATRIX", (uint)m, Format.R32G32B32A32_Float, unchecked((uint)-1), (uint)index) { Classification = InputClassification.PerInstanceData, InstanceDataStepRate = 1 };
                        for (int m = 0; m < 3; m++)
                            inputElementDescriptions[index + 4 + m] = new InputElementDescription("INSTANCEINVMATRIX", (uint)m, Format.R32G32B32A32_Float, unchecked((uint)-1), (uint)index) { Classification = InputClassification.PerInstanceData, InstanceDataStepRate = 1 };
                    }

                    // If creation throws, the exception leaves the lock before Add, so nothing is
                    // cached for this key.
                    il = device.CreateInputLayout(inputElementDescriptions, vsShaderBytes);
                    inputLayouts.Add(key, il);
                }

                return il;
            }
        }

        /// <summary>
        /// Releases every cached layout and empties the cache; later GetInputLayout calls would
        /// create fresh layouts.
        /// </summary>
        public void Dispose()
        {
            foreach (var il in inputLayouts.Values)
            {
                il.Dispose();
            }
            inputLayouts.Clear();
        }
    }
}
