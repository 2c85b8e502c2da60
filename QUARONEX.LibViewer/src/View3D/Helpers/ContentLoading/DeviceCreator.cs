using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;
using System;
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;
using System.IO;
using QUARONEX.LibViewer.View3D.Exceptions;
using QUARONEX.LibViewer.View3D.Forms;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using Vortice.Direct3D11;
using Vortice.Direct3D;
using Vortice.DXGI.Debug;
using Vortice.DXGI;
using SharpGen.Runtime;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Creates resource objects for a single scene and aggregates them in a <see cref="DXContent"/>.
/// </summary>
public sealed class DeviceCreator : MultiPointSymbol3DPreviewerProvider, IDisposable
{
    /// <summary>Session configuration used to create and validate the graphics device.</summary>
    public readonly View3DSessionConfig Config;
    /// <summary>Callback invoked when resource loading fails.</summary>
    public readonly Action<string> resourceLoadingErrorLogger;

    public DeviceCreator(View3DSessionConfig config, Action<string> resourceLoadingErrorLogger)
    {
        Config = config;
        this.resourceLoadingErrorLogger = resourceLoadingErrorLogger;
    }

    /// <summary>
    /// DXGI factory associated with the active graphics device, or <see langword="null"/> when no device exists.
    /// </summary>
    public IDXGIFactory2? DxgiFactory { get; private set; }

    /// <summary>Available graphics adapters found during initialization.</summary>
    public AdapterWrap[]? Adapters { get; private set; }

    /// <summary>Synchronizes access to graphics device and resource content creation.</summary>
    private readonly object lockObject = new();

    public void ShowResourceLoadingError(string msg)
    {
        // Empty messages and a missing logger are ignored, so callers need not check either.
        if (!string.IsNullOrEmpty(msg) && resourceLoadingErrorLogger != null)
        {
            resourceLoadingErrorLogger(msg);
        }
    }

    //-----------------------------------------------------------------------
    // Symbol Previews
    //-----------------------------------------------------------------------

    public override IMultiPointSymbol3DPreviewer CreatePreviewer(int width, int height, int sampleCount, float dpiScaling, IntPtr outputHandle)
    {
        return new MultiPointSymbol3DPreviewer(this, null, width, height, sampleCount, dpiScaling, false, outputHandle);
    }

    public override IMaterial3DPreviewer CreateMaterialPreviewer(int width, int height, int sampleCount, float dpiScaling, IntPtr outputHandle)
    {
        return new Material3DPreviewer(this, null, width, height, sampleCount, dpiScaling, outputHandle);
    }

    public override ILineSymbol3DPreviewer CreateLineSymbolPreviewer(int width, int height, int sampleCount, float dpiScaling, IntPtr outputHandle)
    {
        return new LineSymbol3DPreviewer(this, null, width, height, sampleCount, dpiScaling, outputHandle);
    }

    public override void GeneratePreview(MultiPointSymbol3D pointSymbol)
    {
        if (pointSymbol.Preview == null)
        {
            DXContent content = GetOrCreateContent();
            try
            {
                // Building the symbol resource renders the preview as a side effect, so the
                // resource itself is released straight away and only the preview stays on the
                // symbol.
                content.GetSymbolResource(pointSymbol).Dispose();
                return;
            }
            finally
            {
                // Balances the GetOrCreateContent call above, even when resource creation throws;
                // the content itself stays alive unless the use count reaches zero while
                // recreation is requested.
                ReleaseContent();
            }
        }
    }

    public override void GenerateMaterialPreview(Material3D material)
    {
        if (material.Preview == null)
        {
            // Each preview takes its own usage reference; symbols that already have a preview skip
            // device creation entirely.
            DXContent content = GetOrCreateContent();
            try
            {
                content.GetMaterialResource(material).Dispose();
                return;
            }
            finally
            {
                ReleaseContent();
            }
        }
    }

