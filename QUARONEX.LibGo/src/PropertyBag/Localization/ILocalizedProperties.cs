using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.PropertyBag.Localization
{
	/// <summary>
	///   implementation MUST be own by one process-thread only, e.g TaskInit, TaskShow,..
	/// </summary>
	public interface ILocalizedProperties : IDisposable
	{
		/// <summary>
		/// The used display names collect already chosen names so duplicates can be detected across
		/// specs.
		/// </summary>
		void Localize(PropBag.APropSpec propSpec, UniqueList<string> usedDisplayNames);
	}
}
