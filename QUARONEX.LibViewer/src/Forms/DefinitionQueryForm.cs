/*
 * Edits a feature layer's definition query: a where clause, a flag marking it as an expression
 * rather than SQL, and an optional extent. The caller passes the layer to the constructor, then
 * fills the form through LoadDefinitionQuery. OK validates the text through the layer and installs
 * the new query, and the dialog closes only if both succeed. The wizard, Open and Save buttons
 * branch on the SQL/Expression radio buttons and, in SQL mode, on whether Alt alone is held.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	public class DefinitionQueryForm : Form
	{
		private readonly FeatureLayer layer;
		private IContainer components;
		private Button button_ok;
		private TextBox textBox_query;
		private Button btnShowHelp;
		private Button button_wizard;
		private Button button_cancel;
		private Button button_Open;
		private Button button_Save;
		private ExtentControl extentControl1;
		private RadioButton radioButtonSql;
		private RadioButton radioButtonExpression;
		private Label label3;
		private GroupBox groupBox1;
		private ToolTip toolTip1;

		public DefinitionQueryForm(FeatureLayer layer)
		{
			InitializeComponent();

			GuiHelpers.FixDpiScalingIssues(this);
			this.layer = layer;
			// Layers without geometry get a disabled extent control, but it is still initialized
			// with layer.Main.
			if (this.layer.ShapeType == GeometryType.None)
				extentControl1.Enabled = false;
			extentControl1.Initialize(this.layer.Main, null, null, null);

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		public void LoadDefinitionQuery(DefinitionQuery definitionQuery)
		{
			if (definitionQuery != null)
			{
				textBox_query.Text = definitionQuery.WhereClause;

				if (definitionQuery.IsExpression)
					radioButtonExpression.Checked = true;
				else
					radioButtonSql.Checked = true;

				if (definitionQuery.Envelope != null)
				{
					try
					{
						// The stored envelope is reprojected into the layer's spatial reference
						// before display. If that throws, the error is only logged and the extent
						// control keeps what it showed before.
						var extent = definitionQuery.Envelope.GetTransformed(layer.Main.SpatialReference).Extent;
						extentControl1.SetExtent(extent);
					}
					catch (Exception ex)
					{
						GlobalLog.LogError(ex);
					}
				}
				else
					extentControl1.SetExtent(null);
			}
			else
			{
				// With no query the form resets to an empty SQL clause and no extent.
				textBox_query.Text = null;
				radioButtonSql.Checked = true;
				extentControl1.SetExtent(null);
			}
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			var extent = extentControl1.GetExtent();
			DEnvelope envelope = null;

			// The chosen extent is taken to be in the layer's spatial reference, the same one
			// LoadDefinitionQuery converts to.
			if (extent.HasValue)
				envelope = new DEnvelope(extent.Value, layer.Main.SpatialReference);

			string reason;

			// The expression flag is set only when Expression is checked and the text is not
			// blank, so blank text is handled as SQL. The DefinitionQuery built below repeats this
			// test, and the two must stay in step.
			if (!layer.IsValidWhereClause(
					textBox_query.Text,
					radioButtonExpression.Checked && !string.IsNullOrWhiteSpace(textBox_query.Text),
					out reason))
			{
				MessageBoxEx.Show(
					this,
					ResLibViewerStrings.Invalid_WhereClause_entered + "\n\n" + reason,
					Text,
					MessageBoxExButtons.OK,
					MessageBoxExIcon.Error);
				// Returning keeps the dialog open so the clause can be corrected.
				return;
			}

			try
			{
				// If this throws, the exception is logged and the dialog stays open with no
				// DialogResult set.
				layer.SetDefinitionQuery(new DefinitionQuery(
					textBox_query.Text,
					radioButtonExpression.Checked && !string.IsNullOrWhiteSpace(textBox_query.Text),
					envelope), true, true, false);

				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_wizard_Click(object sender, EventArgs e)
		{
			if (radioButtonExpression.Checked)
			{
				textBox_query.Text =
					global::QUARONEX.LibViewer.Helpers.Expressions.GenericFieldCalculatorExpressionHelper.GetUserExpression
						(textBox_query.Text, layer, true);
			}
			else
			{
				// The builder starts from the current text and replaces it only when confirmed
				// with OK.
				var form = new WhereClauseBuilderForm(layer, textBox_query.Text);
				if (form.ShowDialogEx() == DialogResult.OK)
					textBox_query.Text = form.WhereClause;
			}
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button_Save_Click(object sender, EventArgs e)
		{
			try
			{
				if (radioButtonExpression.Checked)
				{
					var saveFile = GuiHelpers.BrowseSaveFile(
						"FieldCalculatorExpression|*.fce", ".fce",
						null, "FieldCalculatorExpressions", null,
						true, true, null);
					if (!string.IsNullOrEmpty(saveFile))
					{
						var writer = new StreamWriter(saveFile);
						writer.Write(textBox_query.Text);
						writer.Close();
						writer.Dispose();
					}
				}
				else
				{
					// The comparison is exact, so only Alt by itself takes the file path. Alt with
					// Shift or Ctrl falls through to the selection branch.
					if (ModifierKeys == Keys.Alt)
					{
						var saveFile = GuiHelpers.BrowseSaveFile(
							"WhereClause|*.WhereClause", "WhereClause",
							null, "WhereClauses", null,
							true, true, null);
						if (!string.IsNullOrEmpty(saveFile))
						{
							var writer = new StreamWriter(saveFile);
							writer.Write(textBox_query.Text);
							writer.Close();
							writer.Dispose();
						}
					}
					else
					{
						// Without Alt, the clause is run as a selection on the feature table and
						// then recorded in SelectWhereClauses, the list Open offers. If Select
						// throws, the clause is not recorded.
						layer.FeatureTable.Select(textBox_query.Text);
						layer.SelectWhereClauses.Add(textBox_query.Text);
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_Open_Click(object sender, EventArgs e)
		{
			try
			{
				if (radioButtonExpression.Checked)
				{
					var openFile = GuiHelpers.BrowseFile(
						"FieldCalculatorExpression|*.fce", 0,
						null, "FieldCalculatorExpressions", null);
					if (!string.IsNullOrEmpty(openFile))
						textBox_query.Text = File.ReadAllText(openFile);
				}
				else
				{
					if (ModifierKeys == Keys.Alt)
					{
						var openFile = GuiHelpers.BrowseFile(
							"WhereClause|*.WhereClause", 0,
							null, "WhereClauses", null);
						if (!string.IsNullOrEmpty(openFile))
							textBox_query.Text = File.ReadAllText(openFile);
					}
					else
					{
						// Only a non-empty pick from the remembered clauses replaces the text.
						var form = new SelectStringFromListForm(radioButtonSql.Text, layer.SelectWhereClauses);
						if (form.ShowDialogEx() == DialogResult.OK &&
							!string.IsNullOrEmpty(form.SelectedObject))
							textBox_query.Text = form.SelectedObject;
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components owns toolTip1, so disposing it releases the tooltip.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DefinitionQueryForm));
			button_ok = new Button();
			textBox_query = new TextBox();
			btnShowHelp = new Button();
			button_wizard = new Button();
			button_cancel = new Button();
			button_Open = new Button();
			button_Save = new Button();
			radioButtonSql = new RadioButton();
			radioButtonExpression = new RadioButton();
			extentControl1 = new ExtentControl();
			label3 = new Label();
			groupBox1 = new GroupBox();
			toolTip1 = new ToolTip(components);
			groupBox1.SuspendLayout();
			SuspendLayout();
			// 
			// button_ok
			// 
			resources.ApplyResources(button_ok, "button_ok");
			button_ok.Name = "button_ok";
			button_ok.UseVisualStyleBackColor = true;
			button_ok.Click += button_ok_Click;
			// 
			// textBox_query
			// 
			resources.ApplyResources(textBox_query, "textBox_query");
			textBox_query.Name = "textBox_query";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(btnShowHelp, "btnShowHelp");
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_wizard
			// 
			resources.ApplyResources(button_wizard, "button_wizard");
			button_wizard.Name = "button_wizard";
			button_wizard.UseVisualStyleBackColor = true;
			button_wizard.Click += button_wizard_Click;
			// 
			// button_cancel
			// 
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// button_Open
			// 
			resources.ApplyResources(button_Open, "button_Open");
			button_Open.Image = ResLibViewerImages.Folder;
			button_Open.Name = "button_Open";
			toolTip1.SetToolTip(button_Open, resources.GetString("button_Open.ToolTip"));
			button_Open.UseVisualStyleBackColor = true;
			button_Open.Click += button_Open_Click;
			// 
			// button_Save
			// 
			resources.ApplyResources(button_Save, "button_Save");
			button_Save.Image = ResLibViewerImages.Save;
			button_Save.Name = "button_Save";
			toolTip1.SetToolTip(button_Save, resources.GetString("button_Save.ToolTip"));
			button_Save.UseVisualStyleBackColor = true;
			button_Save.Click += button_Save_Click;
			// 
			// radioButtonSql
			// 
			radioButtonSql.Checked = true;
			resources.ApplyResources(radioButtonSql, "radioButtonSql");
			radioButtonSql.Name = "radioButtonSql";
			radioButtonSql.TabStop = true;
			radioButtonSql.UseVisualStyleBackColor = true;
			// 
			// radioButtonExpression
			// 
			resources.ApplyResources(radioButtonExpression, "radioButtonExpression");
			radioButtonExpression.Name = "radioButtonExpression";
			radioButtonExpression.UseVisualStyleBackColor = true;
			// 
			// extentControl1
			// 
			extentControl1.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(extentControl1, "extentControl1");
			extentControl1.Name = "extentControl1";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(radioButtonExpression);
			groupBox1.Controls.Add(radioButtonSql);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// DefinitionQueryForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(groupBox1);
			Controls.Add(label3);
			Controls.Add(extentControl1);
			Controls.Add(button_Open);
			Controls.Add(button_Save);
			Controls.Add(button_cancel);
			Controls.Add(button_wizard);
			Controls.Add(btnShowHelp);
			Controls.Add(textBox_query);
			Controls.Add(button_ok);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DefinitionQueryForm";
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