    public override void GenerateLineSymbolPreview(LineSymbol3D lineSymbol)
    {
        if (lineSymbol.Preview == null)
        {
            DXContent content = GetOrCreateContent();
            try
            {
                // Runs under the same usage reference as the other previews, so the device is not
                // torn down while the preview renders.
                content.GenerateLineSymbolPreview(lineSymbol);
            }
            finally
            {
                ReleaseContent();
            }
        }
    }

    //-----------------------------------------------------------------------
    // DeviceCreator
    //-----------------------------------------------------------------------

    /// <summary>Preferred Direct3D feature levels for device creation.</summary>
    private static readonly FeatureLevel[] featureLevels = new[]
    {
        FeatureLevel.Level_12_2,
        FeatureLevel.Level_12_1,
        FeatureLevel.Level_12_0,
    };

    /// <summary>
    /// Gets or creates the shared resource content used by loaded scene objects.
    /// </summary>
    /// <returns>The active <see cref="DXContent"/> instance.</returns>
    public DXContent GetOrCreateContent()
    {
        lock (lockObject)
        {
            // Create device & content if not already existent
            if (content == null)
            {
                // Debug object to track created Direct3D objects & allow resolution of names.
                enableObjectTrackingForDebug();

                if (DxgiFactory == null)
                {
                    // Create DXGI factory
                    Configuration.EnableReleaseOnFinalizer = true;
                    try
                    {
                        bool debug = false;
                        // In builds without DEBUG the call is removed, so the factory is created
                        // without the debug flag.
                        adjustDXGIDebugFlag(ref debug);

                        DxgiFactory = DXGI.CreateDXGIFactory2<IDXGIFactory2>(debug);
                    }
                    catch
                    {
                        // A debug factory fails when the debug layer is not installed; retrying
                        // without it keeps the viewer usable.
                        DxgiFactory = DXGI.CreateDXGIFactory2<IDXGIFactory2>(false); // Create a factory with debug turned off, which should work in any case
                    }
                    // Adapters are enumerated once per factory; later device recreations reuse
                    // this list.
                    Adapters = AdapterWrap.GetAdapters(DxgiFactory);
                }

                // The result is null when the user cancels the settings dialog: no content can be
                // made without a device, so the caller gets the viewer's hardware error.
                ID3D11Device device = TryCreateGraphicsDevice(Config, Adapters!, out var usedAdapter)
                    ?? throw new HardwareException(ResView3DStrings.Could_not_create_Direct3D_device_with_specified_settings_);
                content = new DXContent(this, usedAdapter, device);
            }

            // Update reference count
            contentUseCount++;

            return content;
        }
    }

    /// <summary>Number of active users of the shared resource content.</summary>
    private int contentUseCount;

    /// <summary>
    /// Releases one usage reference for the shared content and disposes it when no references remain.
    /// </summary>
    public void ReleaseContent()
    {
        lock (lockObject)
        {
            contentUseCount--;
            // A release without a matching GetOrCreateContent would drive the count below zero; it
            // is clamped so later pairs stay balanced.
            if (contentUseCount < 0)
            {
                GlobalLog.LogWarning(LoggingStackTrace.Create(), "ContentUseCount is negative.");
                contentUseCount = 0;
            }
            // With a zero count the content is normally kept for the next user; it is only dropped
            // when a recreation was requested, so the next GetOrCreateContent builds a new device
            // with the current configuration.
            if (contentUseCount == 0 && Config.RecreateDeviceIfPossible)
            {
                // The flag is cleared first, so a request causes exactly one recreation.
                Config.RecreateDeviceIfPossible = false;
                disposeContent();
            }
        }
    }

