/*
 * Links the 3D viewer's help topic keys to page anchors in a compiled HTML help file in French and
 * assigns the topics to viewer types. CreateHelpFR first checks that the file exists in the
 * program's Help folder. It then maps each topic key to an anchor in that file and passes the map
 * to linkTopics. linkTopics hands the map to a ChmHelpTopicsLinker, sets the topics on the types
 * and returns the linker's count.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.MapCommands;
using System.Collections.Generic;
using System.IO;

namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
    public static class View3DHelpTopicsOld
    {
       
        /// <summary>
        /// These keys are used both in the anchor map and in the SetHelpTopic calls, so both sides
        /// name a chapter by the same string.
        /// </summary>
        const string topic_4_7 = "4_7";                 //4_7: Module affichage en 3D
        const string topic_4_7_1 = "4_7_1";             //4_7_1: Interface graphique
        const string topic_4_7_2 = "4_7_2";             //4_7_2: Ajustages de la géométrie
        const string topic_4_7_3 = "4_7_3";             //4_7_3: Commande de loupe en 3D
        const string topic_4_7_4 = "4_7_4";              //4_7_4: Barre d'outils de la fenêtre 3D

        public static int CreateHelpFR(HelpTopicProvider helpProvider)
        {
            const string chmFile = "GeoMap_Manual_FR_v100.chm";
            string helpPath = $"{MiscHelpers.ProgramFolder}\\Help\\{chmFile}";

            if (!File.Exists(helpPath))
            {
                GlobalLog.LogWarning($"Could not find {helpPath}");
                // -1 tells the caller that the file was missing, which a count of zero linked
                // topics could not.
                return -1;
            }
            // Dictionary.Add throws on a duplicate key, so each topic key may be added only once.
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();
            helpChapters.Add(topic_4_7, "4_Modules.htm#4_7_Module_Affichage_3_D");
            helpChapters.Add(topic_4_7_1, "4_Modules.htm#4_7_1_Interface_graphique");
            helpChapters.Add(topic_4_7_2, "4_Modules.htm#4_7_2_Ajustages_de_l");
            helpChapters.Add(topic_4_7_3, "4_Modules.htm#4_7_3_Commande_de_l");
            helpChapters.Add(topic_4_7_4, "4_Modules.htm#4_7_4_Barre_d_outils_d");

            return linkTopics(helpProvider, helpChapters, helpPath);
        }

        static int linkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string chmFile)
        {
            ChmHelpTopicsLinker linker = new ChmHelpTopicsLinker(helpProvider, helpChapters, chmFile);

            // One topic may be set on several types: here the viewer command and the viewer form
            // share chapter 4_7.
            linker.SetHelpTopic(topic_4_7, typeof(Open3DViewerHelpCommand));
            linker.SetHelpTopic(topic_4_7, typeof(View3DForm));

            linker.SetHelpTopic(topic_4_7_4, typeof(CreateScreenshotForm));
            linker.SetHelpTopic(topic_4_7_4, typeof(EditConfigForm));


            // The result is the linker's own count after the SetHelpTopic calls above.
            return linker.LinkedTopicsCount;
        }
    }
}
