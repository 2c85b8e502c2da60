/*
 * Edits a string expression for a feature layer and prompts again until the layer accepts the
 * text. The layer comes from the property's item or, failing that, from a FeatureLayerAttribute.
 * EditValue stores the descriptor and instance so that SetValue can write an expression back
 * later. SetValue therefore needs EditValue to have run first.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class ExpressionTypeEditor : UITypeEditor
	{
		protected PropertyDescriptor spec;
		protected object instance;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Read-only properties get no edit button.
			return context?.PropertyDescriptor?.IsReadOnly != true ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			spec = context.PropertyDescriptor;
			instance = context.Instance;

			if (context.PropertyDescriptor is PropSpecDescriptor d)
			{
				var item = d.PropItem as BaseFeatureLayer;

				if (item == null)
				{
					if (context.PropertyDescriptor.Attributes[typeof(FeatureLayerAttribute)] is FeatureLayerAttribute a)
						item = a.Layer;
				}

				if (item != null)
				{
					bool firstTry = true;
					bool done;

					do
					{
						done = true;

						// This starts from the previous expression, so after a rejected attempt
						// the user sees the rejected text again.
						var expression = GenericFieldCalculatorExpressionHelper.GetUserExpression(value as string, item, firstTry);

						// Blank or whitespace input is not checked and ends the loop, so it is
						// stored as it is.
						if (!string.IsNullOrWhiteSpace(expression))
						{
							try
							{
								((IExpressionCreator)item).CreateExpression(expression);
							}
							catch (Exception ex)
							{
								// A rejected expression is logged and the user is prompted again.
								done = false;
								GlobalLog.LogError(ex);
							}
						}

						value = expression;
					} while (!done);
				}
			}

			return value;
		}

		public void SetValue(string expression)
		{
			// This throws NullReferenceException if EditValue has not yet set spec.
			spec.SetValue(instance, expression);
		}
	}
}
