/*
 * Declares the field calculator expression module in the Feature Editing category. It has no
 * Initialize override, so its own code adds no menu items.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleFieldCalculatorExpression : ModuleBase
{
	public const string Name = "FieldCalculatorExpression";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Field_Calculator_Expression;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Feature_Editing;
}
