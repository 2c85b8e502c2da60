/*
 * Registers help topics for a manual PDF in English or German. Each CreateHelp method checks that
 * its PDF exists in the program folder's Help subfolder and returns -1 after logging a warning if
 * it does not. Otherwise it builds a dictionary from shared topic keys to that language's heading
 * strings and passes it to linkTopics. linkTopics creates a PdfHelpTopicsLinker over the provider,
 * the dictionary and the PDF path, binds two topics to types, and returns the linker's
 * LinkedTopicsCount. Both languages use the same keys, so the two type bindings work with either
 * manual.
 */
using QUARONEX.LibGo.WinForms.Helpers;
using System.IO;

namespace QUARONEX.LibViewer.PackAndGoHelp
{
    public static class PackAndGoHelpTopics
    {
        /// <summary>
        /// The first-page key maps to "page_1" in both languages rather than to a numbered heading.
        /// </summary>
        private const string topic_FirstPage = "FirstPage";
        private const string topic_1 = "1";
        private const string topic_2 = "2";
        private const string topic_3 = "3";
        private const string topic_3_1 = "3_1";
        private const string topic_3_2 = "3_2";
        private const string topic_3_2_1 = "3_2_1";
        private const string topic_3_2_2 = "3_2_2";
        private const string topic_3_2_3 = "3_2_3";
        private const string topic_3_2_4 = "3_2_4";
        private const string topic_3_3 = "3_3";
        private const string topic_3_4 = "3_4";
        private const string topic_3_5 = "3_5";
        private const string topic_3_5_1 = "3_5_1";
        private const string topic_3_5_1_1 = "3_5_1_1";
        private const string topic_3_5_2 = "3_5_2";
        private const string topic_3_5_2_1 = "3_5_2_1";
        private const string topic_3_5_2_2 = "3_5_2_2";
        private const string topic_3_5_2_3 = "3_5_2_3";
        private const string topic_3_5_2_4 = "3_5_2_4";
        private const string topic_3_5_2_5 = "3_5_2_5";
        private const string topic_3_5_3 = "3_5_3";
        private const string topic_3_5_3_1 = "3_5_3_1";
        private const string topic_3_5_3_2 = "3_5_3_2";
        private const string topic_3_5_3_3 = "3_5_3_3";
        private const string topic_3_5_3_4 = "3_5_3_4";
        private const string topic_3_5_3_5 = "3_5_3_5";
        private const string topic_3_5_3_6 = "3_5_3_6";
        private const string topic_3_5_3_7 = "3_5_3_7";
        private const string topic_3_5_3_8 = "3_5_3_8";
        private const string topic_3_5_4 = "3_5_4";
        private const string topic_3_5_5 = "3_5_5";
        private const string topic_3_5_6 = "3_5_6";
        private const string topic_3_5_7 = "3_5_7";
        private const string topic_3_6 = "3_6";
        private const string topic_4 = "4";

        /// <summary>
        /// Returns -1 when the English PDF is missing, otherwise whatever count the linker reports.
        /// </summary>
        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {
            // The path is built with backslashes onto ProgramFolder, and the file name is fixed
            // for this language.
            string pdfFile = QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Manual_Ext_Pack&Go_Nov25.pdf";
            // The file is checked before anything is built, so no dictionary or linker is created
            // when the manual is absent.
            if (!File.Exists(pdfFile))
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogWarning("Could not find " + pdfFile);
                return -1;
            }

