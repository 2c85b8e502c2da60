/*
 * Tests UndoRedoManager through a fake button panel that records the enable states and the undo
 * tooltip. Item's Rename records an undo entry holding the old name before changing it.
 * PerformChange, which the manager calls on undo or redo, records the current name as the opposite
 * entry and then applies the stored one, so each step swaps values. StartOperation and
 * StopOperation group entries, nesting included, so one Undo rolls back the whole group.
 */
using QUARONEX.LibGo.UndoRedo;

namespace QUARONEX.LibGo.Tests;

// Undo/redo as editing uses it: an edited object records the old value, and when an operation is
// performed it records the opposite operation before applying the stored value.
public class UndoRedoTests
{
    private sealed class Buttons : IHasUndoRedoButtons
    {
        public bool UndoEnabled, RedoEnabled;
        public string? UndoTooltip;
        public void SetUndoButtonEnabled(bool enable, string tooltip) { UndoEnabled = enable; UndoTooltip = tooltip; }
        public void SetRedoButtonEnabled(bool enable, string tooltip) { RedoEnabled = enable; }
    }

    private sealed class Item(UndoRedoManager manager) : ICanUndoRedo
    {
        public string Name = "A";

        public void Rename(string name)
        {
            // The old name must be recorded before the change, or undo would have nothing to
            // restore.
            manager.AddUndo(new NameChangeOperation(this, Name));
            Name = name;
        }

        public bool PerformChange(IUndoRedoOperation operation)
        {
            if (operation is not NameChangeOperation op)
                return false;
            // The current name is recorded before the assignment, so that the reverse step holds
            // the value being replaced.
            manager.AddUndo(new NameChangeOperation(this, Name));
            Name = op.Name;
            return true;
        }

        public override string ToString() => "Item";
    }

    [Fact]
    public void UndoAndRedo_RestoreValues_AndNewEditDropsRedos()
    {
        var buttons = new Buttons();
        var manager = new UndoRedoManager(buttons);
        var item = new Item(manager);
        item.Rename("B");
        item.Rename("C");
        // The top entry holds B, the name before the rename to C, and the tooltip combines
        // ToString with that entry.
        Assert.Equal("Item: Change name to: B", buttons.UndoTooltip);

        Assert.True(manager.Undo());
        Assert.Equal("B", item.Name);
        Assert.True(manager.Undo());
        Assert.Equal("A", item.Name);
        Assert.False(buttons.UndoEnabled);
        Assert.False(manager.Undo());

        Assert.True(manager.Redo());
        Assert.Equal("B", item.Name);
        Assert.True(buttons.UndoEnabled && buttons.RedoEnabled);

        // A new edit after an undo clears the redo list. Undoing D then goes back to B, and
        // nothing remains to redo.
        item.Rename("D");
        Assert.False(buttons.RedoEnabled);
        Assert.False(manager.Redo());
        Assert.True(manager.Undo());
        Assert.Equal("B", item.Name);
    }

    [Fact]
    public void StartStopOperation_UndoesGroupAtOnce_AndRemoveForDropsItsEntries()
    {
        var manager = new UndoRedoManager(new Buttons());
        var item = new Item(manager);
        var other = new Item(manager);
        manager.StartOperation();
        item.Rename("B");
        manager.StartOperation();
        item.Rename("C");
        manager.StopOperation();
        item.Rename("D");
        manager.StopOperation();
        other.Rename("X");

        // Dropping other's entries leaves item's group on top, so other keeps X through the
        // following undo.
        manager.RemoveUndoRedoFor(other);
        Assert.True(manager.Undo());
        // The nested renames B, C and D form one step: Undo brings back A and Redo applies D.
        Assert.Equal("A", item.Name);
        Assert.Equal("X", other.Name);
        Assert.True(manager.Redo());
        Assert.Equal("D", item.Name);
    }
}
