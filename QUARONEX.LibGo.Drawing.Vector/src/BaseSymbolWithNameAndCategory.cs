namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A base class for most VectorMap drawing symbols.
/// </summary>
public abstract class BaseSymbolWithNameAndCategory : BaseSymbol {
	/// <summary>
	/// The category used for general purpose symbols.
	/// </summary>
	public const string CategoryGeneral="General";
	/// <summary>
	/// The name of the symbol.
	/// </summary>
	public readonly string Name;
	/// <summary>
	/// The category of the symbol. It may help the user to find the symbol in a list.
	/// </summary>
	public readonly string Category;

	/// <summary>
	/// Protected constructor. Creates new instance.
	/// </summary>
	/// <param name="name">The name of the symbol.</param>
	/// <param name="category">The category of the symbol. It may help the user to find the symbol in a list.</param>
	protected BaseSymbolWithNameAndCategory(string name, string category) {
		// A null name or category is stored as an empty string, so both fields are never null
		// after construction.
		this.Name=name==null ? string.Empty : name;
		this.Category=category==null ? string.Empty : category;
	}

}
