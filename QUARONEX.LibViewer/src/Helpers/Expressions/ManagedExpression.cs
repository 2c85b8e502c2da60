/*
 * Holds a user expression together with its lazily compiled form, tracked as an ExpressionState.
 * Compilation runs through GenericFieldCalculatorExpressionHelper against the owning manager's
 * layer. Assigning a different ExpressionString drops the compiled expression and clears the
 * manager's cache. Statistics over all features are computed on first request and kept until
 * ClearStatisticsCache is called.
 */
using System;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Misc;

namespace QUARONEX.LibViewer.Helpers.Expressions;


public abstract class ManagedExpression
{
  protected readonly bool useRawValues;
  protected readonly bool numericOnly;

  public bool UseRawValues => useRawValues;
  public bool NumericOnly => numericOnly;

  protected ManagedExpression(bool useRawValues, bool numericOnly)
  {
    this.useRawValues = useRawValues;
    this.numericOnly = numericOnly;
  }

  public abstract bool CheckExpression(out string error);
}


/// <summary>
/// Managed expressions always assume features as the incoming values.
/// </summary>
/// <typeparam name="T">The type of feature.</typeparam>
/// <typeparam name="TK">The type of the FID.</typeparam>
/// <typeparam name="TC">The type of the column.</typeparam>
public class ManagedExpression<T, TK, TC> : ManagedExpression where T : class where TC : class
{
  /// <summary>
  /// Null whenever the state is not Valid.
  /// </summary>
  private GenericFieldCalculatorExpression<T, TK, TC> expression;
  private string expressionString;
  private readonly ExpressionManager<T, TK, TC> expressionManager;
  private StatisticCalculator stats;

  public ExpressionState ExpressionState { get; private set; }
  public string CompilerError { get; private set; }

  internal ManagedExpression(ExpressionManager<T, TK, TC> expressionManager, bool useRawValues, bool numericOnly) : base(useRawValues, numericOnly)
  {
    this.expressionManager = expressionManager;
  }

  public string ExpressionString
  {
    get => expressionString;
    set
    {
      // An identical assignment keeps the compiled expression and leaves the manager's cache
      // untouched.
      if (value != expressionString)
      {
        expression = null;
        ExpressionState = ExpressionState.Uncompiled;
        expressionString = value;
        expressionManager.ClearCache();
      }
    }
  }

  public GenericFieldCalculatorExpression<T, TK, TC> GetExpression()
  {
    // The error flag is discarded; callers learn of failure through ExpressionState or
    // CheckExpression.
    var _ = false;
    return GetExpression(ref _);
  }

  public override bool CheckExpression(out string error)
  {
    GetExpression();
    if (ExpressionState == ExpressionState.Invalid)
    {
      error = CompilerError;
      return false;
    }
    else
    {
      error = null;
      return true;
    }
  }

  /// <summary>
  /// Compiles only from the Uncompiled state. Whitespace-only text gives Empty and a null result,
  /// and any exception gives Invalid with its message. hasError is only ever set to true, never
  /// reset, so it can collect errors across several calls.
  /// </summary>
  public GenericFieldCalculatorExpression<T, TK, TC> GetExpression(ref bool hasError)
  {
    if (ExpressionState == ExpressionState.Uncompiled)
    {
      try
      {
        if (string.IsNullOrWhiteSpace(expressionString))
        {
          ExpressionState = ExpressionState.Empty;
          CompilerError = null;
          expression = null;
        }
        else
        {
          expression = GenericFieldCalculatorExpressionHelper.CompileFeatureRowExpression<GenericFieldCalculatorExpression<T, TK, TC>, T, TK, TC>(expressionString, expressionManager.Layer, useRawValues);
          ExpressionState = ExpressionState.Valid;
          CompilerError = null;
        }
      }
      catch (Exception ex)
      {
        expression = null;
        ExpressionState = ExpressionState.Invalid;
        CompilerError = ex.Message;
      }
    }
    if (ExpressionState == ExpressionState.Invalid)
    {
      hasError = true;
    }
    return expression;
  }

  /// <summary>
  /// Keeps ExpressionString, so the next GetExpression recompiles it. Cached statistics are left in
  /// place.
  /// </summary>
  public void ClearExpression()
  {
    expression = null;
    ExpressionState = ExpressionState.Uncompiled;
    CompilerError = null;
  }

  public void ClearStatisticsCache()
  {
    stats = null;
  }

  public bool ReferencesColumn(UniqueList<TC> columns)
  {
    // Returns false when there is no compiled expression, whether the text is empty or failed to
    // compile.
    return GetExpression()?.ReferencesColumn(columns) ?? false;
  }

  public bool ReferencesColumn(TC column)
  {
    return GetExpression()?.ReferencesColumn(column) ?? false;
  }

  public StatisticCalculator GetStats()
  {
    // While the expression is not Valid, stats stays null and is retried on the next call. Once
    // built, it is reused until ClearStatisticsCache is called.
    if (stats == null)
    {
      GetExpression();
      if (ExpressionState == ExpressionState.Valid)
      {
        stats = new StatisticCalculator(false);
        foreach (var feature in expressionManager.Layer.EnumerateFeatures())
        {
          stats.AddValue(expression.GetValueAsDouble(feature));
        }
      }
    }
    return stats;
  }
}
