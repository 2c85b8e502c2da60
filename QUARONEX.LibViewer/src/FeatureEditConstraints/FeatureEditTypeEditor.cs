/*
 * Lets a property grid edit a feature edit constraint in a modal FeatureEditConstraintsForm, bound
 * to the layer named by the property's FeatureLayerAttribute.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.UITypeEditors;

namespace QUARONEX.LibViewer.FeatureEditConstraints;

public class FeatureEditTypeEditor : UITypeEditor
{
	protected BaseFeatureEditConstraint featureEdit;

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		bool? isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
		// A missing context or descriptor gives null, which counts as not read-only, so the editor
		// stays Modal.
		if (!isReadOnly.GetValueOrDefault())
		{
			return UITypeEditorEditStyle.Modal;
		}
		return UITypeEditorEditStyle.None;
	}

	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		featureEdit = value as BaseFeatureEditConstraint;
		FeatureLayerAttribute featureLayerAttribute = context.PropertyDescriptor.Attributes[typeof(FeatureLayerAttribute)] as FeatureLayerAttribute;
		if (featureLayerAttribute != null)
		{
			FeatureEditConstraintsForm featureEditConstraintsForm = new FeatureEditConstraintsForm(featureEdit, featureLayerAttribute.Layer);
			if (featureEditConstraintsForm.ShowDialogEx() == DialogResult.OK)
			{
				featureEdit = featureEditConstraintsForm.FeatureEdit;
			}
		}
		// With no FeatureLayerAttribute, or if the dialog is not confirmed with OK, the incoming
		// value is returned. A value that is not a BaseFeatureEditConstraint comes back as null.
		return featureEdit;
	}
}
