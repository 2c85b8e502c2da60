/*
 * Registers compiled help topics with a HelpTopicProvider. A chapter name is looked up in a
 * chapter-to-link map, and the resulting link is paired with one shared help file path. Callers
 * key each topic by a type name or string, with an optional sub-topic. Successful registrations
 * are counted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public class ChmHelpTopicsLinker
    {
        private readonly HelpTopicProvider helpProvider;
        private readonly Dictionary<string, string> helpChapters;
        private readonly string chmUrl;
        /// <summary>
        /// Increases once per successful registration, so registering the same key twice counts
        /// twice.
        /// </summary>
        public int LinkedTopicsCount { get; private set; }

        public ChmHelpTopicsLinker(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string chmUrl)
        {
            this.helpProvider = helpProvider;
            this.helpChapters = helpChapters;
            this.chmUrl = chmUrl;
        }

        public bool SetHelpTopic(string chapter, Type relatedType)
        {
            return SetHelpTopic(chapter, relatedType, null);
        }

        public bool SetHelpTopic(string chapter, Type relatedType, string subTopic)
        {
            // relatedType must not be null; its FullName becomes the main topic key.
            return SetHelpTopic(chapter, relatedType.FullName, subTopic);
        }

        public bool SetHelpTopic(string chapter, string mainTopic, string subTopic)
        {
            string link;
            // An unknown chapter registers nothing, returns false and leaves the count unchanged;
            // a null chapter makes the dictionary lookup throw.
            if (false == helpChapters.TryGetValue(chapter, out link))
            {
                return false;
            }

            helpProvider.SetHelpTopic(new ChmHelpTopic(chmUrl, link), mainTopic, subTopic);
            LinkedTopicsCount++;
            return true;
        }
    }
}