            // Dictionary.Add throws on a duplicate key, so each topic constant may be added only
            // once here.
            var helpChapters = new System.Collections.Generic.Dictionary<string, string>();
            helpChapters.Add(topic_FirstPage, "page_1");
            helpChapters.Add(topic_1, "1 About Pack&Go");
            helpChapters.Add(topic_2, "2 Preparation of the Project");
            helpChapters.Add(topic_3, "3 Pack&Go Dialog");
            helpChapters.Add(topic_3_1, "3.1 Specify Output");
            helpChapters.Add(topic_3_2, "3.2 Specify Storage Type and Components");
            helpChapters.Add(topic_3_2_1, "3.2.1 Container");
            helpChapters.Add(topic_3_2_2, "3.2.2 Split");
            helpChapters.Add(topic_3_2_3, "3.2.3 Protected");
            helpChapters.Add(topic_3_2_4, "3.2.4 Include Saved Window Layouts");
            helpChapters.Add(topic_3_3, "3.3 Extent Constraint");
            helpChapters.Add(topic_3_4, "3.4 Layer Overview, Settings, and Size");
            helpChapters.Add(topic_3_5, "3.5 Pack Settings");
            helpChapters.Add(topic_3_5_1, "3.5.1 Graphics");
            helpChapters.Add(topic_3_5_1_1, "3.5.1.1 Ignore Extent Constraint");
            helpChapters.Add(topic_3_5_2, "3.5.2 Vector Layer");
            helpChapters.Add(topic_3_5_2_1, "3.5.2.1 Ignore Extent Constraint");
            helpChapters.Add(topic_3_5_2_2, "3.5.2.2 Connection Info Only");
            helpChapters.Add(topic_3_5_2_3, "3.5.2.3 Selected Features Only");
            helpChapters.Add(topic_3_5_2_4, "3.5.2.4 Clip Features");
            helpChapters.Add(topic_3_5_2_5, "3.5.2.5 Only Features in Definition Query");
            helpChapters.Add(topic_3_5_3, "3.5.3 Raster Layer");
            helpChapters.Add(topic_3_5_3_1, "3.5.3.1 Ignore Extent Constraint");
            helpChapters.Add(topic_3_5_3_2, "3.5.3.2 Connection Info Only");
            helpChapters.Add(topic_3_5_3_3, "3.5.3.3 Apply Renderer");
            helpChapters.Add(topic_3_5_3_4, "3.5.3.4 Compression Quality");
            helpChapters.Add(topic_3_5_3_5, "3.5.3.5 Compress");
            helpChapters.Add(topic_3_5_3_6, "3.5.3.6 ZFP Tolerance");
            helpChapters.Add(topic_3_5_3_7, "3.5.3.7 Cell Size");
            helpChapters.Add(topic_3_5_3_8, "3.5.3.8 Orthorectify");
            helpChapters.Add(topic_3_5_4, "3.5.4 Mosaic Layer");
            helpChapters.Add(topic_3_5_5, "3.5.5 Point Clouds");
            helpChapters.Add(topic_3_5_6, "3.5.6 3D Models");
            helpChapters.Add(topic_3_5_7, "3.5.7 Web Services (WMS, TMS, WFS, 3D Tiles)");
            helpChapters.Add(topic_3_6, "3.6 Run Packing");
            helpChapters.Add(topic_4, "4 Read and Reuse Pack&Go Projects");

            // Hands over the full English dictionary, and linkTopics adds the same two type
            // bindings as for German.
            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        /// <summary>
        /// Follows the same steps as CreateHelpEN but uses the German PDF name and German heading
        /// strings over the identical key set, returning -1 when the file is missing.
        /// </summary>
        public static int CreateHelpDE(HelpTopicProvider helpProvider)
        {
            string pdfFile = QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Handbuch_Ext_Pack&Go_Nov25.pdf";
            if (!File.Exists(pdfFile))
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogWarning("Could not find " + pdfFile);
                return -1;
            }