    public static ID3D11Device? TryCreateGraphicsDevice(View3DSessionConfig config, AdapterWrap[] adapters, out AdapterWrap? usedAdapter)
    {
        // Get configuration
        usedAdapter = AdapterWrap.GetPreferredAdapter(config.GpuDescr, adapters);
        // No adapter matches the configured GPU description, so the user is asked to choose. The
        // adapter list must not be empty, because element 0 is the fallback here and below.
        if (usedAdapter == null)
        {
            // Specified adapter not found
            usedAdapter = adapters[0];

            // Try to open adapter selection dialog
            GuiHelpers.ShowDialogEx(new EditConfigForm(config, adapters, usedAdapter, true, false));

            // Get new adapter
            usedAdapter = AdapterWrap.GetPreferredAdapter(config.GpuDescr, adapters);
            if (usedAdapter == null)
            {
                // The dialog may close without choosing a matching adapter; the first adapter is
                // used then.
                usedAdapter = adapters[0];
            }
        }

        // Create graphics device
        try
        {
            // Only feature levels 12.0 to 12.2 are requested, so on hardware below 12.0 this
            // throws and leads to the settings dialog.
            return CreateGraphicsDevice(usedAdapter);
        }
        catch (Exception)
        {
            // Show error message
            MessageBoxEx.Show(
                ResView3DStrings.Could_not_create_Direct3D_device_with_specified_settings_,
                ResView3DStrings._3D_Viewer,
                MessageBoxExButtons.Ok,
                MessageBoxExIcon.Warning
            );

            // Open dialog to show correct graphics device
            if (GuiHelpers.ShowDialogEx(new EditConfigForm(config, adapters, usedAdapter, false, false)) == DialogResult.OK)
            {
                // Recursive check
                return TryCreateGraphicsDevice(config, adapters, out usedAdapter);
            }

            // Cancel
            return null;
        }
    }

    public static ID3D11Device CreateGraphicsDevice(AdapterWrap adapter)
    {
        DeviceCreationFlags deviceCreationFlags = DeviceCreationFlags.BgraSupport;

        // Debug configuration
        adjustDeviceCreationFlags(ref deviceCreationFlags);

        // Create device
        var result = D3D11.D3D11CreateDevice(adapter.Adapter, DriverType.Unknown, deviceCreationFlags, featureLevels, out var device);
        // Runtimes that do not know level 12.2 reject the whole list, so it is tried again without it.
        if (result.Failure)
            result = D3D11.D3D11CreateDevice(adapter.Adapter, DriverType.Unknown, deviceCreationFlags, featureLevels.Skip(1).ToArray(), out device);
        // Turns a failed HRESULT into an exception, which TryCreateGraphicsDevice catches to offer
        // other settings.
        result.CheckError();

        return device;
    }

    /// <summary>
    /// Removes the specified object from <see cref="dict"/> and returns it.
    /// </summary>
    /// <typeparam name="T">Tracked COM object type.</typeparam>
    /// <param name="obj">COM object to remove from tracking.</param>
    /// <returns>The supplied object.</returns>
    public static T RemoveTracking<T>(T obj) where T : CppObject
    {
        // An object removed here is not listed as leaked when this instance is disposed.
        dict.TryRemove(obj, out _);
        return obj;
    }

    /// <summary>
    /// Enables debug object tracking when ENABLE_DEBUG_CHECKS is defined.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    static void enableObjectTrackingForDebug()
    {
        Configuration.EnableReleaseOnFinalizer = false;
        Configuration.EnableObjectTracking = true;
        // Handlers are added on every content creation while tracking is enabled, so repeated
        // creations add repeated handlers; the dictionary calls tolerate the duplicates.
        SharpGen.Runtime.Diagnostics.ObjectTracker.Tracked += (obj) =>
        {
            // The stack at creation time is stored so that a leak report shows where the object
            // was made.
            dict.TryAdd(obj, Environment.StackTrace);
        };
        SharpGen.Runtime.Diagnostics.ObjectTracker.UnTracked += (obj) =>
        {
            dict.Remove(obj, out _);
        };
    }

    /// <summary>
    /// Static and concurrent because the tracker events can fire from any thread and from any
    /// instance.
    /// </summary>
    private static ConcurrentDictionary<CppObject, string> dict = new ConcurrentDictionary<CppObject, string>();

