/*
 * Decides whether a pyramid should be built for a raster and supplies the progress reporting used
 * while building it. One implementation answers yes for large enough rasters, one always answers
 * no, and a wrapper asks another implementation once and replays that answer, optionally with a
 * fixed name, raster info or indexed flag. The yes-capable implementations watch the cancellation
 * of the progress reporting they hand out, so canceling it turns later answers into no.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Raster;

public interface IAskToCreatePyramid
{
	/// <summary>
	/// This method is called to ask the user to build a pyramid.
	/// </summary>
	bool AskToCreatePyramid(string name, RasterInformation? rasterInfo, bool isIndexed, out PyramidOptions? pyramidOptions);
	
	/// <summary>
	/// This method returns a disposable (to close the dialog), which provides the ProcessInfo with which to
	/// report the current status of creating the pyramid.
	/// </summary>
	IDisposable CreateProcessInfo(out ProcessInfo processInfo);

	/// <summary>
	/// Defaults to false; only implementations that override it report a preference.
	/// </summary>
	bool PreferInternalPyramids => false;
}

/// <summary>
/// Wrapper around a <see cref="IAskToCreatePyramid"/> which stores
/// the result of <see cref="AskToCreatePyramid"/> and only calls the original one the first time.
/// </summary>
public class OnceWrappedAskToCreatePyramid : IAskToCreatePyramid
{
	private readonly IAskToCreatePyramid orig;
	private readonly bool allowCreateProcessInfo;
	private readonly Setting<string> nameOverride;
	private readonly Setting<RasterInformation?> rasterInfoOveride;
	private readonly Setting<bool> isIndexOverride;

	/// <summary>
	/// Set after the first ask; result and pyramidOptions then hold that answer for every later
	/// call.
	/// </summary>
	private bool alreadyAsked;
	private bool result;
	private PyramidOptions? pyramidOptions;
	
	private CancellationValue? cancellation;
	

	public OnceWrappedAskToCreatePyramid(IAskToCreatePyramid orig, bool allowCreateProcessInfo, Setting<string> nameOverride, Setting<RasterInformation?> rasterInfoOveride, Setting<bool> isIndexOverride)
	{
		this.orig = orig;
		this.allowCreateProcessInfo = allowCreateProcessInfo;
		this.nameOverride = nameOverride;
		this.rasterInfoOveride = rasterInfoOveride;
		this.isIndexOverride = isIndexOverride;
	}
	
	public bool AskToCreatePyramid(string name, RasterInformation? rasterInfo, bool isIndexed, out PyramidOptions? pyramidOptions)
	{
		if (!alreadyAsked)
		{
			// Each override replaces its argument only when set, so the wrapped implementation can
			// be asked under a fixed name or raster info whatever later callers pass.
			this.result = orig.AskToCreatePyramid(nameOverride.IsSet ? nameOverride.Value : name, rasterInfoOveride.IsSet ? rasterInfoOveride.Value : rasterInfo, isIndexOverride.IsSet ? isIndexOverride.Value : isIndexed, out this.pyramidOptions);
			this.alreadyAsked = true;
		}

		pyramidOptions = this.pyramidOptions;

		// The cached answer turns into false once the progress reporting created through this
		// wrapper is canceled; before CreateProcessInfo runs there is no cancellation to check.
		if (cancellation != null && cancellation.Canceled)
			return false;
		return result;
	}

	public IDisposable CreateProcessInfo(out ProcessInfo processInfo)
	{
		if (allowCreateProcessInfo)
		{
			IDisposable ret = orig.CreateProcessInfo(out processInfo);
			// Kept so that canceling this dialog also cancels later asks.
			cancellation = processInfo.Cancellation;
			return ret;
		}
		else
		{
			processInfo = ProcessInfo.NoDialog;
			// No dialog and a null disposable; using on null is allowed in C#, but any other
			// caller must check for it.
			return null!;
		}
	}
}

public class AlwaysCreatePyramid : IAskToCreatePyramid
{
	/// <summary>
	/// Rasters with both sides below this many pixels get no pyramid.
	/// </summary>
	public const int DefaultMinSize = 3602;
	
	private PyramidOptions pyramidOptions;
	private readonly bool createProcessInfo;
	private readonly int minSize;

	private readonly CancellationValue cancellation = CancellationValue.CreateAllowed();

	public AlwaysCreatePyramid(PyramidOptions pyramidOptions, bool createProcessInfo = true, int minSize = DefaultMinSize)
	{
		this.pyramidOptions = pyramidOptions;
		this.createProcessInfo = createProcessInfo;
		this.minSize = minSize;
	}
	
	public bool AskToCreatePyramid(string name, RasterInformation? rasterInfo, bool isIndexed, out PyramidOptions? pyramidOptions)
	{
		pyramidOptions = this.pyramidOptions;
		// Yes unless canceled or both sides are below minSize: with the default, 3000x5000 gets a
		// pyramid and 3000x3000 does not. A null rasterInfo counts as large enough, and the
		// options are handed out even on no.
		if (cancellation.Canceled || (rasterInfo != null && (rasterInfo.Width < minSize && rasterInfo.Height < minSize)))
			return false;
		return true;
	}

	public IDisposable CreateProcessInfo(out ProcessInfo processInfo)
	{
		if (createProcessInfo)
		{
			// The same cancellation object backs every dialog made here, so canceling one makes
			// later asks return false while it reports canceled.
			return ProcessInfo.Create(out processInfo, ResLibGoStrings.Creating_Pyramid, cancellation);			
		}
		else
		{
			processInfo = ProcessInfo.NoDialog;
			return null!;
		}
	}

	public bool PreferInternalPyramids => pyramidOptions.PreferInternalPyramids;
}

public class NeverCreatePyramid : IAskToCreatePyramid
{
	/// <summary>
	/// Private so Instance is the only one.
	/// </summary>
	private NeverCreatePyramid()
	{
	}
	public bool AskToCreatePyramid(string name, RasterInformation? rasterInfo, bool isIndexed, out PyramidOptions? pyramidOptions)
	{
		pyramidOptions = null;
		return false;
	}

	public IDisposable CreateProcessInfo(out ProcessInfo processInfo)
	{
		processInfo = ProcessInfo.NoDialog;
		return null!;
	}

	public static readonly NeverCreatePyramid Instance = new NeverCreatePyramid();
}
