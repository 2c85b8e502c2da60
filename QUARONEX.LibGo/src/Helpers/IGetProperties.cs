using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// general interface for getting properties
/// </summary>
public interface IGetProperties
{
  /// <summary>
  /// returns true if the user performed some change in the properties. This happens when the user clicks OK button
  /// </summary>
  /// <param name="title"></param>
  /// <param name="warnEmpty">if true a warning is displayed if the propBag has no properties</param>
  /// <param name="propBag">the PropBag with the settings</param>
  bool GetProperties(string title, bool warnEmpty, bool showHelp, PropBag propBag);
}