    /// <summary>
    /// Enables debug layer flags for device creation in DEBUG builds.
    /// </summary>
    /// <param name="deviceCreationFlags">Current device creation flags.</param>
    [Conditional("DEBUG")]
    static void adjustDeviceCreationFlags(ref DeviceCreationFlags deviceCreationFlags)
    {
        // The debug flag is added only when the SDK layers are installed, because device creation
        // fails otherwise.
        if (D3D11.SdkLayersAvailable()) deviceCreationFlags |= DeviceCreationFlags.Debug;
    }

    /// <summary>Info queue used to capture DXGI debug messages.</summary>
    private IDXGIInfoQueue? dxgiInfoQueue;

    /// <summary>
    /// Enables DXGI debug layer settings in DEBUG builds and initializes an info queue.
    /// </summary>
    /// <param name="debug">Additional debug flag to modify by reference.</param>
    [Conditional("DEBUG")]
    void adjustDXGIDebugFlag(ref bool debug)
    {
        debug = true;
        // A queue from an earlier factory creation is released before a new one is fetched.
        dxgiInfoQueue?.Dispose();
        dxgiInfoQueue = DXGI.DXGIGetDebugInterface1<IDXGIInfoQueue>();
        // An empty storage filter lets the queue keep messages of every severity for the report in
        // Dispose.
        dxgiInfoQueue.PushEmptyStorageFilter(DXGI.DebugAll);
    }

    // Cached resource content associated with the device
    private DXContent? content;

    void disposeContent()
    {
        if (content != null)
        {
            try
            {
                content.Dispose();
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
            }
            // The field is cleared even when Dispose throws, so the next GetOrCreateContent
            // creates fresh content.
            content = null;
        }
    }

    public void Dispose()
    {
        // Content goes first because it holds the device, which was created from these adapters
        // and this factory.
        disposeContent();

        if (Adapters != null)
        {
            foreach (var item in Adapters)
            {
                item.Dispose();
            }
            Adapters = null;
        }

        if (DxgiFactory != null)
        {
            DxgiFactory.Dispose();
            DxgiFactory = null;
            if (dxgiInfoQueue != null)
            {
                // Runs after the factory is disposed, so only objects still alive at this point
                // are reported.
                var result2 = DXGI.DXGIGetDebugInterface1(out IDXGIDebug1 dxgiDebug);
                if (result2.Success)
                {
                    dxgiDebug.ReportLiveObjects(DXGI.DebugAll, ReportLiveObjectFlags.Detail | ReportLiveObjectFlags.IgnoreInternal);
                    dxgiDebug.Dispose();

                    // Read after ReportLiveObjects so that messages from that report are included
                    // in the log.
                    ulong numStoredMessages = dxgiInfoQueue.GetNumStoredMessages(DXGI.DebugAll);
                    if (numStoredMessages > 0)
                    {
                        string message = "The following DirectX Debug Message were logged:";
                        var writer = new StringWriter();
                        writer.WriteLine(message);

                        // Each stored message is read by its index, from 0 up to the count read
                        // above.
                        for (ulong i = 0; i < numStoredMessages; i++)
                        {
                            var msg = dxgiInfoQueue.GetMessage(DXGI.DebugAll, i);
                            writer.WriteLine(msg.Description);
                        }
                        message = writer.ToString();
                        GlobalLog.LogWarning(null, message);
                    }

                    dxgiInfoQueue.Dispose();
                    dxgiInfoQueue = null;
                }
            }
        }

        // Debug check
        reportActiveObjectsForDebug();
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    static void reportActiveObjectsForDebug()
    {
        // A snapshot is taken because tracker events can still change the dictionary while the
        // report is built.
        var currentObjects = dict.ToArray();
        if (currentObjects.Length > 0)
        {
            string message = "The following DirectX Resources were not released:";
            var writer = new StringWriter();
            writer.WriteLine(message);
            foreach (var item in currentObjects)
            {
                // Each leaked object is logged as its type name, then the stack captured at
                // creation, then a blank separator line.
                writer.WriteLine(item.Key.GetType().Name);
                writer.WriteLine(item.Value);
                writer.WriteLine();
            }
            message = writer.ToString();
            GlobalLog.LogWarning(null, message);
        }
    }
}
