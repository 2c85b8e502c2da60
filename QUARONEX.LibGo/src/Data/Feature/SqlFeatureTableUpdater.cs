/*
 * Keeps a FeatureTable in step with a database through a DbDataAdapter on a WrappedDBConnection.
 * ReloadData fills the table, decides from the adapter's commands and the column rules whether the
 * table is read-only, creates a primary-key updater when it is editable, restores geometries and
 * attaches subtype schema or lookup-table edit helpers. StartEditing and StopEditing bracket an
 * edit session. Saving sends changed rows one at a time, inside a transaction when one can be
 * opened, and reports concurrency failures together; reverting rejects the changes and rebuilds
 * the affected geometries. Columns can't be added or removed, and Dispose releases the key updater
 * and the adapter.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace QUARONEX.LibGo.Data.Feature
{
    public sealed class SqlFeatureTableUpdater<TType> : IFeatureTableUpdater, IDisposable
        where TType : FeatureTable
    {
        /// <summary>
        /// Stores the collaborators only: IsReadOnly stays false and no primary-key updater exists
        /// until ReloadData runs. When the adapter lacks a command, readOnlyAdapterReason becomes
        /// the read-only reason.
        /// </summary>
        public SqlFeatureTableUpdater(TType dataTable, DbDataAdapter adapter,
            WrappedDBConnection connection, string readOnlyAdapterReason)
        {
            this.dataTable = dataTable; this.adapter = adapter;
            this.connection = connection;
            this.readOnlyAdapterReason = readOnlyAdapterReason;
        }
        private readonly TType dataTable;
        private readonly DbDataAdapter adapter;
        private readonly WrappedDBConnection connection;
        private readonly string? readOnlyAdapterReason;
        /// <summary>
        /// Created by ReloadData only for an editable table and replaced on each reload;
        /// StopEditing passes it the save transaction.
        /// </summary>
        private WrappedDBConnection.IPrimaryKeyUpdater? primaryKeyUpdater;

        public bool IsReadOnly { get; private set; }

        public bool OnlyEditableAfterCreate => false;

        public string? IsReadOnlyReason { get; private set; }

        public bool GeometryWasConverted => false;

        public bool Editing { get; private set; }
        /// <summary>
        /// Refuses to start when the table is read-only or a session is already open; it only sets
        /// the flag, and StopEditing later saves or reverts the row changes made in between.
        /// </summary>
        public void StartEditing()
        {
            if (IsReadOnly)
                throw new Exception($"FeatureTable ({dataTable.TableName}) is readonly ({IsReadOnlyReason})");
            if (Editing)
                throw new Exception($"FeatureTable ({dataTable.TableName}): Editing already started before");
            Editing = true;
        }

        /// <summary>
        /// The state checks run inside the progress scope, so a thrown exception still disposes the
        /// progress indicator.
        /// </summary>
        public void StopEditing(ProcessInfo processInfo, bool save)
        {
            using (processInfo.Pbc?.Create(save ? ResLibGoDataStrings.Saving_Features___ : ResLibGoDataStrings.Reverting_Features___, ProgressStyle.Marquee))
            {
                if (IsReadOnly)
                    throw new Exception($"FeatureTable ({dataTable.TableName}) is readonly ({IsReadOnlyReason})");
                if (Editing == false)
                    throw new Exception($"FeatureTable ({dataTable.TableName}): Editing was not started");
                // The table name plus ": " prefixes every message; an unnamed table gets no
                // prefix.
                string msgPrefix = dataTable.TableName;
                if (string.IsNullOrEmpty(msgPrefix) == false)
                    msgPrefix += ": ";
                if (save)
                {
                    string? msg = null;
                    using (var connectionUsage = connection.ReOpenIfClosed())
                    {
                        // A provider that can't begin a transaction is tolerated: transaction
                        // stays null, and each row is then accepted right after its own update
                        // because there is nothing to roll back.
                        DbTransaction? transaction = null;
                        try
                        {
                            transaction = connection.Connection.BeginTransaction();
                        }
                        catch { }
                        try
                        {
                            adapter.UpdateCommand.Transaction = transaction;
                            adapter.InsertCommand.Transaction = transaction;
                            adapter.DeleteCommand.Transaction = transaction;
                            primaryKeyUpdater?.SetTransaction(transaction);
                            //https://github.com/mono/mono/issues/14649
                            //Setting AcceptChangesDuringUpdate = true is throwing an InvalidOperationException on Linux/macOS. Turning it off when running on Mono is not a real solution because rows would still not be updated,
                            //but at least the exception goes away and we are informed about updates that failed during concurrency problems...
                            adapter.AcceptChangesDuringUpdate = false;

                            // Takes a snapshot before any update so the list doesn't shift while
                            // rows change state; Unchanged rows are left out.
                            DataRow[] changedRows = dataTable.Rows.OfType<DataRow>().Where(r => r.RowState != DataRowState.Unchanged).ToArray();
                            // One-element array reused for every row, so the adapter runs one
                            // command per row and a concurrency failure on one row doesn't stop
                            // the others.
                            var rowsPerCommand = new DataRow[1];
                            bool couldNotSaveChangesForAllFeatures = false;
                            StringBuilder? concurrencyProblemsBuilder = new StringBuilder();
                            foreach (DataRow? row in changedRows)
                            {
                                rowsPerCommand[0] = row;
                                //modifications or inserts or deletes (missing in Source: ignored)
                                try
                                {
                                    adapter.Update(rowsPerCommand);
                                    //Primary-Key-Updates are followed by an error, but the Update has been executed...
                                    if (transaction == null)
                                        row.AcceptChanges();
                                }
                                catch (DBConcurrencyException ex)
                                {
                                    // The exception carries the rows whose command affected no
                                    // record. The header line is written once, at the first
                                    // problem. Each row then adds a delete or modify line keyed by
                                    // GetFeatureKey, chosen from the RowState of ex.Row.
                                    DataRow[] problemRows = new DataRow[ex.RowCount];
                                    ex.CopyToRows(problemRows);
                                    foreach (var problemRow in problemRows.Cast<FeatureRow>())
                                    {
                                        if (couldNotSaveChangesForAllFeatures == false)
                                            concurrencyProblemsBuilder.AppendLine(msgPrefix + ResLibGoDataStrings.Concurrency_Problem_Message);
                                        couldNotSaveChangesForAllFeatures = true;
                                        if (ex.Row.RowState == DataRowState.Deleted)
                                            concurrencyProblemsBuilder.AppendLine(msgPrefix + string.Format(ResLibGoDataStrings.Could_not_delete_feature___0___, dataTable.GetFeatureKey(problemRow)));
                                        else
                                            concurrencyProblemsBuilder.AppendLine(msgPrefix + string.Format(ResLibGoDataStrings.Could_not_modify_feature___0___, dataTable.GetFeatureKey(problemRow)));
                                    }
                                }
                            };
                            // Editing is cleared before Commit, so if Commit throws, the session
                            // is already closed when the exception propagates.
                            Editing = false;
                            if (transaction != null)
                                transaction.Commit();

                            // With a transaction, rows are accepted only after the commit
                            // succeeds, so a failed commit leaves their pending changes in the
                            // table.
                            if (transaction != null)
                                changedRows.ForEach(r => r.AcceptChanges());
                            // Concurrency problems don't undo the other rows: the commit has
                            // already happened, and the collected lines plus a closing hint are
                            // thrown afterwards as CouldNotSaveAllEditsException.
                            if (couldNotSaveChangesForAllFeatures)
                            {
                                concurrencyProblemsBuilder.Append(msgPrefix + ResLibGoDataStrings.Concurrency_Problem_Hint);
                                msg = concurrencyProblemsBuilder.ToString();
                            }
                        }
                        catch
                        {
                            // Any other failure drops the collected message, tries a rollback,
                            // logs a failed rollback only as a warning, and rethrows the original
                            // exception.
                            msg = null;
                            if (transaction != null)
                            {
                                try
                                {
                                    transaction.Rollback();
                                }
                                catch (Exception ex)
                                {
                                    processInfo.LogWarning(ex, "Rollback of DbTransaction failed.");
                                }
                            }
                            throw;
                        }
                        if (msg != null)
                            throw new CouldNotSaveAllEditsException(msg);
                    }
                }
                else
                {
                    // Deleted and Modified rows are collected before RejectChanges because
                    // afterwards they are Unchanged and can't be told apart; RejectChanges removes
                    // added rows, so they need no geometry.
                    var modifiedRows = new List<FeatureRow>();
                    foreach (FeatureRow row in dataTable.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Modified)
                            modifiedRows.Add(row);
                    }

                    //revert other data changes
                    dataTable.RejectChanges();

                    //fix geometries
                    if (dataTable.ColumnToGeometryConverter != null)
                    {
                        // Rebuilds each geometry from the restored column values using the table's
                        // source and destination spatial references; if that fails, a warning is
                        // logged and the row keeps its current geometry.
                        foreach (FeatureRow row in modifiedRows)
                        {
                            DGeometry geometry;
                            try
                            {
                                geometry = dataTable.ColumnToGeometryConverter.GetGeometryFromColumn(row,
                                    dataTable.SrcSpatRef, dataTable.DestSpatRef, dataTable.TransToDest);
                            }
                            catch (Exception ex)
                            {
                                processInfo.LogWarning(ex, msgPrefix + string.Format(ResLibGoDataStrings.Could_not_revert_geometry_for_feature___0___, dataTable.GetFeatureKey(row)));
                                geometry = row.Geometry;
                            }
                            row.SetInternalGeometry(geometry);
                        }
                    }
                    Editing = false;
                }
            }
        }

        public bool CanAddColumns => false;

        public bool CanDeleteColumns => false;

        public void AddColumns(params DataColumn[] columns)
        {
            throw new NotSupportedException();
        }

        public void DeleteColumns(params DataColumn[] columns)
        {
            throw new NotSupportedException();
        }

        public void SetPrimaryKeyValue(FeatureRow newFeat)
        {
            //not required to work
        }

        /// <summary>
        /// Disposes the key updater before the adapter; the connection and the table are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            if (primaryKeyUpdater != null)
            {
                primaryKeyUpdater.Dispose();
                primaryKeyUpdater = null;
            }
            adapter.Dispose();
        }

        public bool CanReloadData => true;

        public void ReloadData(ProcessInfo processInfo)
        {
            using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
            {
                using (var connectionUsage = connection.ReOpenIfClosed())
                {
                    // The old key updater belongs to the previous fill, so it is disposed first; a
                    // new one is created below only if the table stays editable.
                    if (primaryKeyUpdater != null)
                    {
                        primaryKeyUpdater.Dispose();
                        primaryKeyUpdater = null;
                    }

                    dataTable.Clear();
                    // Ignore makes the fill drop result columns the table doesn't define instead
                    // of adding them.
                    adapter.MissingSchemaAction = MissingSchemaAction.Ignore;

                    adapter.Fill(dataTable);
                    // The table is read-only as soon as the update, delete or insert command is
                    // missing; readOnlyAdapterReason takes precedence over the generic text.
                    if (adapter.UpdateCommand == null || adapter.DeleteCommand == null || adapter.InsertCommand == null)
                    {
                        IsReadOnly = true;
                        IsReadOnlyReason = readOnlyAdapterReason ?? "DataAdapter has missing update/delete/insert commands.";
                    }
                    else
                    {
                        IsReadOnly = false;
                        IsReadOnlyReason = null;
                    }

                    if (IsReadOnly == false)
                    {
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            // A column that is read-only, non-nullable, has no default and is
                            // outside the primary key makes the whole table read-only, and the
                            // reason names the first such column; a key column or one with a
                            // default passes.
                            if (column.ReadOnly && !column.AllowDBNull)
                            {
                                if (column.DefaultValue == null || column.DefaultValue == DBNull.Value)
                                {
                                    if (!dataTable.PrimaryKey.Contains(column))
                                    {
                                        //Column must be specified in order to update the table
                                        IsReadOnly = true;
                                        IsReadOnlyReason = $"Contains readonly column ({column.ColumnName}).";
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (IsReadOnly == false)
                    {
                        primaryKeyUpdater = connection.TryCreatePrimaryKeyUpdater(adapter, dataTable);
                    }

                    // Geometries are derived from column values after the fill and before any
                    // schema or lookup helpers are attached.
                    dataTable.SetInitialGeometriesFromColumnValues(processInfo);

                    Helpers.ISubTypeDomainsSchema? subTypeDomainsSchema = connection.GetSubTypeDomainsSchema();
                    // A subtype/domain schema from the connection takes precedence. Lookup tables
                    // from foreign keys are set up only when there is no such schema, the creation
                    // info asks for the check, and the table wasn't opened from a custom query.
                    if (subTypeDomainsSchema != null)
                    {
                        subTypeDomainsSchema.ApplySchema(dataTable);
                    }
                    else if (dataTable.CreationInfo.CheckForSourceLookUpTables && string.IsNullOrEmpty(dataTable.CreationInfo.Query))
                    {
                        //also update all refererence (usually lookup) tables
                        dataTable.ColumnHelpers.ForEach(p => p.EditHelper?.Reload());

                        var refTables = connection.GetForeignKeyReferenceTableNames(dataTable.CreationInfo.Name, dataTable.Columns);
                        if (refTables != null && refTables.Count > 0)
                        {
                            //only for foreign keys that have not been locked manually
                            foreach (var refTable in refTables.Where(p => dataTable.GetColumnHelper(p.Key)?.EditHelper?.Locked != true))
                            {
                                // Opens the referenced table without its own lookup check. Its key
                                // is the single primary-key column when that has the source
                                // column's type; otherwise it is the first non-name column of that
                                // type.
                                try
                                {
                                    DataColumn srcColumn = refTable.Key;
                                    var lutTable = FeatureTableLoader.CreateLoader(dataTable.CreationInfo.Connection, refTable.Value).DisableLutCheck().OpenExisting(ProcessInfo.NoDialog);
                                    DataColumn? otherColumn = null;
                                    if (lutTable.PrimaryKey.Length == 1 && lutTable.PrimaryKey[0].DataType == srcColumn.DataType)
                                        otherColumn = lutTable.PrimaryKey[0];
                                    else
                                        otherColumn = lutTable.Columns.OfType<DataColumn>().FirstOrDefault(c => c != lutTable.NameColumn && c.DataType == srcColumn.DataType);
                                    // Needs both a key column and a NameColumn. The edit helper
                                    // receives a share offered from the cache, and the using then
                                    // disposes the sharedDataTable wrapper.
                                    if (otherColumn != null && lutTable.NameColumn != null)
                                    {
                                        using (var sharedDataTable = OpenedFeatureTablesCache.Default.MakeShared(lutTable))
                                            dataTable.GetOrCreateColumnHelper(srcColumn).EditHelper = new Data.Feature.ColumnHelpers.LookUpTableEditHelper(srcColumn, sharedDataTable.OfferShare(),
                                                otherColumn, lutTable.NameColumn, true);
                                    }
                                    else
                                    {
                                        // An unusable lookup table is disposed before the throw;
                                        // the catch below logs a warning for this reference and
                                        // goes on to the next.
                                        lutTable.Dispose();
                                        throw new Exception(refTable.Value + " has no string or single primary key column");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GlobalLog.LogWarning(ex, "Could not create LookUpTable for " + dataTable.TableName + ":" + refTable.Key.ColumnName);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
