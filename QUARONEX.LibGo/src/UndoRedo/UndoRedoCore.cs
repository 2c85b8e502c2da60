namespace QUARONEX.LibGo.UndoRedo
{
	/// <summary>
	///   Represents an operation performed by a class
	/// </summary>
	public interface IUndoRedoOperation
	{
		/// <summary>
		/// Applies the operation, and applying it again swaps its direction between undo and redo.
		/// </summary>
		bool PerformChange();

		/// <summary>
		/// Returns true when the operation referred to the given object and must leave the history.
		/// </summary>
		bool RemoveFor(ICanUndoRedo relatedObj);

		/// <summary>
		/// A true result warns before undo through the returned message.
		/// </summary>
		bool IsUndoCritical(out string message);
	}

	/// <summary>
	///   Classes performing operations that CANNOT be stored by the Undo/Redo History BufferbyManager (Too much overhead.. e.g.
	///   add large number of segments)
	///   must implement this interface.
	/// </summary>
	public interface ICanUndoRedo
	{
		/// <summary>
		/// Carries out the operation on this object and reports success.
		/// </summary>
		bool PerformChange(IUndoRedoOperation operation);
	}

	/// <summary>
	///   Supports the visual feedback when the undo/redo buffer becomes empty/filled
	/// </summary>
	public interface IUndoRedoButton
	{
		/// <summary>
		/// Enabled state and tooltip are set together so they never disagree.
		/// </summary>
		void SetUndoRedoButtonStatus(bool enable, string tooltip);
	}

	/// <summary>
	///   Supports the visual feedback when the undo/redo buffer becomes empty/filled
	/// </summary>
	public interface IHasUndoRedoButtons
	{
		/// <summary>
		/// Undo and redo buttons are updated separately because each depends on its own stack.
		/// </summary>
		void SetUndoButtonEnabled(bool enable, string tooltip);

		void SetRedoButtonEnabled(bool enable, string tooltip);
	}
}
