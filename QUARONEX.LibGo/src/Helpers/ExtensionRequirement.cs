/*
 * Abstract requirement on one or more extensions, built through the static factories: one name
 * yields a single requirement, several names an AND or OR combination. Subclasses supply the
 * display text and the licensed and activated state.
 */
using QUARONEX.LibGo;

namespace QUARONEX.LibGo.Helpers
{
    public abstract class ExtensionRequirement
    {
        #region Static creation

        public static ExtensionRequirement Create(AppConfig appConfig, string extName)
        {
            return new SingleExtensionRequirement(appConfig, extName);
        }

        public static ExtensionRequirement Create(AppConfig appConfig, bool and, params string[] extNames)
        {
            // No names gives null rather than an empty requirement, so callers must check the
            // result.
            if (extNames == null || extNames.Length == 0)
            {
                return null;
            }
            return and ? new MultiAndExtensionRequirement(appConfig, extNames) : new MultiOrExtensionRequirement(appConfig, extNames);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stays false from the constructor below unless a subclass constructor sets it from the
        /// extensions it resolves.
        /// </summary>
        public bool RequiresInternalExtension { get; protected set; }

        #endregion

        #region Construction

        protected ExtensionRequirement()
        {
            RequiresInternalExtension = false;
        }

        #endregion

        #region Abstract interface

        public abstract string RequiredExtensionText { get; }

        public abstract void GetState(out bool licensed, out bool activated);

        #endregion
    }
}
