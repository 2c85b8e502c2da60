using System.Collections.Generic;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Creates the dialog that edits a symbol of each kind, offering the symbols of the given lists.
    /// </summary>
    public class EditSymbologyHelper
    {
        /// <summary>The symbology whose part was edited last.</summary>
        public Symbology editedSymbol;

        private readonly IList<Symbology> symbologies;
        private readonly IWaitingForSymbologyChange waiter;

        /// <summary>
        /// Shows the dialog for <paramref name="part"/> of <paramref name="symbology"/>. Each symbol
        /// applied in it is set as that part of <paramref name="symbology"/> and of every one of
        /// <paramref name="symbologies"/> (when given), and <paramref name="waiter"/> is told.
        /// Parts without a dialog do nothing.
        /// </summary>
        public EditSymbologyHelper(IList<Symbology> symbologies, Symbology symbology, SymbologyPart part,
            SymbolLists symbolLists, IWaitingForSymbologyChange waiter)
        {
            this.symbologies = symbologies;
            this.waiter = waiter;
            editedSymbol = symbology;
            using (var form = CreateChangeSymbolForm(part, symbology, symbolLists))
            {
                if (form == null)
                    return;
                form.RegisterHandler(SymbolChanged);
                form.ShowDialogEx();
            }
        }

        private void SymbolChanged(SymbologyPart part, BaseSymbol symbol)
        {
            SetPart(editedSymbol, part, symbol);
            if (symbologies != null)
            {
                foreach (Symbology symbology in symbologies)
                {
                    if (symbology != editedSymbol)
                        SetPart(symbology, part, symbol);
                }
            }
            waiter?.SymbolsChanged(this);
        }

        private static void SetPart(Symbology symbology, SymbologyPart part, BaseSymbol symbol)
        {
            switch (part)
            {
                case SymbologyPart.LinePen: symbology.LinePen = (MultiPen)symbol; break;
                case SymbologyPart.LineSymbol3D: symbology.LineSymbol3D = (LineSymbol3D)symbol; break;
                case SymbologyPart.FillBrush: symbology.FillBrush = (FillBrush)symbol; break;
                case SymbologyPart.PointSymbol: symbology.PointSymbol = (MultiPointSymbol)symbol; break;
                case SymbologyPart.PointSymbol3D: symbology.PointSymbol3D = (MultiPointSymbol3D)symbol; break;
                case SymbologyPart.Labeling: symbology.Labeling = (Labeling)symbol; break;
                case SymbologyPart.LabelPlacement3D: symbology.LabelPlacement3D = (LabelPlacement3D)symbol; break;
                case SymbologyPart.TopMaterial3D: symbology.TopMaterial3D = (Material3D)symbol; break;
                case SymbologyPart.SideMaterial3D: symbology.SideMaterial3D = (Material3D)symbol; break;
            }
        }

        /// <summary>
        /// The dialog that edits <paramref name="part"/> of <paramref name="symbology"/>, or null for
        /// a part without one.
        /// </summary>
        public static ChangeSymbolForm CreateChangeSymbolForm(SymbologyPart part, Symbology symbology, SymbolLists symbolLists)
        {
            switch (part)
            {
                case SymbologyPart.LinePen: return CreateChangeSymbolForm(symbology.LinePen, symbolLists);
                case SymbologyPart.LineSymbol3D: return CreateChangeSymbolForm(symbology.LineSymbol3D, symbolLists);
                case SymbologyPart.FillBrush: return CreateChangeSymbolForm(symbology.FillBrush, symbolLists);
                case SymbologyPart.PointSymbol: return CreateChangeSymbolForm(symbology.PointSymbol, symbolLists);
                case SymbologyPart.PointSymbol3D: return CreateChangeSymbolForm(symbology.PointSymbol3D, symbolLists);
                case SymbologyPart.Labeling: return CreateChangeSymbolForm(symbology.Labeling, symbolLists);
                case SymbologyPart.LabelPlacement3D:
                    return CreateChangeSymbolForm(symbology.LabelPlacement3D, symbolLists, symbology.PointSymbol, symbology.Labeling);
                case SymbologyPart.TopMaterial3D: return CreateChangeSymbolForm(part, symbology.TopMaterial3D, symbolLists);
                case SymbologyPart.SideMaterial3D: return CreateChangeSymbolForm(part, symbology.SideMaterial3D, symbolLists);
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
