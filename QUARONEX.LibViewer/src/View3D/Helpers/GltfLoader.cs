/*
 * Turns a model file's bytes into a viewer model. The static LoadModel recognises a b3dm wrapper,
 * a binary glTF 1 or 2 container, or plain glTF JSON. It parses the JSON part and hands it, with
 * any embedded binary data, to a Gltf1Loader or Gltf2Loader, whose LoadModel builds the result.
 * The instance helpers serve those loaders: they resolve buffer, image and shader URIs as base64
 * data URIs, as keys into a BlobDictionary, or as files beside the model, and record each external
 * file read in the shared ModelData. CacheTextures makes repeated references to one texture source
 * share a single ModelImage.
 */
using System.Buffers;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using glTFLoader.Schema;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using Newtonsoft.Json;
using Buffer = glTFLoader.Schema.Buffer;
using Gltf2 = glTF2Loader.Schema.Gltf;
using ModelData = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelData;
using ModelImage = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelImage;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public abstract class GltfLoader
    {
        public const string MIMEPNG = "image/png";
        public const string MIMEJPEG = "image/jpeg";
        public const string MIMEDDS = "image/vnd-ms.dds";
        public const string EMBEDDEDPREFIX = "data:";
        public const string GLBURI = "data:,";
        public const string EMBEDDEDPNG = "data:image/png;base64,";
        public const string EMBEDDEDJPEG = "data:image/jpeg;base64,";
        public const string EMBEDDEDDDS = "data:image/vnd-ms.dds;base64,";
        public const string EMBEDDEDOCTET = "data:application/octet-stream;base64,";
        public const string EMBEDDEDBUFFER = "data:application/gltf-buffer;base64,";
        public const string EMBEDDEDTEXT = "data:text/plain;base64,";

        public const uint CHUNKJSON = 0x4E4F534A; // JSON
        public const uint CHUNKBIN = 0x004E4942; // BIN

        /// <summary>
        /// Path of the model file; its directory is the base for every relative URI resolved by
        /// CombineWithDirectory.
        /// </summary>
        protected readonly string filePath;
        /// <summary>
        /// When set, non-data buffer URIs are read as numeric keys into this store instead of as
        /// file names.
        /// </summary>
        protected readonly BlobDictionary blobDictionary;
        protected readonly string directory;
        /// <summary>
        /// Created once in the constructor and shared with the texture cache; external file paths
        /// and embedded texture sources are recorded here.
        /// </summary>
        protected readonly ModelData modelData;
        protected readonly CacheTextures textures;

        /// <summary>
        /// Implemented by the version-specific loaders to build the model from the document and
        /// data passed to their constructors.
        /// </summary>
        public abstract QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.Model LoadModel();

        public static QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.Model LoadModel(string filePath)
        {
            // The file is read whole into a temporary buffer, and both are disposed when this
            // method returns, so the memory is only valid during the nested LoadModel call.
            using var stream = FS.OpenFile(filePath);
            using var owner = stream.Stream.ReadRestOfStream(BufferAllocator<byte>.DefaultTempBufferAllocator);
            // No blob store is passed, so LoadBufferFromUri reads external buffers as files next
            // to filePath.
            return LoadModel(filePath, owner.Memory, null!);
        }

        public static QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.Model LoadModel(string filePath, Memory<byte> totalBuffer,
                                                                                              BlobDictionary blobDictionary)
        {
            var span = totalBuffer.Span;
            // Buffers shorter than 4 bytes throw IndexOutOfRangeException here, before any format
            // is tried.
            if (span[0] == 'b' && span[1] == '3' && span[2] == 'd' && span[3] == 'm') // b3dm magic string is 6D643362 interpreted as Little Endian Word
            {
                var featureTableJsonByteLength = Unsafe.ReadUnaligned<int>(ref span[12]);
                var featureTableBinaryByteLength = Unsafe.ReadUnaligned<int>(ref span[16]);
                var batchTableJsonByteLength = Unsafe.ReadUnaligned<int>(ref span[20]);
                var batchTableBinaryByteLength = Unsafe.ReadUnaligned<int>(ref span[24]);
                // The b3dm header is 28 bytes and is followed by the four tables whose lengths
                // were just read, so the embedded glTF starts after their sum. For example,
                // lengths 100, 0, 40 and 0 start it at byte 168, and the recursive call parses it
                // as binary glTF.
                var gltfTotalBuffer = totalBuffer.Slice(28 + featureTableJsonByteLength + featureTableBinaryByteLength +
                                                        batchTableJsonByteLength + batchTableBinaryByteLength);
                return LoadModel(filePath, gltfTotalBuffer, blobDictionary);
            }
            if (span[0] == 'g' && span[1] == 'l' && span[2] == 'T' && span[3] == 'F') // glTF magic string is 46546C67 interpreted as Little Endian Word
            {
                // The version at offset 4 selects the container layout.
                var version = Unsafe.ReadUnaligned<uint>(ref span[4]);
                if (version == 1)
                {
                    // Version 1 container: the scene length is at offset 12, its format code is at
                    // 16, and the JSON starts at byte 20.
                    var length = (int)Unsafe.ReadUnaligned<uint>(ref span[12]);
                    var format = Unsafe.ReadUnaligned<uint>(ref span[16]);
                    if (format != 0)
                        throw new NotSupportedException("Only scene format 0(JSON) is supported.");

                    Gltf gltf;
                    using (var stream = new FixedLengthMemoryStream(totalBuffer.Slice(20, length)))
                    {
                        gltf = stream.DeserializeFromStream<Gltf>();
                    }

                    Memory<byte> totalBufferData = default;
                    // A buffer named binary_glTF marks data stored right after the JSON; without
                    // it, totalBufferData stays empty.
                    if (gltf.Buffers.TryGetValue("binary_glTF", out var buffer))
                    {
                        // Embedded Data
                        totalBufferData = totalBuffer.Slice(20 + length);
                    }

                    var loader = new Gltf1Loader(filePath, gltf, totalBufferData, blobDictionary);
                    return loader.LoadModel();
                }
                else if (version == 2)
                {
                    // Version 2 container: the first chunk's length is at offset 12, its type is
                    // at 16 and its data starts at 20, and that chunk must be the JSON chunk.
                    var jsonLength = Unsafe.ReadUnaligned<int>(ref span[12]);
                    var format = Unsafe.ReadUnaligned<uint>(ref span[16]);

                    if (format != CHUNKJSON)
                        throw new Exception("Not the expected Json Chunk Type.");

                    Gltf2 gltf;
                    using (var stream = new FixedLengthMemoryStream(totalBuffer.Slice(20, jsonLength)))
                    {
                        gltf = stream.DeserializeFromStream<Gltf2>();
                    }

                    Memory<byte> totalBufferData = default;
                    // An optional second chunk follows with its own 8-byte header. For example,
                    // jsonLength 100 puts its length at byte 120, its type at 124 and its data
                    // from 128. The slice runs to the end of the buffer, and a chunk of another
                    // type leaves the data empty.
                    if (span.Length >= 20 + jsonLength + 8)
                    {
                        var binLength = Unsafe.ReadUnaligned<int>(ref span[20 + jsonLength]);
                        var binFormat = Unsafe.ReadUnaligned<uint>(ref span[20 + jsonLength + 4]);
                        if (binFormat == CHUNKBIN)
                        {
                            // Embedded Data
                            totalBufferData = totalBuffer.Slice(20 + jsonLength + 8);
                        }
                    }

                    var loader = new Gltf2Loader(filePath, gltf, totalBufferData, blobDictionary);
                    return loader.LoadModel();
                }
                else
                    throw new NotSupportedException("Unknown gltf version number " + version);
            }
            else
            {
                // Check if this is a JSON file
                var text = Encoding.UTF8.GetString(span);
                // No binary magic matched, so the whole buffer is decoded as UTF-8 glTF JSON and
                // tried as version 2 first.
                var deserialized = false;
                try
                {
                    var gltf = JsonConvert.DeserializeObject<Gltf2>(text);
                    deserialized = true;
                    var loader = new Gltf2Loader(filePath, gltf, null, blobDictionary);
                    return loader.LoadModel();
                }
                catch
                {
                    // The flag separates a parse failure from a load failure. If version 2 parsed
                    // but LoadModel threw, that exception is rethrown without trying version 1.
                    if (!deserialized)
                    {
                        // Try Version 1
                        try
                        {
                            var gltf = JsonConvert.DeserializeObject<Gltf>(text);
                            var loader = new Gltf1Loader(filePath, gltf, null, blobDictionary);
                            return loader.LoadModel();
                        }
                        catch
                        {
                            GlobalLog.LogWarning("Could not load glTF model as version 1 or 2.");
                        }
                    }
                    // A bare throw rethrows the exception caught by the outer catch, so a failed
                    // version 1 attempt still surfaces the original version 2 error after the
                    // warning.
                    throw;
                }
            }
        }

        protected GltfLoader(string filePath, BlobDictionary blobDictionary)
        {
            this.filePath = filePath;
            this.blobDictionary = blobDictionary;
            // Path.GetDirectoryName gives an empty string for a bare file name;
            // CombineWithDirectory then resolves against the current directory.
            this.directory = Path.GetDirectoryName(this.filePath)!;
            this.modelData = new ModelData();
            // The cache receives the same ModelData, which is why modelData has to be created
            // first.
            this.textures = new CacheTextures(this.modelData);
        }

        /// <summary>
        /// Returns the buffer's bytes. It returns null for a data URI that is neither octet-stream
        /// nor gltf-buffer base64.
        /// </summary>
        protected IMemoryOwner<byte>? LoadBufferFromUri(string bufferUri, int byteLength)
        {
            if (bufferUri.StartsWith(EMBEDDEDPREFIX)) // Embedded
            {
                string? base64StrData = null;
                if (bufferUri.StartsWith(EMBEDDEDOCTET))
                {
                    base64StrData = bufferUri.Substring(EMBEDDEDOCTET.Length);
                }
                else if (bufferUri.StartsWith(EMBEDDEDBUFFER))
                {
                    base64StrData = bufferUri.Substring(EMBEDDEDBUFFER.Length);
                }

                if (base64StrData != null)
                {
                    return ArrayMemoryOwner.Create(Convert.FromBase64String(base64StrData));
                }
            }
            else // External file
            {
                if (blobDictionary != null)
                {
                    // The URI must be a decimal integer key, since long.Parse throws otherwise.
                    // The stored data must be at least byteLength long, and longer data is
                    // returned whole.
                    var key = long.Parse(bufferUri, CultureInfo.InvariantCulture);
                    using var tempBuffer = BufferHandler.CreateTemp<byte>();
                    blobDictionary.Read(key, tempBuffer);
                    if (tempBuffer.Length < byteLength)
                        throw new Exception("The buffer.ByteLength is greater than the actual data.");
                    return tempBuffer.ReleaseMemoryOwner();
                }
                else
                {
                    // The path is checked to stay inside the model directory and recorded as an
                    // external resource before it is opened. Exactly byteLength bytes are read,
                    // and a shorter file throws.
                    var externalFilePath = CombineWithDirectory(bufferUri);
                    modelData.ExternalResources.Add(externalFilePath);
                    using var stream = FS.OpenFile(externalFilePath);
                    using var tempBuffer = BufferHandler.CreateTemp<byte>(byteLength);
                    if (stream.Stream.ForceRead(tempBuffer.GetSpan()) < byteLength)
                        throw new Exception("The buffer.ByteLength is greater than the actual data.");
                    return tempBuffer.ReleaseMemoryOwner();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a texture source for a base64 PNG, JPEG or DDS data URI, or for a file, and null
        /// for any other data URI. PNG and JPEG are marked WIC and DDS is marked DDS, and embedded
        /// sources are registered with modelData.
        /// </summary>
        protected TextureSource? LoadTextureSourceFromUri(string uri)
        {
            if (uri.StartsWith(EMBEDDEDPREFIX)) // Embedded
            {
                string? base64StrData = null;
                var texFormat = DxTexFormat.WIC;
                if (uri.StartsWith(EMBEDDEDPNG))
                {
                    base64StrData = uri.Substring(EMBEDDEDPNG.Length);
                }
                else if (uri.StartsWith(EMBEDDEDJPEG))
                {
                    base64StrData = uri.Substring(EMBEDDEDJPEG.Length);
                }
                else if (uri.StartsWith(EMBEDDEDDDS))
                {
                    base64StrData = uri.Substring(EMBEDDEDDDS.Length);
                    texFormat = DxTexFormat.DDS;
                }

                if (base64StrData != null)
                {
                    var data = Convert.FromBase64String(base64StrData);
                    return modelData.RegisterDisposable(new BufferTextureSource(data, 0, data.Length, texFormat));
                }
            }
            else // External file
            {
                // if File
                return modelData.CreateFileTextureSource(CombineWithDirectory(uri));
            }

            return null;
        }

        /// <summary>
        /// Returns shader source from a base64 text/plain data URI or from a file, decoded as
        /// UTF-8. Any other data URI gives null.
        /// </summary>
        protected string? LoadShaderFromUri(string uri)
        {
            if (uri.StartsWith(EMBEDDEDPREFIX)) // Embedded
            {
                string? base64StrData = null;
                if (uri.StartsWith(EMBEDDEDTEXT))
                {
                    base64StrData = uri.Substring(EMBEDDEDTEXT.Length);
                }

                if (base64StrData != null)
                {
                    var data = Convert.FromBase64String(base64StrData);
                    return Encoding.UTF8.GetString(data);
                }
            }
            else // External file
            {
                var path = CombineWithDirectory(uri);
                modelData.ExternalResources.Add(path);
                using var stream = FS.OpenFile(path);
                byte[]? bytes = null; var len = 0;
                // ReadRestOfStream fills bytes and sets len to the count read, and only that many
                // bytes are decoded.
                stream.Stream.ReadRestOfStream(ref bytes, ref len);
                return Encoding.UTF8.GetString(bytes!, 0, len);
            }

            return null;
        }

        /// <summary>
        /// Resolves uri against the model directory and throws if the full result lies outside it.
        /// A separator is appended before the prefix test so a sibling such as C:\models2 does not
        /// pass for C:\models, and the test ignores case. For example, directory C:\models with uri
        /// ..\x.bin resolves to C:\x.bin and throws. The value returned is the unresolved
        /// Path.Combine of directory and uri.
        /// </summary>
        private string CombineWithDirectory(string uri)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            var fullPath = Path.GetFullPath(Path.Combine(baseFull, uri));
            var basePrefix = Path.EndsInDirectorySeparator(baseFull) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                throw new Exception("The referenced file lies outside the model directory: " + uri);
            return Path.Combine(directory, uri);
        }

        /// <summary>
        /// Gives each distinct TextureSource one ModelImage created through ModelData. Later
        /// requests for the same source merge their options into that image instead of creating
        /// another.
        /// </summary>
        protected class CacheTextures
        {
            private readonly ModelData modelData;
            private readonly Dictionary<TextureSource, ModelImage> dict = new();

            public CacheTextures(ModelData modelData)
            {
                this.modelData = modelData;
            }

            public ModelImage? Get(TextureSource source, TextureOptions options)
            {
                if (source == null)
                    return null;

                if (dict.TryGetValue(source, out var result))
                    result.TextureOptions = TextureOptions.Combine(options, result.TextureOptions);
                else
                {
                    result = modelData.CreateModelImage(source, options);
                    dict.Add(source, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Texture coordinate set indices per material slot, each starting at -1 until a loader
        /// assigns one, plus an unlit flag.
        /// </summary>
        protected class TextureCoordIndices
        {
            public int AlbedoTexCoordIndex = -1;
            public int EmissiveTexCoordIndex = -1;
            public int OcTexCoordIndex = -1;
            public int RoMeTexCoordIndex = -1;
            public int NormalTexCoordIndex = -1;
            public bool IsUnlit;
        }
    }
}
