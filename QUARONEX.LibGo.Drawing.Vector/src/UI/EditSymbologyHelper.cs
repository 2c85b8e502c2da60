/*
 * Opens a modal dialog for one part of a symbology and copies every symbol applied in it into a
 * set of symbologies. All the work happens in the constructor: CreateChangeSymbolForm picks the
 * form for the part, symbolChanged is registered as its handler, the dialog is shown, and the form
 * is disposed before the constructor returns. symbolChanged casts the symbol to the part's type,
 * sets it in each symbology, and then notifies the waiter. The static overloads are also usable
 * alone, returning typed forms whose handlers receive the exact symbol type.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Creates the dialog that edits a symbol of each kind, offering the symbols of the given lists.
    /// </summary>
    public class EditSymbologyHelper
    {
        /// <summary>
        /// The symbology the dialog was opened for; it holds the applied symbols when the waiter is told.
        /// </summary>
        public readonly Symbology editedSymbol;

        /// <summary>
        /// Every symbology here receives each applied symbol. Only a list given by the caller can
        /// hold more than the edited one.
        /// </summary>
        private readonly List<Symbology> symbologies;
        private readonly IWaitingForSymbologyChange waiter;

        /// <summary>
        /// Opens the dialog for <paramref name="part"/> of <paramref name="symbology"/>; each applied symbol is set
        /// in all <paramref name="symbologies"/> (or only in <paramref name="symbology"/> when null), then
        /// <paramref name="waiter"/> is told.
        /// </summary>
        public EditSymbologyHelper(List<Symbology> symbologies, Symbology symbology, SymbologyPart part,
            SymbolLists symbolLists, IWaitingForSymbologyChange waiter)
        {
            editedSymbol = symbology;
            // A null list falls back to a list holding just the edited symbology, so symbolChanged
            // still updates it.
            this.symbologies = symbologies ?? new List<Symbology> { symbology };
            this.waiter = waiter;
            var form = CreateChangeSymbolForm(part, symbology, symbolLists);
            // A part without a dialog leaves the helper built but unused: nothing is shown and the
            // waiter is never told.
            if (form == null)
                return;
            using (form)
            {
                // Registered before the dialog opens, so a symbol applied while the dialog is
                // still open reaches the symbologies and the waiter at once.
                form.RegisterHandler(symbolChanged);
                // On OK the form's current symbol is set once more and the waiter is told again.
                // Cancel adds nothing, and symbols applied earlier stay set.
                if (form.ShowDialogEx() == DialogResult.OK)
                    symbolChanged(form.Part, form.CurrentBaseSymbol);
            }
        }

        private void symbolChanged(SymbologyPart part, BaseSymbol symbol)
        {
            foreach (var s in symbologies)
            {
                // The cast follows the part, so the symbol must have that part's type, or the cast
                // throws InvalidCastException. A part not listed changes no symbology but still
                // notifies the waiter.
                switch (part)
                {
                    case SymbologyPart.LinePen: s.LinePen = (MultiPen)symbol; break;
                    case SymbologyPart.LineSymbol3D: s.LineSymbol3D = (LineSymbol3D)symbol; break;
                    case SymbologyPart.FillBrush: s.FillBrush = (FillBrush)symbol; break;
                    case SymbologyPart.PointSymbol: s.PointSymbol = (MultiPointSymbol)symbol; break;
                    case SymbologyPart.PointSymbol3D: s.PointSymbol3D = (MultiPointSymbol3D)symbol; break;
                    case SymbologyPart.Labeling: s.Labeling = (Labeling)symbol; break;
                    case SymbologyPart.LabelPlacement3D: s.LabelPlacement3D = (LabelPlacement3D)symbol; break;
                    case SymbologyPart.TopMaterial3D: s.TopMaterial3D = (Material3D)symbol; break;
                    case SymbologyPart.SideMaterial3D: s.SideMaterial3D = (Material3D)symbol; break;
                }
            }
            // Told once per applied symbol, after all symbologies are updated. It receives this
            // helper, so it can read editedSymbol.
            waiter?.SymbolsChanged(this);
        }

        /// <returns>The dialog for <paramref name="part"/> of <paramref name="symbology"/>, or null for a part no
        /// dialog edits.</returns>
        public static ChangeSymbolForm CreateChangeSymbolForm(SymbologyPart part, Symbology symbology, SymbolLists symbolLists)
        {
            // Each case calls the typed overload for that part's symbol. Both material parts build
            // the same form type and pass the part on, so it knows which material it edits.
            switch (part)
            {
                case SymbologyPart.LinePen: return CreateChangeSymbolForm(symbology.LinePen, symbolLists);
                case SymbologyPart.LineSymbol3D: return CreateChangeSymbolForm(symbology.LineSymbol3D, symbolLists);
                case SymbologyPart.FillBrush: return CreateChangeSymbolForm(symbology.FillBrush, symbolLists);
                case SymbologyPart.PointSymbol: return CreateChangeSymbolForm(symbology.PointSymbol, symbolLists);
                case SymbologyPart.PointSymbol3D: return CreateChangeSymbolForm(symbology.PointSymbol3D, symbolLists);
                case SymbologyPart.Labeling: return CreateChangeSymbolForm(symbology.Labeling, symbolLists);
                case SymbologyPart.LabelPlacement3D:
                    // The placement's preview also needs the symbology's current point symbol and
                    // labeling.
                    return CreateChangeSymbolForm(symbology.LabelPlacement3D, symbolLists, symbology.PointSymbol, symbology.Labeling);
                case SymbologyPart.TopMaterial3D: return CreateChangeSymbolForm(part, symbology.TopMaterial3D, symbolLists);
                case SymbologyPart.SideMaterial3D: return CreateChangeSymbolForm(part, symbology.SideMaterial3D, symbolLists);
                // Any other part gets no dialog, and the constructor returns early.
                default: return null;
            }
        }

        public static ChangeSymbolForm<MultiPen> CreateChangeSymbolForm(MultiPen symbol, SymbolLists symbolLists)
        {
            return new LineSymbolForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<LineSymbol3D> CreateChangeSymbolForm(LineSymbol3D symbol, SymbolLists symbolLists)
        {
            return new LineSymbol3DForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<FillBrush> CreateChangeSymbolForm(FillBrush symbol, SymbolLists symbolLists)
        {
            return new FillSymbolForm(symbol, symbolLists);
        }

        /// <summary>
        /// <paramref name="part"/> tells whether the top or the side material is edited.
        /// </summary>
        public static ChangeSymbolForm<Material3D> CreateChangeSymbolForm(SymbologyPart part, Material3D symbol, SymbolLists symbolLists)
        {
            return new Material3DForm(part, symbol, symbolLists);
        }

        public static ChangeSymbolForm<MultiPointSymbol> CreateChangeSymbolForm(MultiPointSymbol symbol, SymbolLists symbolLists)
        {
            return new PointSymbolForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<MultiPointSymbol3D> CreateChangeSymbolForm(MultiPointSymbol3D symbol, SymbolLists symbolLists)
        {
            return new PointSymbol3DForm(symbol, symbolLists);
        }

        public static ChangeSymbolForm<Labeling> CreateChangeSymbolForm(Labeling symbol, SymbolLists symbolLists)
        {
            return new LabelingForm(symbol, symbolLists);
        }

        /// <summary>
        /// The point symbol and labeling are shown in the placement's preview.
        /// </summary>
        public static ChangeSymbolForm<LabelPlacement3D> CreateChangeSymbolForm(LabelPlacement3D symbol, SymbolLists symbolLists,
            MultiPointSymbol pointSymbol, Labeling labeling)
        {
            return new LabelPlacement3DForm(symbol, symbolLists, pointSymbol, labeling);
        }
    }
}
