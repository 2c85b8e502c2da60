/*
 * Collects the vertex index list of each PLY face, with optional texture coordinates and, for
 * multi-texture files, the texture number of each face, and can then regroup these into one
 * PlyFaceDataPerTexture per texture. The expected order is construction, then one
 * AccumulateCurrent call per face, which fills IndexCountPerFace and the per-texture counters at
 * CurrentFaceIndex, and finally SplitPerTextures. That last step reads TexNumbers and the
 * per-texture count arrays, which exist only when texCount exceeds 1 and the element has a
 * texnumber property.
 */
using System;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers {
    /// <summary>
    /// Aggregates the per-face element properties of a PLY file: the vertex indices
    /// per face, the (optional) per-index texture coordinates and per-face texture
    /// number used when the mesh is split into one sub mesh per texture.
    /// </summary>
    public sealed class PlyFaceData
    {
        private readonly PlyListProperty<int> vIndicesProp;
        public readonly int[] IndexCountPerFace;
        public readonly PlyAccumulateListProperty<int> Indices;

        public readonly /*Nullable*/ PlyAccumulateListProperty<float> TextureCoords;

        private readonly /*Nullable*/ PlyProperty<int> texNumberProp;
        public readonly /*Nullable*/ int[] TexNumbers;
        public /*Nullable*/ int[] FaceCountPerTexture;
        public /*Nullable*/ int[] IndexCountPerTexture;

        /// <summary>
        /// Slot for the next face in IndexCountPerFace and TexNumbers; AccumulateCurrent advances
        /// it only after writing the current face.
        /// </summary>
        public int CurrentFaceIndex;
        /// <summary>
        /// Stays true only while every accumulated face has exactly three indices.
        /// </summary>
        public bool OnlyTriangles = true;

        public PlyFaceData(PlyElement element, int faceCount, int texCount)
        {
            // Falls back to the vertex_index property name when vertex_indices is absent.
            vIndicesProp = (PlyListProperty<int>)element["vertex_indices"];
            if (vIndicesProp == null)
                vIndicesProp = (PlyListProperty<int>)element["vertex_index"];

            IndexCountPerFace = new int[faceCount];
            // 3 * faceCount matches triangle faces, so 100 faces give 300 indices.
            Indices = new PlyAccumulateListProperty<int>(
                vIndicesProp, 3 * faceCount
            );

            var texIndicesProp = (PlyListProperty<float>)element["texcoord"];
            // Texture coordinates take two floats per index, hence 6 * faceCount for triangle
            // faces.
            if (texIndicesProp != null)
                TextureCoords = new PlyAccumulateListProperty<float>(
                    texIndicesProp, 6 * faceCount
                );

            if (texCount > 1)
            {
                texNumberProp = (PlyProperty<int>)element["texnumber"];
                if (texNumberProp != null)
                {
                    TexNumbers = new int[faceCount];
                    // Both counter arrays are sized by the file's texture list, which sets the
                    // range of valid texture numbers checked in AccumulateCurrent.
                    FaceCountPerTexture = new int[element.PlyFile.TextureFiles.Count];
                    IndexCountPerTexture = new int[element.PlyFile.TextureFiles.Count];
                }
            }
        }

        public void AccumulateCurrent()
        {
            // The texture number is checked before anything is recorded, so a bad face throws
            // without partially updating the arrays; with two texture files only 0 and 1 pass.
            if (texNumberProp != null)
            {
                var texNumber = texNumberProp.Current;
                if (texNumber < 0 || texNumber >= FaceCountPerTexture.Length)
                    throw new Exception("Contains a face with an invalid texture number.");
            }

            OnlyTriangles &= vIndicesProp.Count == 3;
            IndexCountPerFace[CurrentFaceIndex] = vIndicesProp.Count;
            Indices.AccumulateCurrent();
            TextureCoords?.AccumulateCurrent();

            if (texNumberProp != null)
            {
                TexNumbers[CurrentFaceIndex] = texNumberProp.Current;
                FaceCountPerTexture[texNumberProp.Current]++;
                IndexCountPerTexture[texNumberProp.Current] += vIndicesProp.Count;
            }

            CurrentFaceIndex++;
        }

        public PlyFaceDataPerTexture[] SplitPerTextures(int vertexCount)
        {
            // Buffers for each texture are allocated first from the counts gathered during
            // accumulation, so every face copied below fits exactly.
            var result = new PlyFaceDataPerTexture[FaceCountPerTexture.Length];
            for (var i = 0; i < FaceCountPerTexture.Length; i++)
                result[i] = new PlyFaceDataPerTexture(this, i);

            var indicesPerIndex = Indices.Buffer;
            var texCoordsPerIndex = TextureCoords?.Buffer;

            // indexIndex is where the current face's run starts in the flat source buffer; with
            // faces of 3 and 4 indices the second face starts at 3.
            var indexIndex = 0;
            for (var faceIndex = 0; faceIndex < IndexCountPerFace.Length; faceIndex++)
            {
                var texNumber = TexNumbers[faceIndex];
                var faceDataPerTexture = result[texNumber];

                var faceVertexCount = IndexCountPerFace[faceIndex];
                faceDataPerTexture.IndexCountPerFace[faceDataPerTexture.CurrentFaceIndex] = faceVertexCount;

                for (var i = 0; i < faceVertexCount; i++)
                    faceDataPerTexture.Indices[faceDataPerTexture.CurrentIndexIndex + i] = indicesPerIndex[indexIndex + i];

                if (TextureCoords != null)
                    for (var i = 0; i < faceVertexCount; i++)
                    {
                        // Two floats per index: destination index 5 receives source floats at
                        // positions 10 and 11 of the face's run offset.
                        faceDataPerTexture.TextureCoords[2 * (faceDataPerTexture.CurrentIndexIndex + i) + 0] = texCoordsPerIndex[2 * (indexIndex + i) + 0];
                        faceDataPerTexture.TextureCoords[2 * (faceDataPerTexture.CurrentIndexIndex + i) + 1] = texCoordsPerIndex[2 * (indexIndex + i) + 1];
                    }

                // Faces keep their original relative order within each texture because each
                // texture's cursors only move forward.
                faceDataPerTexture.CurrentFaceIndex++;
                indexIndex += faceVertexCount;
                faceDataPerTexture.CurrentIndexIndex += faceVertexCount;
            }

            return result;
        }
    }

    /// <summary>
    /// Holds one texture's faces; its arrays are sized exactly from that texture's counts, and both
    /// cursors start at zero until SplitPerTextures advances them.
    /// </summary>
    public sealed class PlyFaceDataPerTexture
    {
        public readonly int[] Indices;
        public readonly int[] IndexCountPerFace;
        public readonly float[] TextureCoords;

        public int CurrentFaceIndex;
        public int CurrentIndexIndex;

        public PlyFaceDataPerTexture(PlyFaceData faceData, int i)
        {
            Indices = new int[faceData.IndexCountPerTexture[i]];
            IndexCountPerFace = new int[faceData.FaceCountPerTexture[i]];
            if (faceData.TextureCoords != null)
                TextureCoords = new float[2 * faceData.IndexCountPerTexture[i]];
        }
    }
}
