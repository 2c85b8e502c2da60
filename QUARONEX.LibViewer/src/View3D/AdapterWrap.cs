using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D;

/// <summary>
/// A graphics adapter with its description and monitors, as offered for selection; it is chosen
/// again by its name, which the configuration stores.
/// </summary>
public sealed class AdapterWrap : IDisposable
{
    public IDXGIAdapter1 Adapter { get; }

    public AdapterDescription1 Description { get; }

    public string AdapterName => Description.Description;

    public List<IDXGIOutput> Outputs { get; } = new();

    private AdapterWrap(IDXGIAdapter1 adapter)
    {
        Adapter = adapter;
        Description = adapter.Description1;
        for (uint i = 0; adapter.EnumOutputs(i, out IDXGIOutput output).Success; i++)
        {
            Outputs.Add(output);
        }
    }

    /// <summary>
    /// The factory's hardware adapters in its order (the first is the system's default).
    /// </summary>
    public static AdapterWrap[] GetAdapters(IDXGIFactory1 factory)
    {
        var result = new List<AdapterWrap>();
        for (uint i = 0; factory.EnumAdapters1(i, out IDXGIAdapter1 adapter).Success; i++)
        {
            if ((adapter.Description1.Flags & AdapterFlags.Software) != 0)
            {
                adapter.Dispose();
                continue;
            }

            result.Add(new AdapterWrap(adapter));
        }

        return result.ToArray();
    }

    /// <summary>
    /// The adapter whose name equals the stored description, or null.
    /// </summary>
    public static AdapterWrap? GetPreferredAdapter(string gpuDescr, AdapterWrap[] adapters)
    {
        return adapters.FirstOrDefault(a => a.AdapterName == gpuDescr);
    }

    public override string ToString() => AdapterName;

    /// <summary>Releases the monitors and the adapter.</summary>
    public void Dispose()
    {
        foreach (var output in Outputs)
            output.Dispose();
        Outputs.Clear();
        Adapter.Dispose();
    }
}
