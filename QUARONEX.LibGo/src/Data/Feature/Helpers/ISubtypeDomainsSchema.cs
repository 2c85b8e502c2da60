/*
 * Applies a subtype and domain schema to a given feature table.
 */
namespace QUARONEX.LibGo.Data.Feature.Helpers;

public interface ISubTypeDomainsSchema {
    void ApplySchema(FeatureTable dataTable);
}
