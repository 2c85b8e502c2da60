/*
 * Hands an existing stream to SharpZipLib as a static data source, returning that same stream on
 * every GetSource call.
 */
namespace QUARONEX.LibGo.Helpers;

using System.IO;

using ICSharpCode.SharpZipLib.Zip;

public class CustomStaticDataSource : IStaticDataSource
{
    private Stream stream;

    public CustomStaticDataSource(Stream stream)
    {
        this.stream = stream;
    }

    public Stream GetSource()
    {
        return this.stream;
    }
}
