using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Data;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Controls
{
    /// <summary>
    /// Edits the condition of a conditional column rule (hidden, not null, read-only): the rule
    /// applies to a feature when the expression is true for it.
    /// </summary>
    public partial class ConditionalColumnHelperUserControl : UserControl
    {
        private readonly DataColumn column;
        private readonly FeatureLayer featureLayer;
        private readonly ConditionalColumnHelper helper;

        public ConditionalColumnHelperUserControl()
        {
            InitializeComponent();
        }

        public ConditionalColumnHelperUserControl(DataColumn column, FeatureLayer featureLayer, ConditionalColumnHelper helper, string helpTopic)
        {
            InitializeComponent();
            this.column = column;
            this.featureLayer = featureLayer;
            this.helper = helper;
            if (helper != null)
            {
                textBoxCondition.Text = helper.Condition;
                textBoxCondition.ReadOnly = helper.Locked;
            }
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
        }

        /// <summary>
        /// A locked rule is kept as it is; otherwise a new rule of the provider's kind is made with
        /// the entered condition, which is compiled against the layer so a wrong expression throws.
        /// </summary>
        public IColumnHelper GetEditHelper(IEditHelperCreator editHelperCreator)
        {
            if (helper != null && helper.Locked)
                return helper;
            ConditionalColumnHelper newHelper = (ConditionalColumnHelper)editHelperCreator.CreateNewEditHelper(column);
            newHelper.Condition = textBoxCondition.Text;
            newHelper.TestSettings(featureLayer);
            return newHelper;
        }
    }
}
