namespace QUARONEX.LibGo.Data.AppRunner;

using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.Feature;

/// <summary> A result of a table creating app. </summary>
public class TableAppResult : AppResult
{
    /// <summary> Gets or sets the table. </summary>
    /// <value> The table. </value>
    public EventualTable Table { get; set; }

    /// <summary> Releases the unmanaged resources used by this object and optionally releases the managed
    ///  resources. </summary>
    /// <param name="disposing"> True to release both managed and unmanaged resources; false to release
    ///  only unmanaged resources. </param>
    protected override void Dispose(bool disposing)
    {
        // The table is owned by this result and is disposed with it only on explicit disposal.
        base.Dispose(disposing);
        if (disposing)
        {
            Table?.Dispose();
        }
    }
}
