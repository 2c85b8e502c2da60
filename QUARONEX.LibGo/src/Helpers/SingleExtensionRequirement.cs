/*
 * Requirement on exactly one extension, forwarding its state and description lookups for that name
 * to AppConfig.
 */
namespace QUARONEX.LibGo.Helpers
{
    public class SingleExtensionRequirement : ExtensionRequirement
    {
        private readonly AppConfig appConfig;
        private readonly string extName;

        public SingleExtensionRequirement(AppConfig appConfig, string extName)
        {
            this.appConfig = appConfig;
            this.extName = extName;
            // An unknown name leaves RequiresInternalExtension at its base default false.
            if (this.appConfig.TryGetExtension(this.extName, out var config))
            {
                RequiresInternalExtension = config.IsInternal;
            }
        }

        public override string RequiredExtensionText => appConfig.GetLocalizedExtensionDescriptionEx(extName);

        public override void GetState(out bool licensed, out bool activated)
        {
            appConfig.GetExtensionStatus(extName, out licensed, out activated);
        }
    }
}
