/*
 * A dialog wraps FillSymbolControl to edit a fill brush and return a plain FillBrush. The
 * constructor sets the lists before loading the brush, so the symbol list can select it. OK, Apply
 * and a double-click on a list entry copy the control's settings into FillBrush through
 * GetFillBrush. Apply also raises OnSymbolChanged without closing.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	public partial class FillSymbolForm : ChangeSymbolForm<FillBrush>
	{
		public FillBrush FillBrush;

		public override FillBrush CurrentSymbol => FillBrush;

		public override SymbologyPart Part => SymbologyPart.FillBrush;

		public FillSymbolForm(FillBrush fillBrush, SymbolLists defaultSymbolLists)
		{
			InitializeComponent();

			GuiHelpers.FixDpiScalingIssues(this);
			this.FillBrush = fillBrush;
			userControl_FillSymbol1.SetDefaultSymbols(defaultSymbolLists);
			userControl_FillSymbol1.LoadFillBrush(this.FillBrush);

			userControl_FillSymbol1.ListBox.MouseDoubleClick += ListBoxOnMouseDoubleClick;

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, typeof(FillSymbolControl));
		}

		private void ListBoxOnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			// IndexFromPoint gives -1 off any item, so only a double-click on an entry accepts the
			// dialog.
			if (((ImagedListBox)sender).IndexFromPoint(e.Location) != -1)
				button_OK_Click(null, null);
		}

		public void HideMainButtons()
		{
			button_OK.Visible = false;
			button_Cancel.Visible = false;
			button_Apply.Visible = false;
		}

		private void setFillBrush()
		{
			// Cancel skips this, so FillBrush keeps the brush passed to the constructor.
			FillBrush = userControl_FillSymbol1.FillBrush.GetFillBrush();
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			setFillBrush();

			DialogResult = DialogResult.OK;
			Close();
		}

		private void button_Apply_Click(object sender, EventArgs e)
		{
			setFillBrush();
			OnSymbolChanged(FillBrush);
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
