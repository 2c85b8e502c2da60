/*
 * Describes a lookup column whose allowed entries, along with its hidden, read-only and not-null
 * states, depend on expressions evaluated against a feature row. Each lookup entry may carry its
 * own condition. Those conditions are compiled per creator into conditionExpressions, keyed like
 * LookUpDictionary, and GetEntries filters the entries by them. The three column-level conditions
 * go to a nested ConditionalHiddenReadonlyNotNullColumnInfo, which evaluates and caches them.
 * IsFeatureValid combines both: a non-null value must be among the entries allowed for that row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.ColumnInfos
{
	public class ConditionalLookUpColumnInfo : LookUpColumnInfo
	{
		/// <summary>
		/// Holds one item per LookUpDictionary key, where a null value means that entry has no
		/// condition. The map as a whole is null until built.
		/// </summary>
		private Dictionary<object, FeatureExpression<FeatureRow>> conditionExpressions;
		public readonly string HiddenCondition;
		public readonly string NotNullCondition;
		public readonly string ReadOnlyCondition;
		/// <summary>
		/// Created only when at least one of the three conditions is non-blank; otherwise it is
		/// null.
		/// </summary>
		public readonly ConditionalHiddenReadonlyNotNullColumnInfo ConditionalHiddenReadonlyNotNullColumnInfo;
		private IExpressionCreator cachedExpressionCreator;

		/// <summary>
		/// The base gets false for its not-null flag, so not-null behaviour here comes only from
		/// NotNullCondition.
		/// </summary>
		public ConditionalLookUpColumnInfo(string column,
			Dictionary<object, LookUpEntry> lookUpDictionary,
			bool useDisplayNames, 
			string hiddenCondition, string readOnlyCondition, string notNullCondition,
			bool fromSource)
			: base(column, lookUpDictionary, useDisplayNames, false, fromSource)
		{
			this.HiddenCondition = hiddenCondition;
			this.ReadOnlyCondition = readOnlyCondition;
			this.NotNullCondition = notNullCondition;

			if (!string.IsNullOrWhiteSpace(this.HiddenCondition)
				|| !string.IsNullOrWhiteSpace(this.ReadOnlyCondition)
				|| !string.IsNullOrWhiteSpace(this.NotNullCondition))
			{
				this.ConditionalHiddenReadonlyNotNullColumnInfo = new ConditionalHiddenReadonlyNotNullColumnInfo(
					column, this.HiddenCondition, this.ReadOnlyCondition, this.NotNullCondition, fromSource);
			}
		}

		public bool HasHiddenCondition
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.HiddenCondition);
			}
		}

		public bool HasReadonlyCondition
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.ReadOnlyCondition);
			}
		}

		public bool HasNotNullCondition
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.NotNullCondition);
			}
		}

		/// <summary>
		/// Rebuilds the whole map from scratch, adding every key of LookUpDictionary so that the
		/// indexer in MeetsCondition finds each one. Blank conditions get null instead of an
		/// expression.
		/// </summary>
		private void createExpressions(IExpressionCreator expressionCreator)
		{
			this.conditionExpressions = new Dictionary<object, FeatureExpression<FeatureRow>>();
			foreach (KeyValuePair<object, LookUpEntry> kvp in this.LookUpDictionary)
			{
				FeatureExpression<FeatureRow> featureExpression = null;
				if (!string.IsNullOrWhiteSpace(kvp.Value.Condition))
				{
					featureExpression = expressionCreator.CreateExpression(kvp.Value.Condition);
				}
				this.conditionExpressions.Add(kvp.Key, featureExpression);
			}
			this.cachedExpressionCreator = expressionCreator;
		}

		/// <summary>
		/// Builds the nested column's expressions and, if not yet built, the entry conditions.
		/// Unlike GetEntries, it keeps an existing map even when a different creator is passed.
		/// </summary>
		public void TestExpression(IExpressionCreator expressionCreator)
		{
			this.ConditionalHiddenReadonlyNotNullColumnInfo?.TestExpression(expressionCreator);

			if (this.conditionExpressions == null)
			{
				this.createExpressions(expressionCreator);
			}
		}

		/// <summary>
		/// With a null row or creator, the unfiltered LookUpDictionary itself is returned, not a
		/// copy. Otherwise a new dictionary holds only the entries whose condition passes. For
		/// example, entry 1 with no condition and entry 2 whose condition is false for this row
		/// give a result with just key 1.
		/// </summary>
		public Dictionary<object, LookUpEntry> GetEntries(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			if (feature == null
				|| expressionCreator == null)
			{
				return this.LookUpDictionary;
			}

			// A different creator invalidates the compiled entry conditions, which are then
			// rebuilt below.
			if (this.cachedExpressionCreator != expressionCreator)
			{
				this.conditionExpressions = null;
			}
			this.cachedExpressionCreator = expressionCreator;

			if (this.conditionExpressions == null)
			{
				this.createExpressions(expressionCreator);
			}

			Dictionary<object, LookUpEntry> vr = this.LookUpDictionary
				.Where(p => this.MeetsCondition(p.Key, feature))
				.ToDictionary(e => e.Key, f => f.Value);

			return vr;
		}

		/// <summary>
		/// An entry with no condition is kept. A non-bool result drops it, but an expression that
		/// throws keeps it, the opposite of the column-level conditions, which treat a throw as
		/// false.
		/// </summary>
		private bool MeetsCondition(object lookUpEntryKey, FeatureRow feature)
		{
			FeatureExpression<FeatureRow> featureExpr = this.conditionExpressions[lookUpEntryKey];
			if (featureExpr == null)
			{
				return true;
			}

			try
			{
				if (featureExpr.GetValue(feature) is bool boolean)
				{
					return boolean;
				}

				return false;
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// HasHiddenCondition being true implies the constructor created the nested column, so the
		/// short-circuit keeps the call from reaching a null reference. The same holds for the two
		/// methods below.
		/// </summary>
		public bool IsHidden(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			return this.HasHiddenCondition
				&& this.ConditionalHiddenReadonlyNotNullColumnInfo.IsHidden(feature, expressionCreator);
		}

		public bool IsReadOnly(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			return this.HasReadonlyCondition
				&& this.ConditionalHiddenReadonlyNotNullColumnInfo.IsReadOnly(feature, expressionCreator);
		}

		public bool IsNotNull(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			return this.HasNotNullCondition
				&& this.ConditionalHiddenReadonlyNotNullColumnInfo.IsNotNull(feature, expressionCreator);
		}

		/// <summary>
		/// Entries whose value TryGetObjectFromXml cannot read are skipped, and a repeated value
		/// makes Dictionary.Add throw. Each entry's DisplayName is required and its Condition is
		/// optional. The column-level conditions and UseDisplayNames are optional too, with
		/// UseDisplayNames starting as true.
		/// </summary>
		public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string column = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);

			Dictionary<object, LookUpEntry> lookUpDictionary = new Dictionary<object, LookUpEntry>();
			foreach (XmlNode entryNode in xmlNode.SelectNodes("LookUpEntry"))
			{
				object value = null;
				if (XmlHelper.TryGetObjectFromXml(importSettings, entryNode, ref value, errorLogger))
				{
					string displayName = null;
					XmlHelper.importAttribute(importSettings, entryNode, "DisplayName", ref displayName, errorLogger);
					string condition = null;
					XmlHelper.importOptionalAttribute(importSettings, entryNode, "Condition", ref condition, errorLogger);
					lookUpDictionary.Add(value, new LookUpEntry(value, displayName, condition));
				}
			}

			bool useDisplayNames = true;
			XmlHelper.importOptionalAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames, errorLogger);

			string hiddenCondition = null;
			XmlHelper.importOptionalAttribute(importSettings, xmlNode, "HiddenCondition", ref hiddenCondition, errorLogger);
			string notNullCondition = null;
			XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNullCondition", ref notNullCondition, errorLogger);
			string readOnlyCondition = null;
			XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ReadOnlyCondition", ref readOnlyCondition, errorLogger);

			return new ConditionalLookUpColumnInfo(column, lookUpDictionary, useDisplayNames, hiddenCondition, readOnlyCondition, notNullCondition, false);
		}

		/// <summary>
		/// Blank conditions are left out; the rest are written under the same attribute names
		/// ImportFromXml reads.
		/// </summary>
		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
		{
			base.ExportToXml(exportSettings, xmlNode);
			if (!string.IsNullOrWhiteSpace(this.HiddenCondition))
			{
				XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "HiddenCondition", this.HiddenCondition);
			}
			if (!string.IsNullOrWhiteSpace(this.NotNullCondition))
			{
				XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNullCondition", this.NotNullCondition);
			}
			if (!string.IsNullOrWhiteSpace(this.ReadOnlyCondition))
			{
				XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ReadOnlyCondition", this.ReadOnlyCondition);
			}
		}

		public override bool HasNotNullCheck
		{
			get { return this.HasNotNullCondition; }
		}

		/// <summary>
		/// Same rule as the nested class: a base violation counts only when the not-null condition
		/// is true for the row.
		/// </summary>
		public override bool ViolatesNotNull(FeatureRow feature, IExpressionCreator expressionCreator)
		{
			return base.ViolatesNotNull(feature, expressionCreator) && this.IsNotNull(feature, expressionCreator);
		}
		
		/// <summary>
		/// Always true, because entry conditions alone can make a stored value invalid, even with
		/// no not-null condition.
		/// </summary>
		public override bool CanValidateFeatures
		{
			get { return true; }
		}

		/// <summary>
		/// A row is valid when the base check passes and either the column is null or its value is
		/// a key among the entries allowed for this row. For example, a value whose entry condition
		/// is false for the row fails.
		/// </summary>
		public override bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator)
		{
			return base.IsFeatureValid(featureRow, expressionCreator)
				&& (featureRow.IsNull(this.Column)
					|| this.GetEntries(featureRow, expressionCreator).ContainsKey(featureRow[this.Column]));
		}
	}
}
