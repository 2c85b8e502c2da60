using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Scripting
{
	/// <summary>
	/// Base of compiled scripts: they run with the process info they are initialised with.
	/// </summary>
	public abstract class BaseScript
	{
		public ProcessInfo? ProcessInfo { get; private set; }

		public virtual void Initialize(ProcessInfo processInfo)
		{
			this.ProcessInfo = processInfo;
		}

		/// <summary>
		/// The spatial reference of the map the script runs on; null where there is none.
		/// </summary>
		public virtual ISpatRef? MapSpatialReference => null;
	}
}
