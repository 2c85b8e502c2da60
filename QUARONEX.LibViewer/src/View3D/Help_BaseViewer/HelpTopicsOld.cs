/*
 * Links help topics in a compiled HTML help file to forms and commands of the 3D viewer.
 * CreateHelpFR expects the file in the Help folder under the program folder. If the file is
 * missing it logs a warning and returns -1. Otherwise it maps topic keys to page anchors in that
 * file and binds viewer types to those keys, returning the count the linker reports.
 */
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.MapCommands;
using System.Collections.Generic;
using System.IO;

using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
    public static class HelpTopicsOld
    {
        // TOPICS
        private const string topic_4_7 = "4_7";
        private const string topic_4_7_1 = "4_7_1";
        private const string topic_4_7_2 = "4_7_2";
        private const string topic_4_7_3 = "4_7_3";
        private const string topic_4_7_4 = "4_7_4";


        public static int CreateHelpFR(HelpTopicProvider helpProvider)
        {
            // Plain string concatenation, so ProgramFolder must not end in a backslash or the path
            // gets a doubled separator.
            string chmFile = MiscHelpers.ProgramFolder + @"\Help\" + "GeoMap_Manual_FR_v100.chm";
            if (!File.Exists(chmFile))
            {
                GlobalLog.LogWarning("Could not find " + chmFile, true);
                // -1 marks a missing file, apart from any count the linker returns.
                return -1;
            }
            // Each topic key may appear once here; Dictionary.Add throws on a duplicate key.
            Dictionary<string, string> helpPages_0 = new Dictionary<string, string>();
            helpPages_0.Add(topic_4_7, "4_Modules.htm#4_7_Module_Affichage_3_D");
            helpPages_0.Add(topic_4_7_1, "4_Modules.htm#4_7_1_Interface_graphique");
            helpPages_0.Add(topic_4_7_2, "4_Modules.htm#4_7_2_Ajustages_de_l");
            helpPages_0.Add(topic_4_7_3, "4_Modules.htm#4_7_3_Commande_de_l");
            helpPages_0.Add(topic_4_7_4, "4_Modules.htm#4_7_4_Barre_d_outils_d");
            return LinkTopics(helpProvider, helpPages_0, chmFile);
        }


        private static int LinkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string chmFile)
        {
            ChmHelpTopicsLinker helpLinker = new ChmHelpTopicsLinker(helpProvider, helpChapters, chmFile);
            // Link functions with corresponding topics
            helpLinker.SetHelpTopic(topic_4_7, typeof(Open3DViewerHelpCommand));
            // Several types may share one topic key: two are bound to topic_4_7 and two to
            // topic_4_7_4.
            helpLinker.SetHelpTopic(topic_4_7, typeof(View3DForm));
            helpLinker.SetHelpTopic(topic_4_7_4, typeof(CreateScreenshotForm));
            helpLinker.SetHelpTopic(topic_4_7_4, typeof(EditConfigForm));

            // Return the number of topics which are linked                  
            return helpLinker.LinkedTopicsCount;
        }
    }
}
