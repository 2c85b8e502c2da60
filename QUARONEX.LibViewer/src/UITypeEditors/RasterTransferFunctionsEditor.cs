/*
 * Edits a raster's per-band transfer functions in a histogram viewer. EditValue checks that band
 * statistics exist or can be computed, asks before computing them, and makes sure each mapped band
 * has a finite minimum and maximum. It builds default transfer functions when the value is null,
 * then shows the viewer. While the viewer is open, its NewTransferFunction event writes each new
 * function set straight into the property through the descriptor and instance kept in the fields.
 * On a PropSpecDescriptor, EditingStarted and EditingFinished bracket the whole edit.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.HistogramViewer;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using static QUARONEX.LibGo.PropertyBag.PropBag;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class RasterTransferFunctionsEditor : UITypeEditor
    {
        /// <summary>
        /// These three fields are shared between EditValue and the event handler: the current
        /// functions, plus the descriptor and object used to write them back. Each EditValue call
        /// overwrites them.
        /// </summary>
        protected RasterTransferFunctions transferFunctions;
        protected PropertyDescriptor spec;
        protected object instance;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;
            else
                return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // spec is stored before the attribute check, so it changes even when the edit returns
            // early.
            spec = context.PropertyDescriptor;
            var rtfa = spec.Attributes[typeof(RasterTransferFunctionsAttribute)] as RasterTransferFunctionsAttribute;
            // Without the attribute or its statistics, the incoming value is returned and no
            // dialog appears.
            if (rtfa != null && rtfa.Stats != null)
            {
                var propSpec = spec as PropSpecDescriptor;
                // The finally block pairs this call with EditingFinished on every exit, including
                // the early return in the catch.
                propSpec?.EditingStarted();
                try
                {
                    instance = context.Instance;
                    transferFunctions = value as RasterTransferFunctions;
                    var colorRamp = rtfa.ColorRamp;
                    var stats = rtfa.Stats;

                    var mapping = rtfa.BandMapping;
                    // When BandMapping is supplied, numBands stays 3, so only the mapping's first
                    // three entries are read. Without a mapping, the band count comes from the
                    // existing functions (3 when there are none), and a default mapping for that
                    // count is used.
                    int numBands = 3;
                    if (mapping == null)
                    {
                        numBands = transferFunctions?.Transfers.Length ?? 3;
                        mapping = RasterHelpers.GetDefaultMapping(numBands);
                    }

                    bool okToCompute = true;
                    bool recomputeNeeded = false;

                    // First pass: a band whose statistics are not yet available marks a recompute
                    // as needed. If that band also cannot recompute, the whole edit is blocked and
                    // the value is returned unchanged. Entries of -1 are skipped as unmapped.
                    for (int i = 0; i < numBands; i++)
                    {
                        if (mapping[i] != -1)
                        {
                            var bsc = stats.GetBandStatsProvider(mapping[i]);
                            var isValid = bsc.TryGetStats(false, GetStatsMode.Bulk);

                            if (isValid == null)
                            {
                                recomputeNeeded = true;
                                if (!bsc.CanRecomputeStats)
                                    okToCompute = false;
                            }
                        }
                    }

                    if (okToCompute)
                    {
                        // The question is asked only when a recompute is needed. Answering No
                        // returns the current functions without opening the viewer.
                        if (!recomputeNeeded || MessageBoxEx.Show(ResLibGoStrings.Statistics_have_to_be_calculated__continue_, ResLibGoStrings.Continue, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                        {
                            bool okToSampleMinMax = true;

                            // Second pass: computes each mapped band's statistics under a progress
                            // process. It stops at the first band whose statistics are missing or
                            // whose minimum or maximum is infinite or NaN, because such bounds
                            // cannot seed a transfer function.
                            using (var pi = ProcessInfo.Create(out ProcessInfo process, ResLibViewerStrings.Custom_Transformation))
                                try
                                {
                                    for (int i = 0; i < numBands; i++)
                                    {
                                        if (mapping[i] != -1)
                                        {
                                            var minMaxInvalidTest = stats.GetBandStatsProvider(mapping[i]).GetStats(process, false, GetStatsMode.Bulk);
                                            if (minMaxInvalidTest == null || double.IsInfinity(minMaxInvalidTest.min) || double.IsInfinity(minMaxInvalidTest.max) || double.IsNaN(minMaxInvalidTest.min) || double.IsNaN(minMaxInvalidTest.max))
                                            {
                                                okToSampleMinMax = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any failure while computing is logged, and the edit ends
                                    // with the functions as they were.
                                    process.LogError(e);
                                    return transferFunctions;
                                }

                            if (okToSampleMinMax)
                            {
                                // With no incoming value, one BandTransferFunction is built from
                                // each mapped band's statistics, and unmapped slots stay null. For
                                // mapping { 0, -1, 2 } the array is { f0, null, f2 }.
                                if (transferFunctions == null)
                                {
                                    var transfersBand = new BandTransferFunction[numBands];
                                    for (int i = 0; i < numBands; i++)
                                    {
                                        if (mapping[i] != -1)
                                        {
                                            // No progress dialog is used here, since the previous
                                            // pass already called GetStats for each of these
                                            // bands.
                                            var bss = stats.GetBandStatsProvider(mapping[i]).GetStats(ProcessInfo.NoDialog, false, GetStatsMode.Bulk);
                                            transfersBand[i] = new BandTransferFunction(bss);
                                        }
                                    }
                                    transferFunctions = new RasterTransferFunctions(transfersBand);
                                }

                                // rtfa.BandMapping is passed as given, which may be null even
                                // though a default mapping was used above.
                                var form = new HistogramViewerForm(null, new RasterTransferFunctionsSettings(transferFunctions), stats, rtfa.BandMapping,
                                    colorRamp, 255, 0, 0, 0);
                                form.NewTransferFunction += form_NewTransferFunction;
                                GuiHelpers.ShowDialogEx(form);
                                // The final functions are read from the form after it closes,
                                // whatever the dialog result, so the last edits made in the viewer
                                // are kept.
                                transferFunctions = form.TransferFunctions.Create();
                                form.Dispose();
                            }
                            else
                                MessageBoxEx.Show(ResLibGoStrings.Could_not_compute_statistics, ResLibGoStrings.Statistics, MessageBoxExButtons.Ok, MessageBoxExIcon.Stop);
                        }
                    }

                    return transferFunctions;
                }
                finally
                {
                    propSpec?.EditingFinished();
                }
            }
            else
                return value;
        }

        /// <summary>
        /// Handles each change made in the viewer. When the new set is not equal (by !=) to the
        /// current one, it becomes current and is written to the property at once, while the dialog
        /// is still open.
        /// </summary>
        private void form_NewTransferFunction(RasterTransferFunctionsSettings e, bool createUndo)
        {
            var ntf = e.Create();
            if (ntf != transferFunctions)
            {
                transferFunctions = ntf;
                spec.SetValue(instance, transferFunctions);
            }
        }
    }
}
