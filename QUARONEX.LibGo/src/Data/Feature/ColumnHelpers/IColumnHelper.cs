/*
 * Contract shared by column helpers: disposable and XML-exportable, with a lock flag, a settings
 * test, a reload and an optional per-row validity check.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature.ColumnHelpers {

	public interface IColumnHelper : IDisposable, IXmlExportable {
		bool Locked {
			get;
		}

		bool CanValidateFeatures {
			get;
		}

		bool IsFeatureValid(FeatureRow featureRow, IExpressionCreator expressionCreator);

		void TestSettings(IExpressionCreator expressionCreator);

		void Reload();
	}

}
