namespace QUARONEX.LibGo.WinForms.Forms;

using QUARONEX.LibGo.PropertyBag;

/// <summary>
/// Edits one or more PropBags in a property grid (several bags: their common properties, edited in all);
/// the edits go straight into the bags. On OK, applyInstanceSettings raises each bag's change event so its
/// instance applies the settings, and applyToDefaultInstanceSettings makes the edited values the defaults.
/// </summary>
public partial class PropertyGridForm : Form
{
    private readonly bool applyInstanceSettings;
    private readonly bool applyToDefaultInstanceSettings;
    private readonly PropBag[] propBags;

    public PropertyGridForm(string title, bool applyInstanceSettings, params PropBag[] propBags)
        : this(title, applyInstanceSettings, false, propBags)
    {
    }

    public PropertyGridForm(string title, bool applyInstanceSettings, bool applyToDefaultInstanceSettings, params PropBag[] propBags)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        this.applyInstanceSettings = applyInstanceSettings;
        this.applyToDefaultInstanceSettings = applyToDefaultInstanceSettings;
        this.propBags = propBags;
        propertyGrid.SelectedObjects = propBags;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        foreach (PropBag propBag in propBags)
        {
            if (applyToDefaultInstanceSettings)
            {
                foreach (PropBag.APropSpec propSpec in propBag.PropSpecs.Values)
                {
                    if (!propSpec.IsReadOnly && propSpec.HasDefaultValue)
                    {
                        propSpec.DefaultValue = propSpec.Value;
                    }
                }
            }
            if (applyInstanceSettings)
            {
                propBag.OnPropBagChanged();
            }
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }
}
