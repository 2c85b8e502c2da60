using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Credentials kept by a credential store and serialized there (encrypted) with XmlSerializer;
/// subclasses are registered with the store and mark their user-editable properties [PropGrid].
/// </summary>
public abstract class AuthenticationEntry
{
    /// <summary>
    /// Set by the store when the entry is added; read-only entries cannot be renamed, removed or
    /// exported.
    /// </summary>
    [XmlIgnore]
    public bool IsReadonly { get; set; }

    [XmlIgnore]
    public bool IsExportable => !IsReadonly;

    /// <summary>
    /// Puts the credentials into the connection string or into the open options.
    /// </summary>
    public abstract void Apply(ref string connection, Dictionary<string, string> options);

    /// <summary>
    /// The [PropGrid] properties of the entry, for the user to fill in.
    /// </summary>
    public virtual PropBag GetBag(bool creation)
    {
        var bag = new PropBag();
        bag.addProperties(this, null, null, new Attribute[] { new PropGridAttribute() }, true);
        return bag;
    }
}
