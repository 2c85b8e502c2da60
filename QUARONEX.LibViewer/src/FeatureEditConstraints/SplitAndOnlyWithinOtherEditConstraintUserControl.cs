/*
 * Edits the settings of a SplitAndOnlyWithinOtherEditConstraint for one feature layer and builds a
 * new constraint from them. The constructor loads an existing constraint (or defaults) into a
 * read-only other-layer box, a condition box and a grid of split exceptions. The grid is bound to
 * a List<GuiSplitException> whose wrappers write condition and flag edits straight into their
 * SplitException objects; the add and remove buttons change that list and rebind a copy.
 * GetFeatureEdit checks every expression by compiling it against its layer, throws with the
 * failing text, and otherwise returns a fresh constraint built from the boxes and the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public partial class SplitAndOnlyWithinOtherEditConstraintUserControl : UserControl, IFeatureEditUserControl
    {
        #region Members

        private FeatureLayer featureLayer;
        private FeatureLayer otherLayer;

        #endregion

        #region Constructors

        public SplitAndOnlyWithinOtherEditConstraintUserControl(BaseFeatureEditConstraint featureEdit, FeatureLayer featureLayer)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            this.featureLayer = featureLayer;
            this.dataGridViewSplitExceptions.AutoGenerateColumns = false;

            // The type must match exactly, so a subclass instance or a null featureEdit takes the
            // default branch.
            if (featureEdit?.GetType() == typeof(SplitAndOnlyWithinOtherEditConstraint))
            {
                var constraint = (SplitAndOnlyWithinOtherEditConstraint)featureEdit;
                constraint.Initialize(true);
                otherLayer = constraint.GetOtherLayer(false);
                textBoxOtherLayer.Text = otherLayer?.Name;
                textBoxCondition.Text = constraint.Condition;
                // Exceptions whose layer can't be resolved in this layer's parent group are left
                // out of the grid, and because GetFeatureEdit rebuilds from the grid list, saving
                // drops them. The wrappers share the loaded constraint's SplitException objects,
                // so grid edits change those objects in place.
                dataGridViewSplitExceptions.DataSource = constraint.Exceptions.Where(e => e.GetLayer(featureLayer.ParentNode as GroupLayer, false) != null).Select(s => new GuiSplitException(s)).ToList();
            }
            else
            {
                // A new constraint starts with an always-true condition and an empty list, so the
                // list casts in GetFeatureEdit and the buttons always find a list.
                textBoxCondition.Text = "true";
                dataGridViewSplitExceptions.DataSource = new List<GuiSplitException>();
            }

            //can't edit this while editing. Thats a bigger rabbit hole.
            if (this.featureLayer.Editing)
                this.buttonSelectOtherLayer.Enabled = false;
        }

        #endregion

        #region IFeatureEditUserControl Members

        public BaseFeatureEditConstraint GetFeatureEdit()
        {
            if (otherLayer == null)
                throw new Exception(FeatureEditName + ": " + ResLibViewerStrings.No_Other_Layer_selected);

            try
            {
                // The compiled expression is discarded; the call only validates, and the rethrown
                // message appends the condition text to the parser's message.
                featureLayer.CreateExpression(textBoxCondition.Text);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + ": " + textBoxCondition.Text, ex);
            }

            List<SplitException> splitExceptions = new List<SplitException>();

            // Each exception is checked in grid order and the first failure aborts the save, e.g.
            // a bad condition on layer Roads yields "<parser message>: Roads: <condition>".
            foreach (var se in (List<GuiSplitException>)dataGridViewSplitExceptions.DataSource)
            {
                try
                {
                    se.SplitException.GetLayer((GroupLayer)featureLayer.ParentNode, true).CreateExpression(se.Condition);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message + ": " + se.Layer + ": " + se.Condition, ex);
                }
                splitExceptions.Add(se.SplitException);
            }

            // The other layer is passed by name, and a new object is returned on every call.
            return new SplitAndOnlyWithinOtherEditConstraint(featureLayer.Main, featureLayer.FeatureTable,textBoxCondition.Text, otherLayer.Name, splitExceptions);
        }

        public bool IsAllowed()
        {
            // All three must hold: a supported geometry, permission to delete features, and the
            // LineSplitEditing extension enabled.
            return SplitAndOnlyWithinOtherEditConstraint.IsGeometryTypeSupported(featureLayer.ShapeType, featureLayer.ZAware) && featureLayer.AllowDeleteFeatures && featureLayer.Main.AppConfig.IsExtensionEnabled("LineSplitEditing");
        }

        public Type GetFeatureEditType()
        {
            return typeof(SplitAndOnlyWithinOtherEditConstraint);
        }

        public string FeatureEditName => ResLibViewerStrings.Line_Split + "; " + ResLibViewerStrings.Only_Within_Other_Layer;

        #endregion

        /// <summary>
        /// The picker preselects the current other layer. On OK the text is cleared first and
        /// refilled only if the selection is a FeatureLayer, so any other selection sets otherLayer
        /// to null and GetFeatureEdit then refuses to save.
        /// </summary>
        private void buttonSelectOtherLayer_Click(object sender, EventArgs e)
        {
            // Only polygon layers (the lines are kept within them) that don't share the edited layer's
            // feature table, so a layer can't be picked as its own boundary.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(featureLayer.Main.LayerGroup, new PredicateLayerClassifier(
                l =>
                {
                    var fl = l as FeatureLayer;
                    return fl != null && fl.ShapeType == QUARONEX.LibGo.Vector.GeometryType.MultiPolygon && !ReferenceEquals(fl.FeatureTable,featureLayer.FeatureTable);
                }
                ));

            SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, otherLayer);

            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
            {
                textBoxOtherLayer.Text = string.Empty;
                otherLayer = f.SelectedObject as FeatureLayer;

                if (otherLayer != null)
                    textBoxOtherLayer.Text = otherLayer.Name;

            }
        }

        /// <summary>
        /// Row object for the grid: the columns bind through DataPropertyName to Layer, Condition
        /// and SplitAtStartEnd. Layer is read-only and shows fallback text when the exception has
        /// no layer name.
        /// </summary>
        class GuiSplitException
        {
            public readonly SplitException SplitException;

            public GuiSplitException(SplitException splitException)
            {
                SplitException = splitException;
            }

            public string Layer => SplitException.LayerName ?? "Layer not found";

            public string Condition
            {
                get => SplitException.Condition;
                set => SplitException.Condition = value;
            }

            public bool SplitAtStartEnd
            {
                get => SplitException.SplitAtStartEnd;
                set => SplitException.SplitAtStartEnd = value;
            }
        }

        /// <summary>
        /// A plain List raises no change notifications, so after removing the selected rows' items
        /// a new copy is bound to make the grid redraw.
        /// </summary>
        private void button_remove_Click(object sender, EventArgs e)
        {
            var exceptions = (List<GuiSplitException>)dataGridViewSplitExceptions.DataSource;
            foreach (DataGridViewRow s in dataGridViewSplitExceptions.SelectedRows)
            {
                exceptions.Remove((GuiSplitException)s.DataBoundItem);
            }
            dataGridViewSplitExceptions.DataSource = exceptions.ToList();
        }

        /// <summary>
        /// Any layer the FeatureLayerClassifier offers can be added. The exception stores the layer
        /// by name, starts with an always-true condition and splitting at start and end on.
        /// </summary>
        private void button_add_Click(object sender, EventArgs e)
        {
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(featureLayer.Main.LayerGroup, new FeatureLayerClassifier());
            SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, null);

            if (GuiHelpers.ShowDialogEx(f) == DialogResult.OK)
            {
                var fl = f.SelectedObject as FeatureLayer;
                if (fl != null)
                {
                    var exceptions = (List<GuiSplitException>)dataGridViewSplitExceptions.DataSource;
                    exceptions.Add(new GuiSplitException(new SplitException(fl.Name, "true", true)));
                    dataGridViewSplitExceptions.DataSource = exceptions.ToList();
                }
            }
        }

        private void dataGridViewSplitExceptions_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Column 1 is ColumnCondition, the second column added to the grid; RowIndex -1 is the
            // header row and is ignored.
            if (e.ColumnIndex == 1 && e.RowIndex > -1)
            {
                // The expression editor gets the row's own exception layer, so fields are offered
                // from that layer rather than the edited one.
                dataGridViewSplitExceptions.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = GenericFieldCalculatorExpressionHelper.GetUserExpression(dataGridViewSplitExceptions.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string, ((GuiSplitException)dataGridViewSplitExceptions.Rows[e.RowIndex].DataBoundItem).SplitException.GetLayer((GroupLayer)featureLayer.ParentNode, true), true);
                // RefreshEdit makes the cell that is in edit mode show the value just written.
                dataGridViewSplitExceptions.RefreshEdit();
            }
        }

        private void textBoxCondition_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The main condition is edited against the edited layer itself.
            textBoxCondition.Text = GenericFieldCalculatorExpressionHelper.GetUserExpression(textBoxCondition.Text, featureLayer, true);
        }
    }
}
