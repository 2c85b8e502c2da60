/*
 * Registers the Pack&Go PDF manual, English or German, as context help with the given
 * HelpTopicProvider. Each public Create method builds its own file path and checks that the file
 * exists. If it is missing, the method logs a warning and returns -1 without touching the
 * provider. Otherwise it fills a dictionary from the shared topic constants to that language's
 * chapter titles. It then hands the dictionary and path to linkTopics, which builds a
 * PdfHelpTopicsLinker, binds two topics to UI types and returns the linker's LinkedTopicsCount.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.PackAndGoHelp
{
  public static class HelpTopics
  {
    #region constant topic names

    /// <summary>
    /// Maps to "page_1" in both languages instead of a numbered chapter title, and linkTopics binds
    /// it to the open-help command type.
    /// </summary>
    const string topic_FirstPage = "FirstPage";

    /// <summary>
    /// Key values follow the chapter numbering with underscores for dots, as the dictionaries show
    /// ("3_5_2" is "3.5.2 ..."). Top-level chapters keep a trailing underscore. Both language
    /// dictionaries use the same keys, so one key names the matching chapter in each manual.
    /// </summary>
    const string topic_1_ = "1_";
    const string topic_2_ = "2_";
    const string topic_3_ = "3_";
    const string topic_3_1 = "3_1";
    const string topic_3_2 = "3_2";
    const string topic_3_2_1 = "3_2_1";
    const string topic_3_2_2 = "3_2_2";
    const string topic_3_2_3 = "3_2_3";
    const string topic_3_3 = "3_3";
    const string topic_3_4 = "3_4";
    const string topic_3_5 = "3_5";
    const string topic_3_5_1 = "3_5_1";
    const string topic_3_5_1_1 = "3_5_1_1";
    const string topic_3_5_2 = "3_5_2";
    const string topic_3_5_2_1 = "3_5_2_1";
    const string topic_3_5_2_2 = "3_5_2_2";
    const string topic_3_5_2_3 = "3_5_2_3";
    const string topic_3_5_2_4 = "3_5_2_4";
    const string topic_3_5_2_5 = "3_5_2_5";
    const string topic_3_5_3 = "3_5_3";
    const string topic_3_5_3_1 = "3_5_3_1";
    const string topic_3_5_3_2 = "3_5_3_2";
    const string topic_3_5_3_3 = "3_5_3_3";
    const string topic_3_5_3_4 = "3_5_3_4";
    const string topic_3_5_3_5 = "3_5_3_5";
    const string topic_3_5_3_6 = "3_5_3_6";
    const string topic_3_5_3_7 = "3_5_3_7";
    const string topic_3_5_3_8 = "3_5_3_8";
    const string topic_3_5_4 = "3_5_4";
    const string topic_3_5_5 = "3_5_5";
    const string topic_3_5_6 = "3_5_6";
    const string topic_3_6 = "3_6";
    const string topic_4_ = "4_";

    #endregion
    /// <summary >
    /// Creates English help and links the help topics to the chapters of the PDF manual.
    /// </summary>
    public static int CreateHelpEN(QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider helpProvider)
    {
      // The file name is fixed per language. The existence check runs before any dictionary or
      // linker work, so a missing manual skips all linking.
      string helpFile = LibGo.Helpers.MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Manual_Ext_Pack&Go_Jan21.pdf";
      if (!System.IO.File.Exists(helpFile))
      {
        LibGo.Helpers.GlobalLog.LogWarning("Could not find " + helpFile, true);
        // -1 means the manual file was not found. On success the method instead returns the count
        // reported by the linker.
        return -1;
      }
      // Dictionary.Add throws ArgumentException on a duplicate key, so each topic constant may be
      // added only once. All 34 constants are added here, each paired with the English chapter
      // title.
      var helpChapters = new Dictionary<string, string>();
      helpChapters.Add(topic_FirstPage, "page_1");
      helpChapters.Add(topic_1_, "1. About Pack&Go");
      helpChapters.Add(topic_2_, "2. Preparation of the Project");
      helpChapters.Add(topic_3_, "3. Pack&Go Dialog");
      helpChapters.Add(topic_3_1, "3.1 Specify Output");
      helpChapters.Add(topic_3_2, "3.2 Specify Storage Type and Components");
      helpChapters.Add(topic_3_2_1, "3.2.1 Container");
      helpChapters.Add(topic_3_2_2, "3.2.2 Split");
      helpChapters.Add(topic_3_2_3, "3.2.3 Include Layout");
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
      helpChapters.Add(topic_3_6, "3.6 Run Packing");
      helpChapters.Add(topic_4_, "4. Read and reuse Pack&Go Projects");
      // For example, key "3_2_2" is passed to the linker with the title "3.2.2 Split" and the
      // English PDF path.
      return linkTopics(helpProvider, helpChapters, helpFile);
    }

    /// <summary >
    /// Creates German help and links the help topics to the chapters of the PDF manual.
    /// </summary>
    public static int CreateHelpDE(QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider helpProvider)
    {
      // The same flow as CreateHelpEN, with the German manual file.
      string helpFile = LibGo.Helpers.MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Handbuch_Ext_Pack&Go_Jan21.pdf";
      if (!System.IO.File.Exists(helpFile))
      {
        LibGo.Helpers.GlobalLog.LogWarning("Could not find " + helpFile, true);
        return -1;
      }
      // Holds the same 34 keys in the same order as the English dictionary, so a new topic needs a
      // constant and an entry in both methods.
      var helpChapters = new Dictionary<string, string>();
      helpChapters.Add(topic_FirstPage, "page_1");
      helpChapters.Add(topic_1_, "1. Über Pack&Go");
      helpChapters.Add(topic_2_, "2. Vorbereitung des Projekts");
      helpChapters.Add(topic_3_, "3. Dialog Pack&Go");
      helpChapters.Add(topic_3_1, "3.1 Speicherort angeben");
      helpChapters.Add(topic_3_2, "3.2 Speicherart und Bestandteile angeben");
      helpChapters.Add(topic_3_2_1, "3.2.1 Container");
      helpChapters.Add(topic_3_2_2, "3.2.2 Aufteilen");
      helpChapters.Add(topic_3_2_3, "3.2.3 Layout einbinden");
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
      helpChapters.Add(topic_3_5_6, "3.5.6 3D-Modelle");
      helpChapters.Add(topic_3_6, "3.6 Packen ausführen");
      helpChapters.Add(topic_4_, "4. Pack&Go-Projekte lesen und weiterverwenden");
      return linkTopics(helpProvider, helpChapters, helpFile);
    }

    /// <summary>
    /// Shared by both languages, so the set of topics bound to UI types does not depend on which
    /// manual was loaded. The linker receives the provider, the full chapter dictionary and the PDF
    /// path.
    /// </summary>
    private static int linkTopics(QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
    {
      LibGo.WinForms.Helpers.PdfHelpTopicsLinker pdfHelpTopicsLinker = new LibGo.WinForms.Helpers.PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);
      // Only two of the 34 topics are bound to types: FirstPage to the command that opens Pack&Go
      // help, and chapter 3 to the Pack&Go form. The other dictionary entries reach the linker
      // only through its constructor.
      pdfHelpTopicsLinker.SetHelpTopic(topic_FirstPage, typeof(LibViewer.MapCommands.OpenPackAndGoHelpCommand));
      pdfHelpTopicsLinker.SetHelpTopic(topic_3_, typeof(LibViewer.Forms.PackAndGoForm));
      // The linker reports this count itself, and CreateHelpEN or CreateHelpDE return it unchanged
      // to their caller.
      return pdfHelpTopicsLinker.LinkedTopicsCount;
    }
  }
}
