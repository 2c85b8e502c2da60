/*
 * Requirement met only by all listed extensions together; state comes from AppConfig's array
 * overload, and the text separates descriptions with " & ".
 */
namespace QUARONEX.LibGo.Helpers
{
    public class MultiAndExtensionRequirement : MultiExtensionRequirement
    {
        public MultiAndExtensionRequirement(AppConfig appConfig, string[] extNames)
            : base(appConfig, extNames)
        {
            foreach (var name in this.extNames)
            {
                // One internal extension among the resolvable names is enough to mark the whole
                // requirement internal; unknown names are ignored.
                if (this.appConfig.TryGetExtension(name, out var config) && config.IsInternal)
                {
                    RequiresInternalExtension = true;
                    break;
                }
            }
        }

        public override string RequiredExtensionText => getRequiredText(" & ");

        public override void GetState(out bool licensed, out bool activated)
        {
            appConfig.GetExtensionStatus(extNames, out licensed, out activated);
        }
    }
}
