/*
 * Lists the tables behind one connection by index or by name and, where SupportsQuery is true,
 * describes the result of a named query as a table.
 */
namespace QUARONEX.LibGo.Data.Feature {

	public interface IFeatureTableInfoSource {
		string Connection {
			get;
		}

		int TableCount {
			get;
		}

		string GetTableName(int idx);

		string[] GetTableNames();

		FeatureTableInfo GetTableInfo(int idx);

		FeatureTableInfo GetTableInfoByName(string tableName);

		bool SupportsQuery {
			get;
		}

		FeatureTableInfo GetQueryTableInfo(string name, string query);
	}

}
