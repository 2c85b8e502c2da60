using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.UndoRedo
{
    /// <summary>
    /// Keeps the undo and redo history. An operation reverts its change when performed; the object
    /// that performs it adds the opposite operation with AddUndo, which then lands on the redo
    /// stack while undoing and on the undo stack while redoing. A new operation clears the redos.
    /// Operations added between StartOperation and StopOperation form one entry.
    /// </summary>
    public sealed class UndoRedoManager
    {
        private readonly IHasUndoRedoButtons buttons;
        private readonly Stack<IUndoRedoOperation> undos = new Stack<IUndoRedoOperation>();
        private readonly Stack<IUndoRedoOperation> redos = new Stack<IUndoRedoOperation>();
        private readonly object lockObject = new object();

        // Open group of StartOperation and its nesting depth.
        private UndoRedoOperationGroup? group;
        private int groupDepth;

        // Collects the opposite operations while an undo or redo runs.
        private UndoRedoOperationGroup? performing;
        private bool performingUndo;

        public UndoRedoManager(IHasUndoRedoButtons buttons)
        {
            this.buttons = buttons;
        }

        public event Action<UndoRedoManager>? UndoRedoEntriesChanged;

        /// <summary>
        /// True while an undo or redo is performed.
        /// </summary>
        public bool UndoingOperation => performing != null;

        /// <summary>
        /// Starts collecting the following operations into one entry. Calls may be nested; only
        /// the outermost StopOperation closes the entry.
        /// </summary>
        public void StartOperation()
        {
            lock (lockObject)
            {
                if (groupDepth++ == 0)
                    group = new UndoRedoOperationGroup();
            }
        }

        /// <summary>
        /// Returns whether an entry was closed and added, so a caller can undo exactly that entry.
        /// </summary>
        public bool StopOperation()
        {
            lock (lockObject)
            {
                if (groupDepth == 0 || --groupDepth > 0)
                    return false;
                var closed = group!;
                group = null;
                if (closed.Count == 0)
                    return false;
                push(closed.Count == 1 ? closed[0] : closed);
            }
            changed();
            return true;
        }

        public void AddUndo(IUndoRedoOperation operation)
        {
            lock (lockObject)
            {
                if (performing != null)
                {
                    performing.Add(operation);
                    return;
                }
                if (group != null)
                {
                    group.Add(operation);
                    return;
                }
                push(operation);
            }
            changed();
        }

        private void push(IUndoRedoOperation operation)
        {
            undos.Push(operation);
            redos.Clear();
        }

        /// <summary>
        /// Reverts the last entry. Returns false when there is nothing to undo or the change was
        /// not performed.
        /// </summary>
        public bool Undo() => perform(true);

        public bool Redo() => perform(false);

        private bool perform(bool undo)
        {
            IUndoRedoOperation operation;
            lock (lockObject)
            {
                var from = undo ? undos : redos;
                if (from.Count == 0 || performing != null)
                    return false;
                operation = from.Pop();
                performing = new UndoRedoOperationGroup();
                performingUndo = undo;
            }
            try
            {
                return operation.PerformChange();
            }
            finally
            {
                lock (lockObject)
                {
                    var opposite = performing!;
                    performing = null;
                    if (opposite.Count > 0)
                        (performingUndo ? redos : undos).Push(opposite.Count == 1 ? opposite[0] : opposite);
                }
                changed();
            }
        }

        /// <summary>
        /// Asks the entry that Undo would revert whether to warn first.
        /// </summary>
        public bool IsUndoCritical(out string? message)
        {
            lock (lockObject)
            {
                if (undos.Count > 0)
                    return undos.Peek().IsUndoCritical(out message);
            }
            message = null;
            return false;
        }

        /// <summary>
        /// Drops every operation of the given object from both histories.
        /// </summary>
        public void RemoveUndoRedoFor(ICanUndoRedo relatedObj)
        {
            lock (lockObject)
            {
                removeFor(undos, relatedObj);
                removeFor(redos, relatedObj);
            }
            changed();
        }

        private static void removeFor(Stack<IUndoRedoOperation> stack, ICanUndoRedo relatedObj)
        {
            var kept = new List<IUndoRedoOperation>(stack.Count);
            foreach (var operation in stack)
                if (!operation.RemoveFor(relatedObj))
                    kept.Add(operation);
            stack.Clear();
            for (var i = kept.Count - 1; i >= 0; i--)
                stack.Push(kept[i]);
        }

        public void ClearRedos()
        {
            lock (lockObject)
                redos.Clear();
            changed();
        }

        public void ClearUndoRedos()
        {
            lock (lockObject)
            {
                undos.Clear();
                redos.Clear();
            }
            changed();
        }

        private void changed()
        {
            string? undoText, redoText;
            bool hasUndos, hasRedos;
            lock (lockObject)
            {
                hasUndos = undos.Count > 0;
                hasRedos = redos.Count > 0;
                undoText = hasUndos ? undos.Peek().ToString() : null;
                redoText = hasRedos ? redos.Peek().ToString() : null;
            }
            buttons?.SetUndoButtonEnabled(hasUndos, undoText);
            buttons?.SetRedoButtonEnabled(hasRedos, redoText);
            UndoRedoEntriesChanged?.Invoke(this);
        }
    }
}
