using System.IO;

namespace QUARONEX.LibGo.Helpers
{
	/// <summary>
	/// Provides the underlying stream wrapped in this object.
	/// In contrast to IDisposable, disposing this object will also dispose the stream itself.
	/// </summary>
	public interface IStreamHandler : IDisposable
	{
		/// <summary>
		/// Gets the underlying stream
		/// </summary>
		Stream Stream { get; }
	}
}
