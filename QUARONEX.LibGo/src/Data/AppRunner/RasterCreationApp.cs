namespace QUARONEX.LibGo.Data.AppRunner;

using System;
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.Raster;

/// <summary> An application that creates a Raster. </summary>
/// <typeparam name="TR"> Type of the tr. </typeparam>
public abstract class RasterCreationApp<TR> : LibGoApp<TR>
    where TR : AppResult
{
    /// <summary> Gets the raster creation options. </summary>
    /// <value> The raster creation options. </value>
    public RasterCreationOptions RasterCreationOptions { get; set; } = RasterCreationOptions.Default;

    /// <summary>
    /// Gets or sets the output compression.
    /// </summary>
    [Option("compression", Default = "", Required = false,
        HelpText = "The output compression, e.g. LZW.")]
    [Category("Raster Creation")]
    public string Compression
    {
        // Compression and Tiled are views on RasterCreationOptions; each setter builds a new
        // options object that keeps the other value.
        get => RasterCreationOptions.Compression;
        set => RasterCreationOptions = new RasterCreationOptions(value, RasterCreationOptions.Tiled);
    }

    /// <summary> Gets or sets a value indicating whether the output raster is tiled. </summary>
    /// <value> True if tiled, false if not. </value>
    [Option("tiled", Default = true, Required = false,
        HelpText = "The output block format.")]
    [Category("Raster Creation")]
    public bool Tiled
    {
        get => RasterCreationOptions.Tiled;
        set => RasterCreationOptions = new RasterCreationOptions(RasterCreationOptions.Compression, value);
    }
}
