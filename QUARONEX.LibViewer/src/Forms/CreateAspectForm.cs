/*
 * Builds an aspect raster from a single-band source raster over a chosen extent, writes it to a
 * file and adds it to the map as a new layer. The constructor picks a starting layer through
 * setRasterLayer, which rejects skewed or RPC rasters and points the extent control at the layer's
 * spatial reference and default extent. Every extent the control reports passes through
 * ExtentChanged, which snaps it to the raster's cell grid. The start button checks the inputs,
 * runs the aspect creation while map drawing is suspended and the manager lock is held, then loads
 * the output. When initialExtent has been set, it overrides the raster's own extent as the default
 * for every layer chosen later.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.IO;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CreateAspectForm : System.Windows.Forms.Form
    {
        #region Private Fields

        /// <summary>
        /// Supplies the layers, the map spatial reference, drawing suspension, the lock and the
        /// settings used by the start handler.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// The source raster, or null when none is selected; it changes only through
        /// setRasterLayer.
        /// </summary>
        private RasterLayer               rasterLayer;
        /// <summary>
        /// Null unless the extent constructor ran; it is kept in the map's spatial reference so it
        /// can be reprojected into each newly selected layer's reference.
        /// </summary>
        private DEnvelope                 initialExtent;

        #endregion

        #region Private Members

        #region Public Constructors

        public CreateAspectForm( MapViewerManager main )
        {
            this.InitializeComponent( );

            GuiHelpers.FixDpiScalingIssues( this );

            this.main = main;
            // ExtentChanged is passed as the callback, so extents the control handles are aligned
            // to the current raster's grid.
            this.extentControl1.Initialize(  this.main,
                                             null,
                                             null,
                                             ExtentChanged );

            // The result may be null; setRasterLayer then only clears the layer text box.
            this.setRasterLayer( main.GetFirstDemOrFirstSingleBandRaster( ) );

            HelpTopicProvider.ActiveHelp.InitHelpButton( this.btnShowHelp, this.GetType() );
        }

        public CreateAspectForm( MapViewerManager           main,
                                 QUARONEX.LibGo.Vector.Extent   extent )
            :
            this( main )
        {
            // This runs after this(main) has already chosen a layer and set that layer's extent as
            // the default, so the values below replace that default.
            this.initialExtent = new DEnvelope( extent,
                                                main.SpatialReference );

            this.extentControl1.SetSnappedExtentAndDefaultExtent( this.initialExtent.To( this.extentControl1.SpatialReference ).Extent );
        }

        #endregion

        private Extent ExtentChanged( Extent extent )
        {
            if (this.rasterLayer == null)
            {
                return extent;
            }

            // Converts the extent to raster index space and back, so the returned extent lies on
            // cell boundaries; with no layer the extent is returned unchanged.
            return this.rasterLayer.RasterInfo.getExtent( this.rasterLayer.RasterInfo.getIndexExtent( extent ) );
        }

        private void setRasterLayer( RasterLayer layer )
        {
            if( layer != null )
            {
                // A rejected layer returns before assignment, so the previously selected layer and
                // its text stay in place.
                if( layer.RasterLevels.FullRasterInfo.Skew != null ||
                    layer.UseRpc )
                {
                    MessageBoxEx.Show( ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_,
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Error );

                    return;
                }
            }

            this.rasterLayer = layer;

            if( this.rasterLayer != null )
            {
                this.textBox_SelectedLayer.Text = this.rasterLayer.NameInTOC;

                try
                {

                    // The reference is set first because the else branch reprojects initialExtent
                    // into whatever reference the control holds.
                    this.extentControl1.SpatialReference = this.rasterLayer.SpatialReference;

                    if (this.initialExtent == null)
                    {
                        this.extentControl1.DefaultExtent = this.rasterLayer.RasterInfo.Extent;
                    }
                    else
                    {
                        this.extentControl1.DefaultExtent = this.initialExtent.To(this.extentControl1.SpatialReference).Extent;
                    }

                    this.extentControl1.SetExtent( this.extentControl1.DefaultExtent );

                }
                catch( Exception excep )
                {
                    // Failures while configuring the extent are only logged, and the layer stays
                    // selected.
                    GlobalLog.LogError( excep );
                }
            }
            else
            {
                this.textBox_SelectedLayer.Text = null;
            }
        }
        #endregion

        #region Private Events

        private void button_browse_Click( object sender, EventArgs e )
        {
            string file = BrowseHelpers.BrowseSaveRaster( this.main,
                                                          GuiHelpers.RasterOutputRestoreKey,
                                                          "Aspect",
                                                          new BaseLayer[] { this.rasterLayer } );

            if( !string.IsNullOrEmpty( file ) )
            {
                this.textBox_file.Text = file;
            }
        }

        private void button_start_Click( object sender, EventArgs e )
        {
            try
            {
                if( string.IsNullOrEmpty( this.textBox_file.Text ) )
                {
                    MessageBoxEx.Show( ResLibViewerStrings.No_file_path_specified,
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Warning );

                    return;
                }

                if( this.rasterLayer == null )
                {
                    MessageBoxEx.Show( ResLibViewerStrings.Select_DEM_first,
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Warning );
                    return;
                }

                Extent extent;

                try
                {
                    // The ExtentControl is asked for its current extent.
                    Extent? selectedExtent = this.extentControl1.GetExtent();
                    // Value throws when GetExtent returns null, and the catch below turns that or
                    // any other failure into the invalid-extent warning.
                    extent = selectedExtent.Value;
                }
                catch
                {
                    MessageBoxEx.Show( ResLibViewerStrings.Invalid_Extent_entered,
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Warning );
                    return;
                }

                try
                {
                    // Existing output files are removed before creation; if removal throws, the
                    // run stops and nothing is created.
                    FileHelpers.DeleteRasterFiles( this.textBox_file.Text );
                }
                catch
                {
                    MessageBoxEx.Show( string.Format( ResLibViewerStrings.Can_not_overwrite_0, this.textBox_file.Text ),
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Info );
                    return;
                }

                DataRaster fullRaster = this.rasterLayer.RasterLevels.GetFullRaster( );

                // The extent is tested against the full-resolution raster; both are in the layer's
                // reference because setRasterLayer gave the control that reference.
                if( !Extent.Intersects( in extent, in fullRaster.Extent ) )
                {
                    MessageBoxEx.Show( ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM,
                                       this.Text,
                                       MessageBoxExButtons.OK,
                                       MessageBoxExIcon.Warning );
                    return;
                }

                string file = this.textBox_file.Text;
                ProcessInfo process;
                // The finally block releases the lock and resumes drawing even when creation
                // throws. The created raster is disposed at once because only the file is needed;
                // it is reopened as a layer below.
                using (ProcessInfo.Create(out process, this.Text))
                {
                    this.main.SuspendDrawing();
                    this.main.EnterLock();
                    try
                    {
                        RasterCreator.CreateAspect(process, fullRaster, file, extent, RasterCreationOptions.Default).Dispose();
                    }
                    finally
                    {
                        this.main.ExitLock();
                        this.main.ResumeDrawing();
                    }
                }

                RasterLayer addThis = RasterLayer.CreateRasterLayer( file, this.main );

                // The symbology file is optional; without it the new layer keeps the properties it
                // was created with.
                if ( File.Exists( Path.Combine( MiscHelpers.ProgramFolder, "Extensions", "Aspect", "Aspect.sym" ) ) )
                {
                    addThis.LoadProperties( Path.Combine( MiscHelpers.ProgramFolder, "Extensions", "Aspect", "Aspect.sym" ), null, false );
                }


                this.main.AddLayers( addThis );

                // The form stays open after success unless the manager's settings say to close
                // tool windows.
                if ( this.main.OtherSettings.CloseToolWindowsOnSuccess )
                {
                    this.Close();
                }
            }
            catch( Exception excep )
            {
                // An exception anywhere in the run is logged and the form stays open, so the user
                // can change inputs and retry.
                GlobalLog.LogError( excep );
            }
        }

        private void button_SelectLayer_Click( object sender, EventArgs e )
        {
            // Builds a tree of the manager's layers filtered by the single-band raster classifier,
            // so only layers usable as a source are offered.
            LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.RootWrappedObjectNode root = LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot( this.main.LayerGroup,
                                                                                                                                                                                    new Helpers.WrappedLayerClassifiers.SingleBandRasterClassifier( ),
                                                                                                                                                                                    null );

            var form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm( ResLibViewerStrings.Select_Layer,
                                                              root,
                                                              this.rasterLayer );

            if ( form.ShowDialogEx() == System.Windows.Forms.DialogResult.OK )
            {
                // A selection that is not a RasterLayer becomes null through the cast, which
                // setRasterLayer treats as clearing the selection.
                this.setRasterLayer( form.SelectedObject as RasterLayer);
            }
        }

        private void button_cancel_Click( object sender, EventArgs e )
        {
            // The dialog is marked as cancelled before closing, so a caller using the dialog
            // result sees Cancel.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        #endregion
    }
}
