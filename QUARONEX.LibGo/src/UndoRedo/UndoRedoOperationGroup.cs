/*
 * Bundles several undo operations into one list that acts as a single operation. Describing,
 * applying and pruning walk the entries from last to first, so later entries are handled before
 * earlier ones. The group is undo-critical when any entry is, and RemoveFor reports true once
 * pruning leaves it empty, so the caller can drop the whole group.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.UndoRedo
{
    public sealed class UndoRedoOperationGroup : List<IUndoRedoOperation>, IUndoRedoOperation
    {
        public UndoRedoOperationGroup() : base()
        { }
        public UndoRedoOperationGroup(ICollection<IUndoRedoOperation> entries) : base(entries.Count)
        {
            this.AddRange(entries);
        }

        public override string ToString()
        {
            // Past 20 entries only a count is shown; for example, 25 entries yield "25" followed
            // by the localized changes text.
            if (Count > 20)
                return $"{Count} {ResLibGoStrings.Changes}";
            var writer = new System.IO.StringWriter();
            for (var i = Count - 1; i >= 0; i--)
            {
                writer.Write(this[i].ToString());
                if (i > 0)
                    writer.WriteLine();
            }
            return writer.ToString();
        }

        /// <summary>
        /// Checks if at least one of the operations would be undo-critical. The returned
        /// message is the one of the first such operation (not necessarily the most important
        /// one).
        /// </summary>
        public bool IsUndoCritical(out string? message)
        {
            var result = false;
            message = null;
            foreach (var op in this)
                if (op.IsUndoCritical(out var msg))
                {
                    result = true;
                    if (message is null)
                        message = msg;
                }
            return result;
        }

        public bool PerformChange()
        {
            // Each entry's own result is ignored, so the group always reports success.
            for (var i = Count - 1; i >= 0; i--)
                this[i].PerformChange();
            return true;
        }

        public bool RemoveFor(ICanUndoRedo relatedObj)
        {
            // Walking backwards keeps the indexes of entries not yet checked valid while RemoveAt
            // shifts the later ones down.
            for (var i = Count - 1; i >= 0; i--)
                if (this[i].RemoveFor(relatedObj))
                    RemoveAt(i);
            return Count == 0;
        }

    }

}
