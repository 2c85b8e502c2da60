namespace QUARONEX.LibGo.PropertyBag;

/// <summary>
/// Interface for updating PropBag instances via sub-updaters.
/// </summary>
public interface IPropBagUpdater
{
    /// <summary>
    /// Updates the specified PropBag with property definitions.
    /// </summary>
    /// <param name="propBag">The PropBag to update.</param>
    void Update(PropBag propBag);
}
