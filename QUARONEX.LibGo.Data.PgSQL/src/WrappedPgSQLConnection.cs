/*
 * Adapts a PostgreSQL/PostGIS database to the wrapped connection base class. The constructor
 * strips a "PostgreSQL:" prefix and three subtype-domain options from the connection string and
 * keeps those options in AdditionalOptions. It then opens a connection with the rest, and
 * GetConnectionInfo rebuilds the combined string. Table names are listed, quoted and split into
 * schema and table by FixName and GetSchemaAndTableName, while catalog queries read geometry
 * metadata, column defaults and foreign key targets. GetDataAdapter builds adapters whose
 * generated commands are adjusted for json columns, and TryCreatePrimaryKeyUpdater pairs such an
 * adapter with a PgSQLPrimaryKeyUpdater for serial keys.
 */
using System.Data;
using System.Data.Common;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.Helpers;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Npgsql;

namespace QUARONEX.LibGo.Data.PgSQL;

public class WrappedPgSQLConnection : WrappedDBConnection
{
    /// <summary>
    /// Shared by every instance, keyed by the full connection string, and only touched inside a
    /// lock on itself in GetSubTypeDomainsSchema.
    /// </summary>
    private static Dictionary<string, ISubTypeDomainsSchema> subTypeDomains = new Dictionary<string, ISubTypeDomainsSchema>();

    private readonly NpgsqlConnection connection;

    public override DbConnection Connection => connection;

