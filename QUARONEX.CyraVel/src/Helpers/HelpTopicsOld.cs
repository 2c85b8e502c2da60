/*
 * Finds a French CHM help manual in the program's Help folder and builds a dictionary that maps
 * short topic keys to pages, or to anchors within pages, of that manual. It then passes the
 * dictionary and the file path to a ChmHelpTopicsLinker, which is told which form or control type
 * belongs to which key. CreateHelpFR is the entry point: it checks that the file exists, fills the
 * dictionary, then calls linkTopics and returns its result unchanged. The key strings are shared
 * constants, so the dictionary entries and the later type registrations always use the same
 * spellings. The class holds no fields, so each call builds a fresh dictionary and linker.
 */
using System.Collections.Generic;
using System.IO;
using QUARONEX.CyraVel.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;

namespace QUARONEX.CyraVel.Helpers
{
    /// <summary>
    /// A static class with no mutable state. Its only shared data is the set of private constant
    /// keys, which CreateHelpFR and linkTopics both read.
    /// </summary>
    public static class HelpTopicsOld
    {
        #region help topics

        /// <summary>
        /// Key for the manual's title page. linkTopics attaches it to the main application form, so
        /// that form gets the broadest topic.
        /// </summary>
        const string topic_GeoMap = "GeoMap";
        /// <summary>
        /// Each remaining key repeats the numeric prefix of the anchor or page it maps to, with
        /// underscores between the levels. For example, topic_3_1_1_2_1 holds "3_1_1_2_1", and its
        /// dictionary value ends in "#3_1_1_2_1_Ouvrir_une". The keys must stay distinct, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        const string topic_1 = "1";
        const string topic_1_1 = "1_1";
        const string topic_1_2 = "1_2";
        const string topic_2 = "2";
        const string topic_2_1 = "2_1";
        const string topic_2_1_1 = "2_1_1";
        const string topic_2_1_2 = "2_1_2";
        const string topic_2_1_3 = "2_1_3";
        const string topic_2_1_4 = "2_1_4";
        const string topic_2_1_5 = "2_1_5";
        const string topic_2_1_6 = "2_1_6";
        const string topic_2_1_7 = "2_1_7";
        /// <summary>
        /// The 2_2 subtree goes four levels deep. Keys 2_2_1_1 to 2_2_1_9 all point to anchors on
        /// the chapter 2 page.
        /// </summary>
        const string topic_2_2 = "2_2";
        const string topic_2_2_1 = "2_2_1";
        const string topic_2_2_1_1 = "2_2_1_1";
        const string topic_2_2_1_2 = "2_2_1_2";
        const string topic_2_2_1_3 = "2_2_1_3";
        const string topic_2_2_1_4 = "2_2_1_4";
        const string topic_2_2_1_5 = "2_2_1_5";
        const string topic_2_2_1_6 = "2_2_1_6";
        const string topic_2_2_1_7 = "2_2_1_7";
        const string topic_2_2_1_8 = "2_2_1_8";
        const string topic_2_2_1_9 = "2_2_1_9";
        const string topic_2_2_2 = "2_2_2";
        const string topic_2_2_3 = "2_2_3";
        const string topic_2_2_3_1 = "2_2_3_1";
        const string topic_2_2_3_2 = "2_2_3_2";
        const string topic_2_2_3_3 = "2_2_3_3";
        const string topic_2_3 = "2_3";
        const string topic_2_4 = "2_4";
        /// <summary>
        /// Chapter 3 holds the deepest keys. The 3_1_1_2 branch reaches five levels, from 3_1_1_2_1
        /// to 3_1_1_2_7.
        /// </summary>
        const string topic_3 = "3";
        const string topic_3_1 = "3_1";
        const string topic_3_1_1 = "3_1_1";
        const string topic_3_1_1_1 = "3_1_1_1";
        const string topic_3_1_1_2 = "3_1_1_2";
        const string topic_3_1_1_2_1 = "3_1_1_2_1";
        const string topic_3_1_1_2_2 = "3_1_1_2_2";
        const string topic_3_1_1_2_3 = "3_1_1_2_3";
        const string topic_3_1_1_2_4 = "3_1_1_2_4";
        const string topic_3_1_1_2_5 = "3_1_1_2_5";
        const string topic_3_1_1_2_6 = "3_1_1_2_6";
        const string topic_3_1_1_2_7 = "3_1_1_2_7";
        const string topic_3_1_1_3 = "3_1_1_3";
        const string topic_3_1_1_4 = "3_1_1_4";
        const string topic_3_1_2 = "3_1_2";
        const string topic_3_1_3 = "3_1_3";
        const string topic_3_1_4 = "3_1_4";
        const string topic_3_1_5 = "3_1_5";
        const string topic_3_1_6 = "3_1_6";
        const string topic_3_2 = "3_2";
        const string topic_3_2_1 = "3_2_1";
        const string topic_3_2_2 = "3_2_2";
        const string topic_3_2_3 = "3_2_3";
        const string topic_3_2_4 = "3_2_4";
        const string topic_3_2_5 = "3_2_5";
        const string topic_3_2_5_1 = "3_2_5_1";
        const string topic_3_2_5_1_1 = "3_2_5_1_1";
        const string topic_3_2_5_1_2 = "3_2_5_1_2";
        const string topic_3_2_5_1_3 = "3_2_5_1_3";
        const string topic_3_2_5_1_4 = "3_2_5_1_4";
        const string topic_3_2_5_2 = "3_2_5_2";
        const string topic_3_2_5_3 = "3_2_5_3";
        const string topic_3_2_5_3_1 = "3_2_5_3_1";
        const string topic_3_2_5_3_2 = "3_2_5_3_2";
        const string topic_3_2_6 = "3_2_6";
        const string topic_3_2_6_1 = "3_2_6_1";
        const string topic_3_3 = "3_3";
        const string topic_3_3_1 = "3_3_1";
        const string topic_3_3_2 = "3_3_2";
        const string topic_3_3_3 = "3_3_3";
        const string topic_3_3_4 = "3_3_4";
        const string topic_3_3_4_1 = "3_3_4_1";
        const string topic_3_3_4_2 = "3_3_4_2";
        const string topic_3_3_4_3 = "3_3_4_3";
        const string topic_3_3_4_4 = "3_3_4_4";
        const string topic_3_3_4_5 = "3_3_4_5";
        const string topic_4 = "4";
        const string topic_4_1 = "4_1";
        const string topic_4_1_1 = "4_1_1";
        const string topic_4_1_2 = "4_1_2";
        const string topic_4_1_3 = "4_1_3";
        const string topic_4_1_4 = "4_1_4";
        const string topic_4_1_5 = "4_1_5";
        const string topic_4_2 = "4_2";
        const string topic_4_2_1 = "4_2_1";
        const string topic_4_2_2 = "4_2_2";
        const string topic_4_2_3 = "4_2_3";
        const string topic_4_2_4 = "4_2_4";
        const string topic_4_2_5 = "4_2_5";
        const string topic_4_2_6 = "4_2_6";
        const string topic_4_2_7 = "4_2_7";
        const string topic_4_2_8 = "4_2_8";
        const string topic_4_2_9 = "4_2_9";
        /// <summary>
        /// Two-digit last parts such as 4_2_10 follow the same underscore pattern as the other
        /// keys. Their anchor values in CreateHelpFR have no underscore after the number, and the
        /// dictionary absorbs that difference, so callers only ever use the key.
        /// </summary>
        const string topic_4_2_10 = "4_2_10";
        const string topic_4_2_11 = "4_2_11";
        const string topic_4_2_12 = "4_2_12";
        const string topic_4_2_13 = "4_2_13";
        const string topic_4_2_14 = "4_2_14";
        const string topic_4_3 = "4_3";
        const string topic_4_3_1 = "4_3_1";
        const string topic_4_3_2 = "4_3_2";
        const string topic_4_3_3 = "4_3_3";
        const string topic_4_3_4 = "4_3_4";
        const string topic_4_3_5 = "4_3_5";
        const string topic_4_3_6 = "4_3_6";
        const string topic_4_3_7 = "4_3_7";
        const string topic_4_3_8 = "4_3_8";
        const string topic_4_3_9 = "4_3_9";
        const string topic_4_3_10 = "4_3_10";
        const string topic_4_3_11 = "4_3_11";
        const string topic_4_3_12 = "4_3_12";
        const string topic_4_3_13 = "4_3_13";
        const string topic_4_3_14 = "4_3_14";
        const string topic_4_3_15 = "4_3_15";
        const string topic_4_3_16 = "4_3_16";
        const string topic_4_4 = "4_4";
        const string topic_4_4_1 = "4_4_1";
        const string topic_4_4_1_1 = "4_4_1_1";
        const string topic_4_4_1_2 = "4_4_1_2";
        const string topic_4_4_2 = "4_4_2";
        const string topic_4_4_3 = "4_4_3";
        const string topic_4_4_4 = "4_4_4";
        const string topic_4_4_5 = "4_4_5";
        const string topic_4_5 = "4_5";
        const string topic_4_5_1 = "4_5_1";
        const string topic_4_5_2 = "4_5_2";
        const string topic_4_5_3 = "4_5_3";
        const string topic_4_5_4 = "4_5_4";
        const string topic_4_6 = "4_6";
        const string topic_4_6_1 = "4_6_1";
        const string topic_4_6_2 = "4_6_2";
        const string topic_4_6_3 = "4_6_3";
        const string topic_4_6_4 = "4_6_4";
        const string topic_4_6_5 = "4_6_5";
        const string topic_4_6_6 = "4_6_6";
        const string topic_4_6_7 = "4_6_7";
        const string topic_4_7 = "4_7";
        const string topic_4_7_1 = "4_7_1";
        const string topic_4_7_2 = "4_7_2";
        const string topic_4_7_3 = "4_7_3";
        const string topic_4_7_4 = "4_7_4";
        const string topic_4_8 = "4_8";
        const string topic_4_8_1 = "4_8_1";
        const string topic_4_8_2 = "4_8_2";
        const string topic_4_8_3 = "4_8_3";
        const string topic_4_8_3_1 = "4_8_3_1";
        const string topic_4_8_3_2 = "4_8_3_2";
        const string topic_4_8_3_3 = "4_8_3_3";
        const string topic_4_8_3_4 = "4_8_3_4";
        const string topic_4_8_4 = "4_8_4";
        const string topic_4_8_5 = "4_8_5";
        const string topic_4_8_5_1 = "4_8_5_1";
        const string topic_4_8_5_2 = "4_8_5_2";
        const string topic_4_8_6 = "4_8_6";

