/*
 * Holds a loaded model and the data behind it. Model wraps a ModelData store and a ModelNode tree,
 * reference-counts GPU resource creation, and forwards drawing, hit testing and 2D drawing to the
 * root node. ModelAccessor describes typed, strided views into the bytes of a ModelBufferView,
 * which uploads them once as an immutable Direct3D 11 buffer. ModelImage loads textures through a
 * ResourceCache. ModelMaterial fills missing texture slots with a white texture. ModelLoader picks
 * a loader by file extension and shares loaded models through a per-thread pool keyed by full
 * path.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Evergine.Bindings.Draco;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Drawables.Components.Collada;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Microsoft.Extensions.Logging;
using DirectXTexNet;
using Matrix4x4d = Silk.NET.Maths.Matrix4X4<double>;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public sealed class Model : IInstanceRenderer, IDisposableEx
{
	#region Debug Usage Tracking

	/// <summary>
	/// Only read by trackInstance; calls to both tracking methods are dropped unless
	/// ENABLE_DEBUG_CHECKS is defined.
	/// </summary>
	public static bool CollectStackTrace = true;

	[Conditional("ENABLE_DEBUG_CHECKS")]
	private void trackInstance()
		=> UndisposedObjectTracker.TrackObject( this, CollectStackTrace ? Environment.StackTrace : null );
	[Conditional("ENABLE_DEBUG_CHECKS")]
	private void stopTracking()
		=> UndisposedObjectTracker.StopTracking( this );

	#endregion

	private readonly ModelData data;
	public readonly ModelNode Root;
	public readonly bool HasNormals;
	public readonly bool HasHalfTransparencies;

	public ModelData Data => data;

	/// <summary>
	/// Null means the box is not computed yet; a box passed to the constructor skips that work.
	/// </summary>
	private Boxed<DBoundingBox>? cachedBBox;
	public bool HasCachedBBox => cachedBBox is not null;
	public DBoundingBox BBox
	{
		get
		{
			// The box is computed once from the root's transformed bounds and then reused; nothing
			// here clears it, so later changes to the node tree are not reflected.
			if ( cachedBBox is null )
			{
				var bbox = Root.GetTransformedBBox();
				cachedBBox = new Boxed<DBoundingBox>( ref bbox );
			}
			return cachedBBox.Value;
		}
	}

	public string[] Copyrights;

	public IEnumerable<string> ResourcePaths => data.ExternalResources;

	/// <summary>
	/// Counts CreateResources calls that have not been matched by DisposeResources. Only the first
	/// call creates GPU resources, and only the call that brings the count back to zero releases
	/// them.
	/// </summary>
	int resourcesLoadedCounter;
	ResourceCache? resourceCache;

	bool IDisposableEx.UsageWrapped { get; set; }

	#region Construction and Loading

	public Model( ModelData data, ModelNode root, ModelUpAxis modelUpAxis, double meterScale, string name, string filePath = null, Boxed<DBoundingBox>? cachedBBox = null, bool checkOrder = false, string[]? copyrights = null )
	{
		this.data = data;
		Root = root;
		MeterScale = meterScale;
		ModelUpAxis = modelUpAxis;
		Name = name;
		FilePath = filePath;
		this.cachedBBox = cachedBBox;
		Copyrights = copyrights;

		// Without normals, ConvertPureEmissiveMaterials runs on the node tree. Per
		// ModelMaterial.ConvertPureEmissiveMaterial, it moves the emissive texture and factor into
		// the albedo slot when albedo is black and has no texture.
		HasNormals = Root.HasNormals();

		if ( !HasNormals )
			Root.ConvertPureEmissiveMaterials();

		HasHalfTransparencies = Root.HasHalfTransparencies();

		if ( checkOrder )
			Root.CheckOrder();
	}

	/// <summary>
	/// Repeated calls only raise the count and return the stored size. For example, two calls
	/// upload once and return the same value, and two DisposeResources calls are then needed to
	/// release.
	/// </summary>
	public long CreateResources( ResourceCache cache, ImportErrorLogger importErrorLogger )
	{
		resourcesLoadedCounter++;
		if ( resourcesLoadedCounter == 1 )
		{
			resourceCache = cache;

			long sizeInBytes = 0;
			Root.CreateResources( cache, importErrorLogger, ref sizeInBytes );

			// For a streaming cache, image sizes are added to the reported size and the cache's
			// content counter is left alone. Otherwise, the node byte total is added to the
			// counter, and DisposeResources subtracts it again.
			if ( cache.IsStreamingCache )
				sizeInBytes += data.Images.Sum( i => i.ResourceSizeInBytes );
			else
				cache.Content.AddLoadedBytes( sizeInBytes );

			ResourceSizeInBytes = sizeInBytes;
		}
		return ResourceSizeInBytes;
	}
	/// <summary>
	/// Relies on resourceCache having been set by a first CreateResources call. An unmatched call
	/// only logs a warning.
	/// </summary>
	public void DisposeResources()
	{
		if ( resourcesLoadedCounter == 0 )
			GlobalLog.LogWarning( LoggingStackTrace.Create(), "Model.DisposeResources() was called too many times." );
		else if ( --resourcesLoadedCounter == 0)
		{
			Root.DisposeResources();

			foreach ( var image in data.Images )
				image.DisposeResource();

			if ( !resourceCache.IsStreamingCache )
				resourceCache.Content.SubtractLoadedBytes( ResourceSizeInBytes );
		}
	}

	/// <summary>
	/// Reported as 1 MB until CreateResources stores the measured size.
	/// </summary>
	public long ResourceSizeInBytes { get; private set; }=1000000; // 1 MB

	#endregion
	#region Intersection and Culling

	public bool Intersects( in Matrix4x4d invWorld, in DRay ray, ref float closestDist )
		=> Root.Intersects( invWorld, in ray, ref closestDist );
	public bool IntersectsFrustum( in BoundingFrustumEx frustum, in Ray centerRay, in Matrix4x4d world )
		=> Root.IntersectsFrustum( in frustum, in centerRay, in world );

	#endregion
	#region Drawing

	public void Draw( ViewSettings view, [NotNull] ID3D11DeviceContext context, EffectMode effectMode,
		in InstanceMatrix matrixData )
	{
		// The root draws with double-precision instance matrices, so the float matrix is widened
		// first.
		var dMatrixData = matrixData.ToDouble();
		Root.Draw( view, context, effectMode, in dMatrixData );
	}
	public void Draw( ViewSettings view, [NotNull] ID3D11DeviceContext context, EffectMode effectMode,
		in DInstanceMatrix matrixData )
		=> Root.Draw( view, context, effectMode, in matrixData );

	public void DrawInstanced( ViewSettings view, [NotNull] ID3D11DeviceContext context, EffectMode effectMode,
		VertexBuffer<InstanceMatrix> vib )
	{
		// The identity matrix is the parent transform; the per-instance world matrices come from
		// vib.
		var identity = DInstanceMatrix.Identity;
		Root.DrawInstanced( view, context, effectMode, in identity, vib );
	}

	void IInstanceRenderer.Draw( ViewSettings view, [NotNull] ID3D11DeviceContext context, EffectMode effectMode,
		in InstanceMatrix world )
		=> Draw( view, context, effectMode, in world );

	public int GetPrimitiveCount() => Root.GetPrimitiveCount();

	#endregion
	#region 2D Drawing

	public bool SupportsDrawing2D => true;
	public void Draw2D( [NotNull] DrawMapInfo mapInfo, [NotNull] Renderer renderer, [NotNull] Symbology symbology, in Matrix4x4d world )
	{
		Root.Draw2D( mapInfo, renderer, symbology, in world );
	}

	#endregion
	#region Metadata

	public ModelUpAxis ModelUpAxis { get; }
	public double MeterScale { get; }
	public string Name { get; }
	public string FilePath { get; }

	#endregion
	#region Hit Test

	/// <summary>
	/// Disposes every registered disposable except IDisposableResource objects flagged
	/// NeededForHitTest, such as buffer views marked by SetNeededForHitTest. The disposed items
	/// stay in the list, so ModelData.Dispose disposes them again later; ModelBufferView.Dispose
	/// tolerates this.
	/// </summary>
	public void DisposeNotNeededForHitTest()
	{
		foreach ( var d in data.Disposables )
		{
			if ( d is not IDisposableResource r
				|| !r.NeededForHitTest )
				d.Dispose();
		}
	}

	#endregion
	#region Disposing

	public void Dispose()
	{
		// A model wrapped as a usage is not disposed here; only an error is logged.
		if ( ((IDisposableEx)this).UsageWrapped )
			GlobalLog.LogError( LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly." );
		else
		{
			// Forcing the count to 1 makes a single DisposeResources call release everything,
			// however many loads were outstanding. Exceptions are logged so that data.Dispose
			// still runs.
			if ( resourcesLoadedCounter > 0 )
			{
				GlobalLog.LogWarning( LoggingStackTrace.Create(), "Model is disposed but resources were still loaded." );
				try
				{
					resourcesLoadedCounter = 1;
					DisposeResources();
				}
				catch ( Exception ex )
				{
					GlobalLog.LogWarning( ex, "Exception while disposing model resources." );
				}
			}

			data.Dispose();
		}
	}

	#endregion
}

/// <summary>
/// Describes Count elements of Format, starting ByteOffset bytes into BufferView and spaced
/// ByteStride bytes apart.
/// </summary>
public class ModelAccessor
{
	#region Factories

	public static ModelAccessor CreateFromManaged<T>( IDisposablesList disposables, T[] arr, Format format )
		where T : unmanaged
		=> CreateFromManaged( disposables, arr, format, arr.Length );
	/// <summary>
	/// The format follows the element type: float, Vector2, Vector3 and Vector4 as 32-bit floats,
	/// ushort and uint as unsigned integers (index data).
	/// </summary>
	public static ModelAccessor CreateFromManaged<T>( IDisposablesList disposables, T[] arr )
		where T : unmanaged
	{
		// Only these six element types have a format; any other T throws before a buffer is
		// created.
		Format format = arr switch
		{
			float[] => Format.R32_Float,
			System.Numerics.Vector2[] => Format.R32G32_Float,
			System.Numerics.Vector3[] => Format.R32G32B32_Float,
			System.Numerics.Vector4[] => Format.R32G32B32A32_Float,
			ushort[] => Format.R16_UInt,
			uint[] => Format.R32_UInt,
			_ => throw new ArgumentException( $"No format for elements of type {typeof( T ).Name}." )
		};
		return CreateFromManaged( disposables, arr, format, arr.Length );
	}
	public static ModelAccessor CreateFromManaged<T>( IDisposablesList disposables, T[] arr, Format format, int count )
		where T : unmanaged
	{
		// Stride 1 in the buffer view means sizeof(T) bytes, and the view is registered so its
		// owner disposes it. Element size from the format must equal sizeof(T): Vector3[] with
		// R32G32B32_Float gives 12 and 12, while ushort[] with R32_UInt gives 4 against 2 and
		// throws.
		var modelData = new ModelAccessor(
			disposables.RegisterDisposable(
				ModelBufferView.CreateFromManaged( arr, 1, count ) ),
			0, format, count );

		if ( modelData.ElementSizeInBytes != modelData.ByteStride )
			throw new Exception( "ElementSize does not match specified Format." );

		return modelData;
	}

	#endregion

	public ModelBufferView? BufferView;

	/// <summary>
	/// start index of the accessor data
	/// </summary>
	public readonly int ByteOffset;
	/// <summary>
	/// total number of bytes for this data
	/// </summary>
	public readonly int ByteLength;

	public readonly int ByteStride;

	public readonly Format Format;
	public readonly int ElementSizeInBytes;

	public readonly int Count;

	public ModelAccessor( ModelBufferView? bufferView, int byteOffset, Format format, int count, int byteStride = -1 )
	{
		BufferView = bufferView;
		ByteOffset = byteOffset;
		Format = format;
		// Element size comes from the format's bit count, for example R32G32B32_Float has 96 bits,
		// giving 12 bytes.
		ElementSizeInBytes = (int)FormatHelper.GetBitsPerPixel( format ) / 8;
		Count = count;

		// Stride precedence: an explicit stride, then the view's stride if it is not negative,
		// then the element size (tightly packed).
		ByteStride = byteStride >= 0
			? byteStride
			: (bufferView is not null && bufferView.ByteStride >= 0
				? bufferView.ByteStride
				: ElementSizeInBytes);

		// The last element needs only its own size, not a full stride. With Count 4, stride 16 and
		// size 12, the length is 3*16+12 = 60 bytes.
		if ( Count > 0 )
			ByteLength = (Count - 1) * ByteStride + ElementSizeInBytes;
		else
			ByteLength = 0;
	}

	/// <summary>
	/// Slice throws if ByteOffset plus ByteLength runs past the view's length.
	/// </summary>
	public Span<byte> GetSpan()
		=> BufferView!.GetSpan()
			.Slice( ByteOffset, ByteLength );

	public Memory<byte> GetMemory()
		=> BufferView!.GetMemory()
			.Slice( ByteOffset, ByteLength );

	/// <summary>
	/// The returned span keeps the memory pinned until it is disposed, so callers must dispose it.
	/// </summary>
	public unsafe ModelAccessorSpan<T> CreatePinnedSpan<T>()
		where T : unmanaged
	{
		if ( sizeof( T ) != ElementSizeInBytes )
			throw new Exception( "Struct Size does not match ElementSizeInBytes." );

		return new ModelAccessorSpan<T>( GetMemory(), ByteStride, Count );
	}

	/// <summary>
	/// The GPU buffer belongs to the shared view and is created only once. Stride and offset are
	/// handed out so that several accessors can read from the same buffer.
	/// </summary>
	public void LoadResource( ID3D11Device device, out ID3D11Buffer buffer, out int byteStride, out int byteOffset, ref long bufferBytesLoaded )
	{
		BufferView!.CreateResource( device, out buffer, ref bufferBytesLoaded );
		byteStride = ByteStride;
		byteOffset = ByteOffset;
	}

	public void DisposeResource()
	{
		BufferView!.DisposeResource();
	}

	/// <summary>
	/// A copy with the elements packed tightly (stride = element size) in a new buffer view.
	/// </summary>
	public ModelAccessor CreateCompactCopy( IDisposablesList disposables )
	{
		// Example: Count 3, stride 16 and element size 12 gives a new 36-byte view, with elements
		// copied one by one to offsets 0, 12 and 24.
		var view = disposables.RegisterDisposable( new ModelBufferView( ElementSizeInBytes * Count, ElementSizeInBytes ) );
		var source = GetSpan();
		var target = view.GetSpan();
		for ( int i = 0; i < Count; i++ )
			source.Slice( i * ByteStride, ElementSizeInBytes ).CopyTo( target.Slice( i * ElementSizeInBytes ) );
		return new ModelAccessor( view, 0, Format, Count, ElementSizeInBytes );
	}
}
/// <summary>
/// Pins the memory on construction and indexes it through a raw pointer, so it must be disposed to
/// release the pin.
/// </summary>
public struct ModelAccessorSpan<T> : IDisposable
	where T : unmanaged
{
	private System.Buffers.MemoryHandle memoryHandle;

	private readonly unsafe byte* ptr;
	private readonly int byteStride;
	public readonly int Count;

	public unsafe ModelAccessorSpan( Memory<byte> memory, int byteStride, int count )
	{
		memoryHandle = memory.Pin();
		ptr = (byte*)memoryHandle.Pointer;
		this.byteStride = byteStride;
		Count = count;
	}

	[MethodImpl( MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization )]
	private readonly void testIndex( int index )
	{
		// The unsigned cast turns a negative index into a large value, so one comparison rejects
		// both ends of the range.
		if ( (uint)index >= (uint)Count )
			ThrowHelper.ThrowIndexOutOfRangeException();
	}

	/// <summary>
	/// The element at index, read and written in place (elements lie byteStride apart).
	/// </summary>
	public readonly unsafe ref T this[ int index ]
	{
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		get
		{
			testIndex( index );
			// The offset is computed as a long so that index times stride cannot overflow int.
			return ref *(T*)(ptr + (long)index * byteStride);
		}
	}

	public void Dispose()
	{
		memoryHandle.Dispose();
	}
}

public sealed class ModelBufferView : IDisposableResource
{
	#region Factories

	/// <summary>
	/// stride counts elements, not bytes: stride 3 on a float[] gives 12 bytes, and a negative
	/// stride stores -1 (no stride). A negative count takes the whole array.
	/// </summary>
	public static unsafe ModelBufferView CreateFromManaged<T>( T[] arr, int stride = 1, int count = -1 )
		where T : unmanaged
	{
		if ( count < 0 )
			count = arr.Length;
		return new ModelBufferView( ArrayMemoryOwner.Create( arr, 0, count ).Cast<T, byte>(), sizeof( T ) * count,
			stride >= 0 ? sizeof( T ) * stride : -1 );
	}

	#endregion

	private System.Buffers.IMemoryOwner<byte>? data;

	public readonly int ByteLength;
	public readonly int ByteStride;

	public BindFlags BindFlags { get; private set; }
	public bool NeededForHitTest { get; private set; }

	private ID3D11Buffer resource;

	public ModelBufferView( int byteLength, int byteStride = -1 )
	{
		// Storage is allocated 16-byte aligned.
		data = AlignedManagedMemoryBufferAllocator<byte>.Align16.Allocate( byteLength );

		ByteLength = byteLength;
		ByteStride = byteStride;
	}

	public ModelBufferView( System.Buffers.IMemoryOwner<byte> data, int byteLength, int byteStride )
	{
		this.data = data;
		ByteLength = byteLength;
		ByteStride = byteStride;
	}

	/// <summary>
	/// The buffer is immutable, so it is created once with its initial data from the pinned memory,
	/// under the device lock. Bind flags must be added before the first call. Only the creating
	/// call adds to bufferBytesLoaded.
	/// </summary>
	public unsafe void CreateResource( ID3D11Device device, out ID3D11Buffer buffer, ref long bufferBytesLoaded )
	{
		if ( resource == null )
		{
			var span = data!.Memory.Span;
			fixed ( byte* ptr = &span.GetPinnableReference() )
			{
				using var deviceLock = DeviceLocker.GetDeviceLock();
				resource = device.CreateBuffer(
					new BufferDescription( (uint)ByteLength, BindFlags, ResourceUsage.Immutable ),
					(nint)ptr );
			}
			bufferBytesLoaded += ByteLength;
		}
		buffer = resource;
	}

	/// <summary>
	/// Releases only the GPU buffer; the CPU bytes remain, so CreateResource can build the buffer
	/// again.
	/// </summary>
	public void DisposeResource()
	{
		if ( resource != null )
		{
			resource.Dispose();
			resource = null!;
		}
	}

	public void AddBindFlag( BindFlags bindFlag )
		=> BindFlags |= bindFlag;

	public void SetNeededForHitTest()
		=> NeededForHitTest = true;

	public Span<byte> GetSpan() => data!.Memory.Span[..ByteLength];
	public Memory<byte> GetMemory() => data!.Memory[..ByteLength];

	/// <summary>
	/// Interlocked.Exchange lets only one of several Dispose calls release the memory. After
	/// disposal, GetSpan, GetMemory and CreateResource throw on the null data.
	/// </summary>
	public void Dispose()
	{
		Interlocked.Exchange( ref data, null )?.Dispose();
	}
}

/// <summary>
/// Provides a bunch of Dispose objects and disposes them all together when then list is disposed.
/// <para>This is done KISS style, using only an ordinary List instead of some complicated custom structure.</para>
/// <para>When using Usages, the benefit of this solution is that there exists only a single Usage for the entire model, instead of many dozens of them.</para>
/// </summary>
public class SimpleDisposablesList : List<IDisposable>, IDisposablesList, IDisposable
{
	public T RegisterDisposable<T>( T disposable ) where T : class, IDisposable
	{
		Add( disposable );
		return disposable;
	}
	/// <summary>
	/// Disposes entries in the order they were added, then clears the list so a second Dispose does
	/// nothing.
	/// </summary>
	public void Dispose()
	{
		foreach ( var t in this )
			t.Dispose();
		Clear();
	}
}

public sealed class ModelData : IDisposable, IDisposablesList
{
	#region Factories

	/// <summary>
	/// Moves ownership: each source list is emptied after copying, so disposing a source afterwards
	/// leaves the moved items to the combined instance.
	/// </summary>
	public static ModelData CreateCombinedAndClear( IEnumerable<ModelData> modelDatas )
	{
		var combined = new ModelData();

		foreach ( var modelData in modelDatas )
		{
			combined.ExternalResources.AddRange( modelData.ExternalResources );
			modelData.ExternalResources.Clear();

			combined.Images.AddRange( modelData.Images );
			modelData.Images.Clear();

			combined.Disposables.AddRange( modelData.Disposables );
			modelData.Disposables.Clear();
		}

		return combined;
	}

	#endregion

	internal readonly List<string> ExternalResources = [];
	internal readonly List<ModelImage> Images = [];
	internal readonly List<IDisposable> Disposables = [];

	public T RegisterDisposable<T>( T disposable ) where T : class, IDisposable
	{
		Disposables.Add( disposable );
		return disposable;
	}
	public ModelImage CreateModelImage( TextureSource source, TextureOptions textureOptions )
	{
		var modelImage = new ModelImage( source, textureOptions );
		Images.Add( modelImage );
		return modelImage;
	}
	public ModelAccessor CreateFromManaged<T>( T[] arr, Format format ) where T : unmanaged
		=> ModelAccessor.CreateFromManaged( this, arr, format );
	/// <summary>
	/// The path is recorded so it shows up in Model.ResourcePaths.
	/// </summary>
	public FileTextureSource CreateFileTextureSource( string filePath )
	{
		ExternalResources.Add( filePath );
		return new FileTextureSource( filePath );
	}

	/// <summary>
	/// Images are only dropped here; their texture usages are released by
	/// ModelImage.DisposeResource, which Model.DisposeResources calls.
	/// </summary>
	public void Dispose()
	{
		ExternalResources.Clear();

		foreach ( var disposable in Disposables )
			disposable.Dispose();
		Disposables.Clear();

		Images.Clear();
	}
}

public sealed class ModelImage
{
	public int ResourceSizeInBytes;

	public readonly TextureSource Source;
	public TextureOptions TextureOptions;

	/// <summary>
	/// A cache usage keeps the texture alive; resource is read through it and is null while nothing
	/// is loaded.
	/// </summary>
	internal QUARONEX.LibViewer.View3D.Helpers.ContentLoading.CachedItemUsage<TextureSourceAndOptions, TextureResource>? resourceUsage;
	internal TextureResource? resource => resourceUsage?.Item;
	private ShaderResourceView<ID3D11Texture2D>? resourceView;

	public ModelImage( TextureSource source, TextureOptions textureOptions )
	{
		Source = source;
		TextureOptions = textureOptions;
	}

	/// <summary>
	/// The view is loaded once and then reused. On failure, the fallback texture is stored and the
	/// error is logged. Without a logger the exception is rethrown, but the fallback stays stored,
	/// so later calls return it without retrying. ResourceSizeInBytes is left unchanged on failure.
	/// </summary>
	public ShaderResourceView<ID3D11Texture2D> LoadResource( ResourceCache cache, ImportErrorLogger errorLogger )
	{
		if ( resourceView == null )
		{
			try
			{
				resourceUsage = cache.LoadTexture( Source, TextureOptions );
				resourceView = resourceUsage.Item.ResourceView;
				ResourceSizeInBytes = resourceUsage.Item.SizeInBytes;
			}
			catch ( Exception ex )
			{
				resourceView = cache.Content.FallbackTexture;
				if ( errorLogger is not null )
					errorLogger.LogException( ex, $"Could not load Texture '{Source}'" );
				else
					throw;
			}
		}
		return resourceView;
	}
	/// <summary>
	/// Clearing the view as well lets the next LoadResource call load the texture again.
	/// </summary>
	public void DisposeResource()
	{
		if ( resourceUsage != null )
		{
			resourceUsage.Dispose();
			resourceUsage = null;
		}
		resourceView = null;
	}
}

public class ModelInstanceLoader
{
	public static readonly ModelInstanceLoader Instance = new();

	public const string Google3DTilesPrefix = "Google3DTiles:";
	/// <summary>
	/// These checks are case-insensitive suffix tests, plus a prefix test for Google 3D Tiles
	/// paths.
	/// </summary>
	public static bool IsTiledModelPath( string filePath )
		=> filePath.EndsWith( ".zip", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.EndsWith( "tiles.xml", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.EndsWith( "tileset.json", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.EndsWith( ".tmdl", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.StartsWith( Google3DTilesPrefix, StringComparison.InvariantCultureIgnoreCase );
	public static bool IsSingleModelPath( string filePath )
		=> filePath.EndsWith( ".glb", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.EndsWith( ".gltf", StringComparison.InvariantCultureIgnoreCase )
		|| filePath.EndsWith( ".dae", StringComparison.InvariantCultureIgnoreCase );

	private ModelInstanceLoader() { }

	/// <summary>
	/// Paths that are not tiled become a single shared model. The same file loaded again on this
	/// thread reuses the pooled Model.
	/// </summary>
	public BaseModelInstance LoadModelInstance( string filePath )
	{
		if ( IsTiledModelPath( filePath) )
			return TiledModel.LoadTiledModel( filePath );
		else
			return new DrawableModelInstance(
				ModelLoader.LoadShared( SharedModelsPool.Default, filePath ),
				ModelLoader.GetModelReference( filePath ) );
	}

	/// <summary>
	/// Loads the whole instance just to read its pack size, then disposes it.
	/// </summary>
	public Dictionary<string, long> EstimateModelSize( string filePath )
	{
		using var model = LoadModelInstance( filePath );
		return model.GetPackSize();
	}
}
public static class ModelLoader
{
	/// <summary>
	/// The path is made absolute so that different spellings of one file hit the same pool entry. A
	/// cache hit returns an additional usage; a miss loads the model and registers it.
	/// </summary>
	public static SharedUsage<Model> LoadShared( SharedModelsPool pool, string filePath )
	{
		filePath = filePath.GetFullPathSafe();

		if ( pool.TryGetCachedModel( filePath, out var cached ) )
			return cached!;

		var newModel = Load( filePath );
		return pool.MakeShared( newModel );
	}

	public static Model Load( string filePath )
	{
		using var p = ProcessInfo.Create( out var info, ResLibGoDataStrings.Loading_Data___ );
		using var task = info.Pbc?.Create( ResLibGoDataStrings.Loading_Data___, ProgressStyle.Indeterminate );

		// The extension selects the loader. Any file that is not .ply, .b3dm, .gltf or .glb,
		// including .dae, goes to the Collada loader.
		if ( filePath.EndsWith( ".ply", StringComparison.InvariantCultureIgnoreCase ) )
			return PlyLoader.LoadModel( filePath );
		else if ( filePath.EndsWith( ".b3dm", StringComparison.InvariantCultureIgnoreCase )
			|| filePath.EndsWith( ".gltf", StringComparison.InvariantCultureIgnoreCase )
			|| filePath.EndsWith( ".glb", StringComparison.InvariantCultureIgnoreCase ) )
			return GltfLoader.LoadModel( filePath );
		else
			return ColladaLoader.LoadModel( filePath );
	}

	/// <summary>
	/// The georeference a single model file brings with it. None of the formats loaded here (PLY,
	/// glTF/b3dm, Collada) is read for one, so there is none (null) and the instance is not
	/// georeferenced; tiled sets read theirs in TiledModel.
	/// </summary>
	public static ModelReference? GetModelReference( string filePath ) => null;
}
public class SharedModelsPool : SharedResourcePool<Model>
{
	private readonly Dictionary<string, Model> loadedRasterLevels = [];

	/// <summary>
	/// Thread-static, so each thread has its own Default pool and models are shared only within one
	/// thread.
	/// </summary>
	[ThreadStatic] private static SharedModelsPool? threadPool;
	public static SharedModelsPool Default => (threadPool ??= new SharedModelsPool());

	protected override void Register( Model resource )
	{
		var key = resource.FilePath;
		// Models without a FilePath are not cached. For a duplicate path, the most recently
		// registered model replaces the entry.
		if ( !string.IsNullOrEmpty( key ) && !loadedRasterLevels.TryAdd( key, resource ) )
			loadedRasterLevels[key] = resource;
	}
	protected override void Unregister( Model resource )
	{
		var key = resource.FilePath;
		// Removes the entry only if it still points to this model, so unregistering a replaced
		// model does not evict its newer replacement.
		if ( !string.IsNullOrEmpty( key ) && loadedRasterLevels.TryGetValue( key, out var other ) && resource == other )
			loadedRasterLevels.Remove( key );
	}

	public bool TryGetCachedModel( string filePath, out SharedUsage<Model>? newUsage )
	{
		lock ( lockObject )
		{
			if ( !string.IsNullOrEmpty( filePath ) && loadedRasterLevels.TryGetValue( filePath, out var loadedLevel ) )
			{
				newUsage = CreateAdditionalUsage( loadedLevel );
				return true;
			}
		}
		newUsage = null;
		return false;
	}
}

public class ModelMaterial
{
	public MaterialShaderData Material;

	public readonly bool DoubleSided;

	public readonly EffectMode AdditionalEffectFlags;

	public ModelImage? AlbedoTexture { get; private set; }
	public ModelSampler? AlbedoSampler { get; private set; }
	public ModelImage? EmissiveTexture { get; private set; }
	public ModelSampler? EmissiveSampler { get; private set; }
	public ModelImage? OcRoMeTexture { get; private set; }
	public ModelSampler? OcRoMeSampler { get; private set; }
	public ModelImage? NormalTexture { get; private set; }
	public ModelSampler? NormalSampler { get; private set; }

	public ModelMaterial( bool doubleSided, EffectMode additionalEffectFlags )
	{
		// A plain white material with no textures or samplers.
		Material = new MaterialShaderData( Color3Ex.White3 );
		DoubleSided = doubleSided;
		AdditionalEffectFlags = additionalEffectFlags;
	}
	public ModelMaterial(
		in MaterialShaderData material, bool doubleSided, EffectMode additionalEffectFlags,
		ModelImage? albedoTexture = null, ModelSampler? albedoSampler = null,
		ModelImage? emissiveTexture = null, ModelSampler? emissiveSampler = null,
		ModelImage? ocRoMeTexture = null, ModelSampler? ocRoMeSampler = null,
		ModelImage? normalTexture = null, ModelSampler? normalSampler = null
		)
	{
		Material = material;
		DoubleSided = doubleSided;
		AdditionalEffectFlags = additionalEffectFlags;
		AlbedoTexture = albedoTexture;
		AlbedoSampler = albedoSampler;
		EmissiveTexture = emissiveTexture;
		EmissiveSampler = emissiveSampler;
		OcRoMeTexture = ocRoMeTexture;
		OcRoMeSampler = ocRoMeSampler;
		NormalTexture = normalTexture;
		NormalSampler = normalSampler;
	}

	public void ConvertPureEmissiveMaterial()
	{
		if ( Material.AlbedoFactor == Color3Ex.Black3
			&& AlbedoTexture == null
			&& EmissiveTexture != null )
		{
			Material.AlbedoFactor = Material.EmissiveFactor;
			Material.EmissiveFactor = Color3Ex.Black3;
			AlbedoTexture = EmissiveTexture;
			EmissiveTexture = null;
		}
	}

	public void LoadResource(
		ResourceCache cache, ImportErrorLogger errorLogger,
		out MaterialShaderData material,
		out ShaderResourceView<ID3D11Texture2D>? albedoTextureView,
		out ID3D11SamplerState? albedoSamplerState,
		out ShaderResourceView<ID3D11Texture2D>? emissiveTextureView,
		out ID3D11SamplerState? emissiveSamplerState,
		out ShaderResourceView<ID3D11Texture2D>? ocRoMeTextureView,
		out ID3D11SamplerState? ocRoMeSamplerState,
		out ShaderResourceView<ID3D11Texture2D>? normalTextureView,
		out ID3D11SamplerState? normalSamplerState
	)
	{
		var sharedParameters = cache.Content.SharedShaderParameters;

		material = Material;
		albedoTextureView = AlbedoTexture?.LoadResource( cache, errorLogger );
		albedoSamplerState = AlbedoSampler?.LoadSamplerState( sharedParameters );
		emissiveTextureView = EmissiveTexture?.LoadResource( cache, errorLogger );
		emissiveSamplerState = EmissiveSampler?.LoadSamplerState( sharedParameters );
		ocRoMeTextureView = OcRoMeTexture?.LoadResource( cache, errorLogger );
		ocRoMeSamplerState = OcRoMeSampler?.LoadSamplerState( sharedParameters );
		normalTextureView = NormalTexture?.LoadResource( cache, errorLogger );
		normalSamplerState = NormalSampler?.LoadSamplerState( sharedParameters );

		// Fill-ins run in order. A normal map without an occlusion/roughness/metal texture gets a
		// white one. Missing albedo becomes white if any other texture is present. Missing
		// emissive becomes white once albedo exists. Example: only a normal map ends up with all
		// four slots bound, three of them white with the anisotropic wrap sampler. A texture whose
		// own sampler is null keeps a null sampler.
		if ( ocRoMeTextureView is null && normalTextureView is not null )
		{
			ocRoMeTextureView = cache.Content.WhiteTexture;
			ocRoMeSamplerState = sharedParameters.SamplerStateAnisotropicWrap;
		}

		if ( albedoTextureView is null )
		{
			if ( ocRoMeTextureView is not null
					|| emissiveTextureView is not null )
			{
				albedoTextureView = cache.Content.WhiteTexture;
				albedoSamplerState = sharedParameters.SamplerStateAnisotropicWrap;
			}
		}

		if ( emissiveTextureView is null && albedoTextureView is not null )
		{
			emissiveTextureView = cache.Content.WhiteTexture;
			emissiveSamplerState =  sharedParameters.SamplerStateAnisotropicWrap;
		}
	}

	public void GetTextureSize( out int width, out int height )
	{
		// Uses the first loaded texture in the order albedo, emissive, normal,
		// occlusion/roughness/metal. The result is 0×0 when none is loaded, including when a load
		// fell back to the fallback texture, since resource is then null.
		if ( (AlbedoTexture?.resource ?? EmissiveTexture?.resource ?? NormalTexture?.resource ?? OcRoMeTexture?.resource) is { } txt )
		{
			width = txt.Width;
			height = txt.Height;
		}
		else
		{
			width = 0;
			height = 0;
		}
	}
}
