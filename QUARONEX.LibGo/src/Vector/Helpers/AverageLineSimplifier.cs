using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// An implementation of the IGeometrySimplifier interface.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public partial class AverageLineSimplifier : IGeometrySimplifier {
        /// <summary>
        /// Holds no state, so one instance can be shared between threads.
        /// </summary>
        public AverageLineSimplifier() {
        }
    }
}
