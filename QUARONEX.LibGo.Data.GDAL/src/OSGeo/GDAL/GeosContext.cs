using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using QUARONEX.LibGo.Helpers;

namespace OSGeo.GDAL;

/// <summary>
/// A per-thread context for initializing and accessing GEOS global resources and configurations.
/// An instance of the context is created for each thread it is used on. This sets up global
/// resources (including initialising the GEOS library) and sets up an error reporting handler.
/// <para/>
/// Each new instance initializes the GEOS library and registers a message handler.
/// </summary>
internal class GeosContext
{
    /// <summary>
    /// Per-thread cached instance. If this is null, a new instance is created on the current thread. 
    /// The native context is released when the instance is garbage collected.
    /// </summary>
    [ThreadStatic]
    private static GeosContext cachedContext;

    /// <summary>
    /// Collects every error message GEOS reports on this thread until GetErrorMessages reads and
    /// clears them.
    /// </summary>
    private readonly StringBuilder errorMessages = new();

    internal GeosContextHandle Handle;


    /// <summary>
    /// Delegate to handle any error messages.
    /// </summary>
    private GeosNativeMethods.GEOSMessageHandler geosErrorHandlerDelegate;

    /// <summary>
    /// Delegate to handle interruption requests.
    /// </summary>
    private GeosNativeMethods.GEOSContextInterruptCallback geosInterruptCallbackDelegate;

    /// <summary>
    /// Flag indicating whether the cancellation is active.
    /// </summary>
    private bool cancellationActive;

    // ReSharper disable once FieldCanBeMadeReadOnly.Local
    private CancellationToken cancellationToken;

    /// <summary>
    /// Gets a cached context bound to this thread, creating one if required.
    /// </summary>
    public static GeosContext Get()
    {
        // The field is ThreadStatic, so each thread lazily builds its own context; a context must
        // not be shared across threads.
        if (cachedContext == null) cachedContext = new GeosContext();

        return cachedContext;
    }


    /// <summary>
    /// Creates a context bound to this thread. It is not normally necessary to call this, as
    /// the cached context is accessed via <see cref="Get"/>.
    /// </summary>
    public GeosContext()
    {
        // The error handler is registered right after init, so errors from any later call reach
        // errorMessages.
        Handle = GeosNativeMethods.GEOS_init_r();
        geosErrorHandlerDelegate = GeosErrorHandler;
        GeosNativeMethods.GEOSContext_setErrorMessageHandler_r(Handle, geosErrorHandlerDelegate, IntPtr.Zero);
        geosInterruptCallbackDelegate = GeosInterruptCallback;
    }

    /// <summary>
    /// Configures processing to terminate if a cancellation request is made.
    /// It is used to handle computationally expensive operations that answer predicates
    /// (e.g. <see cref="Geometry.Intersects(Geometry)"/>) or provide an result for further immediate consumption.
    /// This feature is not suitable for cases where the result is a persistent object, such as operations
    /// which produce a new <see cref="Geometry"/> result object.
    /// </summary>
    /// <param name="processInfo">Process information providing the cancellation token.</param>
    /// <returns>A scope that ends the cancellation when disposed, or null if cancellation is not set up.</returns>
    public GeosContextWithCancel? WithCancellation(ProcessInfo processInfo)
    {
        // Only one cancellation scope can be active at a time. A nested request returns null and
        // leaves the outer token in force.
        if (processInfo.CanBeCanceled && !cancellationActive)
        {
            cancellationActive = true;
            cancellationToken = processInfo.Cancellation.Token;
            GeosNativeMethods.GEOSContext_setInterruptCallback_r(Handle,
                geosInterruptCallbackDelegate,
                IntPtr.Zero);
            return new GeosContextWithCancel(this);
        }

        return null;
    }

    /// <summary>
    /// Removes the interrupt callback and resets the cancellation.
    /// </summary>
    internal void DisposeCancellation()
    {
        if (cancellationActive)
        {
            // Clears the native callback before resetting the token, so no interrupt check runs
            // against a token that no longer applies.
            GeosNativeMethods.GEOSContext_setInterruptCallback_r(Handle, null, IntPtr.Zero);
            cancellationToken = CancellationToken.None;
            cancellationActive = false;
        }
    }

    #region Destructor

    /// <summary>
    /// Releases the handle and context created.
    /// </summary>
    ~GeosContext()
    {
        // The finalizer releases the native context; it runs on the finalizer thread, not the
        // thread the context belonged to.
        if (Handle.Ptr != IntPtr.Zero)
        {
            GeosNativeMethods.GEOS_finish_r(Handle);
            Handle = new GeosContextHandle();
        }
    }

