/*
 * Connects the extension's help topics to chapters of its PDF manual in English or German.
 * CreateHelpEN and CreateHelpDE each check that their PDF exists in the program's Help folder; if
 * not, they log a warning and return -1. Otherwise they fill a dictionary from topic keys to the
 * headings of that manual. linkTopics gives the dictionary and file to a PdfHelpTopicsLinker, ties
 * six topics to a command type, a form type or a public string key, and returns the linker's count
 * of linked topics. Both languages use the same keys, so each type and string key reaches the
 * matching chapter in either manual.
 */
using System.Collections.Generic;
using System.IO;

using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.SatOrbPropHelp
{

    public static class HelpTopics
    {
        #region HelpChapterIndices
        /// <summary>
        /// Key for the manual's first page, which is mapped to a page reference instead of a
        /// chapter heading.
        /// </summary>
        private const string topic_FirstPage = "FirstPage";

        /// <summary>
        /// Private keys follow the manual's section numbers with underscores in place of dots, so
        /// topic_5_1_5_2 stands for section 5.1.5.2. Keys only need to be distinct, since each goes
        /// into the dictionary once per language.
        /// </summary>
        private const string topic_1 = "1";
        private const string topic_2 = "2";
        private const string topic_3 = "3";
        private const string topic_3_1 = "3_1";
        private const string topic_3_2 = "3_2";
        private const string topic_3_3 = "3_3";
        private const string topic_4 = "4";
        private const string topic_4_1 = "4_1";
        private const string topic_4_2 = "4_2";
        private const string topic_5 = "5";
        private const string topic_5_1 = "5_1";
        private const string topic_5_1_1 = "5_1_1";
        private const string topic_5_1_2 = "5_1_2";
        private const string topic_5_1_3 = "5_1_3";
        private const string topic_5_1_4 = "5_1_4";
        private const string topic_5_1_5 = "5_1_5";
        /// <summary>
        /// The twelve 5_1_5_x keys are the sub-sections of section 5.1.5, the point table chapter.
        /// </summary>
        private const string topic_5_1_5_1 = "5_1_5_1";
        private const string topic_5_1_5_2 = "5_1_5_2";
        private const string topic_5_1_5_3 = "5_1_5_3";
        private const string topic_5_1_5_4 = "5_1_5_4";
        private const string topic_5_1_5_5 = "5_1_5_5";
        private const string topic_5_1_5_6 = "5_1_5_6";
        private const string topic_5_1_5_7 = "5_1_5_7";
        private const string topic_5_1_5_8 = "5_1_5_8";
        private const string topic_5_1_5_9 = "5_1_5_9";
        private const string topic_5_1_5_10 = "5_1_5_10";
        private const string topic_5_1_5_11 = "5_1_5_11";
        private const string topic_5_1_5_12 = "5_1_5_12";
        private const string topic_5_1_6 = "5_1_6";
        private const string topic_5_1_7 = "5_1_7";
        private const string topic_5_1_8 = "5_1_8";
        private const string topic_5_1_9 = "5_1_9";
        private const string topic_5_1_10 = "5_1_10";
        private const string topic_5_1_11 = "5_1_11";
        /// <summary>
        /// The deepest key, at five levels, is the satellites page of the target layer properties,
        /// which linkTopics ties to the satellite selection form.
        /// </summary>
        private const string topic_5_1_11_1 = "5_1_11_1";
        private const string topic_5_1_11_1_1 = "5_1_11_1_1";
        private const string topic_5_1_11_2 = "5_1_11_2";
        private const string topic_5_1_11_3 = "5_1_11_3";
        private const string topic_5_2 = "5_2";
        private const string topic_5_2_1 = "5_2_1";
        private const string topic_6 = "6";
        private const string topic_6_1 = "6_1";
        private const string topic_6_2 = "6_2";
        private const string topic_7 = "7";

        /// <summary>
        /// nameof makes each public key equal its own name; for example, SatOrbProbPointsTableHelp
        /// holds "SatOrbProbPointsTableHelp". These are the string keys that linkTopics ties to the
        /// point table, swath table, sky plot and DOP chapters.
        /// </summary>
        public const string SatOrbProbPointsTableHelp = nameof(SatOrbProbPointsTableHelp);
        public const string SatOrbProbSwathsTableHelp = nameof(SatOrbProbSwathsTableHelp);
        public const string SatOrbProbSkyMapHelp = nameof(SatOrbProbSkyMapHelp);
        public const string SatOrbProbDopValuesHelp = nameof(SatOrbProbDopValuesHelp);
        #endregion HelpChapterIndices

        #region methods

        //****************** for English Help Manual *****************

        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {
            // The manual is looked for in a Help folder below the program folder.
            string pdfFile = MiscHelpers.ProgramFolder + @"\Help\CyraVel_Manual_Ext_SatelliteOrbitPropagation_Nov25.pdf";
            if (!File.Exists(pdfFile))
            {
                GlobalLog.LogWarning("Could not find " + pdfFile);
                // -1 tells the caller that no manual was loaded and no topic was linked.
                return -1;
            }

            //adjust the order in the manual
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();
            helpChapters.Add(topic_FirstPage, "page_1");

            // Each value is the chapter's number and title as written in the English manual.
            helpChapters.Add(topic_1, "1 About the Extension Satellite Orbit Propagation");
            helpChapters.Add(topic_2, "2 About this Manual");
            // The verbatim string has no escape sequences, so it reads the same as a plain one.
            helpChapters.Add(topic_3, @"3 About Satellite Orbit Propagation");
            helpChapters.Add(topic_3_1, "3.1 Starting the Satellite Orbit Propagation");
            helpChapters.Add(topic_3_2, "3.2 Data Source (TLEs)");
            helpChapters.Add(topic_3_3, "3.3 Accuracy and Timeliness");
            helpChapters.Add(topic_4, "4 Satellite Orbit Propagation Toolbar");
            helpChapters.Add(topic_4_1, "4.1 Add SOP Target Layer");
            helpChapters.Add(topic_4_2, "4.2 Add Day/Night Layer");
            helpChapters.Add(topic_5, "5 SOP Layer in the TOC");
            helpChapters.Add(topic_5_1, "5.1 SOP Target Layer");
            helpChapters.Add(topic_5_1_1, "5.1.1 Zoom to Layer");
            helpChapters.Add(topic_5_1_2, "5.1.2 Remove");
            helpChapters.Add(topic_5_1_3, "5.1.3 Move to Top/Bottom");
            helpChapters.Add(topic_5_1_4, "5.1.4 Export");
            // Section 5.1.5 is tied to the point table string key; its twelve sub-sections carry
            // headings only.
            helpChapters.Add(topic_5_1_5, "5.1.5 Show Point Table");
            helpChapters.Add(topic_5_1_5_1, "5.1.5.1 Save Selected to GPKG");
            helpChapters.Add(topic_5_1_5_2, "5.1.5.2 Show Sky Plot for Selected");
            helpChapters.Add(topic_5_1_5_3, "5.1.5.3 Select All Points from this Path");
            helpChapters.Add(topic_5_1_5_4, "5.1.5.4 Restrict Time to this Path");
            helpChapters.Add(topic_5_1_5_5, "5.1.5.5 Set Viewshed for Satellite Position");
            helpChapters.Add(topic_5_1_5_6, "5.1.5.6 Set Lighting");
            helpChapters.Add(topic_5_1_5_7, "5.1.5.7 Create View Point");
            helpChapters.Add(topic_5_1_5_8, "5.1.5.8 Create Flight Line for Selected");
            helpChapters.Add(topic_5_1_5_9, "5.1.5.9 Align 3D View");
            helpChapters.Add(topic_5_1_5_10, "5.1.5.10 Animate Flyover for Selected");
            helpChapters.Add(topic_5_1_5_11, "5.1.5.11 Add Selected as Feature");
            helpChapters.Add(topic_5_1_5_12, "5.1.5.12 Resize Columns");
            // Sections 5.1.6 to 5.1.8 are tied to the swath table, sky plot and DOP keys in
            // linkTopics.
            helpChapters.Add(topic_5_1_6, "5.1.6 Show Swath Table");
            helpChapters.Add(topic_5_1_7, "5.1.7 Show Sky Plot");
            helpChapters.Add(topic_5_1_8, "5.1.8 Show DOP");
            helpChapters.Add(topic_5_1_9, "5.1.9 Clear Cache");
            helpChapters.Add(topic_5_1_10, "5.1.10 Save to GPKG");
            helpChapters.Add(topic_5_1_11, "5.1.11 Properties");
            helpChapters.Add(topic_5_1_11_1, "5.1.11.1 General");
            // Tied to the satellite selection form's type in linkTopics.
            helpChapters.Add(topic_5_1_11_1_1, "5.1.11.1.1 Satellites");
            helpChapters.Add(topic_5_1_11_2, "5.1.11.2 Geometry");
            helpChapters.Add(topic_5_1_11_3, "5.1.11.3 Filter");
            helpChapters.Add(topic_5_2, "5.2 Day/Night Layer");
            helpChapters.Add(topic_5_2_1, "5.2.1 Properties");
            helpChapters.Add(topic_6, "6 Further Display Options");
            helpChapters.Add(topic_6_1, "6.1 Timeline Animation");
            helpChapters.Add(topic_6_2, "6.2 Visualization in the 3D Viewer");
            // The last of the 45 entries; any added chapter needs its own key constant and an
            // entry in both languages.
            helpChapters.Add(topic_7, "7 Packing Behavior (Pack&Go)");

            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        //****************** for German Help Manual *****************

        public static int CreateHelpDE(HelpTopicProvider helpProvider)
        {
            // The German manual uses the same folder and the same handling of a missing file as
            // the English one.
            string pdfFile = MiscHelpers.ProgramFolder + @"\Help\CyraVel_Handbuch_Ext_SatellitenbahnVorhersage_Nov25.pdf";
            if (!File.Exists(pdfFile))
            {
                GlobalLog.LogWarning("Could not find " + pdfFile);
                return -1;
            }
            
            //Adjust the order in the manual
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();
            helpChapters.Add(topic_FirstPage, "page_1");

            helpChapters.Add(topic_1, "1 Über die Erweiterung Satellitenbahn-Vorhersage");
            helpChapters.Add(topic_2, "2 Über dieses Handbuch");
            helpChapters.Add(topic_3, @"3 Über die Satellitenbahn-Vorhersage");
            helpChapters.Add(topic_3_1, "3.1 Satellitenbahn-Vorhersage starten");
            helpChapters.Add(topic_3_2, "3.2 Datenquelle (TLEs)");
            helpChapters.Add(topic_3_3, "3.3 Genauigkeit und Aktualität der Satellitenbahn-Vorhersage");
            helpChapters.Add(topic_4, "4 Werkzeugleiste Satellitenbahn-Vorhersage");
            helpChapters.Add(topic_4_1, "4.1 SOP-Ziellayer hinzufügen");
            helpChapters.Add(topic_4_2, "4.2 Tag/Nacht-Layer hinzufügen");
            helpChapters.Add(topic_5, "5 SOP-Layer im TOC");
            helpChapters.Add(topic_5_1, "5.1 SOP-Ziellayer");
            helpChapters.Add(topic_5_1_1, "5.1.1 Zu Layer zoomen");
            helpChapters.Add(topic_5_1_2, "5.1.2 Entfernen");
            helpChapters.Add(topic_5_1_3, "5.1.3 Nach oben/unten schieben");
            helpChapters.Add(topic_5_1_4, "5.1.4 Exportieren");
            helpChapters.Add(topic_5_1_5, "5.1.5 Punkt-Tabelle anzeigen");
            helpChapters.Add(topic_5_1_5_1, "5.1.5.1 Ausgewählte als GPKG speichern");
            helpChapters.Add(topic_5_1_5_2, "5.1.5.2 Sky Plot für Ausgewählte anzeigen");
            helpChapters.Add(topic_5_1_5_3, "5.1.5.3 Alle Punkte von diesem Pfad auswählen");
            helpChapters.Add(topic_5_1_5_4, "5.1.5.4 Zeitraum auf diesen Pfad einschränken");
            helpChapters.Add(topic_5_1_5_5, "5.1.5.5 Sichtbarkeitsanalyse für Satellitenposition aktivieren");
            helpChapters.Add(topic_5_1_5_6, "5.1.5.6 Beleuchtung setzen");
            helpChapters.Add(topic_5_1_5_7, "5.1.5.7 Ansichtspunkt erzeugen");
            helpChapters.Add(topic_5_1_5_8, "5.1.5.8 Flugbahn für Ausgewählte erzeugen");
            helpChapters.Add(topic_5_1_5_9, "5.1.5.9 3D Ansicht ausrichten");
            helpChapters.Add(topic_5_1_5_10, "5.1.5.10 Überflug für Ausgewählte animieren");
            helpChapters.Add(topic_5_1_5_11, "5.1.5.11 Ausgewählte als Feature einfügen");
            helpChapters.Add(topic_5_1_5_12, "5.1.5.12 Spaltenbreite anpassen");
            // Sections 5.1.6 to 5.1.8 again carry the keys tied to the swath table, sky plot and
            // DOP chapters.
            helpChapters.Add(topic_5_1_6, "5.1.6 Schwade-Tabelle anzeigen");
            helpChapters.Add(topic_5_1_7, "5.1.7 Sky Plot anzeigen");
            helpChapters.Add(topic_5_1_8, "5.1.8 DOP anzeigen");
            helpChapters.Add(topic_5_1_9, "5.1.9 Cache leeren");
            helpChapters.Add(topic_5_1_10, "5.1.10 Als GPKG speichern");
            helpChapters.Add(topic_5_1_11, "5.1.11 Eigenschaften");
            helpChapters.Add(topic_5_1_11_1, "5.1.11.1 Allgemein");
            // Same key as the English satellites page, so the satellite selection form opens this
            // German chapter.
            helpChapters.Add(topic_5_1_11_1_1, "5.1.11.1.1 Satelliten");
            helpChapters.Add(topic_5_1_11_2, "5.1.11.2 Geometrie");
            helpChapters.Add(topic_5_1_11_3, "5.1.11.3 Filter");
            helpChapters.Add(topic_5_2, "5.2 Tag/Nacht-Layer");
            helpChapters.Add(topic_5_2_1, "5.2.1 Eigenschaften");
            helpChapters.Add(topic_6, "6 Weiterführende Darstellungsmöglichkeiten");
            helpChapters.Add(topic_6_1, "6.1 Zeitschienenanimation");
            helpChapters.Add(topic_6_2, "6.2 Darstellung in der 3D Ansicht");
            helpChapters.Add(topic_7, "7 Verhalten beim Packen mit Pack&Go");

            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        /// <summary>
        /// Link topics with PDF
        /// </summary>
        private static int linkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
        {
            // Built per call, with the dictionary and PDF chosen by the calling language method.
            PdfHelpTopicsLinker tl = new PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);

            // The first page is tied to the help command's type, which OpenSatOrbPropHelpCommand
            // checks with HasHelpTopic to decide whether it is shown.
            tl.SetHelpTopic(topic_FirstPage, typeof(QUARONEX.LibViewer.Extensions.SatOrbProp.MapCommands.OpenSatOrbPropHelpCommand), null);
            // These four chapters are tied to the public string keys rather than to a type.
            tl.SetHelpTopic(topic_5_1_5, SatOrbProbPointsTableHelp);
            tl.SetHelpTopic(topic_5_1_6, SatOrbProbSwathsTableHelp);
            tl.SetHelpTopic(topic_5_1_7, SatOrbProbSkyMapHelp);
            tl.SetHelpTopic(topic_5_1_8, SatOrbProbDopValuesHelp);
            // The satellites properties page is tied to the satellite selection form's type.
            tl.SetHelpTopic(topic_5_1_11_1_1, typeof(Forms.SelectSatelliteForm), null);

            // Only six of the 45 topics get a target here; the returned count comes from the
            // linker.
            return tl.LinkedTopicsCount;
        }
        #endregion methods

    }
}
