/*
 * Requirement met by any one of the listed extensions, with its text separated by " | ".
 */
namespace QUARONEX.LibGo.Helpers
{
    public class MultiOrExtensionRequirement : MultiExtensionRequirement
    {
        public MultiOrExtensionRequirement(AppConfig appConfig, string[] extNames)
            : base(appConfig, extNames)
        {
            // Internal only if no resolvable name is a non-internal extension; an empty list keeps
            // the base default false, and names that do not resolve leave true in place.
            if (this.extNames.Length != 0)
            {
                RequiresInternalExtension = true;
                foreach (var name in this.extNames)
                {
                    if (this.appConfig.TryGetExtension(name, out var config) && !config.IsInternal)
                    {
                        RequiresInternalExtension = false;
                        break;
                    }
                }
            }
        }

        public override string RequiredExtensionText => getRequiredText(" | ");

        public override void GetState(out bool licensed, out bool activated)
        {
            licensed = activated = false;
            foreach (var name in extNames)
            {
                appConfig.GetExtensionStatus(name, out var l, out var a);
                licensed |= l;
                // Activation counts only for a licensed name: for example, A unlicensed but active
                // and B licensed but inactive gives licensed true and activated false.
                activated |= l && a;
            }
        }
    }
}