    public WrappedPgSQLConnection(string connectionString)
        : base(connectionString)
    {
        // The prefix is matched case-insensitively, e.g. "postgresql:Host=h" becomes "Host=h".
        string plainConnectionString = ((!connectionString.StartsWith("PostgreSQL:", StringComparison.InvariantCultureIgnoreCase))
            ? connectionString
            : connectionString.Remove(0, "PostgreSQL:".Length));
        // Entries without '=' stay in place; recognized option entries are set to null below so
        // they are dropped before the string reaches Npgsql.
        string[] entries = plainConnectionString.Split(';', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < entries.Length; i++)
        {
            if (entries[i].ContainsNoCase("="))
            {
                // Splitting on every '=' breaks a value that itself contains '=' into several
                // parts, so the two value options rejoin every part from index 1 onward to restore
                // it.
                string[] nameAndValue = entries[i].Split('=', StringSplitOptions.None);
                string optionName = nameAndValue[0].Trim();
                if (optionName.Equals("SubTypeDomains", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The flag is stored only when the entry text contains "true" anywhere,
                    // case-insensitive; a key already present is not overwritten.
                    if (!base.AdditionalOptions.ContainsKey("SubTypeDomains") && entries[i].ContainsNoCase("true"))
                    {
                        base.AdditionalOptions.Add("SubTypeDomains", "true");
                    }

                    // Recognized entries are removed even when not stored, so a duplicate option
                    // never reaches the driver.
                    entries[i] = null;
                }
                else if (optionName.Equals("SubTypeDomainSchema", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!base.AdditionalOptions.ContainsKey("SubTypeDomainSchema"))
                    {
                        base.AdditionalOptions.Add("SubTypeDomainSchema", string.Join('=', nameAndValue.Skip(1)).Trim());
                    }

                    entries[i] = null;
                }
                else if (optionName.Equals("SubTypeFieldName", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!base.AdditionalOptions.ContainsKey("SubTypeFieldName"))
                    {
                        base.AdditionalOptions.Add("SubTypeFieldName", string.Join('=', nameAndValue.Skip(1)).Trim());
                    }

                    entries[i] = null;
                }
            }
        }

        // The string is rebuilt only when some option was removed; otherwise the text after the
        // prefix, including any empty segments, is used unchanged.
        if (entries.Any(delegate(string p)
            {
                return p == null;
            }))
        {
            plainConnectionString = string.Join(';', entries.Where(delegate(string p)
            {
                return p != null;
            }));
        }

        // The connection is opened during construction and is closed and disposed in Dispose.
        connection = DataSourceCache.GetDataSource(plainConnectionString).OpenConnection();
    }

    public override string GetConnectionInfo()
    {
        // The stored options are appended as key=value pairs and the prefix is restored, giving
        // the form the constructor parses, e.g. "PostgreSQL:Host=h;SubTypeFieldName=code".
        string connectionInfo = connection.ConnectionString;
        if (base.AdditionalOptions.Count != 0)
        {
            connectionInfo = connectionInfo + ";" + string.Join(';', base.AdditionalOptions.Select((KeyValuePair<string, string> o) => o.Key + "=" + o.Value));
        }

        return "PostgreSQL:" + connectionInfo;
    }

    /// <summary>
    /// Looks up PostGIS metadata for a table, first in geometry_columns and then in
    /// geography_columns, using the first matching row. It returns false without querying when no
    /// column type is PostgisRawGeometry or derived from it. It also returns false when neither
    /// view has a row or any step throws; out values assigned before such a failure keep their new
    /// values.
    /// </summary>
    public override bool GetGeometryInfo(string table, IEnumerable<DataColumn> columns, out SpecialColumn geometryColumnType, out string geometryColumn, out ISpatRef spatRef, out GeometryType geometryType, out bool zaware)
    {
        geometryColumnType = SpecialColumn.Geometry_Postgis;
        geometryColumn = null;
        spatRef = null;
        geometryType = GeometryType.Unknown;
        zaware = false;
        if (!columns.Any(delegate(DataColumn c)
        {
            return typeof(PostgisRawGeometry).IsAssignableFrom(c.DataType);
        }))
        {
            return false;
        }

        try
        {
            string schema = "public";
            string tableName = table;
            // Only a split position strictly inside the name divides it; otherwise the whole name
            // is the table and the schema stays public.
            int firstIndextOfNotWithin = table.GetFirstIndextOfNotWithin('.', '"');
            if (firstIndextOfNotWithin > 0 && firstIndextOfNotWithin < table.Length - 1)
            {
                schema = table.Substring(0, firstIndextOfNotWithin);
                tableName = table.Substring(firstIndextOfNotWithin + 1);
            }

            // Quotes are removed before the names are used as parameters, since the catalog views
            // hold bare names.
            schema = schema.Replace("\"", "");
            tableName = tableName.Replace("\"", "");
            using (DbCommand geometryCommand = CreateCommand("SELECT f_geometry_column, type, coord_dimension, srid FROM geometry_columns where f_table_schema = @schema and f_table_name = @table"))
            {
                geometryCommand.Parameters.Add(new NpgsqlParameter("schema", schema));
                geometryCommand.Parameters.Add(new NpgsqlParameter("table", tableName));
                using (DbDataReader geometryReader = geometryCommand.ExecuteReader())
                {
                    if (geometryReader.Read())
                    {
                        geometryColumn = geometryReader.GetString(0);
                        geometryType = PostgisGeometryConverter.GetGeometryType(geometryReader.GetString(1));
                        // Only a coordinate dimension of exactly 3 sets zaware; 2 or 4 leave it
                        // false.
                        zaware = geometryReader.GetInt32(2) == 3;
                        int srid = geometryReader.GetInt32(3);
                        // An SRID of 0 or less leaves spatRef null.
                        if (srid > 0)
                        {
                            spatRef = SpatRefHelpers.CreateFromEpsg(srid, true);
                        }

                        return true;
                    }
                }
            }

            // Reached only when geometry_columns had no row for the table; a geography column
            // fills the same out values.
            using (DbCommand geographyCommand = CreateCommand("SELECT f_geography_column, type, coord_dimension, srid FROM geography_columns where f_table_schema = @schema and f_table_name = @table"))
            {
                geographyCommand.Parameters.Add(new NpgsqlParameter("schema", schema));
                geographyCommand.Parameters.Add(new NpgsqlParameter("table", tableName));
                using (DbDataReader geographyReader = geographyCommand.ExecuteReader())
                {
                    if (geographyReader.Read())
                    {
                        geometryColumn = geographyReader.GetString(0);
                        geometryType = PostgisGeometryConverter.GetGeometryType(geographyReader.GetString(1));
                        zaware = geographyReader.GetInt32(2) == 3;
                        int srid = geographyReader.GetInt32(3);
                        if (srid > 0)
                        {
                            spatRef = SpatRefHelpers.CreateFromEpsg(srid, true);
                        }

                        return true;
                    }
                }
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// Builds an adapter for the select text and derives insert, update and delete commands
    /// separately with Npgsql's command builder. A command that cannot be derived is set to null
    /// and its error text is added to readOnlyAdapterReason, separated by "; ". The adapter is
    /// still returned even when all three fail, and the reason stays null only when all succeed.
    /// </summary>
    public override DbDataAdapter GetDataAdapter(string selectCommand, FeatureTableLoader loader, out string? readOnlyAdapterReason)
    {
        NpgsqlDataAdapter npgsqlDataAdapter = new NpgsqlDataAdapter(selectCommand, connection);
        NpgsqlCommandBuilder npgsqlCommandBuilder = new NpgsqlCommandBuilder(npgsqlDataAdapter);
        // CompareAllSearchableValues puts every searchable original value into the WHERE clause of
        // updates and deletes, and SetAllValues makes updates write every column, not only the
        // changed ones.
        npgsqlCommandBuilder.ConflictOption = ConflictOption.CompareAllSearchableValues;
        npgsqlCommandBuilder.SetAllValues = true;
        readOnlyAdapterReason = null;
        try
        {
            npgsqlDataAdapter.InsertCommand = CheckCommand(npgsqlCommandBuilder.GetInsertCommand(), loader);
        }
        catch (Exception ex)
        {
            readOnlyAdapterReason = readOnlyAdapterReason + "Could not determine InsertCommand (" + ex.Message + ")";
            npgsqlDataAdapter.InsertCommand = null;
        }

        try
        {
            npgsqlDataAdapter.UpdateCommand = CheckCommand(npgsqlCommandBuilder.GetUpdateCommand(), loader);
        }
        catch (Exception ex)
        {
            if (!string.IsNullOrEmpty(readOnlyAdapterReason))
            {
                readOnlyAdapterReason += "; ";
            }

            readOnlyAdapterReason = readOnlyAdapterReason + "Could not determine UpdateCommand (" + ex.Message + ")";
            npgsqlDataAdapter.UpdateCommand = null;
        }

        try
        {
            npgsqlDataAdapter.DeleteCommand = CheckCommand(npgsqlCommandBuilder.GetDeleteCommand(), loader);
        }
        catch (Exception ex)
        {
            if (!string.IsNullOrEmpty(readOnlyAdapterReason))
            {
                readOnlyAdapterReason += "; ";
            }

            readOnlyAdapterReason = readOnlyAdapterReason + "Could not determine DeleteCommand (" + ex.Message + ")";
            npgsqlDataAdapter.DeleteCommand = null;
        }

        return npgsqlDataAdapter;
    }

    private static NpgsqlCommand CheckCommand(NpgsqlCommand command, FeatureTableLoader loader)
    {
        if (command == null)
        {
            throw new ArgumentException("NULL");
        }

        if (loader != null)
        {
            string commandText = command.CommandText;
            foreach (NpgsqlParameter item in command.Parameters.Cast<NpgsqlParameter>())
            {
                if (item.NpgsqlDbType == NpgsqlTypes.NpgsqlDbType.Json)
                {
                    commandText = commandText.ReplaceWholeWord("(\"" + item.SourceColumn + "\" = " + item.ParameterName, $"(\"{item.SourceColumn}\"::text = {item.ParameterName}::text", StringComparison.InvariantCulture);
                }
            }

            // The clone is made only when a replacement happened, so the builder's own command
            // keeps its original text.
            if (commandText != command.CommandText)
            {
                command = command.Clone();
                command.CommandText = commandText;
            }
        }

        return command;
    }

    /// <summary>
    /// Only a table with exactly one auto-increment key column gets an updater; otherwise, or if
    /// anything throws, the result is null.
    /// </summary>
    public override WrappedDBConnection.IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable)
    {
        try
        {
            if (dataTable.PrimaryKey != null && dataTable.PrimaryKey.Length == 1 && dataTable.PrimaryKey[0].AutoIncrement)
            {
                // New local rows get temporary keys counting down from -1 (-1, -2, ...). After
                // each insert, the updater overwrites them with the sequence value, which is why
                // ReadOnly is cleared.
                dataTable.PrimaryKey[0].AutoIncrementStep = -1L;
                dataTable.PrimaryKey[0].AutoIncrementSeed = -1L;
                dataTable.PrimaryKey[0].ReadOnly = false;
                // The cast needs an NpgsqlDataAdapter such as GetDataAdapter returns; any other
                // adapter type throws, and null is returned.
                return new PgSQLPrimaryKeyUpdater(connection, (NpgsqlDataAdapter)adapter, dataTable);
            }
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// The table query must succeed, but a failure for views or for materialized views is only
    /// logged, and the names already collected are kept.
    /// </summary>
    public override string[] GetTableNames(bool includeViews)
    {
        using (ReOpenIfClosed())
        {
            List<string> tableNames = new List<string>();
            tableNames.AddRange(QueryTableNames("pg_tables", "tablename"));
            if (includeViews)
            {
                try
                {
                    tableNames.AddRange(QueryTableNames("pg_views", "viewname"));
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not get Views.");
                }

                try
                {
                    tableNames.AddRange(QueryTableNames("pg_matviews", "matviewname"));
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Could not get MatViews.");
                }
            }

            return tableNames.ToArray();
        }
    }

    /// <summary>
    /// Returns names as schema.table, without the schema for public, with each part quoted by
    /// FixName when needed; e.g. table Roads in schema gis gives gis."Roads". PostGIS catalog
    /// tables are skipped by name in every schema.
    /// </summary>
    private List<string> QueryTableNames(string queryName, string nameColName)
    {
        List<string> tableNames = new List<string>();
        string commandText =
            "SELECT schemaname, {0} FROM {1} WHERE schemaname <> 'information_schema' AND schemaname <> 'pg_catalog'";
        NpgsqlCommand npgsqlCommand = connection.CreateCommand();
        // The view and column names are fixed strings from GetTableNames and go into the text
        // because identifiers cannot be parameters.
        npgsqlCommand.CommandText = string.Format(commandText, nameColName, queryName);
        using (NpgsqlDataReader npgsqlDataReader =
               npgsqlCommand.ExecuteReader(CommandBehavior.Default))
        {
            while (npgsqlDataReader.Read())
            {
                string tableName = (string)npgsqlDataReader[1];
                if (tableName != "spatial_ref_sys" && tableName != "geography_columns" && tableName != "geometry_columns" &&
                    tableName != "raster_columns" && tableName != "raster_overviews")
                {
                    tableName = FixName(tableName);
                    string schemaName = (string)npgsqlDataReader[0];
                    string schemaPrefix = "";
                    if (schemaName != "public")
                    {
                        schemaPrefix = FixName(schemaName) + ".";
                    }

                    tableNames.Add(schemaPrefix + tableName);
                }
            }
        }

        return tableNames;
    }

    /// <summary>
    /// Copies server-side column defaults into DataColumn.DefaultValue so new rows start with them.
    /// Only a leading quoted literal, or true/false on a bool column, is understood; expressions
    /// such as nextval(...) and unquoted numbers are skipped. A failure on one column is logged and
    /// the loop moves on, while a failure before the loop is logged once.
    /// </summary>
    public override void InitializeDefaults(DataTable dataTable,
        string tableName)
    {

        try
        {
            GetSchemaAndTableName(tableName, out var schema, out var table);
            if (string.IsNullOrEmpty(schema))
            {
                schema = "public";
            }

            NpgsqlCommand npgsqlCommand = connection.CreateCommand();
            npgsqlCommand.CommandText =
                "SELECT column_name, column_default FROM information_schema.columns WHERE (table_schema, table_name) = (@schema, @table) AND column_default IS NOT null;";
            // Quotes are trimmed only at the ends, since information_schema holds bare names.
            npgsqlCommand.Parameters.AddWithValue("schema", schema.Trim('"'));
            npgsqlCommand.Parameters.AddWithValue("table", table.Trim('"'));
            using (NpgsqlDataReader npgsqlDataReader = npgsqlCommand.ExecuteReader(CommandBehavior.Default))
            {
                while (npgsqlDataReader.Read())
                {
                    try
                    {
                        string columnName = (string)npgsqlDataReader[0];
                        DataColumn dataColumn = dataTable.Columns[columnName];
                        if (dataColumn != null)
                        {
                            string columnDefault = (string)npgsqlDataReader[1];
                            // Example: 'it''s'::text loses its first quote and has its doubled
                            // quote masked, giving it[EscapedSingleQuote]s'::text. The next quote
                            // then ends the literal, and unmasking gives it's.
                            if (columnDefault.StartsWith('\''))
                            {
                                columnDefault = columnDefault.Substring(1).Replace("''", "[EscapedSingleQuote]");
                                int quoteIndex = columnDefault.IndexOf('\'', 0);
                                // An empty literal (quoteIndex == 0) sets no default.
                                if (quoteIndex > 0)
                                {
                                    // Convert.ChangeType throws for text the column type cannot
                                    // parse, and the inner catch logs it for that column only.
                                    dataColumn.DefaultValue = Convert.ChangeType(columnDefault.Substring(0, quoteIndex).Replace("[EscapedSingleQuote]", "'"), dataColumn.DataType);
                                }
                            }
                            else if (dataColumn.DataType == typeof(bool))
                            {
                                if ("true".Equals(columnDefault, StringComparison.OrdinalIgnoreCase))
                                {
                                    dataColumn.DefaultValue = true;
                                }
                                else if ("false".Equals(columnDefault, StringComparison.OrdinalIgnoreCase))
                                {
                                    dataColumn.DefaultValue = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex, $"Problem initializing default for {npgsqlDataReader[0]} of {tableName}");
                    }
                }
            }
        } catch (Exception ex)
        {
            GlobalLog.LogWarning(ex, "Problem initializing defaults of " + tableName);
        }
    }

    /// <summary>
    /// Splits a possibly quoted schema.table name into parts in FixName form, with schema null when
    /// none is found. Without quotes, the first dot splits, so Gis.Roads gives "Gis" and "Roads".
    /// With quotes, the text is split on '"': two parts give schema and table with dots trimmed, as
    /// gis."Roads" gives gis and "Roads". Three parts with "." in the middle give schema and table,
    /// as "a"."b" gives a and b, and any other shape returns the whole input as the table.
    /// </summary>
    public void GetSchemaAndTableName(string tableName, out string schema, out string table)
    {
        schema = null;
        string[] nameParts;
        if (!tableName.Contains('"'))
        {
            int dotIndex = tableName.IndexOf('.');
            if (dotIndex > 0 && dotIndex < tableName.Length - 1)
            {
                schema = FixName(tableName.Substring(0, dotIndex));
                table = FixName(tableName.Substring(dotIndex + 1));
            }
            else
            {
                table = FixName(tableName);
            }

            return;
        }

        nameParts = tableName.Split('"', StringSplitOptions.RemoveEmptyEntries);
        switch (nameParts.Length)
        {
            case 1:
                table = tableName;
                break;
            case 2:
                schema = FixName((from o in nameParts
                    select o.Trim('.')).FirstOrDefault());
                table = FixName((from o in nameParts
                    select o.Trim('.')).LastOrDefault());
                break;
            default:
                if (nameParts[1] == ".")
                {
                    schema = FixName(nameParts[0]);
                    table = FixName(nameParts[2]);
                }
                else
                {
                    table = tableName;
                }

                break;
        }
    }

    /// <summary>
    /// An unquoted name is split at its first dot and each part is passed through FixName, e.g.
    /// Gis.roads gives SELECT * FROM "Gis".roads; a name containing any quote is used as written.
    /// </summary>
    public override string GetTableQuery(string tableName)
    {
        string schemaPrefix = "";
        if (!tableName.Contains('"'))
        {
            int dotIndex = tableName.IndexOf('.');
            if (dotIndex > 0 && dotIndex < tableName.Length - 1)
            {
                schemaPrefix = FixName(tableName.Substring(0, dotIndex)) + ".";
                tableName = tableName.Substring(dotIndex + 1);
            }

            tableName = FixName(tableName);
        }

        return "SELECT * FROM " + schemaPrefix + tableName;
    }

    private static string FixName(string name)
    {
        if (NameNeedsQuotes(name))
        {
            name = "\"" + name + "\"";
        }

        return name;
    }

    /// <summary>
    /// Quotes are needed for a dot, any character that lowercasing changes, or a leading digit,
    /// because PostgreSQL folds unquoted identifiers to lowercase. Empty names and names already
    /// containing a quote are returned as they are.
    /// </summary>
    private static bool NameNeedsQuotes(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        if (name.Contains('"'))
        {
            return false;
        }

        if (name.Contains('.') || name.ToLower() != name || char.IsDigit(name[0]))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the cached schema for this connection string or builds one. The SubTypeDomains
    /// option selects VehaSubTypeDomainsSchema on f_code; SubTypeDomainSchema, if present, replaces
    /// that with SubTypeDomainsSchema on SubTypeFieldName, or on fcsubtype when that option is
    /// absent. A null result is not cached, so the next call tries again, and building inside the
    /// lock keeps concurrent callers from building twice.
    /// </summary>
    public override ISubTypeDomainsSchema GetSubTypeDomainsSchema()
    {
        lock (subTypeDomains)
        {
            if (subTypeDomains.TryGetValue(connectionString, out var value))
            {
                return value;
            }

            ISubTypeDomainsSchema subTypeDomainsSchema = null;
            if (base.AdditionalOptions.ContainsKey("SubTypeDomains"))
            {
                subTypeDomainsSchema = VehaSubTypeDomainsSchema.Create("f_code", this);
            }

            if (base.AdditionalOptions.TryGetValue("SubTypeDomainSchema", out var domainSchema))
            {
                string code_PropertyName = "fcsubtype";
                if (base.AdditionalOptions.TryGetValue("SubTypeFieldName", out var fieldName))
                {
                    code_PropertyName = fieldName;
                }

                subTypeDomainsSchema = SubTypeDomainsSchema.Create(domainSchema, code_PropertyName, this);
            }

            if (subTypeDomainsSchema != null)
            {
                subTypeDomains.Add(connectionString, subTypeDomainsSchema);
            }

            return subTypeDomainsSchema;
        }
    }

    /// <summary>
    /// Adds this table's foreign keys from information_schema to the base result. Only referenced
    /// tables that have a primary key, differ from the table itself and start with LUT_ or SYS_ in
    /// any case are kept. A match overrides the base entry for that column with schema.table, e.g.
    /// public.LUT_Colors.
    /// </summary>
    public override Dictionary<DataColumn, string> GetForeignKeyReferenceTableNames(string table,
        DataColumnCollection columns)
    {
        Dictionary<DataColumn, string> referenceTableNames = base.GetForeignKeyReferenceTableNames(table, columns);
        using (ReOpenIfClosed())
        {
            NpgsqlCommand npgsqlCommand = connection.CreateCommand();
            string schema = "public";
            string tableName = table;
            // The name is split and unquoted the same way as in GetGeometryInfo.
            int firstIndextOfNotWithin = table.GetFirstIndextOfNotWithin('.', '"');
            if (firstIndextOfNotWithin > 0 && firstIndextOfNotWithin < table.Length - 1)
            {
                schema = table.Substring(0, firstIndextOfNotWithin);
                tableName = table.Substring(firstIndextOfNotWithin + 1);
            }

            schema = schema.Replace("\"", "");
            tableName = tableName.Replace("\"", "");
            npgsqlCommand.CommandText = "\r\nSELECT pk.table_name,\r\n       pk.table_schema,\r\n       cu.column_name\r\nFROM information_schema.referential_constraints rc\r\n    INNER JOIN information_schema.table_constraints fk ON rc.constraint_name = fk.constraint_name\r\n        AND rc.constraint_schema = fk.constraint_schema\r\n    INNER JOIN information_schema.table_constraints pk ON rc.unique_constraint_name = pk.constraint_name\r\n        AND rc.unique_constraint_schema = pk.constraint_schema\r\n    INNER JOIN information_schema.key_column_usage cu ON rc.constraint_name = cu.constraint_name\r\n        AND rc.constraint_schema = cu.constraint_schema\r\nWHERE EXISTS\r\n        (SELECT 1\r\n         FROM\r\n             (SELECT i1.table_name,\r\n                     i1.table_schema,\r\n                     i2.column_name\r\n              FROM information_schema.table_constraints i1\r\n              INNER JOIN information_schema.key_column_usage i2 ON i1.constraint_name = i2.constraint_name\r\n              AND i1.constraint_schema = i2.constraint_schema\r\n              WHERE i1.constraint_type = 'PRIMARY KEY') as pt\r\n         WHERE pt.table_name = pk.table_name\r\n             AND pt.table_schema = pk.table_schema)\r\n    AND fk.table_name = @table\r\n    AND fk.table_schema = @schema";
            npgsqlCommand.Parameters.AddWithValue("table", tableName);
            npgsqlCommand.Parameters.AddWithValue("schema", schema);
            using (NpgsqlDataReader npgsqlDataReader = npgsqlCommand.ExecuteReader(CommandBehavior.Default))
            {
                while (npgsqlDataReader.Read())
                {
                    string referencedTable = (string)npgsqlDataReader[0];
                    if (referencedTable != null && !referencedTable.Equals(tableName, StringComparison.InvariantCultureIgnoreCase) && (referencedTable.StartsWith("LUT_", StringComparison.InvariantCultureIgnoreCase) || referencedTable.StartsWith("SYS_", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        string referencedSchema = (string)npgsqlDataReader[1];
                        string columnName = (string)npgsqlDataReader[2];
                        DataColumn key = columns[columnName];
                        if (referenceTableNames.ContainsKey(key))
                        {
                            referenceTableNames[key] = referencedSchema + "." + referencedTable;
                        }
                        else
                        {
                            referenceTableNames.Add(key, referencedSchema + "." + referencedTable);
                        }
                    }
                }

                return referenceTableNames;
            }
        }
    }

    /// <summary>
    /// Closes the connection through the base class, then disposes the Npgsql connection; nothing
    /// is released when disposing is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            CloseConnection();
            connection.Dispose();
        }
    }
}
