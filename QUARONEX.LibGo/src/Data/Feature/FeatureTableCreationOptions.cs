/*
 * Holds whether to add a new table to an existing data source, plus optional data source and layer
 * option sets; Default adds nothing and carries no options.
 */
namespace QUARONEX.LibGo.Data.Feature;

public class FeatureTableCreationOptions
{
  public readonly bool TryAddToExistingDataSource;
  public readonly StringOptions? DataSourceOptions;
  public readonly StringOptions? LayerOptions;

  public FeatureTableCreationOptions(bool tryAddToExistingDataSource, StringOptions? dataSourceOptions = null, StringOptions? layerOptions = null)
  {
    TryAddToExistingDataSource = tryAddToExistingDataSource;
    DataSourceOptions = dataSourceOptions;
    LayerOptions = layerOptions;
  }

  public static readonly FeatureTableCreationOptions Default = new(false, null, null);
}