        #endregion

        /// <summary>
        /// Returns -1 when the manual is missing. Otherwise it returns linkTopics' result, the
        /// linker's LinkedTopicsCount. The caller can therefore tell a missing file apart from a
        /// completed link pass by checking for -1.
        /// </summary>
        public static int CreateHelpFR(HelpTopicProvider helpProvider)
        {
            // The path is the program folder plus a fixed relative part, joined with backslashes.
            // If ProgramFolder is P, the file checked is P\Help\GeoMap_Manual_FR_v100.chm.
            var helpFile =
                $"{MiscHelpers.ProgramFolder}\\Help\\GeoMap_Manual_FR_v100.chm";
            // Checking before any dictionary work means nothing is built and no linker is created
            // when the file is absent.
            if (!File.Exists(helpFile))
            {
                // The warning includes the full path that was tried, so the log shows where the
                // manual was expected.
                GlobalLog.LogWarning($"Could not find {helpFile}");
                return -1;
            }

            // A Dictionary with the default comparer, so key lookups are case-sensitive and
            // ordinal. Every Add below uses a different constant; adding an existing key again
            // would throw ArgumentException and abort the whole method.
            var topics = new Dictionary<string, string>();
            // Each value names an HTML page inside the CHM. A "#" may follow, and the text after
            // it is an anchor within that page. The title page entry has no anchor.
            topics.Add(topic_GeoMap, @"GeoMap_Manual_FR_100.htm");
            // Top-level chapter keys map to a page alone, and their subsections map to anchors on
            // that same page. Here 1_1 and 1_2 share the page of key 1.
            topics.Add(topic_1, @"1_Tour_d_horizon.htm");
            topics.Add(topic_1_1, @"1_Tour_d_horizon.htm#1_1_Description");
            topics.Add(topic_1_2, @"1_Tour_d_horizon.htm#1_2_Configuration");

            // The chapter 2 page name has accented characters. These are kept exactly as written
            // in the verbatim literal, and every chapter 2 entry repeats the same page name before
            // its anchor.
            topics.Add(topic_2, @"2_Prise_en_main_démarrage_du_programme.htm");
            topics.Add(topic_2_1,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_Interface_graphique");
            topics.Add(topic_2_1_1,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_1_Barre_de_menus");
            topics.Add(topic_2_1_2,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_2_Barre_d_outils");
            topics.Add(topic_2_1_3,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_3_Barre_d_outils_d");
            topics.Add(topic_2_1_4,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_4_La_table_des_mati");
            topics.Add(topic_2_1_5,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_5_Fen_tre_de_carte");
            topics.Add(topic_2_1_6,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_6_Barre_d_outils");
            topics.Add(topic_2_1_7,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_1_7_Barre_d_tat");
            topics.Add(topic_2_2,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_Ajustage");
            topics.Add(topic_2_2_1,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_Ajustages_g_n_raux");
            topics.Add(topic_2_2_1_1,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_1_Ajustages_d_di_s");
            topics.Add(topic_2_2_1_2,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_2_Couche_de");
            topics.Add(topic_2_2_1_3,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_3_S_miologie");
            topics.Add(topic_2_2_1_4,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_4_Ajustages_des");
            topics.Add(topic_2_2_1_5,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_5_Ajustages_des");
            // Another entry on the same chapter 2 page. Each value is a separate string literal,
            // so renaming the page means editing every line that repeats it.
            topics.Add(topic_2_2_1_6, @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_6_GPS");
            topics.Add(topic_2_2_1_7,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_7_Aspect_de_la_fen");
            topics.Add(topic_2_2_1_8,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_8_dition_de_donn");
            topics.Add(topic_2_2_1_9,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_1_9_Autres");
            topics.Add(topic_2_2_2,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_2_S_miologie");
            topics.Add(topic_2_2_3,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_3_Propri_t_s_de_jeux");
            topics.Add(topic_2_2_3_1,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_3_1_Propri_t_s_d_l");
            topics.Add(topic_2_2_3_2,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_3_2_Propri_t_s_de");
            topics.Add(topic_2_2_3_3,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_2_3_3_Propri_t_s_de");
            topics.Add(topic_2_3,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_3_Format_de_fichiers");
            topics.Add(topic_2_4,
                @"2_Prise_en_main_démarrage_du_programme.htm#2_4_Arborescence_de_r");

            // Chapter 3 entries all share this page name. Its submenus (3_1), context menus (3_2)
            // and toolbars (3_3) are grouped below in that order.
            topics.Add(topic_3, @"3_Fonctionnalités_générales.htm");
            topics.Add(topic_3_1, @"3_Fonctionnalités_générales.htm#3_1_Menus");
            topics.Add(topic_3_1_1,
                @"3_Fonctionnalités_générales.htm#3_1_1_Menu_Fichier");
            topics.Add(topic_3_1_1_1,
                @"3_Fonctionnalités_générales.htm#3_1_1_1_Ouvrir");
            topics.Add(topic_3_1_1_2,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_Ajouter_donn_es");
            // Keys 3_1_1_2_1 to 3_1_1_2_4 point to anchors that differ only in their numeric
            // prefix. The number is what keeps the values apart.
            topics.Add(topic_3_1_1_2_1,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_1_Ouvrir_une");
            topics.Add(topic_3_1_1_2_2,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_2_Ouvrir_une");
            topics.Add(topic_3_1_1_2_3,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_3_Ouvrir_une");
            topics.Add(topic_3_1_1_2_4,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_4_Ouvrir_une");
            topics.Add(topic_3_1_1_2_5,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_5_Ouvrir_un");
            topics.Add(topic_3_1_1_2_6,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_6_Connexion_une");
            topics.Add(topic_3_1_1_2_7,
                @"3_Fonctionnalités_générales.htm#3_1_1_2_7_Connexion_WFS");
            topics.Add(topic_3_1_1_3,
                @"3_Fonctionnalités_générales.htm#3_1_1_3_Imprimer");
            topics.Add(topic_3_1_1_4,
                @"3_Fonctionnalités_générales.htm#3_1_1_4_Quitter");

            // Different keys may map to similar text. For example, 3_1_3 and 3_1_5 both end in
            // "Menu_Extras" but differ in prefix, and the dictionary allows identical values
            // anyway.
            topics.Add(topic_3_1_2,
                @"3_Fonctionnalités_générales.htm#3_1_2_Menu_Fen_tre");
            topics.Add(topic_3_1_3,
                @"3_Fonctionnalités_générales.htm#3_1_3_Menu_Extras");
            topics.Add(topic_3_1_4,
                @"3_Fonctionnalités_générales.htm#3_1_4_Menu_GPS");
            topics.Add(topic_3_1_5,
                @"3_Fonctionnalités_générales.htm#3_1_5_Menu_Extras");
            topics.Add(topic_3_1_6,
                @"3_Fonctionnalités_générales.htm#3_1_6_Menu_Aide");

            // Context-menu entries. Under 3_2_5, the branches 3_2_5_1 and 3_2_5_3 each have their
            // own sub-keys.
            topics.Add(topic_3_2,
                @"3_Fonctionnalités_générales.htm#3_2_Menus_contextuels");
            topics.Add(topic_3_2_1,
                @"3_Fonctionnalités_générales.htm#3_2_1_Menu_contextuel_du");
            topics.Add(topic_3_2_2,
                @"3_Fonctionnalités_générales.htm#3_2_2_Menu_contextuel_du");
            topics.Add(topic_3_2_3,
                @"3_Fonctionnalités_générales.htm#3_2_3_Menu_contextuel_d");
            topics.Add(topic_3_2_4,
                @"3_Fonctionnalités_générales.htm#3_2_4_Menu_contextuel_d");
            topics.Add(topic_3_2_5,
                @"3_Fonctionnalités_générales.htm#3_2_5_Menu_contextuel_d");
            topics.Add(topic_3_2_5_1,
                @"3_Fonctionnalités_générales.htm#3_2_5_1_Table_d_attributs");
            topics.Add(topic_3_2_5_1_1,
                @"3_Fonctionnalités_générales.htm#3_2_5_1_1_S_lection_d");
            topics.Add(topic_3_2_5_1_2,
                @"3_Fonctionnalités_générales.htm#3_2_5_1_2_S_lection_d");
            topics.Add(topic_3_2_5_1_3,
                @"3_Fonctionnalités_générales.htm#3_2_5_1_3_Ajouter");
            topics.Add(topic_3_2_5_1_4,
                @"3_Fonctionnalités_générales.htm#3_2_5_1_4_Supprimer_les");
            topics.Add(topic_3_2_5_2,
                @"3_Fonctionnalités_générales.htm#3_2_5_2_Exporter_une");
            topics.Add(topic_3_2_5_3,
                @"3_Fonctionnalités_générales.htm#3_2_5_3_Propri_t_s_de");
            topics.Add(topic_3_2_5_3_1,
                @"3_Fonctionnalités_générales.htm#3_2_5_3_1_Requ_te_de_d");
            topics.Add(topic_3_2_5_3_2,
                @"3_Fonctionnalités_générales.htm#3_2_5_3_2_S_miologie");
            topics.Add(topic_3_2_6,
                @"3_Fonctionnalités_générales.htm#3_2_6_Menu_contextuel");
            topics.Add(topic_3_2_6_1,
                @"3_Fonctionnalités_générales.htm#3_2_6_1_Exporter_la_trame");

            // Toolbar entries. The 3_3_4 group has five children, and linkTopics links the last of
            // them, 3_3_4_5, to a form.
            topics.Add(topic_3_3, @"3_Fonctionnalités_générales.htm#3_3_Barres_d_outils");
            topics.Add(topic_3_3_1,
                @"3_Fonctionnalités_générales.htm#3_3_1_Fonctions_g_n");
            topics.Add(topic_3_3_2,
                @"3_Fonctionnalités_générales.htm#3_3_2_Barre_d_outils_d");
            topics.Add(topic_3_3_3,
                @"3_Fonctionnalités_générales.htm#3_3_3_Barre_d_outils_d");
            topics.Add(topic_3_3_4,
                @"3_Fonctionnalités_générales.htm#3_3_4_Outils_de_repr");
            topics.Add(topic_3_3_4_1,
                @"3_Fonctionnalités_générales.htm#3_3_4_1_Estompage");
            topics.Add(topic_3_3_4_2,
                @"3_Fonctionnalités_générales.htm#3_3_4_2_Affichage_d");
            // These two anchors contain the character ‘ as written. It is part of the string value
            // and is passed on unchanged with the rest.
            topics.Add(topic_3_3_4_3,
                @"3_Fonctionnalités_générales.htm#3_3_4_3_Vue_d‘ensemble");
            topics.Add(topic_3_3_4_4,
                @"3_Fonctionnalités_générales.htm#3_3_4_4_Barre_d‘_chelle");
            topics.Add(topic_3_3_4_5,
                @"3_Fonctionnalités_générales.htm#3_3_4_5_Export_Map");

            // Chapter 4 entries all use this page. Sections 4_1 to 4_8 each start with an anchor
            // naming the module, followed by their sub-keys.
            topics.Add(topic_4, @"4_Modules.htm");
            topics.Add(topic_4_1, @"4_Modules.htm#4_1_Module_S_miologie");
            topics.Add(topic_4_1_1, @"4_Modules.htm#4_1_1_Symboles_de_point");
            topics.Add(topic_4_1_2, @"4_Modules.htm#4_1_2_Symboles_de_ligne");
            topics.Add(topic_4_1_3, @"4_Modules.htm#4_1_3_Symboles_de_surface");
            topics.Add(topic_4_1_4, @"4_Modules.htm#4_1_4_tiquette");
            topics.Add(topic_4_1_5, @"4_Modules.htm#4_1_5_Utilisation_des");
            topics.Add(topic_4_2, @"4_Modules.htm#4_2_Module_l_ments");
            topics.Add(topic_4_2_1, @"4_Modules.htm#4_2_1_dition_d_l_ments");
            topics.Add(topic_4_2_2, @"4_Modules.htm#4_2_2_Ajouter_une_zone_d");
            topics.Add(topic_4_2_3, @"4_Modules.htm#4_2_3_Ajouter_un_point");
            topics.Add(topic_4_2_4, @"4_Modules.htm#4_2_4_Ajouter_des_lignes");
            topics.Add(topic_4_2_5, @"4_Modules.htm#4_2_5_Ajouter_un");
            topics.Add(topic_4_2_6, @"4_Modules.htm#4_2_6_Ajouter_un_polygone");
            topics.Add(topic_4_2_7, @"4_Modules.htm#4_2_7_Ajouter_un_cercle");
            topics.Add(topic_4_2_8, @"4_Modules.htm#4_2_8_Ajouter_un_texte");
            topics.Add(topic_4_2_9, @"4_Modules.htm#4_2_9_Ajouter_une_image");
            // From 4_2_10 onward, the anchor text puts the words straight after the number, for
            // example "4_2_10Ajouter". The key constant itself keeps the regular underscore form.
            topics.Add(topic_4_2_10, @"4_Modules.htm#4_2_10Ajouter_un_mod_le");
            topics.Add(topic_4_2_11, @"4_Modules.htm#4_2_11Ajouter_un_l_ment");
            topics.Add(topic_4_2_12, @"4_Modules.htm#4_2_12Ouvrir_multim_dia");
            topics.Add(topic_4_2_13, @"4_Modules.htm#4_2_13Convertir_les");
            topics.Add(topic_4_2_14, @"4_Modules.htm#4_2_14S_miologie");
            topics.Add(topic_4_3, @"4_Modules.htm#4_3_Module_Donn_es");
            topics.Add(topic_4_3_1, @"4_Modules.htm#4_3_1_G_n_rer_fichier");
            topics.Add(topic_4_3_2, @"4_Modules.htm#4_3_2_Afichage_des");
            topics.Add(topic_4_3_3, @"4_Modules.htm#4_3_3_S_lectionner");
            topics.Add(topic_4_3_4, @"4_Modules.htm#4_3_4_Zoom_sur_la_s");
            topics.Add(topic_4_3_5, @"4_Modules.htm#4_3_5_D_marrer_et_arr");
            topics.Add(topic_4_3_6, @"4_Modules.htm#4_3_6_Crayon");
            topics.Add(topic_4_3_7, @"4_Modules.htm#4_3_7_Outil_d_dition");
            topics.Add(topic_4_3_8, @"4_Modules.htm#4_3_8_dition_de_la");
            topics.Add(topic_4_3_9, @"4_Modules.htm#4_3_9_Copie_des_objets_s");
            topics.Add(topic_4_3_10, @"4_Modules.htm#4_3_10Outil_de_d_coupage");
            topics.Add(topic_4_3_11, @"4_Modules.htm#4_3_11Lisser_les_lignes");
            topics.Add(topic_4_3_12, @"4_Modules.htm#4_3_12Ajouter_surface");
            topics.Add(topic_4_3_13, @"4_Modules.htm#4_3_13Remplir_une_couche");
            // Within 4_3, this entry keeps an underscore after "4_3_14" while the neighbouring
            // two-digit entries do not. Each value is used exactly as written.
            topics.Add(topic_4_3_14, @"4_Modules.htm#4_3_14_V_rifier_la");
            topics.Add(topic_4_3_15, @"4_Modules.htm#4_3_15V_rifier_les");
            topics.Add(topic_4_3_16, @"4_Modules.htm#4_3_16Saisir_un_tampon");
            // The 4_4 analysis subtree. 4_4_1 has two child keys, and linkTopics links keys 4_4_1
            // to 4_4_5 to forms.
            topics.Add(topic_4_4, @"4_Modules.htm#4_4_Module_Analyse_altim");
            topics.Add(topic_4_4_1, @"4_Modules.htm#4_4_1_Coupe_de_terrain");
            topics.Add(topic_4_4_1_1, @"4_Modules.htm#4_4_1_1_G_n_ration_d_un");
            topics.Add(topic_4_4_1_2, @"4_Modules.htm#4_4_1_2_Utilisation_de_l");
            topics.Add(topic_4_4_2, @"4_Modules.htm#4_4_2_Estompage");
            topics.Add(topic_4_4_3, @"4_Modules.htm#4_4_3_Inclinaison_de");
            topics.Add(topic_4_4_4, @"4_Modules.htm#4_4_4_Analyse_de");
            topics.Add(topic_4_4_5, @"4_Modules.htm#4_4_5_Contours");
            topics.Add(topic_4_5, @"4_Modules.htm#4_5_Module_Traitement");
            topics.Add(topic_4_5_1, @"4_Modules.htm#4_5_1_Calculateur_de");
            topics.Add(topic_4_5_2, @"4_Modules.htm#4_5_2_G_or_f_rencement");
            topics.Add(topic_4_5_3, @"4_Modules.htm#4_5_3_Cr_er_mosa_que");
            topics.Add(topic_4_5_4, @"4_Modules.htm#4_5_4_Band_Stacking");
            // GPS module entries. Only the last child, 4_6_7, is linked to a type in linkTopics.
            topics.Add(topic_4_6, @"4_Modules.htm#4_6_Module_GPS");
            topics.Add(topic_4_6_1, @"4_Modules.htm#4_6_1_Connecter");
            topics.Add(topic_4_6_2, @"4_Modules.htm#4_6_2_S_parer");
            topics.Add(topic_4_6_3, @"4_Modules.htm#4_6_3_Centrer_la_position");
            topics.Add(topic_4_6_4, @"4_Modules.htm#4_6_4_Rester_centr_la");
            topics.Add(topic_4_6_5, @"4_Modules.htm#4_6_5_Mises_jour");
            topics.Add(topic_4_6_6, @"4_Modules.htm#4_6_6_Masquer_journal");
            topics.Add(topic_4_6_7, @"4_Modules.htm#4_6_7_Ajustage");
            topics.Add(topic_4_7, @"4_Modules.htm#4_7_Module_Affichage_3_D");
            topics.Add(topic_4_7_1, @"4_Modules.htm#4_7_1_Interface_graphique");
            topics.Add(topic_4_7_2, @"4_Modules.htm#4_7_2_Ajustages_de_l");
            topics.Add(topic_4_7_3, @"4_Modules.htm#4_7_3_Commande_de_l");
            topics.Add(topic_4_7_4, @"4_Modules.htm#4_7_4_Barre_d_outils_d");
            topics.Add(topic_4_8, @"4_Modules.htm#4_8_Module_Sortie_d");
            // This anchor ends with the single ellipsis character "…", which is part of the
            // literal value.
            topics.Add(topic_4_8_1, @"4_Modules.htm#4_8_1_Nouveau_mod_le…");
            topics.Add(topic_4_8_2, @"4_Modules.htm#4_8_2_Mode_brouillon");
            topics.Add(topic_4_8_3, @"4_Modules.htm#4_8_3_Objets");
            topics.Add(topic_4_8_3_1, @"4_Modules.htm#4_8_3_1_D_nominateur_d");
            topics.Add(topic_4_8_3_2, @"4_Modules.htm#4_8_3_2_Barre_d_chelle");
            topics.Add(topic_4_8_3_3, @"4_Modules.htm#4_8_3_3_Vue");
            topics.Add(topic_4_8_3_4, @"4_Modules.htm#4_8_3_4_Ajouter_une_l");
            topics.Add(topic_4_8_4, @"4_Modules.htm#4_8_4_Fonctions_de_zoom");
            topics.Add(topic_4_8_5, @"4_Modules.htm#4_8_5_Fonctions_de_dessin");
            topics.Add(topic_4_8_5_1, @"4_Modules.htm#4_8_5_1_Ajouter_un_bloc");
            topics.Add(topic_4_8_5_2, @"4_Modules.htm#4_8_5_2_Ajouter_une_carte");
            // This is the last entry. At this point every key constant declared above has been
            // added once.
            topics.Add(topic_4_8_6, @"4_Modules.htm#4_8_6_M_moriser_la_mise");

            // The dictionary is complete before it is handed over. The path passed on is the same
            // one checked above, and the return value goes back to the caller as is.
            return linkTopics(helpProvider, topics, helpFile);
        }

        #region private methods

        /// <summary>
        /// Builds one linker over the given provider, dictionary and CHM path, registers form and
        /// control types against keys, and returns the linker's count. It takes the dictionary as a
        /// parameter and does not check it itself, so it depends on CreateHelpFR having added every
        /// key used here.
        /// </summary>
        static int linkTopics(HelpTopicProvider helpProvider,
            Dictionary<string, string> helpChapters, string chmFile)
        {
            // All registrations below go through this one instance, and the count read at the end
            // comes from it.
            var helper = new ChmHelpTopicsLinker(helpProvider, helpChapters, chmFile);

            // The main form is tied to the title page key, not to a chapter.
            helper.SetHelpTopic(topic_GeoMap, typeof(CyraVelForm));

            #region basic clases

            // Each call pairs one key with one type. Every key passed here is one that
            // CreateHelpFR added to the dictionary. Only a subset of the keys is linked; the rest
            // stay only as dictionary entries.
            helper.SetHelpTopic(topic_2_2_1, typeof(SettingsForm));
            helper.SetHelpTopic(topic_3_1_1_2_1, typeof(OpenFeatureClassForm));
            helper.SetHelpTopic(topic_3_1_1_2_2, typeof(OpenCsvForm));
            helper.SetHelpTopic(topic_3_1_1_2_6, typeof(ConnectWmsForm));
            helper.SetHelpTopic(topic_3_1_1_2_7, typeof(ConnectWfsForm));
            helper.SetHelpTopic(topic_3_2_2, typeof(ExportGraphicsToShapeForm));
            helper.SetHelpTopic(topic_3_2_5_1, typeof(FeatureAttributeTableForm));
            helper.SetHelpTopic(topic_3_2_5_1_1, typeof(SelectByAttributeForm));
            helper.SetHelpTopic(topic_3_2_5_1_2, typeof(SelectByLocationForm));
            helper.SetHelpTopic(topic_3_2_5_1_3, typeof(AddFieldForm));
            helper.SetHelpTopic(topic_3_2_5_2, typeof(ExportFeatureClassForm));
            helper.SetHelpTopic(topic_3_2_5_3_1, typeof(DefinitionQueryForm));
            // Here the same key is registered for two types, so the query form and the
            // where-clause builder share one help anchor.
            helper.SetHelpTopic(topic_3_2_5_3_1, typeof(WhereClauseBuilderForm));
            helper.SetHelpTopic(topic_3_2_6_1, typeof(ExportRasterForm));
            helper.SetHelpTopic(topic_3_3_4_5, typeof(ExportMapForm));
            // Controls as well as forms take part. These four symbol and labeling controls map to
            // the 4_1 subsections.
            helper.SetHelpTopic(topic_4_1_1, typeof(PointSymbolControl));
            helper.SetHelpTopic(topic_4_1_2, typeof(LineSymbolControl));
            helper.SetHelpTopic(topic_4_1_3, typeof(FillSymbolControl));
            helper.SetHelpTopic(topic_4_1_4, typeof(LabelingControl));
            helper.SetHelpTopic(topic_4_3_1, typeof(CreateShapefileForm));
            helper.SetHelpTopic(topic_4_3_16, typeof(BufferFeaturesForm));
            // The analysis forms map one-to-one onto 4_4_1 to 4_4_5 in the same order as the
            // dictionary entries.
            helper.SetHelpTopic(topic_4_4_1, typeof(ProfileForm));
            helper.SetHelpTopic(topic_4_4_2, typeof(CreateHillshadeForm));
            helper.SetHelpTopic(topic_4_4_3, typeof(CreateSlopeForm));
            helper.SetHelpTopic(topic_4_4_4, typeof(CreateViewShedForm));
            helper.SetHelpTopic(topic_4_4_5, typeof(CreateIsolinesForm));
            // The processing forms map onto 4_5_1 to 4_5_4. Band stacking takes the last of these
            // keys.
            helper.SetHelpTopic(topic_4_5_1, typeof(BasicRasterCalculatorForm));
            helper.SetHelpTopic(topic_4_5_2, typeof(GeoReferencingForm));
            helper.SetHelpTopic(topic_4_5_3, typeof(CreateMosaicForm));
            helper.SetHelpTopic(topic_4_5_4, typeof(CreateBandStackForm));
            // The GPS settings type goes to the GPS module's last subsection, 4_6_7.
            helper.SetHelpTopic(topic_4_6_7, typeof(GpsSettings));
            // The layout viewer uses the section key 4_8 itself, not one of its subsections.
            helper.SetHelpTopic(topic_4_8, typeof(LayoutViewerForm));

            #endregion

            // Returns whatever the linker reports after all registrations. CreateHelpFR passes
            // this value on without change.
            return helper.LinkedTopicsCount;
        }

        #endregion
    }
}