            // Every key added in CreateHelpEN is added here too, so the two lists stay in step and
            // linkTopics finds its keys in either language.
            var helpChapters = new System.Collections.Generic.Dictionary<string, string>();
            helpChapters.Add(topic_FirstPage, "page_1");
            helpChapters.Add(topic_1, "1 Über Pack&Go");
            helpChapters.Add(topic_2, "2 Vorbereitung des Projekts");
            helpChapters.Add(topic_3, "3 Dialog Pack&Go");
            helpChapters.Add(topic_3_1, "3.1 Speicherort angeben");
            helpChapters.Add(topic_3_2, "3.2 Speicherart und Bestandteile angeben");
            helpChapters.Add(topic_3_2_1, "3.2.1 Container");
            helpChapters.Add(topic_3_2_2, "3.2.2 Aufteilen");
            helpChapters.Add(topic_3_2_3, "3.2.3 Geschützt");
            helpChapters.Add(topic_3_2_4, "3.2.4 Gespeicherte Fensteranordnungen einbinden");
            helpChapters.Add(topic_3_3, "3.3 Ausdehnungsbeschränkung");
            helpChapters.Add(topic_3_4, "3.4 Layer-Übersicht, Einstellungen und Größe");
            helpChapters.Add(topic_3_5, "3.5 Packeinstellungen");
            helpChapters.Add(topic_3_5_1, "3.5.1 Grafiken");
            helpChapters.Add(topic_3_5_1_1, "3.5.1.1 Ausdehnungsbeschränkung ignorieren");
            helpChapters.Add(topic_3_5_2, "3.5.2 Vektorlayer");
            helpChapters.Add(topic_3_5_2_1, "3.5.2.1 Ausdehnungsbeschränkung ignorieren");
            helpChapters.Add(topic_3_5_2_2, "3.5.2.2 Nur Verbindungsdetails");
            helpChapters.Add(topic_3_5_2_3, "3.5.2.3 Nur ausgewählte Features");
            helpChapters.Add(topic_3_5_2_4, "3.5.2.4 Features zuschneiden");
            helpChapters.Add(topic_3_5_2_5, "3.5.2.5 Nur Features in Abfragedefinition");
            helpChapters.Add(topic_3_5_3, "3.5.3 Rasterlayer");
            helpChapters.Add(topic_3_5_3_1, "3.5.3.1 Ausdehnungsbeschränkung ignorieren");
            helpChapters.Add(topic_3_5_3_2, "3.5.3.2 Nur Verbindungsdetails");
            helpChapters.Add(topic_3_5_3_3, "3.5.3.3 Renderer anwenden");
            helpChapters.Add(topic_3_5_3_4, "3.5.3.4 Kompressionsqualität");
            helpChapters.Add(topic_3_5_3_5, "3.5.3.5 Komprimieren");
            helpChapters.Add(topic_3_5_3_6, "3.5.3.6 ZFP-Toleranz");
            helpChapters.Add(topic_3_5_3_7, "3.5.3.7 Pixelgröße");
            helpChapters.Add(topic_3_5_3_8, "3.5.3.8 Orthorektifizieren");
            helpChapters.Add(topic_3_5_4, "3.5.4 Mosaiklayer");
            helpChapters.Add(topic_3_5_5, "3.5.5 Punktwolken");
            helpChapters.Add(topic_3_5_6, "3.5.6 3D Modelle");
            helpChapters.Add(topic_3_5_7, "3.5.7 Web Services (WMS, TMS, WFS, 3D Tiles)");
            helpChapters.Add(topic_3_6, "3.6 Packen ausführen");
            helpChapters.Add(topic_4, "4 Pack&Go-Projekte lesen und weiterverwenden");

            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        /// <summary>
        /// Both CreateHelp methods finish here, so the type bindings do not depend on the language
        /// and only the dictionary and PDF path differ.
        /// </summary>
        private static int linkTopics(HelpTopicProvider helpProvider, System.Collections.Generic.Dictionary<string, string> helpChapters, string pdfFile)
        {
            var linker = new PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);

            // Binds the first-page entry to OpenPackAndGoHelpCommand and chapter 3 to
            // PackAndGoForm, while the other keys reach the linker only through the dictionary.
            linker.SetHelpTopic(topic_FirstPage, typeof(MapCommands.OpenPackAndGoHelpCommand));
            linker.SetHelpTopic(topic_3, typeof(Forms.PackAndGoForm));

            // This becomes the CreateHelp result, and the CreateHelp methods themselves return -1
            // only in their missing-file branches.
            return linker.LinkedTopicsCount;
        }
    }
}
