/*
 * Shared base for the AND and OR requirements, holding the config and the name list they query.
 */
namespace QUARONEX.LibGo.Helpers
{
    public abstract class MultiExtensionRequirement : ExtensionRequirement
    {
        protected readonly AppConfig appConfig;
        protected readonly string[] extNames;

        protected MultiExtensionRequirement(AppConfig appConfig, string[] extNames)
        {
            this.appConfig = appConfig;
            this.extNames = extNames;
        }

        protected string getRequiredText(string sep)
        {
            // Each name is replaced by its localized description, keeping order, before the list
            // is formatted with the subclass's separator.
            string[] names = new string[extNames.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = appConfig.GetLocalizedExtensionDescriptionEx(extNames[i]);
            }
            return MiscHelpers.GetListString(names, sep);
        }
    }
}
