/*
 * Describes one column whose hidden, read-only and not-null states each depend on an expression
 * string evaluated against a feature row. The strings are read from and written to XML attributes,
 * and an IExpressionCreator builds expressions from them, which are cached together with the
 * creator that built them. IsHidden, IsReadOnly and IsNotNull share that cache. A call with a
 * different creator discards all three cached expressions, then builds only the one it needs. Any
 * evaluation that throws, or that yields something other than a bool, counts as false.
 */
using System.Xml;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.ColumnInfos
{
	public class ConditionalHiddenReadonlyNotNullColumnInfo : ColumnInfo
	{
		/// <summary>
		/// Compiled forms of the three condition strings. Each stays null until built and is only
		/// valid for cachedExpressionCreator.
		/// </summary>
		private FeatureExpression<FeatureRow> hiddenConditionExpression;
		private FeatureExpression<FeatureRow> readonlyConditionExpression;
		private FeatureExpression<FeatureRow> notNullConditionExpression;
		/// <summary>
		/// The creator the cached expressions came from. It is compared by reference to decide
		/// whether they must be rebuilt.
		/// </summary>
		private IExpressionCreator cachedExpressionCreator;

		/// <summary>
		/// Raw expression text as imported. Null or whitespace means the state never applies, which
		/// the Has... properties report.
		/// </summary>
		public readonly string HiddenCondition;
		public readonly string ReadOnlyCondition;
		public readonly string NotNullCondition;

		public ConditionalHiddenReadonlyNotNullColumnInfo(string column, string hiddenConditionExpressionString,
			string readonlyConditionExpressionString, string notNullConditionExpressionString, bool fromSource)
			: base(column, fromSource)
		{
			this.HiddenCondition = hiddenConditionExpressionString;
			this.ReadOnlyCondition = readonlyConditionExpressionString;
			this.NotNullCondition = notNullConditionExpressionString;
		}

		/// <summary>
		/// ColumnName and all three condition attributes are read with importAttribute, and the
		/// result is marked as not from source.
		/// </summary>
		public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string column = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
			string hiddenConditionExpressionString = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "HiddenCondition", ref hiddenConditionExpressionString, errorLogger);
			string readonlyConditionExpressinString = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "ReadonlyCondition", ref readonlyConditionExpressinString, errorLogger);
			string notNullConditionExpressionString = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "NotNullCondition", ref notNullConditionExpressionString, errorLogger);

			return new ConditionalHiddenReadonlyNotNullColumnInfo(column, hiddenConditionExpressionString,
				readonlyConditionExpressinString, notNullConditionExpressionString, false);
		}

		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
		{
			// The base writes the shared column data first. The three conditions are then exported
			// unconditionally, unlike the lookup variant, which skips blank ones.
			base.ExportToXml(exportSettings, xmlNode);
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "HiddenCondition", this.HiddenCondition);
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ReadonlyCondition", this.ReadOnlyCondition);
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNullCondition", this.NotNullCondition);
		}

		/// <summary>
		/// Unlike IsHidden and its siblings, this builds every expression eagerly, including for
		/// blank strings. It leaves the cache alone when the creator is unchanged.
		/// </summary>
		public void TestExpression(IExpressionCreator expressionCreator)
		{
			if (this.cachedExpressionCreator != expressionCreator)
			{
				this.hiddenConditionExpression = expressionCreator.CreateExpression(this.HiddenCondition);
				this.readonlyConditionExpression = expressionCreator.CreateExpression(this.ReadOnlyCondition);
				this.notNullConditionExpression = expressionCreator.CreateExpression(this.NotNullCondition);
				this.cachedExpressionCreator = expressionCreator;
			}
		}

		public bool HasHiddenCondition
		{
			get { return !string.IsNullOrWhiteSpace(this.HiddenCondition); }
		}

		public bool HasReadonlyCondition
		{
			get { return !string.IsNullOrWhiteSpace(this.ReadOnlyCondition); }
		}

		public bool HasNotNullCondition
		{
			get { return !string.IsNullOrWhiteSpace(this.NotNullCondition); }
		}

		/// <summary>
		/// Returns false without touching the cache when either argument is null. Otherwise it
		/// syncs the cache to the creator, builds the hidden expression on first use, and evaluates
		/// it. IsReadOnly and IsNotNull follow the same steps for their own expression.
		/// </summary>
		public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			if (feature == null || expressionCreator == null)
			{
				return false;
			}

			// Switching creators clears all three cached expressions, not just this one, so the
			// sibling methods rebuild theirs on their next call instead of using ones from the old
			// creator.
			if (this.cachedExpressionCreator != expressionCreator)
			{
				this.hiddenConditionExpression = null;
				this.readonlyConditionExpression = null;
				this.notNullConditionExpression = null;
			}
			this.cachedExpressionCreator = expressionCreator;

			// With a blank condition the expression stays null, so the null-conditional below
			// yields null and the method returns false.
			if (this.hiddenConditionExpression == null && this.HasHiddenCondition)
			{
				this.hiddenConditionExpression = this.cachedExpressionCreator.CreateExpression(this.HiddenCondition);
			}

			// Only evaluation is guarded. A throwing expression or a non-bool result, such as null
			// or a number, gives false.
			try
			{
				if (this.hiddenConditionExpression?.GetValue(feature) is bool isHidden)
				{
					return isHidden;
				}
			}
			catch
			{
			}

			return false;
		}

		public bool IsReadOnly(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			if (feature == null || expressionCreator == null)
			{
				return false;
			}

			if (this.cachedExpressionCreator != expressionCreator)
			{
				this.hiddenConditionExpression = null;
				this.readonlyConditionExpression = null;
				this.notNullConditionExpression = null;
			}
			this.cachedExpressionCreator = expressionCreator;

			if (this.readonlyConditionExpression == null && this.HasReadonlyCondition)
			{
				this.readonlyConditionExpression = this.cachedExpressionCreator.CreateExpression(this.ReadOnlyCondition);
			}

			try
			{
				if (this.readonlyConditionExpression?.GetValue(feature) is bool isReadOnly)
				{
					return isReadOnly;
				}
			}
			catch
			{
			}

			return false;
		}

		public bool IsNotNull(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			if (feature == null || expressionCreator == null)
			{
				return false;
			}

			if (this.cachedExpressionCreator != expressionCreator)
			{
				this.hiddenConditionExpression = null;
				this.readonlyConditionExpression = null;
				this.notNullConditionExpression = null;
			}
			this.cachedExpressionCreator = expressionCreator;

			if (this.notNullConditionExpression == null && this.HasNotNullCondition)
			{
				this.notNullConditionExpression = this.cachedExpressionCreator.CreateExpression(this.NotNullCondition);
			}

			try
			{
				if (this.notNullConditionExpression?.GetValue(feature) is bool isNotNull)
				{
					return isNotNull;
				}
			}
			catch
			{
			}

			return false;
		}

		public override bool HasNotNullCheck
		{
			get { return this.HasNotNullCondition; }
		}

		/// <summary>
		/// A not-null violation counts only when the base check reports one and the not-null
		/// condition evaluates to true for this row. With a blank condition IsNotNull is false, so
		/// no row is reported.
		/// </summary>
		public override bool ViolatesNotNull(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			return base.ViolatesNotNull(feature, expressionCreator) && this.IsNotNull(feature, expressionCreator);
		}
		
		/// <summary>
		/// Feature validation is offered only when a not-null condition exists, matching
		/// HasNotNullCheck.
		/// </summary>
		public override bool CanValidateFeatures
		{
			get { return this.HasNotNullCondition; }
		}
	}
}