    #endregion

    private void GeosErrorHandler(nint messageBytes, IntPtr userdata)
    {
        var message = Marshal.PtrToStringAnsi(messageBytes);
        errorMessages.AppendLine(message);
    }

    /// <summary>
    /// Not registered anywhere in the code shown.
    /// </summary>
    private void GeosNoticeHandler(nint messageBytes, IntPtr userdata)
    {
        var message = Marshal.PtrToStringAnsi(messageBytes);
        GlobalLog.LogDebug("GEOS NOTICE: " + message);
    }

    private int GeosInterruptCallback(IntPtr userdata)
    {
        // A non-zero return asks GEOS to interrupt the running operation. The thrown message then
        // starts with "InterruptedException", which throwGeosException turns into a cancellation.
        return cancellationToken.IsCancellationRequested
            ? 1
            : 0;
    }

    /// <summary>
    /// Reading the messages also clears them, so each message is reported only once. Returns an
    /// empty string, never null, when nothing was collected.
    /// </summary>
    public string? GetErrorMessages()
    {
        var messages = errorMessages.ToString();
        errorMessages.Clear();
        return messages;
    }

    [DoesNotReturn]
    internal void throwGeosException()
    {
        var errors = GetErrorMessages();
        throwGeosException(errors);
    }

    [DoesNotReturn]
    internal void throwGeosException(string? errors)
    {
        if (errors != null && errors.StartsWith("InterruptedException")) throw new OperationCanceledException(errors);

        // A blank message, for example when no handler output was collected, still gives a
        // readable exception.
        throw new Exception(string.IsNullOrWhiteSpace(errors) ? "Unknown GEOS error" : errors);
    }

    /// <summary>
    /// Used for GEOS calls that return 1 on success; any other value throws.
    /// </summary>
    internal void checkResult(int result)
    {
        if (result != 1) throwGeosException();
    }

    internal void checkNotZeroResult(int result)
    {
        if (result == 0) throwGeosException();
    }

    internal void checkZeroResult(int result)
    {
        if (result != 0) throwGeosException();
    }

    /// <summary>
    /// GEOS predicates return 1 for true, 0 for false, and another value (typically 2) on error.
    /// </summary>
    internal bool returnBoolResult(byte result)
    {
        if (result == 1) return true;
        if (result == 0) return false;

        throwGeosException();
        return false;
    }

    internal bool returnBoolResult(int result)
    {
        if (result == 1) return true;
        if (result == 0) return false;

        throwGeosException();
        return false;
    }

    /// <summary>
    /// A negative result is the GEOS error signal; zero counts as valid. The trailing return only
    /// satisfies the compiler.
    /// </summary>
    internal int returnPositiveIntResult(int result)
    {
        if (result >= 0) return result;

        throwGeosException();
        return 0;
    }

    internal double returnPositiveDoubleResult(double result)
    {
        if (result >= 0) return result;

        throwGeosException();
        return 0;
    }


    /// <summary>
    /// The owned wrapper takes over freeing the new native geometry; the non-owned variant below is
    /// for geometries that still belong to another object.
    /// </summary>
    internal GeosGeometry returnGeometry(GeosGeometryHandle resultGeomHandle)
    {
        if (resultGeomHandle.Ptr == IntPtr.Zero) throwGeosException();

        return new GeosGeometry(resultGeomHandle, true);
    }

    internal GeosGeometry returnNonOwnedGeometry(GeosGeometryHandle resultGeomHandle)
    {
        if (resultGeomHandle.Ptr == IntPtr.Zero) throwGeosException();

        return new GeosGeometry(resultGeomHandle, false);
    }

    internal GeosCoordSequence returnCoordSeq(GeosCoordSequenceHandle resultHandle)
    {
        if (resultHandle.Ptr == IntPtr.Zero) throwGeosException();

        return new GeosCoordSequence(resultHandle, true);
    }

    internal GeosCoordSequence returnNonOwnedCoordSeq(GeosCoordSequenceHandle resultHandle)
    {
        if (resultHandle.Ptr == IntPtr.Zero) throwGeosException();

        return new GeosCoordSequence(resultHandle, false);
    }

    internal void checkNotNull(IntPtr ptr)
    {
        if (ptr == IntPtr.Zero) throwGeosException();
    }
}
