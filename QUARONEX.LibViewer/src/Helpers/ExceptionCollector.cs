/*
 * Collects exceptions of type TEx that arrive through the generic ILogger.Log call, and can export
 * them as rows of a feature layer. Create adds a Message column, and ConfigureTable adds more
 * columns, each read from one property of the exception. ToLayer creates an Errors.gpkg table in
 * the manager's default data directory with those columns and writes one row per collected
 * exception. It can then add the layer to the manager, or reload one that has the same path. One
 * lock guards the error list for Log, HasErrors and the row filling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Helpers;

public sealed class ExceptionCollector<TEx> : ILogger where TEx : Exception
{
    public static ExceptionCollector<TEx> Create()
    {
        var result = new ExceptionCollector<TEx>();              
        // The constructor is private, so every collector gets Message here as its first column,
        // ahead of any column added through ConfigureTable.
        result.ConfigureTable<string>((exc) => exc.Message);
        return result;
    }
    private readonly object lockObject = new();
    private readonly IList<TEx> errorList = new List<TEx>();    
    private readonly List<MemberExpression> exportList = new();
    private ExceptionCollector()
    {     
    }    
    /// <summary>
    /// Only a lambda whose body is a plain property access, such as exc =&gt; exc.Message, is kept.
    /// A field, a method call or a converted body such as exc =&gt; (object)exc.Message is dropped
    /// without error.
    /// </summary>
    public void ConfigureTable<TProp>(Expression<Func<TEx, TProp>> exportProperty)
    {
        if (exportProperty.Body is MemberExpression expr)
        {
            if (expr.Member is PropertyInfo)
            {               
                exportList.Add(expr);
            }
        }
    }
    public bool HasErrors
    {
        get
        {
            lock (lockObject)
            {
                return errorList.Count > 0;
            }
        }
    }
    public void Log(LogLevel type, string msg, Exception exc)
    {
    }

    /// <summary>
    /// Level, event id, state and formatter are ignored. A null exception, or one of another type,
    /// fails the pattern test and is not stored.
    /// </summary>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        // Only handle TEx exceptions
        if (exception is TEx typedException)
        {
            lock (lockObject)
            {
                errorList.Add(typedException);
            }
        }
    }
    public bool IsEnabled(LogLevel logLevel) => true;
    public IDisposable? BeginScope<TState>(TState state) => null;

    public FeatureLayer ToLayer(MapViewerManager mainManager, bool addToMain = false)
    {
        var errorsLayerFilePath = System.IO.Path.Combine(mainManager.OtherSettings.DefaultDataDirectory, "Errors.gpkg");
        FeatureLayer result = null;
        var table = CreateErrorsTable(mainManager, errorsLayerFilePath);
        result = FeatureLayer.CreateFromTable(table, mainManager, table.TableName);
        // Holding the lock while rows are written makes concurrent Log calls wait until every
        // collected exception has been copied.
        lock (lockObject)
        {
            #region block edit
            // Success becomes true only after all rows are added; on failure it is set to false
            // and the exception propagates.
            using var edit = new FeatureTableEdit(result.FeatureTable);
            try
            {
                this.AddData(table);
                edit.Success = true;
            }
            catch
            {
                edit.Success = false;
                throw;
            }
            #endregion
        }
        if (addToMain)
        {
            // Layers are matched by file path, so a repeated call reloads the layer already shown
            // instead of adding a second one.
            var errorLayer = mainManager.FeatureLayers.FirstOrDefault(layer => layer.FilePath == errorsLayerFilePath);
            if (errorLayer == null)
            {
                mainManager.AddLayers(false, result);
            }
            else
            {
                errorLayer.ReloadData();
            }
        }
        return result;
    }

    private FeatureTable CreateErrorsTable(MapViewerManager mainManager, string path)
    {
        var dataColumns = exportList.Select(expr => new DataColumn(expr.Member.Name, expr.Type)).ToList();
        var result = FeatureTableLoader.CreateLoader(path)
                                       .CreateNew(QUARONEX.LibGo.Vector.GeometryType.Unknown, false, dataColumns,
                                                  mainManager.SpatialReference);
        return result;
    }
    private void AddData(FeatureTable table)
    {
        var members = exportList.Select(expr => new { PropInfo = expr.Member as PropertyInfo, Name = expr.Member.Name }).ToList();
        foreach (var err in this.errorList)
        {
            var row = table.CreateNewFeature();
            foreach (var mem in members)
            {
                var val = mem.PropInfo.GetValue(err);
                row[mem.Name] = val;
            }
            table.AttachNewFeature(row);
        }
    }
}
