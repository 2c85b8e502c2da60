/*
 * Abstract factory for 3D previewers, reached through a static Instance that stays null until a
 * concrete provider assigns it. Callers use Check3DPreviewerAvailable to test Instance before
 * using it. Its create methods take a pixel size, a sample count, a DPI scaling factor and a
 * native output handle.
 */
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

public abstract class MultiPointSymbol3DPreviewerProvider
{
    /// <summary>
    /// Nothing here assigns this field; while it is null, Check3DPreviewerAvailable reports that no
    /// previewer is available.
    /// </summary>
    public static MultiPointSymbol3DPreviewerProvider Instance;
    public abstract IMultiPointSymbol3DPreviewer CreatePreviewer(int width, int height, int sampleCount,
                                                                 float dpiScaling,
                                                                 IntPtr outputHandle);
    public abstract IMaterial3DPreviewer CreateMaterialPreviewer(int width, int height, int sampleCount,
                                                                 float dpiScaling, IntPtr outputHandle);

    public abstract ILineSymbol3DPreviewer CreateLineSymbolPreviewer(int width, int height, int sampleCount,
                                                                     float dpiScaling, IntPtr outputHandle);

    public abstract void GeneratePreview(MultiPointSymbol3D pointSymbol);
    public abstract void GenerateMaterialPreview(Material3D material);
    public abstract void GenerateLineSymbolPreview(LineSymbol3D lineSymbol);

    public static bool Check3DPreviewerAvailable()
    {
        // When no provider is set, the user sees an error box and the caller gets false.
        if (Instance == null)
        {
            MessageBoxEx.Show("3D Point Symbols can only be created when the 3D Viewer is available.",
                            ResLibGoStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);

            return false;
        }
        else
        {
            return true;
        }
    }
}
