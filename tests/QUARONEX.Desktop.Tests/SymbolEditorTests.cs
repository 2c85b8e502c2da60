using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;

public class SymbolEditorTests
{
    private sealed class Waiter : IWaitingForSymbologyChange
    {
        public int Calls;
        public void SymbolsChanged(EditSymbologyHelper helper) => Calls++;
    }

    /// <summary>
    /// The viewer edits the line symbol of the selected layers through EditSymbologyHelper: a changed pen width,
    /// applied in the line symbol dialog, is set in every layer's symbology and the waiter is told.
    /// </summary>
    [Fact]
    public void LineSymbolEditorAppliesTheChangedSymbol()
    {
        Ui.Run(() =>
        {
            var road = new Symbology { LinePen = MultiPen.CreateSimplePen("Road", null, Color.Red, 1) };
            var river = new Symbology { LinePen = MultiPen.CreateSimplePen("River", null, Color.Blue, 1) };
            var waiter = new Waiter();
            Ui.WhenShown<LineSymbolForm>(form =>
            {
                var control = Ui.Find<LineSymbolControl>(form, "userControl_LineSymbol1");
                control.MultiPen.PenSettings[0].Width = 4;
                Ui.Find<Button>(form, "button_Apply").PerformClick();
                Assert.Equal(1, waiter.Calls);
                Assert.Equal(4f, river.LinePen.Width);
                Ui.Find<Button>(form, "button_Cancel").PerformClick();
            });

            new EditSymbologyHelper(new List<Symbology> { road, river }, road, SymbologyPart.LinePen, null, waiter);
            Ui.Rethrow();

            Assert.Equal(4f, road.LinePen.Width);
            Assert.Equal(Color.Red.ToArgb(), road.LinePen.GetMainColor().ToArgb());
            Assert.Same(road.LinePen, river.LinePen);
        });
    }
}
