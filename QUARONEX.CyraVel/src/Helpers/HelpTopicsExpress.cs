/*
 * Maps the chapters of a help manual to short string keys and ties program windows to those keys,
 * in English or German. A caller picks CreateHelpEN or CreateHelpDE. Each one first checks that
 * its own PDF manual exists under the program folder and returns -1 before using the provider if
 * it does not. Otherwise it fills a new dictionary that maps each key to that language's chapter
 * heading, then passes the dictionary, the PDF path and the provider to linkTopics. linkTopics
 * builds one PdfHelpTopicsLinker from those three values, gives it each form type, control type,
 * type-name string or settings tab together with a key, and returns the count the linker reports.
 * No state survives a call; the key constants are the only data the methods share.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.CyraVel.Helpers
{
    /// <summary>
    /// Helper methods for help handling: topic names of the help manual and their links to forms
    /// </summary>
    public static class HelpTopicsExpress
    {
        //---------------------------------------------------------------------
        // Definition of topic names in help manual
        //---------------------------------------------------------------------

        // FIRST PAGE
        private const string topic_FirstPage = "FirstPage";

        //---------- Headers --------------

        private const string topic_1 = "1";
        /// <summary>
        /// Header keys are the bare chapter numbers, so topic_2 to topic_9 hold "2" to "9". In both
        /// tables each of them gets a heading that starts with the same digit, such as "7 3D Viewer
        /// Controls" for topic_7. These are compile-time constants, so their values are copied into
        /// every place that uses them, and only the string text matters at run time.
        /// </summary>
        private const string topic_2 = "2";
        private const string topic_3 = "3";
        private const string topic_4 = "4";
        private const string topic_5 = "5";
        private const string topic_6 = "6";
        private const string topic_7 = "7";
        private const string topic_8 = "8";
        private const string topic_9 = "9";


        //---------- Chapter 1 -------------
        private const string topic_1_1 = "1_1";

        /// <summary>
        /// A key spells the chapter number with underscores in place of dots, so chapter 1.2 is
        /// "1_2" and its subchapter 1.2.1 is "1_2_1". Dictionary lookups compare whole strings, so
        /// "1_2" and "1_2_1" never collide even though one is a prefix of the other.
        /// </summary>
        private const string topic_1_2 = "1_2";
        private const string topic_1_2_1 = "1_2_1";
        private const string topic_1_2_2 = "1_2_2";


        //---------- Chapter 2 -------------
        private const string topic_2_1 = "2_1";

        /// <summary>
        /// Chapter 2.2 is a parent entry in its own right. Its heading is stored separately from
        /// the headings of 2.2.1 to 2.2.4 below it.
        /// </summary>
        private const string topic_2_2 = "2_2";

        private const string topic_2_2_1 = "2_2_1";
        private const string topic_2_2_1_1 = "2_2_1_1";
        private const string topic_2_2_1_2 = "2_2_1_2";
        private const string topic_2_2_1_3 = "2_2_1_3";

        private const string topic_2_2_2 = "2_2_2";
        private const string topic_2_2_2_1 = "2_2_2_1";
        private const string topic_2_2_2_2 = "2_2_2_2";
        private const string topic_2_2_2_3 = "2_2_2_3";
        private const string topic_2_2_2_4 = "2_2_2_4";

        /// <summary>
        /// Of all the chapter 2 keys, only this one is passed to SetHelpTopic in linkTopics. The
        /// others receive headings but no link.
        /// </summary>
        private const string topic_2_2_3 = "2_2_3";
        private const string topic_2_2_3_1 = "2_2_3_1";
        private const string topic_2_2_3_2 = "2_2_3_2";
        private const string topic_2_2_3_3 = "2_2_3_3";

        /// <summary>
        /// The key only identifies the chapter. Under this key the English heading reads "2.2.4
        /// Window Layout", while the German one also mentions dockable windows, so the headings of
        /// the two languages are not word-for-word translations.
        /// </summary>
        private const string topic_2_2_4 = "2_2_4";
        private const string topic_2_2_4_1 = "2_2_4_1";
        private const string topic_2_2_4_2 = "2_2_4_2";
        private const string topic_2_2_4_3 = "2_2_4_3";
        private const string topic_2_2_4_4 = "2_2_4_4";
        private const string topic_2_2_4_5 = "2_2_4_5";


        //---------- Chapter 3 -------------
        private const string topic_3_1 = "3_1";
        /// <summary>
        /// Key for chapter 3.1.1. It is the only chapter 3.1 key handed to the linker, paired with
        /// the open-project form type.
        /// </summary>
        private const string topic_3_1_1 = "3_1_1";
        private const string topic_3_1_2 = "3_1_2";
        private const string topic_3_1_3 = "3_1_3";
        private const string topic_3_1_4 = "3_1_4";
        
        /// <summary>
        /// Window menu chapter 3.2. Its five subchapter keys get headings in both tables and are
        /// not passed to the linker.
        /// </summary>
        private const string topic_3_2 = "3_2";
        private const string topic_3_2_1 = "3_2_1";
        private const string topic_3_2_2 = "3_2_2";
        private const string topic_3_2_3 = "3_2_3";
        private const string topic_3_2_4 = "3_2_4";
        private const string topic_3_2_5 = "3_2_5";
        
        /// <summary>
        /// Chapter 3.3 and its three subchapters get headings in both tables but no form link in
        /// linkTopics.
        /// </summary>
        private const string topic_3_3 = "3_3";
        private const string topic_3_3_1 = "3_3_1";
        private const string topic_3_3_2 = "3_3_2";
        private const string topic_3_3_3 = "3_3_3";

        /// <summary>
        /// Chapter 3.4 holds the settings chapters. Its child 3.4.1 is linked to the settings form
        /// as a whole, and the eight keys 3_4_1_1 to 3_4_1_8 are each linked to one named tab of
        /// that same form.
        /// </summary>
        private const string topic_3_4 = "3_4";
        private const string topic_3_4_1 = "3_4_1";
        /// <summary>
        /// First of the eight per-tab settings keys. In linkTopics it is paired with the settings
        /// form type and the tab name "Layers".
        /// </summary>
        private const string topic_3_4_1_1 = "3_4_1_1";
        private const string topic_3_4_1_2 = "3_4_1_2";
        private const string topic_3_4_1_3 = "3_4_1_3";
        private const string topic_3_4_1_4 = "3_4_1_4";
        private const string topic_3_4_1_5 = "3_4_1_5";
        private const string topic_3_4_1_6 = "3_4_1_6";
        private const string topic_3_4_1_7 = "3_4_1_7";
        /// <summary>
        /// Key for chapter 3.4.1.8. linkTopics passes it twice: once with the settings form's Other
        /// tab and once with the TMS cache form.
        /// </summary>
        private const string topic_3_4_1_8 = "3_4_1_8";
        /// <summary>
        /// Keys 3_4_2 and 3_4_3 sit beside 3_4_1 at the same depth. "3_4_1_8" and "3_4_2" are
        /// neighbours in the manual but unrelated strings to the dictionary.
        /// </summary>
        private const string topic_3_4_2 = "3_4_2";
        private const string topic_3_4_3 = "3_4_3";

        /// <summary>
        /// Chapter 3.5 covers the help menu itself. Its keys receive headings only.
        /// </summary>
        private const string topic_3_5 = "3_5";
        private const string topic_3_5_1 = "3_5_1";
        private const string topic_3_5_2 = "3_5_2";
        
        
        //---------- Chapter 4 -------------
        private const string topic_4_1 = "4_1";
        /// <summary>
        /// Toolbar chapter 4.1 has fifteen subchapters, so key parts go past one digit. Chapter
        /// 4.1.15 is "4_1_15", and its heading starts with "4.1.15".
        /// </summary>
        private const string topic_4_1_1 = "4_1_1";
        private const string topic_4_1_2 = "4_1_2";
        private const string topic_4_1_3 = "4_1_3";
        private const string topic_4_1_4 = "4_1_4";
        private const string topic_4_1_5 = "4_1_5";
        private const string topic_4_1_6 = "4_1_6";
        private const string topic_4_1_7 = "4_1_7";
        /// <summary>
        /// Key for 4.1.8. linkTopics pairs it with the go-to form type.
        /// </summary>
        private const string topic_4_1_8 = "4_1_8";
        private const string topic_4_1_9 = "4_1_9";
        /// <summary>
        /// Undo/redo is 4.1.9 and this key is 4.1.10. Because the parts are not padded, "4_1_10"
        /// sorts before "4_1_2" as text. That makes no difference to dictionary lookups, which only
        /// test equality.
        /// </summary>
        private const string topic_4_1_10 = "4_1_10";
        private const string topic_4_1_11 = "4_1_11";
        private const string topic_4_1_12 = "4_1_12";
        /// <summary>
        /// Key for 4.1.13, the parent of the five measure subchapters. linkTopics links the measure
        /// form to this parent, so none of 4_1_13_1 to 4_1_13_5 gets a form of its own.
        /// </summary>
        private const string topic_4_1_13 = "4_1_13";
        private const string topic_4_1_13_1 = "4_1_13_1";
        private const string topic_4_1_13_2 = "4_1_13_2";
        private const string topic_4_1_13_3 = "4_1_13_3";
        private const string topic_4_1_13_4 = "4_1_13_4";
        private const string topic_4_1_13_5 = "4_1_13_5";
        /// <summary>
        /// 4.1.14 is linked to the profile form. 4.1.15 on the next line gets a heading only.
        /// </summary>
        private const string topic_4_1_14 = "4_1_14";
        private const string topic_4_1_15 = "4_1_15";

        /// <summary>
        /// Chapter 4.2 and its subchapters. Only 4_2_1 and 4_2_2 receive form links, to the feature
        /// attributes form and the coordinates form.
        /// </summary>
        private const string topic_4_2 = "4_2";
        private const string topic_4_2_1 = "4_2_1";
        private const string topic_4_2_2 = "4_2_2";
        private const string topic_4_2_3 = "4_2_3";
        /// <summary>
        /// Three keys sit under split button 4.2.3, one for each selection mode named in its
        /// subchapter headings.
        /// </summary>
        private const string topic_4_2_3_1 = "4_2_3_1";
        private const string topic_4_2_3_2 = "4_2_3_2";
        private const string topic_4_2_3_3 = "4_2_3_3";
        private const string topic_4_2_4 = "4_2_4";
        private const string topic_4_2_5 = "4_2_5";

        /// <summary>
        /// Chapter 4.3 has no subchapters, so this single key stands for the whole feature search
        /// toolbar chapter in both tables.
        /// </summary>
        private const string topic_4_3 = "4_3";

        /// <summary>
        /// Layer effects chapter 4.4 has five subchapters. Of these, 4_4_5 is the only one passed
        /// to the linker.
        /// </summary>
        private const string topic_4_4 = "4_4";
        private const string topic_4_4_1 = "4_4_1";
        private const string topic_4_4_2 = "4_4_2";
        private const string topic_4_4_3 = "4_4_3";
        private const string topic_4_4_4 = "4_4_4";
        /// <summary>
        /// Key for 4.4.5. linkTopics links it to two form type names that are given as strings
        /// rather than as Type objects.
        /// </summary>
        private const string topic_4_4_5 = "4_4_5";

        /// <summary>
        /// Chapter 4.5 and the twelve keys below it cover the 2D map viewer toolbar. Of these, only
        /// 4_5_12 is linked, to the map export form.
        /// </summary>
        private const string topic_4_5 = "4_5";
        private const string topic_4_5_1 = "4_5_1";
        private const string topic_4_5_2 = "4_5_2";
        private const string topic_4_5_3 = "4_5_3";
        private const string topic_4_5_4 = "4_5_4";
        private const string topic_4_5_5 = "4_5_5";
        private const string topic_4_5_6 = "4_5_6";
        private const string topic_4_5_7 = "4_5_7";
        private const string topic_4_5_8 = "4_5_8";
        private const string topic_4_5_9 = "4_5_9";
        private const string topic_4_5_10 = "4_5_10";
        private const string topic_4_5_11 = "4_5_11";
        private const string topic_4_5_12 = "4_5_12";

        /// <summary>
        /// Chapter 4.6 has twenty-two subchapter keys for the 3D viewer toolbar. linkTopics uses
        /// three of them: 4_6_16, 4_6_18 and 4_6_19.
        /// </summary>
        private const string topic_4_6 = "4_6";
        private const string topic_4_6_1 = "4_6_1";
        private const string topic_4_6_2 = "4_6_2";
        private const string topic_4_6_3 = "4_6_3";
        private const string topic_4_6_4 = "4_6_4";
        private const string topic_4_6_5 = "4_6_5";
        private const string topic_4_6_6 = "4_6_6";
        private const string topic_4_6_7 = "4_6_7";
        private const string topic_4_6_8 = "4_6_8";
        private const string topic_4_6_9 = "4_6_9";
        private const string topic_4_6_10 = "4_6_10";
        private const string topic_4_6_11 = "4_6_11";
        private const string topic_4_6_12 = "4_6_12";
        private const string topic_4_6_13 = "4_6_13";
        private const string topic_4_6_14 = "4_6_14";
        private const string topic_4_6_15 = "4_6_15";
        private const string topic_4_6_16 = "4_6_16";
        private const string topic_4_6_17 = "4_6_17";
        private const string topic_4_6_18 = "4_6_18";
        private const string topic_4_6_19 = "4_6_19";
        private const string topic_4_6_20 = "4_6_20";
        private const string topic_4_6_21 = "4_6_21";
        private const string topic_4_6_22 = "4_6_22";

        /// <summary>
        /// Chapter 4.7 has seventeen subchapter keys. 4_7_11 is linked to a user control and 4_7_16
        /// to a form.
        /// </summary>
        private const string topic_4_7 = "4_7";
        private const string topic_4_7_1 = "4_7_1";
        private const string topic_4_7_2 = "4_7_2";
        private const string topic_4_7_3 = "4_7_3";
        private const string topic_4_7_4 = "4_7_4";
        private const string topic_4_7_5 = "4_7_5";
        private const string topic_4_7_6 = "4_7_6";
        private const string topic_4_7_7 = "4_7_7";
        private const string topic_4_7_8 = "4_7_8";
        private const string topic_4_7_9 = "4_7_9";
        private const string topic_4_7_10 = "4_7_10";
        private const string topic_4_7_11 = "4_7_11";
        private const string topic_4_7_12 = "4_7_12";
        private const string topic_4_7_13 = "4_7_13";
        private const string topic_4_7_14 = "4_7_14";
        private const string topic_4_7_15 = "4_7_15";
        private const string topic_4_7_16 = "4_7_16";
        private const string topic_4_7_17 = "4_7_17";


        //---------- Chapter 5 -------------
        private const string topic_5_1 = "5_1";
        /// <summary>
        /// Chapter 5.1 covers the map context menu. Its seven subchapter keys receive headings but
        /// no links.
        /// </summary>
        private const string topic_5_1_1 = "5_1_1";
        private const string topic_5_1_2 = "5_1_2";
        private const string topic_5_1_3 = "5_1_3";
        private const string topic_5_1_4 = "5_1_4";
        private const string topic_5_1_5 = "5_1_5";
        private const string topic_5_1_6 = "5_1_6";
        private const string topic_5_1_7 = "5_1_7";

        /// <summary>
        /// Chapter 5.2 goes one level deeper for most graphic kinds. For example, "5_2_5_3" is
        /// action 3 under graphic kind 5.2.5, the line.
        /// </summary>
        private const string topic_5_2 = "5_2";
        private const string topic_5_2_1 = "5_2_1";
        private const string topic_5_2_1_1 = "5_2_1_1";
        private const string topic_5_2_1_2 = "5_2_1_2";
        private const string topic_5_2_1_3 = "5_2_1_3";
        private const string topic_5_2_1_4 = "5_2_1_4";
        private const string topic_5_2_1_5 = "5_2_1_5";
        private const string topic_5_2_1_6 = "5_2_1_6";
        private const string topic_5_2_1_7 = "5_2_1_7";
        private const string topic_5_2_1_8 = "5_2_1_8";
        private const string topic_5_2_1_9 = "5_2_1_9";
        /// <summary>
        /// The tenth item under 5.2.1. As with every two-digit part, the key is "5_2_1_10" and is
        /// not padded to a fixed width.
        /// </summary>
        private const string topic_5_2_1_10 = "5_2_1_10";
        /// <summary>
        /// Graphic kinds 5.2.2 to 5.2.19 each get a parent key, mostly followed by one to four
        /// action keys.
        /// </summary>
        private const string topic_5_2_2 = "5_2_2";
        private const string topic_5_2_2_1 = "5_2_2_1";
        private const string topic_5_2_2_2 = "5_2_2_2";
        private const string topic_5_2_2_3 = "5_2_2_3";
        private const string topic_5_2_2_4 = "5_2_2_4";
        private const string topic_5_2_3 = "5_2_3";
        private const string topic_5_2_3_1 = "5_2_3_1";
        private const string topic_5_2_3_2 = "5_2_3_2";
        private const string topic_5_2_4 = "5_2_4";
        private const string topic_5_2_4_1 = "5_2_4_1";
        private const string topic_5_2_4_2 = "5_2_4_2";
        private const string topic_5_2_5 = "5_2_5";
        private const string topic_5_2_5_1 = "5_2_5_1";
        private const string topic_5_2_5_2 = "5_2_5_2";
        private const string topic_5_2_5_3 = "5_2_5_3";
        private const string topic_5_2_5_4 = "5_2_5_4";
        private const string topic_5_2_6 = "5_2_6";
        private const string topic_5_2_6_1 = "5_2_6_1";
        private const string topic_5_2_6_2 = "5_2_6_2";
        private const string topic_5_2_7 = "5_2_7";
        private const string topic_5_2_7_1 = "5_2_7_1";
        private const string topic_5_2_7_2 = "5_2_7_2";
        private const string topic_5_2_8 = "5_2_8";
        private const string topic_5_2_8_1 = "5_2_8_1";
        private const string topic_5_2_8_2 = "5_2_8_2";
        private const string topic_5_2_9 = "5_2_9";
        private const string topic_5_2_9_1 = "5_2_9_1";
        private const string topic_5_2_9_2 = "5_2_9_2";
        private const string topic_5_2_10 = "5_2_10";
        private const string topic_5_2_10_1 = "5_2_10_1";
        private const string topic_5_2_11 = "5_2_11";
        private const string topic_5_2_11_1 = "5_2_11_1";
        private const string topic_5_2_12 = "5_2_12";
        private const string topic_5_2_12_1 = "5_2_12_1";
        private const string topic_5_2_13 = "5_2_13";
        private const string topic_5_2_14 = "5_2_14";
        private const string topic_5_2_14_1 = "5_2_14_1";
        private const string topic_5_2_15 = "5_2_15";
        private const string topic_5_2_15_1 = "5_2_15_1";
        private const string topic_5_2_15_2 = "5_2_15_2";
        /// <summary>
        /// Key for 5.2.16. linkTopics links two flight forms to this parent, not to 5_2_16_1 to
        /// 5_2_16_3.
        /// </summary>
        private const string topic_5_2_16 = "5_2_16";
        private const string topic_5_2_16_1 = "5_2_16_1";
        private const string topic_5_2_16_2 = "5_2_16_2";
        private const string topic_5_2_16_3 = "5_2_16_3";
        private const string topic_5_2_17 = "5_2_17";
        private const string topic_5_2_17_1 = "5_2_17_1";
        private const string topic_5_2_18 = "5_2_18";
        private const string topic_5_2_18_1 = "5_2_18_1";
        private const string topic_5_2_19 = "5_2_19";
        private const string topic_5_2_19_1 = "5_2_19_1";
        private const string topic_5_2_19_2 = "5_2_19_2";

        private const string topic_5_3 = "5_3";
        private const string topic_5_3_1 = "5_3_1";
        private const string topic_5_3_1_1 = "5_3_1_1";
        private const string topic_5_3_1_2 = "5_3_1_2";
        private const string topic_5_3_1_3 = "5_3_1_3";
        private const string topic_5_3_1_4 = "5_3_1_4";
        private const string topic_5_3_1_5 = "5_3_1_5";
        private const string topic_5_3_1_6 = "5_3_1_6";
        private const string topic_5_3_1_7 = "5_3_1_7";
        private const string topic_5_3_2 = "5_3_2";
        private const string topic_5_3_2_1 = "5_3_2_1";
        /// <summary>
        /// Ten subchapter keys, 5.3.2.1.1 to 5.3.2.1.10, cover the attribute table actions.
        /// </summary>
        private const string topic_5_3_2_1_1 = "5_3_2_1_1";
        private const string topic_5_3_2_1_2 = "5_3_2_1_2";
        private const string topic_5_3_2_1_3 = "5_3_2_1_3";
        private const string topic_5_3_2_1_4 = "5_3_2_1_4";
        private const string topic_5_3_2_1_5 = "5_3_2_1_5";
        private const string topic_5_3_2_1_6 = "5_3_2_1_6";
        /// <summary>
        /// Key for 5.3.2.1.7. linkTopics pairs two different form types with it.
        /// </summary>
        private const string topic_5_3_2_1_7 = "5_3_2_1_7";
        private const string topic_5_3_2_1_8 = "5_3_2_1_8";
        private const string topic_5_3_2_1_9 = "5_3_2_1_9";
        private const string topic_5_3_2_1_10 = "5_3_2_1_10";
        private const string topic_5_3_2_2 = "5_3_2_2";
        private const string topic_5_3_2_3 = "5_3_2_3";
        private const string topic_5_3_2_3_1 = "5_3_2_3_1";
        private const string topic_5_3_2_3_2 = "5_3_2_3_2";
        private const string topic_5_3_2_3_3 = "5_3_2_3_3";
        private const string topic_5_3_2_3_4 = "5_3_2_3_4";
        private const string topic_5_3_2_3_5 = "5_3_2_3_5";
        private const string topic_5_3_2_3_6 = "5_3_2_3_6";
        private const string topic_5_3_2_4 = "5_3_2_4";
        private const string topic_5_3_2_5 = "5_3_2_5";
        private const string topic_5_3_3 = "5_3_3";
        private const string topic_5_3_3_1 = "5_3_3_1";
        private const string topic_5_3_3_2 = "5_3_3_2";
        private const string topic_5_3_3_3 = "5_3_3_3";
        private const string topic_5_3_3_4 = "5_3_3_4";
        /// <summary>
        /// Key for 5.3.3.5. Its link in linkTopics uses a plain string rather than a type.
        /// </summary>
        private const string topic_5_3_3_5 = "5_3_3_5";
        private const string topic_5_3_3_6 = "5_3_3_6";
        private const string topic_5_3_4 = "5_3_4";
        private const string topic_5_3_4_1 = "5_3_4_1";
        private const string topic_5_3_5 = "5_3_5";
        private const string topic_5_3_5_1 = "5_3_5_1";
        private const string topic_5_3_5_2 = "5_3_5_2";
        private const string topic_5_3_6 = "5_3_6";
        private const string topic_5_3_6_1 = "5_3_6_1";
        private const string topic_5_3_6_2 = "5_3_6_2";
        private const string topic_5_3_6_3 = "5_3_6_3";
        private const string topic_5_3_6_4 = "5_3_6_4";
        private const string topic_5_3_6_5 = "5_3_6_5";
        private const string topic_5_3_6_6 = "5_3_6_6";
        private const string topic_5_3_6_7 = "5_3_6_7";
        private const string topic_5_3_7 = "5_3_7";
        private const string topic_5_3_7_1 = "5_3_7_1";
        /// <summary>
        /// Last chapter 5 key. Chapter 5.3.8 has no subchapters.
        /// </summary>
        private const string topic_5_3_8 = "5_3_8";


        //---------- Chapter 6 -------------
        private const string topic_6_1 = "6_1";
        /// <summary>
        /// Key for 6.1.1, the simple point symbol. It receives headings but no link.
        /// </summary>
        private const string topic_6_1_1 = "6_1_1";
        /// <summary>
        /// Key for 6.1.2. The font symbol form is linked here, while the point symbol control goes
        /// to the parent 6.1.
        /// </summary>
        private const string topic_6_1_2 = "6_1_2";

        /// <summary>
        /// Key for 6.2. The line symbol control is linked to this parent.
        /// </summary>
        private const string topic_6_2 = "6_2";
        /// <summary>
        /// Key for 6.2.1. Two pen editor controls are linked to it.
        /// </summary>
        private const string topic_6_2_1 = "6_2_1";
        private const string topic_6_2_2 = "6_2_2";
        private const string topic_6_2_3 = "6_2_3";

        /// <summary>
        /// Key for 6.3. The fill symbol control is linked to this parent, and none of 6.3.1 to
        /// 6.3.4 receives a link.
        /// </summary>
        private const string topic_6_3 = "6_3";
        private const string topic_6_3_1 = "6_3_1";
        private const string topic_6_3_2 = "6_3_2";
        private const string topic_6_3_3 = "6_3_3";
        private const string topic_6_3_4 = "6_3_4";

        /// <summary>
        /// 6.4 and 6.5 have no subchapters. linkTopics links 6.4 twice and does not link 6.5 at
        /// all.
        /// </summary>
        private const string topic_6_4 = "6_4";
        private const string topic_6_5 = "6_5";

        /// <summary>
        /// 6.6 is linked to the 3D point symbol control. Its subchapters 6.6.1 and 6.6.2 receive
        /// headings only.
        /// </summary>
        private const string topic_6_6 = "6_6";
        private const string topic_6_6_1 = "6_6_1";
        private const string topic_6_6_2 = "6_6_2";

        /// <summary>
        /// Key for 6.7, 3D labeling. The 3D label placement control is linked to it.
        /// </summary>
        private const string topic_6_7 = "6_7";


        //---------- Chapter 7 -------------
        private const string topic_7_1 = "7_1";
        /// <summary>
        /// Chapter 7 keys go only one level deep, 7_1 to 7_7, and none of them is linked to a form.
        /// </summary>
        private const string topic_7_2 = "7_2";
        private const string topic_7_3 = "7_3";
        private const string topic_7_4 = "7_4";
        private const string topic_7_5 = "7_5";
        private const string topic_7_6 = "7_6";
        private const string topic_7_7 = "7_7";


        //---------- Chapter 8 -------------
        private const string topic_8_1 = "8_1";
        /// <summary>
        /// Chapter 8 mixes depths: 8.1 and 8.2 stand alone, while 8.3 has five subchapters. No
        /// chapter 8 key is linked.
        /// </summary>
        private const string topic_8_2 = "8_2";

        /// <summary>
        /// Chapter 8.3 has five subchapter keys for the virtual reality menu.
        /// </summary>
        private const string topic_8_3 = "8_3";
        private const string topic_8_3_1 = "8_3_1";
        private const string topic_8_3_2 = "8_3_2";
        private const string topic_8_3_3 = "8_3_3";
        private const string topic_8_3_4 = "8_3_4";
        private const string topic_8_3_5 = "8_3_5";


        //---------- Chapter 9 -------------
        private const string topic_9_1 = "9_1";

        /// <summary>
        /// Chapter 9.2 and its four subchapters. Each of 9_2_1 to 9_2_4 is linked to one multi-user
        /// form in linkTopics.
        /// </summary>
        private const string topic_9_2 = "9_2";
        private const string topic_9_2_1 = "9_2_1";
        private const string topic_9_2_2 = "9_2_2";
        private const string topic_9_2_3 = "9_2_3";
        private const string topic_9_2_4 = "9_2_4";



        /// <summary>
        /// Helper method: English help.
        /// </summary>
        /// <param name="helpProvider">help provider the topics are registered with</param>
        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {

            // The file name is fixed and includes the manual's version, so a new manual file must
            // be renamed here as well, or this method returns -1.
            string pdfFile = MiscHelpers.ProgramFolder + @"\Help\CyraVelExpress_Manual_3.2.pdf";

            // check if manual (pdf-file) exists
            if (!System.IO.File.Exists(pdfFile))
            {
                // File.Exists returns false for a missing file, and also for a null or empty path
                // or when the caller may not check the file, so every one of these cases ends
                // here.
                GlobalLog.LogWarning("Could not find " + pdfFile);
                // Returning before the dictionary is built means the provider gets no topics for
                // this language. -1 is the only fixed value this method returns; every other
                // result comes from the linker.
                return -1;
            }

            // Dictionary.Add throws ArgumentException on a duplicate key, so each topic constant
            // may be added only once per language.
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();

            // The first page is addressed by "page_1" rather than a chapter title, because the
            // main form has no chapter of its own.
            helpChapters.Add(topic_FirstPage, "page_1");

            //-------------Definition der Kapitel im englischen Help-Manual-------------
            helpChapters.Add(topic_1, "1 CyraVel® Express - Overview");
            // Each entry pairs a key with the full chapter heading: number, a space, then the
            // title. For example, topic_1_1 ("1_1") gets "1.1 About ...", so the dotted number and
            // the underscored key name the same chapter.
            helpChapters.Add(topic_1_1, "1.1 About CyraVel® Express");
            helpChapters.Add(topic_1_2, "1.2 Software Requirements");
            helpChapters.Add(topic_1_2_1, "1.2.1 System and Hardware Specifications");
            helpChapters.Add(topic_1_2_2, "1.2.2 Installation");

            // The chapter blocks follow the manual's numbering. A Dictionary does not guarantee
            // any enumeration order, so only which heading sits under which key carries meaning.
            helpChapters.Add(topic_2, "2 Getting Started with CyraVel® Express");
            helpChapters.Add(topic_2_1, "2.1 Starting the Program");
            helpChapters.Add(topic_2_2, "2.2 User Interface");
            helpChapters.Add(topic_2_2_1, "2.2.1 Main Window");
            helpChapters.Add(topic_2_2_1_1, "2.2.1.1 Menu Bar / Main Menus");
            helpChapters.Add(topic_2_2_1_2, "2.2.1.2 Toolbars");
            helpChapters.Add(topic_2_2_1_3, "2.2.1.3 Status Bar");
            helpChapters.Add(topic_2_2_2, "2.2.2 Map Window");
            helpChapters.Add(topic_2_2_2_1, "2.2.2.1 Map Viewer");
            helpChapters.Add(topic_2_2_2_2, "2.2.2.2 TOC (Table of Content)");
            helpChapters.Add(topic_2_2_2_3, "2.2.2.3 Map Viewer Toolbar");
            helpChapters.Add(topic_2_2_2_4, "2.2.2.4 Projects with multiple map windows");
            helpChapters.Add(topic_2_2_3, "2.2.3 3D Window");
            helpChapters.Add(topic_2_2_3_1, "2.2.3.1 3D Viewer");
            // Slashes and parentheses are ordinary characters inside a C# string. Only the double
            // quote needs escaping, as in the chapter 5.3 and 6 headings further down.
            helpChapters.Add(topic_2_2_3_2, "2.2.3.2 3D TOC / Distinction Between 3D Data and Textures");
            helpChapters.Add(topic_2_2_3_3, "2.2.3.3 3D Viewer Toolbar");
            helpChapters.Add(topic_2_2_4, "2.2.4 Window Layout");
            helpChapters.Add(topic_2_2_4_1, "2.2.4.1 Floating Windows");
            helpChapters.Add(topic_2_2_4_2, "2.2.4.2 Dockable Windows");
            helpChapters.Add(topic_2_2_4_3, "2.2.4.3 Dockable Areas within the Main Window");
            helpChapters.Add(topic_2_2_4_4, "2.2.4.4 Special Case Map/3D Window and TOC");
            helpChapters.Add(topic_2_2_4_5, "2.2.4.5 Saving Behavior / Window Layouts");

            helpChapters.Add(topic_3, "3 CyraVel Menus");
            helpChapters.Add(topic_3_1, "3.1 Menu File");
            helpChapters.Add(topic_3_1_1, "3.1.1 Open Project");
            helpChapters.Add(topic_3_1_2, "3.1.2 Browse Project");
            helpChapters.Add(topic_3_1_3, "3.1.3 Save Project / Save Project As");
            helpChapters.Add(topic_3_1_4, "3.1.4 Exit");
            helpChapters.Add(topic_3_2, "3.2 Menu Window");
            helpChapters.Add(topic_3_2_1, "3.2.1 Link Map/3D Viewers");
            helpChapters.Add(topic_3_2_2, "3.2.2 Show Multi Cursor");
            helpChapters.Add(topic_3_2_3, "3.2.3 Load Project Window Layout");
            helpChapters.Add(topic_3_2_4, "3.2.4 Load Saved Window Layout");
            helpChapters.Add(topic_3_2_5, "3.2.5 List of Map Viewers");
            helpChapters.Add(topic_3_3, "3.3 Menu GPS");
            helpChapters.Add(topic_3_3_1, "3.3.1 Connect/Disconnect");
            helpChapters.Add(topic_3_3_2, "3.3.2 Settings");
            helpChapters.Add(topic_3_3_3, "3.3.3 Center on Position/Stay centered on Position");
            helpChapters.Add(topic_3_4, "3.4 Menu Extras");
            helpChapters.Add(topic_3_4_1, "3.4.1 Settings");
            helpChapters.Add(topic_3_4_1_1, "3.4.1.1 Settings for Search Layers");
            helpChapters.Add(topic_3_4_1_2, "3.4.1.2 Settings for GPS");
            helpChapters.Add(topic_3_4_1_3, "3.4.1.3 Settings for Viewing");
            helpChapters.Add(topic_3_4_1_4, "3.4.1.4 Settings for Editing");
            helpChapters.Add(topic_3_4_1_5, "3.4.1.5 Settings for Shortcuts");
            helpChapters.Add(topic_3_4_1_6, "3.4.1.6 Settings for Toolbars");
            helpChapters.Add(topic_3_4_1_7, "3.4.1.7 Settings for Credentials");
            helpChapters.Add(topic_3_4_1_8, "3.4.1.8 Other Settings");
            helpChapters.Add(topic_3_4_2, "3.4.2 Language");
            helpChapters.Add(topic_3_4_3, "3.4.3 Open User Folder");
            helpChapters.Add(topic_3_5, "3.5 Menu Help");
            helpChapters.Add(topic_3_5_1, "3.5.1 About CyraVel Express");
            helpChapters.Add(topic_3_5_2, "3.5.2 Help");

            // A new toolbar subchapter needs its constant declared at the top of the class and an
            // Add call here. The German method keeps its own Add list, which is not built from
            // this one.
            helpChapters.Add(topic_4, "4 CyraVel Toolbars");
            helpChapters.Add(topic_4_1, "4.1 Main Toolbar");
            helpChapters.Add(topic_4_1_1, "4.1.1 Save Project");
            helpChapters.Add(topic_4_1_2, "4.1.2 Open Project");
            helpChapters.Add(topic_4_1_3, "4.1.3 Pan");
            helpChapters.Add(topic_4_1_4, "4.1.4 Zoom In / Zoom Out");
            helpChapters.Add(topic_4_1_5, "4.1.5 Go to Last/Next Extent");
            helpChapters.Add(topic_4_1_6, "4.1.6 Zoom to Full Extent");
            helpChapters.Add(topic_4_1_7, "4.1.7 Map Scale");  
            helpChapters.Add(topic_4_1_8, "4.1.8 Go to Coordinate");
            helpChapters.Add(topic_4_1_9, "4.1.9 Undo / Redo");
            helpChapters.Add(topic_4_1_10, "4.1.10 Select Layer");
            helpChapters.Add(topic_4_1_11, "4.1.11 Identify");
            helpChapters.Add(topic_4_1_12, "4.1.12 Pixel Info");
            // Split button 4.1.13 is added as an entry of its own, followed by one entry per
            // measure mode. Parent and child headings are independent strings.
            helpChapters.Add(topic_4_1_13, "4.1.13 Split Button Measure");
            helpChapters.Add(topic_4_1_13_1, "4.1.13.1 Measure");
            helpChapters.Add(topic_4_1_13_2, "4.1.13.2 Measure Length");
            helpChapters.Add(topic_4_1_13_3, "4.1.13.3 Measure Area");
            helpChapters.Add(topic_4_1_13_4, "4.1.13.4 Measure Distance to Selected Features");
            helpChapters.Add(topic_4_1_13_5, "4.1.13.5 Measure Angle");           
            helpChapters.Add(topic_4_1_14, "4.1.14 Create Profile");
            // A single heading can name two commands joined by a slash. Both commands still share
            // the one key, topic_4_1_15.
            helpChapters.Add(topic_4_1_15, "4.1.15 Start 3D Viewer / Start 3D Viewer with current Map Extent");
            // Feature toolbar chapter 4.2 and its split button 4.2.3 follow the same
            // parent-then-children order as chapter 4.1.
            helpChapters.Add(topic_4_2, "4.2 Toolbar for Features");
            helpChapters.Add(topic_4_2_1, "4.2.1 Show Attributes");
            helpChapters.Add(topic_4_2_2, "4.2.2 Show Coordinates");
            helpChapters.Add(topic_4_2_3, "4.2.3 Split Button Selection");
            helpChapters.Add(topic_4_2_3_1, "4.2.3.1 Select Feature");
            helpChapters.Add(topic_4_2_3_2, "4.2.3.2 Select with Polygon (Intersects)");
            helpChapters.Add(topic_4_2_3_3, "4.2.3.3 Select with Polygon (Completely Within)");
            helpChapters.Add(topic_4_2_4, "4.2.4 Clear Selection");
            helpChapters.Add(topic_4_2_5, "4.2.5 Zoom to Selection");
            // 4.3 has no children, so the entry after it already starts chapter 4.4.
            helpChapters.Add(topic_4_3, "4.3 Toolbar for Feature Search");
            helpChapters.Add(topic_4_4, "4.4 Toolbar for Layer Effects");
            helpChapters.Add(topic_4_4_1, "4.4.1 Flicker");
            helpChapters.Add(topic_4_4_2, "4.4.2 Toggle");
            helpChapters.Add(topic_4_4_3, "4.4.3 Transparency");
            helpChapters.Add(topic_4_4_4, "4.4.4 Swipe");
            helpChapters.Add(topic_4_4_5, "4.4.5 Timeline");
            // Several 4.5 and 4.6 headings share wording, such as the shadow toggles in 4.5.5 and
            // 4.6.5. Repeated heading text is allowed because only the keys must be unique.
            helpChapters.Add(topic_4_5, "4.5 Map Viewer Toolbar (2D)");
            helpChapters.Add(topic_4_5_1, "4.5.1 Separate/Embed TOC");
            helpChapters.Add(topic_4_5_2, "4.5.2 Show/Hide TOC");
            helpChapters.Add(topic_4_5_3, "4.5.3 Activate TOC");
            helpChapters.Add(topic_4_5_4, "4.5.4 Enable/Disable Lighting");
            helpChapters.Add(topic_4_5_5, "4.5.5 Enable/Disable Shadows");
            helpChapters.Add(topic_4_5_6, "4.5.6 Enable/Disable Viewshed");
            helpChapters.Add(topic_4_5_7, "4.5.7 Enable/Disable Anaglyph Rendering");
            helpChapters.Add(topic_4_5_8, "4.5.8 Enable/Disable Overview");
            helpChapters.Add(topic_4_5_9, "4.5.9 Show/Hide Scalebar");
            helpChapters.Add(topic_4_5_10, "4.5.10 Show/Hide Grid");
            helpChapters.Add(topic_4_5_11, "4.5.11 Grid Properties");
            helpChapters.Add(topic_4_5_12, "4.5.12 Export Map");
            // 3D viewer toolbar headings. Several of them name display hardware or runtimes, but
            // to this code they are plain strings with no behaviour attached.
            helpChapters.Add(topic_4_6, "4.6 3D Viewer Toolbar");
            helpChapters.Add(topic_4_6_1, "4.6.1 Separate/Embed TOC");
            helpChapters.Add(topic_4_6_2, "4.6.2 Show/Hide TOC");
            helpChapters.Add(topic_4_6_3, "4.6.3 Activate TOC");
            helpChapters.Add(topic_4_6_4, "4.6.4 Enable/Disable DEM Shading");
            helpChapters.Add(topic_4_6_5, "4.6.5 Enable/Disable Shadows");
            helpChapters.Add(topic_4_6_6, "4.6.6 Enable/Disable Viewshed");
            helpChapters.Add(topic_4_6_7, "4.6.7 Enable/Disable Anaglyph Rendering");
            helpChapters.Add(topic_4_6_8, "4.6.8 Enable/Disable Direct X Stereo");
            helpChapters.Add(topic_4_6_9, "4.6.9 Enable/Disable Oculus Rift");
            helpChapters.Add(topic_4_6_10, "4.6.10 Enable/Disable SteamVR");
            helpChapters.Add(topic_4_6_11, "4.6.11 Enable/Disable OpenXR");
            helpChapters.Add(topic_4_6_12, "4.6.12 Save Current View Point");
            helpChapters.Add(topic_4_6_13, "4.6.13 Start/Pause Animation");
            helpChapters.Add(topic_4_6_14, "4.6.14 Jump Forward/Backward");
            helpChapters.Add(topic_4_6_15, "4.6.15 Stop Animation");
            helpChapters.Add(topic_4_6_16, "4.6.16 Create Screenshot");
            helpChapters.Add(topic_4_6_17, "4.6.17 Show Controls");
            helpChapters.Add(topic_4_6_18, "4.6.18 Edit Input Configuration");
            helpChapters.Add(topic_4_6_19, "4.6.19 Edit Configuration");
            helpChapters.Add(topic_4_6_20, "4.6.20 Toggle First Person Mode");
            helpChapters.Add(topic_4_6_21, "4.6.21 Multi User");
            helpChapters.Add(topic_4_6_22, "4.6.22 Show Help");
            // Graphics toolbar headings. 4.7.11 and 4.7.12 both add 3D graphics, and only the key
            // for 4.7.11 is linked in linkTopics, to a user control.
            helpChapters.Add(topic_4_7, "4.7 Graphics Toolbar");
            helpChapters.Add(topic_4_7_1, "4.7.1 Edit Graphics");
            helpChapters.Add(topic_4_7_2, "4.7.2 Rotate Selected Graphics");
            helpChapters.Add(topic_4_7_3, "4.7.3 Add AOI");
            helpChapters.Add(topic_4_7_4, "4.7.4 Add Reference Point");
            helpChapters.Add(topic_4_7_5, "4.7.5 Add Point");
            helpChapters.Add(topic_4_7_6, "4.7.6 Add Line");
            helpChapters.Add(topic_4_7_7, "4.7.7 Add Rectangle");
            helpChapters.Add(topic_4_7_8, "4.7.8 Add Polygon");
            helpChapters.Add(topic_4_7_9, "4.7.9 Add Circle/Ellipse");
            helpChapters.Add(topic_4_7_10, "4.7.10 Add Text Label");
            helpChapters.Add(topic_4_7_11, "4.7.11 Add 3D Point");
            helpChapters.Add(topic_4_7_12, "4.7.12 Add 3D Text Label");
            helpChapters.Add(topic_4_7_13, "4.7.13 Add View Point");
            helpChapters.Add(topic_4_7_14, "4.7.14 Add Viewshed Point");
            helpChapters.Add(topic_4_7_15, "4.7.15 Add Sight Line");
            helpChapters.Add(topic_4_7_16, "4.7.16 Open Multimedia");
            // Last chapter 4 entry. This heading refers to the symbology chapter 6 only in its
            // text; the code keeps no link between the two keys.
            helpChapters.Add(topic_4_7_17, "4.7.17 Symbology");

            // Chapter 5 headings keep the full dotted number even at five levels, as in
            // "5.3.2.1.10 Resize Columns" under key "5_3_2_1_10".
            helpChapters.Add(topic_5, "5 CyraVel Layers (Context Menus)");
            helpChapters.Add(topic_5_1, "5.1 Map");
            helpChapters.Add(topic_5_1_1, "5.1.1 Zoom to Full Extent");
            helpChapters.Add(topic_5_1_2, "5.1.2 Set Map Scale");
            helpChapters.Add(topic_5_1_3, "5.1.3 Find Layer");
            helpChapters.Add(topic_5_1_4, "5.1.4 Collapse All / Expand All");
            helpChapters.Add(topic_5_1_5, "5.1.5 Show Project Info");
            helpChapters.Add(topic_5_1_6, "5.1.6 Reset Properties");
            helpChapters.Add(topic_5_1_7, "5.1.7 Properties");
            // Chapter 5.2 lists each graphic kind as a parent, with its context-menu actions
            // below. The same action heading, such as "Properties", recurs under many different
            // keys.
            helpChapters.Add(topic_5_2, "5.2 Graphics");
            helpChapters.Add(topic_5_2_1, "5.2.1 All Graphics and Graphics Groups");
            helpChapters.Add(topic_5_2_1_1, "5.2.1.1 Zoom To Layer / Zoom to Selected Layers");
            helpChapters.Add(topic_5_2_1_2, "5.2.1.2 Remove / Remove Selected");
            helpChapters.Add(topic_5_2_1_3, "5.2.1.3 Move to Top / Move to Bottom");
            helpChapters.Add(topic_5_2_1_4, "5.2.1.4 Add Graphics Group / Move to New Group");
            helpChapters.Add(topic_5_2_1_5, "5.2.1.5 Ungroup");
            helpChapters.Add(topic_5_2_1_6, "5.2.1.6 Select All Layers");
            helpChapters.Add(topic_5_2_1_7, "5.2.1.7 Mutual Exclusive");
            helpChapters.Add(topic_5_2_1_8, "5.2.1.8 Check Selected / Uncheck Selected / Toggle Selected");
            helpChapters.Add(topic_5_2_1_9, "5.2.1.9 Collapse / Expand");
            helpChapters.Add(topic_5_2_1_10, "5.2.1.10 Properties");
            helpChapters.Add(topic_5_2_2, "5.2.2 AOI");
            helpChapters.Add(topic_5_2_2_1, "5.2.2.1 Start 3D Viewer");
            helpChapters.Add(topic_5_2_2_2, "5.2.2.2 Export Map");
            helpChapters.Add(topic_5_2_2_3, "5.2.2.3 Copy to Clipboard");
            helpChapters.Add(topic_5_2_2_4, "5.2.2.4 Properties");
            helpChapters.Add(topic_5_2_3, "5.2.3 Reference Point");
            helpChapters.Add(topic_5_2_3_1, "5.2.3.1 Disentangle");
            helpChapters.Add(topic_5_2_3_2, "5.2.3.2 Properties");
            helpChapters.Add(topic_5_2_4, "5.2.4 Point");
            helpChapters.Add(topic_5_2_4_1, "5.2.4.1 Disentangle");
            helpChapters.Add(topic_5_2_4_2, "5.2.4.2 Properties");
            helpChapters.Add(topic_5_2_5, "5.2.5 Line");
            helpChapters.Add(topic_5_2_5_1, "5.2.5.1 Show Coordinates");
            helpChapters.Add(topic_5_2_5_2, "5.2.5.2 Flip direction");
            helpChapters.Add(topic_5_2_5_3, "5.2.5.3 Create Height Profile");
            helpChapters.Add(topic_5_2_5_4, "5.2.5.4 Properties");
            helpChapters.Add(topic_5_2_6, "5.2.6 Rectangle");
            helpChapters.Add(topic_5_2_6_1, "5.2.6.1 Convert to Polygon");
            helpChapters.Add(topic_5_2_6_2, "5.2.6.2 Properties");
            helpChapters.Add(topic_5_2_7, "5.2.7 Polygon");
            helpChapters.Add(topic_5_2_7_1, "5.2.7.1 Show Coordinates");
            helpChapters.Add(topic_5_2_7_2, "5.2.7.2 Properties");
            helpChapters.Add(topic_5_2_8, "5.2.8 Ellipse");
            helpChapters.Add(topic_5_2_8_1, "5.2.8.1 Convert to Polygon");
            helpChapters.Add(topic_5_2_8_2, "5.2.8.2 Properties");
            helpChapters.Add(topic_5_2_9, "5.2.9 Text Label");
            helpChapters.Add(topic_5_2_9_1, "5.2.9.1 Disentangle");
            helpChapters.Add(topic_5_2_9_2, "5.2.9.2 Properties");
            helpChapters.Add(topic_5_2_10, "5.2.10 Image");
            helpChapters.Add(topic_5_2_10_1, "5.2.10.1 Properties");
            helpChapters.Add(topic_5_2_11, "5.2.11 Auxiliary Grid");
            helpChapters.Add(topic_5_2_11_1, "5.2.11.1 Properties");
            helpChapters.Add(topic_5_2_12, "5.2.12 3D Point");
            helpChapters.Add(topic_5_2_12_1, "5.2.12.1 Properties");
            helpChapters.Add(topic_5_2_13, "5.2.13 3D Text Label");
            helpChapters.Add(topic_5_2_14, "5.2.14 3D Model");
            helpChapters.Add(topic_5_2_14_1, "5.2.14.1 Properties");
            helpChapters.Add(topic_5_2_15, "5.2.15 View Point");
            helpChapters.Add(topic_5_2_15_1, "5.2.15.1 View from Point");
            helpChapters.Add(topic_5_2_15_2, "5.2.15.2 Properties");
            helpChapters.Add(topic_5_2_16, "5.2.16 Flight Lines / Recorded Flight");
            helpChapters.Add(topic_5_2_16_1, "5.2.16.1 Start Flight");
            helpChapters.Add(topic_5_2_16_2, "5.2.16.2 Set View to Start Point");
            helpChapters.Add(topic_5_2_16_3, "5.2.16.3 Properties");
            helpChapters.Add(topic_5_2_17, "5.2.17 Viewshed Point");
            helpChapters.Add(topic_5_2_17_1, "5.2.17.1 View from Point");
            helpChapters.Add(topic_5_2_18, "5.2.18 Sight Line");
            helpChapters.Add(topic_5_2_18_1, "5.2.18.1 Properties");
            helpChapters.Add(topic_5_2_19, "5.2.19 Multimedia");
            helpChapters.Add(topic_5_2_19_1, "5.2.19.1 Open Multimedia");
            helpChapters.Add(topic_5_2_19_2, "5.2.19.2 Properties");

            // Chapter 5.3 headings. The vector layer block from 5.3.2 down holds the keys that
            // linkTopics uses most.
            helpChapters.Add(topic_5_3, "5.3 Layer");
            helpChapters.Add(topic_5_3_1, "5.3.1 All Layers and Layer Groups");
            helpChapters.Add(topic_5_3_1_1, "5.3.1.1 Zoom to Layer / Zoom to Selected Layers");
            helpChapters.Add(topic_5_3_1_2, "5.3.1.2 Select All Layers");
            helpChapters.Add(topic_5_3_1_3, "5.3.1.3 Mutual Exclusive");
            helpChapters.Add(topic_5_3_1_4, "5.3.1.4 Check Selected / Uncheck Selected / Toggle Selected");
            helpChapters.Add(topic_5_3_1_5, "5.3.1.5 Reload Data");
            helpChapters.Add(topic_5_3_1_6, "5.3.1.6 Collapse / Expand");
            helpChapters.Add(topic_5_3_1_7, "5.3.1.7 Show Layer Info");
            helpChapters.Add(topic_5_3_2, "5.3.2 Vector Layer");
            helpChapters.Add(topic_5_3_2_1, "5.3.2.1 Open Attribute Table");
            // First of the five-part headings. The dotted prefix has five numbers and the key has
            // five underscored parts, here "5_3_2_1_1".
            helpChapters.Add(topic_5_3_2_1_1, "5.3.2.1.1 Find");
            helpChapters.Add(topic_5_3_2_1_2, "5.3.2.1.2 Select by Attribute");
            helpChapters.Add(topic_5_3_2_1_3, "5.3.2.1.3 Select by Location");
            helpChapters.Add(topic_5_3_2_1_4, "5.3.2.1.4 Invert Selection");
            helpChapters.Add(topic_5_3_2_1_5, "5.3.2.1.5 Invert Highlighted Features");
            helpChapters.Add(topic_5_3_2_1_6, "5.3.2.1.6 Copy All/Selected Rows to Clipboard");
            helpChapters.Add(topic_5_3_2_1_7, "5.3.2.1.7 Field Statistics");
            helpChapters.Add(topic_5_3_2_1_8, "5.3.2.1.8 Scatter Plot");
            helpChapters.Add(topic_5_3_2_1_9, "5.3.2.1.9 Unique Value Count");
            helpChapters.Add(topic_5_3_2_1_10, "5.3.2.1.10 Resize Columns");
            helpChapters.Add(topic_5_3_2_2, "5.3.2.2 Close Attribute Table");
            helpChapters.Add(topic_5_3_2_3, "5.3.2.3 Selection");
            helpChapters.Add(topic_5_3_2_3_1, "5.3.2.3.1 Select All Features");
            helpChapters.Add(topic_5_3_2_3_2, "5.3.2.3.2 Clear Selection");
            helpChapters.Add(topic_5_3_2_3_3, "5.3.2.3.3 Clear Selection of Other Layers");
            helpChapters.Add(topic_5_3_2_3_4, "5.3.2.3.4 Invert Selection");
            helpChapters.Add(topic_5_3_2_3_5, "5.3.2.3.5 Select by Attribute");
            helpChapters.Add(topic_5_3_2_3_6, "5.3.2.3.6 Select by Location");
            helpChapters.Add(topic_5_3_2_4, "5.3.2.4 Create Height Profile");
            helpChapters.Add(topic_5_3_2_5, "5.3.2.5 Properties");
            helpChapters.Add(topic_5_3_3, "5.3.3 Raster Layer");
            helpChapters.Add(topic_5_3_3_1, "5.3.3.1 Zoom to Actual Pixels (Full Raster)");
            // "(x)" is literal text in the heading, not a placeholder that this code fills in.
            helpChapters.Add(topic_5_3_3_2, "5.3.3.2 Zoom to Current Pyramid Level (x)");
            helpChapters.Add(topic_5_3_3_3, "5.3.3.3 Zoom to Specified Pyramid Level");
            helpChapters.Add(topic_5_3_3_4, "5.3.3.4 Download TMS Cache");
            helpChapters.Add(topic_5_3_3_5, "5.3.3.5 Show Histogram");
            helpChapters.Add(topic_5_3_3_6, "5.3.3.6 Properties");            
            // The escaped quotes \" become plain double-quote characters, so at run time this
            // heading reads 5.3.4 Raster Layer - Special Case "Digital Elevation Models".
            helpChapters.Add(topic_5_3_4, "5.3.4 Raster Layer - Special Case \"Digital Elevation Models\"");
            helpChapters.Add(topic_5_3_4_1, "5.3.4.1 Properties");
            helpChapters.Add(topic_5_3_5, "5.3.5 Raster Layer - Special Case \" RPC Texture\"");
            helpChapters.Add(topic_5_3_5_1, "5.3.5.1 Align View by Shooting Angle");
            helpChapters.Add(topic_5_3_5_2, "5.3.5.2 Properties");
            // Mosaic layer chapter 5.3.6 has seven action entries. The two Properties headings
            // differ only in the text inside the parentheses.
            helpChapters.Add(topic_5_3_6, "5.3.6 Raster Layer - Special Case \"Mosaic Layer\"");
            helpChapters.Add(topic_5_3_6_1, "5.3.6.1 Zoom to Mosaic Layer");
            helpChapters.Add(topic_5_3_6_2, "5.3.6.2 Activate Raster in Current View Extent");
            helpChapters.Add(topic_5_3_6_3, "5.3.6.3 Deactivate all Rasters");
            helpChapters.Add(topic_5_3_6_4, "5.3.6.4 Zoom to Cut Line");
            helpChapters.Add(topic_5_3_6_5, "5.3.6.5 Select Cut Line Feature");
            helpChapters.Add(topic_5_3_6_6, "5.3.6.6 Properties (Mosaic Level)");
            helpChapters.Add(topic_5_3_6_7, "5.3.6.7 Properties (Single Raster Level)");
            helpChapters.Add(topic_5_3_7, "5.3.7 Point Clouds");
            helpChapters.Add(topic_5_3_7_1, "5.3.7.1 Properties");
            helpChapters.Add(topic_5_3_8, "5.3.8 Tables");

            // Chapter 6 keys are linked in linkTopics mostly to symbol editor controls rather than
            // to forms. These headings are what the linker receives for those keys.
            helpChapters.Add(topic_6, "6 CyraVel® Symbology");
            helpChapters.Add(topic_6_1, "6.1 Point Symbols");
            // The escaping yields a heading that reads 6.1.1 Point Symbol "Simple", with real
            // quote characters around the type name.
            helpChapters.Add(topic_6_1_1, "6.1.1 Point Symbol \"Simple\"");
            helpChapters.Add(topic_6_1_2, "6.1.2 Point Symbol \"Symbol\"");
            helpChapters.Add(topic_6_2, "6.2 Line Symbols");
            helpChapters.Add(topic_6_2_1, "6.2.1 Line Type \"Simple\"");
            helpChapters.Add(topic_6_2_2, "6.2.2 Line Type \"Pattern\"");
            helpChapters.Add(topic_6_2_3, "6.2.3 Line Type \"Point Symbol\"");
            helpChapters.Add(topic_6_3, "6.3 Fill Symbols");
            helpChapters.Add(topic_6_3_1, "6.3.1 Fillbrush Type \"Solid\"");
            helpChapters.Add(topic_6_3_2, "6.3.2 Fillbrush Type \"Hatched\"");
            helpChapters.Add(topic_6_3_3, "6.3.3 Fillbrush Type \"Texture\"");
            helpChapters.Add(topic_6_3_4, "6.3.4 Fillbrush Type \"Symbol\"");
            helpChapters.Add(topic_6_4, "6.4 Labeling");
            helpChapters.Add(topic_6_5, "6.5 Color Picker");
            helpChapters.Add(topic_6_6, "6.6 3D Point Symbols");
            helpChapters.Add(topic_6_6_1, "6.6.1 3D Point Symbol \"Simple\"");
            helpChapters.Add(topic_6_6_2, "6.6.2 3D Point Symbol \"Model\"");
            helpChapters.Add(topic_6_7, "6.7 3D Labeling");

            // Chapters 7 to 9 follow the same number-then-title pattern. A mode name after a
            // colon, as in 7.1 and 7.2, is simply part of the heading.
            helpChapters.Add(topic_7, "7 3D Viewer Controls");
            helpChapters.Add(topic_7_1, "7.1 Mouse Controls: Zoom/Move Mode");
            helpChapters.Add(topic_7_2, "7.2 Mouse Controls: First Person Mode");
            helpChapters.Add(topic_7_3, "7.3 Keyboard Controls");
            helpChapters.Add(topic_7_4, "7.4 X-Input Controller");
            helpChapters.Add(topic_7_5, "7.5 Gesture Controls: Zoom/Move Mode");
            helpChapters.Add(topic_7_6, "7.6 Gesture Controls: First Person Mode");
            helpChapters.Add(topic_7_7, "7.7 Controls with Virtual Reality Controllers");

            // 8.3.5 and 9.2.3 both name a participant list, but they are separate keys, and only
            // 9.2.3 is linked to a form.
            helpChapters.Add(topic_8, "8 Virtual Reality Mode");
            helpChapters.Add(topic_8_1, "8.1 Virtual Reality Requirements");
            helpChapters.Add(topic_8_2, "8.2 Actions with Virtual Reality Controllers");
            helpChapters.Add(topic_8_3, "8.3 Actions in the Virtual Reality Menu");
            helpChapters.Add(topic_8_3_1, "8.3.1 Orientation");
            helpChapters.Add(topic_8_3_2, "8.3.2 Overview Map");
            helpChapters.Add(topic_8_3_3, "8.3.3 3D TOC and 3D Viewer Toolbar");
            helpChapters.Add(topic_8_3_4, "8.3.4 Add 3D Point");
            helpChapters.Add(topic_8_3_5, "8.3.5 Multi User Participant List");

            helpChapters.Add(topic_9, "9 Multi User Mode");
            helpChapters.Add(topic_9_1, "9.1 Multi User Requirements");
            helpChapters.Add(topic_9_2, "9.2 Multi User Actions");
            helpChapters.Add(topic_9_2_1, "9.2.1 Connect to a Multi User Server");
            helpChapters.Add(topic_9_2_2, "9.2.2 Create Multi User Server");
            helpChapters.Add(topic_9_2_3, "9.2.3 Multi-User Participant List");
            // Last English entry. The table is complete only if every Add call succeeds, since a
            // duplicate key throws before linkTopics is reached.
            helpChapters.Add(topic_9_2_4, "9.2.4 Multi User Settings");


            // The same link table is used for both languages; only the chapter titles and the PDF
            // file differ.
            return linkTopics(helpProvider, helpChapters, pdfFile);
        }
                

        /// <summary>
        /// Helper method: German help: same as above, but with german chapter names
        /// </summary>
        /// <param name="helpProvider">help provider the topics are registered with</param>
        public static int CreateHelpDE(HelpTopicProvider helpProvider)
        {

            // This is the German counterpart of the English manual path, with the same versioned
            // naming.
            string pdfFile = MiscHelpers.ProgramFolder + @"\Help\CyraVelExpress_Handbuch_3.2.pdf";

            // check if manual (pdf-file) exists
            if (!System.IO.File.Exists(pdfFile))
            {
                // Same check as for English, but the German manual is looked up by its own file
                // name. One language can therefore fail with -1 while the other succeeds.
                GlobalLog.LogWarning("Could not find " + pdfFile);
                // -1 here also leaves the provider without German topics. The caller gets the same
                // value as for a missing English manual.
                return -1;
            }

            // The keys must stay the same as in CreateHelpEN, because linkTopics refers to them by
            // constant whatever the language.
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();

            // The first-page entry is added here too, because linkTopics links the main form to
            // topic_FirstPage in either language.
            helpChapters.Add(topic_FirstPage, "page_1");

            //-------------Definition der Kapitel im deutschen Help-Manual-------------
            helpChapters.Add(topic_1, "1 CyraVel® Express - Überblick");
            // German headings keep the same dotted number prefixes as the English ones, so "1.1
            // ..." pairs with key "1_1" in both tables; only the text after the number differs.
            helpChapters.Add(topic_1_1, "1.1 Über CyraVel® Express");
            helpChapters.Add(topic_1_2, "1.2 Programmvoraussetzungen");
            helpChapters.Add(topic_1_2_1, "1.2.1 System- und Hardwareanforderung");
            helpChapters.Add(topic_1_2_2, "1.2.2 Installation");

            helpChapters.Add(topic_2, "2 Einstieg in CyraVel® Express");
            helpChapters.Add(topic_2_1, "2.1 Programm Starten");
            helpChapters.Add(topic_2_2, "2.2 Programmoberfläche");
            helpChapters.Add(topic_2_2_1, "2.2.1 Hauptfenster");
            helpChapters.Add(topic_2_2_1_1, "2.2.1.1 Menüleiste / Hauptmenüs");
            helpChapters.Add(topic_2_2_1_2, "2.2.1.2 Werkzeugleisten");
            helpChapters.Add(topic_2_2_1_3, "2.2.1.3 Statusleiste");
            helpChapters.Add(topic_2_2_2, "2.2.2 Kartenfenster");
            helpChapters.Add(topic_2_2_2_1, "2.2.2.1 Kartenansicht");
            helpChapters.Add(topic_2_2_2_2, "2.2.2.2 TOC (Table of Content)");
            helpChapters.Add(topic_2_2_2_3, "2.2.2.3 Werkzeugleiste Kartenfenster");
            helpChapters.Add(topic_2_2_2_4, "2.2.2.4 Projekte mit mehreren Kartenfenster");
            helpChapters.Add(topic_2_2_3, "2.2.3 3D Fenster");
            helpChapters.Add(topic_2_2_3_1, "2.2.3.1 3D Ansicht");
            helpChapters.Add(topic_2_2_3_2, "2.2.3.2 3D TOC / Unterscheidung zwischen 3D Daten und Texturen");
            helpChapters.Add(topic_2_2_3_3, "2.2.3.3 Werkzeugleiste 3D Fenster");
            // The German heading for 2.2.4 is longer than the English one. Each language's
            // headings are written out separately; neither is derived from the other.
            helpChapters.Add(topic_2_2_4, "2.2.4 Fensteranordnung / Dockbare Fenster");
            helpChapters.Add(topic_2_2_4_1, "2.2.4.1 Schwebende Fenster (floating windows)");
            helpChapters.Add(topic_2_2_4_2, "2.2.4.2 Dockbare Fenster");
            helpChapters.Add(topic_2_2_4_3, "2.2.4.3 Dockbare Bereiche im Hauptfenster");
            helpChapters.Add(topic_2_2_4_4, "2.2.4.4 Sonderfall Karten-/3D Fenster und TOC");
            helpChapters.Add(topic_2_2_4_5, "2.2.4.5 Speicherverhalten / Fensterlayouts");

            helpChapters.Add(topic_3, "3 CyraVel Menüleiste");
            helpChapters.Add(topic_3_1, "3.1 Menü Datei");
            helpChapters.Add(topic_3_1_1, "3.1.1 Projekt öffnen");
            helpChapters.Add(topic_3_1_2, "3.1.2 Projekt suchen");
            helpChapters.Add(topic_3_1_3, "3.1.3 Projekt speichern / Projekt speichern unter");
            helpChapters.Add(topic_3_1_4, "3.1.4 Beenden");
            helpChapters.Add(topic_3_2, "3.2 Menü Fenster");
            helpChapters.Add(topic_3_2_1, "3.2.1 Karten-/3D Fenster verknüpfen");
            helpChapters.Add(topic_3_2_2, "3.2.2 Multi-Cursor anzeigen");
            helpChapters.Add(topic_3_2_3, "3.2.3 Projekt-Fensteranordnung laden");
            helpChapters.Add(topic_3_2_4, "3.2.4 Gespeicherte Fensteranordnung laden");
            helpChapters.Add(topic_3_2_5, "3.2.5 Liste der Kartenansichten");
            helpChapters.Add(topic_3_3, "3.3 Menü GPS");
            helpChapters.Add(topic_3_3_1, "3.3.1 Verbinden/Trennen");
            helpChapters.Add(topic_3_3_2, "3.3.2 Einstellungen");
            helpChapters.Add(topic_3_3_3, "3.3.3 Auf Position zentrieren/zentriert bleiben");
            // German settings headings. Their keys are the ones linkTopics pairs with the settings
            // form tabs, so the German headings reach the same tabs as the English ones.
            helpChapters.Add(topic_3_4, "3.4 Menü Extras");
            helpChapters.Add(topic_3_4_1, "3.4.1 Einstellungen");
            helpChapters.Add(topic_3_4_1_1, "3.4.1.1 Einstellungen Such-Layer");
            helpChapters.Add(topic_3_4_1_2, "3.4.1.2 Einstellungen GPS");
            helpChapters.Add(topic_3_4_1_3, "3.4.1.3 Einstellungen Darstellung");
            helpChapters.Add(topic_3_4_1_4, "3.4.1.4 Einstellungen Editierung");
            helpChapters.Add(topic_3_4_1_5, "3.4.1.5 Einstellungen Tastaturbefehle");
            helpChapters.Add(topic_3_4_1_6, "3.4.1.6 Einstellungen Werkzeugleisten");
            helpChapters.Add(topic_3_4_1_7, "3.4.1.7 Einstellungen Zugangsdaten");
            helpChapters.Add(topic_3_4_1_8, "3.4.1.8 Einstellungen Andere");
            helpChapters.Add(topic_3_4_2, "3.4.2 Sprache");
            helpChapters.Add(topic_3_4_3, "3.4.3 User-Verzeichnis öffnen");
            helpChapters.Add(topic_3_5, "3.5 Menü Hilfe");
            helpChapters.Add(topic_3_5_1, "3.5.1 Über CyraVel Express");
            helpChapters.Add(topic_3_5_2, "3.5.2 Hilfe");

            // Chapter 4 in German. Umlauts and the sharp s appear in headings such as 4.1.7, so
            // the source file's encoding must keep them intact for these strings to be correct.
            helpChapters.Add(topic_4, "4 CyraVel Werkzeugleisten");
            helpChapters.Add(topic_4_1, "4.1 Werkzeugleiste Standard");
            helpChapters.Add(topic_4_1_1, "4.1.1 Projekt speichern");
            helpChapters.Add(topic_4_1_2, "4.1.2 Projekt öffnen");
            helpChapters.Add(topic_4_1_3, "4.1.3 Verschieben");
            helpChapters.Add(topic_4_1_4, "4.1.4 Vergrößern / Verkleinern (Zoomen)");
            helpChapters.Add(topic_4_1_5, "4.1.5 Zur letzten/nächsten Ausdehnung");
            helpChapters.Add(topic_4_1_6, "4.1.6 Zur Gesamtausdehnung zoomen");
            helpChapters.Add(topic_4_1_7, "4.1.7 Kartenmaßstab");
            helpChapters.Add(topic_4_1_8, "4.1.8 Zur Koordinate gehen");
            helpChapters.Add(topic_4_1_9, "4.1.9 Rückgängig / Wiederherstellen");
            helpChapters.Add(topic_4_1_10, "4.1.10 Layer auswählen");
            helpChapters.Add(topic_4_1_11, "4.1.11 Identifizieren");
            helpChapters.Add(topic_4_1_12, "4.1.12 Pixel Info");
            helpChapters.Add(topic_4_1_13, "4.1.13 Split-Button Messen");
            helpChapters.Add(topic_4_1_13_1, "4.1.13.1 Messen");
            helpChapters.Add(topic_4_1_13_2, "4.1.13.2 Länge messen");
            helpChapters.Add(topic_4_1_13_3, "4.1.13.3 Fläche messen");
            helpChapters.Add(topic_4_1_13_4, "4.1.13.4 Entfernung zu ausgewählten Features messen");
            helpChapters.Add(topic_4_1_13_5, "4.1.13.5 Winkel messen");                       
            helpChapters.Add(topic_4_1_14, "4.1.14 Profil erzeugen");
            helpChapters.Add(topic_4_1_15, "4.1.15 3D Viewer starten / 3D Viewer mit aktueller Kartenausdehnung starten");
            helpChapters.Add(topic_4_2, "4.2 Werkzeugleiste Features");
            helpChapters.Add(topic_4_2_1, "4.2.1 Attribute zeigen");
            helpChapters.Add(topic_4_2_2, "4.2.2 Koordinaten zeigen");
            helpChapters.Add(topic_4_2_3, "4.2.3 Split-Button Auswählen");
            helpChapters.Add(topic_4_2_3_1, "4.2.3.1 Feature auswählen");
            helpChapters.Add(topic_4_2_3_2, "4.2.3.2 Mit Polygon auswählen (Schneidet)");
            helpChapters.Add(topic_4_2_3_3, "4.2.3.3 Mit Polygon auswählen (Komplett innerhalb)");
            helpChapters.Add(topic_4_2_4, "4.2.4 Auswahl aufheben");
            helpChapters.Add(topic_4_2_5, "4.2.5 Zur Auswahl zoomen");
            helpChapters.Add(topic_4_3, "4.3 Werkzeugleiste Feature-Suche");
            helpChapters.Add(topic_4_4, "4.4 Werkzeugleiste Layer-Effekte");
            helpChapters.Add(topic_4_4_1, "4.4.1 Flickern");
            helpChapters.Add(topic_4_4_2, "4.4.2 Umschalten");
            helpChapters.Add(topic_4_4_3, "4.4.3 Transparenz");
            helpChapters.Add(topic_4_4_4, "4.4.4 Swipe");
            helpChapters.Add(topic_4_4_5, "4.4.5 Zeitschiene");
            helpChapters.Add(topic_4_5, "4.5 Werkzeugleiste Kartenfenster (2D)");
            helpChapters.Add(topic_4_5_1, "4.5.1 TOC trennen/einbetten");
            helpChapters.Add(topic_4_5_2, "4.5.2 TOC einblenden/ausblenden");
            helpChapters.Add(topic_4_5_3, "4.5.3 TOC aktivieren");
            helpChapters.Add(topic_4_5_4, "4.5.4 Beleuchtung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_5_5, "4.5.5 Schatten aktivieren/deaktivieren");
            helpChapters.Add(topic_4_5_6, "4.5.6 Sichtbarkeitsanalyse aktivieren/deaktivieren");
            helpChapters.Add(topic_4_5_7, "4.5.7 Anaglyphendarstellung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_5_8, "4.5.8 Übersicht aktivieren/deaktivieren");
            helpChapters.Add(topic_4_5_9, "4.5.9 Maßstabsbalken einblenden/ausblenden");
            helpChapters.Add(topic_4_5_10, "4.5.10 Gitter einblenden/ausblenden");
            helpChapters.Add(topic_4_5_11, "4.5.11 Gittereigenschaften");
            helpChapters.Add(topic_4_5_12, "4.5.12 Karte exportieren");
            helpChapters.Add(topic_4_6, "4.6 Werkzeugleiste 3D Fenster");
            helpChapters.Add(topic_4_6_1, "4.6.1 TOC trennen/einbetten");
            helpChapters.Add(topic_4_6_2, "4.6.2 TOC einblenden/ausblenden");
            helpChapters.Add(topic_4_6_3, "4.6.3 TOC aktivieren");
            helpChapters.Add(topic_4_6_4, "4.6.4 DEM Schummerung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_5, "4.6.5 Schatten aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_6, "4.6.6 Sichtbarkeitsanalyse aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_7, "4.6.7 Anaglyphendarstellung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_8, "4.6.8 DirectX Stereo aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_9, "4.6.9 Oculus Rift aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_10, "4.6.10 SteamVR aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_11, "4.6.11 OpenXR aktivieren/deaktivieren");
            helpChapters.Add(topic_4_6_12, "4.6.12 Aktuellen Ansichtspunkt speichern");
            helpChapters.Add(topic_4_6_13, "4.6.13 Animation starten/pausieren");
            helpChapters.Add(topic_4_6_14, "4.6.14 Vorspringen/Zurückspringen");
            helpChapters.Add(topic_4_6_15, "4.6.15 Animation beenden");
            helpChapters.Add(topic_4_6_16, "4.6.16 Screenshot erzeugen");
            helpChapters.Add(topic_4_6_17, "4.6.17 Steuerung anzeigen");
            helpChapters.Add(topic_4_6_18, "4.6.18 Konfiguration der Steuerung anpassen");
            helpChapters.Add(topic_4_6_19, "4.6.19 Konfiguration anpassen");
            helpChapters.Add(topic_4_6_20, "4.6.20 First-Person-Modus an-/ausschalten");
            helpChapters.Add(topic_4_6_21, "4.6.21 Multi-User");
            helpChapters.Add(topic_4_6_22, "4.6.22 Hilfe anzeigen");
            helpChapters.Add(topic_4_7, "4.7 Werkzeugleiste Grafiken");
            helpChapters.Add(topic_4_7_1, "4.7.1 Grafik editieren");
            helpChapters.Add(topic_4_7_2, "4.7.2 Ausgewählte Grafiken rotieren");
            helpChapters.Add(topic_4_7_3, "4.7.3 AOI hinzufügen");
            helpChapters.Add(topic_4_7_4, "4.7.4 Referenzpunkt hinzufügen");
            helpChapters.Add(topic_4_7_5, "4.7.5 Punkt hinzufügen");
            helpChapters.Add(topic_4_7_6, "4.7.6 Linie hinzufügen");
            helpChapters.Add(topic_4_7_7, "4.7.7 Rechteck hinzufügen");
            helpChapters.Add(topic_4_7_8, "4.7.8 Polygon hinzufügen");
            helpChapters.Add(topic_4_7_9, "4.7.9 Kreis/Ellipse hinzufügen");
            helpChapters.Add(topic_4_7_10, "4.7.10 Beschriftung hinzufügen");
            helpChapters.Add(topic_4_7_11, "4.7.11 3D Punkt hinzufügen");
            helpChapters.Add(topic_4_7_12, "4.7.12 3D Beschriftung hinzufügen");
            helpChapters.Add(topic_4_7_13, "4.7.13 Ansichtspunkt hinzufügen");
            helpChapters.Add(topic_4_7_14, "4.7.14 Sichtbarkeitsanalysepunkt hinzufügen");
            helpChapters.Add(topic_4_7_15, "4.7.15 Sichtachse hinzufügen");
            helpChapters.Add(topic_4_7_16, "4.7.16 Multimedia öffnen");
            helpChapters.Add(topic_4_7_17, "4.7.17 Symbologie");

            helpChapters.Add(topic_5, "5 CyraVel Layer (Kontextmenüs)");
            helpChapters.Add(topic_5_1, "5.1 Karte");
            helpChapters.Add(topic_5_1_1, "5.1.1 Zur Gesamtausdehnung zoomen");
            helpChapters.Add(topic_5_1_2, "5.1.2 Kartenmaßstab setzen");
            helpChapters.Add(topic_5_1_3, "5.1.3 Layer finden");
            helpChapters.Add(topic_5_1_4, "5.1.4 Alle zuklappen / Alle aufklappen");
            helpChapters.Add(topic_5_1_5, "5.1.5 Projekt-Info zeigen");
            helpChapters.Add(topic_5_1_6, "5.1.6 Eigenschaften zurücksetzen");
            helpChapters.Add(topic_5_1_7, "5.1.7 Eigenschaften");

            // German 5.2 headings. The action names are worded differently from the English ones,
            // but each uses the same key constant as the corresponding English entry.
            helpChapters.Add(topic_5_2, "5.2 Grafiken");
            helpChapters.Add(topic_5_2_1, "5.2.1 Alle Grafiken und Grafik-Gruppen");
            helpChapters.Add(topic_5_2_1_1, "5.2.1.1 Zu Layer zoomen / Zu ausgewählten Layern zoomen");
            helpChapters.Add(topic_5_2_1_2, "5.2.1.2 Entfernen / Auswahl entfernen");
            helpChapters.Add(topic_5_2_1_3, "5.2.1.3 Nach oben schieben / Nach unten schieben");
            helpChapters.Add(topic_5_2_1_4, "5.2.1.4 Grafik-Gruppe hinzufügen / In eine neue Gruppe verschieben");
            helpChapters.Add(topic_5_2_1_5, "5.2.1.5 Gruppe(n) auflösen");
            helpChapters.Add(topic_5_2_1_6, "5.2.1.6 Alle Layer auswählen");
            helpChapters.Add(topic_5_2_1_7, "5.2.1.7 Wechselseitiger Ausschluss");
            helpChapters.Add(topic_5_2_1_8, "5.2.1.8 Auswahl aktivieren / Auswahl deaktivieren / Auswahl umschalten");
            helpChapters.Add(topic_5_2_1_9, "5.2.1.9 Zuklappen / Aufklappen");
            helpChapters.Add(topic_5_2_1_10, "5.2.1.10 Eigenschaften");
            helpChapters.Add(topic_5_2_2, "5.2.2 AOI");
            helpChapters.Add(topic_5_2_2_1, "5.2.2.1 3D Viewer starten");
            helpChapters.Add(topic_5_2_2_2, "5.2.2.2 Karte exportieren");
            helpChapters.Add(topic_5_2_2_3, "5.2.2.3 In Zwischenablage kopieren");
            helpChapters.Add(topic_5_2_2_4, "5.2.2.4 Eigenschaften");
            helpChapters.Add(topic_5_2_3, "5.2.3 Referenzpunkt");
            helpChapters.Add(topic_5_2_3_1, "5.2.3.1 Entflechten");
            helpChapters.Add(topic_5_2_3_2, "5.2.3.2 Eigenschaften");
            helpChapters.Add(topic_5_2_4, "5.2.4 Punkt");
            helpChapters.Add(topic_5_2_4_1, "5.2.4.1 Entflechten");
            helpChapters.Add(topic_5_2_4_2, "5.2.4.2 Eigenschaften");
            helpChapters.Add(topic_5_2_5, "5.2.5 Linie");
            helpChapters.Add(topic_5_2_5_1, "5.2.5.1 Koordinaten zeigen");
            helpChapters.Add(topic_5_2_5_2, "5.2.5.2 Richtung umkehren");
            helpChapters.Add(topic_5_2_5_3, "5.2.5.3 Höhenprofil erzeugen");
            helpChapters.Add(topic_5_2_5_4, "5.2.5.4 Eigenschaften");
            helpChapters.Add(topic_5_2_6, "5.2.6 Rechteck");
            helpChapters.Add(topic_5_2_6_1, "5.2.6.1 Zu Polygon konvertieren");
            helpChapters.Add(topic_5_2_6_2, "5.2.6.2 Eigenschaften");
            helpChapters.Add(topic_5_2_7, "5.2.7 Polygon");
            helpChapters.Add(topic_5_2_7_1, "5.2.7.1 Koordinaten zeigen");
            helpChapters.Add(topic_5_2_7_2, "5.2.7.2 Eigenschaften");
            helpChapters.Add(topic_5_2_8, "5.2.8 Ellipse");
            helpChapters.Add(topic_5_2_8_1, "5.2.8.1 Zu Polygon konvertieren");
            helpChapters.Add(topic_5_2_8_2, "5.2.8.2 Eigenschaften");
            helpChapters.Add(topic_5_2_9, "5.2.9 Beschriftung");
            helpChapters.Add(topic_5_2_9_1, "5.2.9.1 Entflechten");
            helpChapters.Add(topic_5_2_9_2, "5.2.9.2 Eigenschaften");
            helpChapters.Add(topic_5_2_10, "5.2.10 Bild");
            helpChapters.Add(topic_5_2_10_1, "5.2.10.1 Eigenschaften");
            helpChapters.Add(topic_5_2_11, "5.2.11 Hilfsgitter");
            helpChapters.Add(topic_5_2_11_1, "5.2.11.1 Eigenschaften");
            helpChapters.Add(topic_5_2_12, "5.2.12 3D Punkt");
            helpChapters.Add(topic_5_2_12_1, "5.2.12.1 Eigenschaften");
            helpChapters.Add(topic_5_2_13, "5.2.13 3D Beschriftung");
            helpChapters.Add(topic_5_2_14, "5.2.14 3D Modell");
            helpChapters.Add(topic_5_2_14_1, "5.2.14.1 Eigenschaften");
            helpChapters.Add(topic_5_2_15, "5.2.15 Ansichtspunkt");
            helpChapters.Add(topic_5_2_15_1, "5.2.15.1 Vom Punkt aus schauen");
            helpChapters.Add(topic_5_2_15_2, "5.2.15.2 Eigenschaften");
            helpChapters.Add(topic_5_2_16, "5.2.16 Flugbahn / Aufgezeichneter Flug");
            helpChapters.Add(topic_5_2_16_1, "5.2.16.1 Flug starten");
            helpChapters.Add(topic_5_2_16_2, "5.2.16.2 Ansicht auf Startpunkt setzen");
            helpChapters.Add(topic_5_2_16_3, "5.2.16.3 Eigenschaften");
            helpChapters.Add(topic_5_2_17, "5.2.17 Sichtbarkeitsanalysepunkt");
            helpChapters.Add(topic_5_2_17_1, "5.2.17.1 Vom Punkt aus schauen");
            helpChapters.Add(topic_5_2_18, "5.2.18 Sichtachse");
            helpChapters.Add(topic_5_2_18_1, "5.2.18.1 Eigenschaften");
            helpChapters.Add(topic_5_2_19, "5.2.19 Multimedia");
            helpChapters.Add(topic_5_2_19_1, "5.2.19.1 Multimedia öffnen");
            helpChapters.Add(topic_5_2_19_2, "5.2.19.2 Eigenschaften");

            // The German heading for 5.3 is word for word the English one. Identical values cause
            // no conflict, because each call builds its own dictionary.
            helpChapters.Add(topic_5_3, "5.3 Layer");
            helpChapters.Add(topic_5_3_1, "5.3.1 Alle Layer und Layer-Gruppen");
            helpChapters.Add(topic_5_3_1_1, "5.3.1.1 Zu Layer zoomen / Zu ausgewählten Layern zoomen");
            helpChapters.Add(topic_5_3_1_2, "5.3.1.2 Alle Layer auswählen");
            helpChapters.Add(topic_5_3_1_3, "5.3.1.3 Wechselseitiger Ausschluss");
            helpChapters.Add(topic_5_3_1_4, "5.3.1.4 Auswahl aktivieren / Auswahl deaktivieren / Auswahl umschalten");
            helpChapters.Add(topic_5_3_1_5, "5.3.1.5 Daten neu laden");
            helpChapters.Add(topic_5_3_1_6, "5.3.1.6 Zuklappen / Aufklappen");
            helpChapters.Add(topic_5_3_1_7, "5.3.1.7 Layer-Info zeigen");
            // Vector layer chapter in German. Several dialogs in linkTopics are linked to the
            // attribute table keys used here.
            helpChapters.Add(topic_5_3_2, "5.3.2 Vektorlayer");
            helpChapters.Add(topic_5_3_2_1, "5.3.2.1 Attributtabelle öffnen");
            helpChapters.Add(topic_5_3_2_1_1, "5.3.2.1.1 Suchen");
            helpChapters.Add(topic_5_3_2_1_2, "5.3.2.1.2 Auswahl nach Attribut");
            helpChapters.Add(topic_5_3_2_1_3, "5.3.2.1.3 Auswahl nach Geometrie");
            helpChapters.Add(topic_5_3_2_1_4, "5.3.2.1.4 Auswahl umkehren");
            helpChapters.Add(topic_5_3_2_1_5, "5.3.2.1.5 Hervorhebung umkehren");
            helpChapters.Add(topic_5_3_2_1_6, "5.3.2.1.6 Alle/Ausgewählte Zeilen in Zwischenablage kopieren");
            helpChapters.Add(topic_5_3_2_1_7, "5.3.2.1.7 Attribut-Statistik");
            helpChapters.Add(topic_5_3_2_1_8, "5.3.2.1.8 Scatter Plot");
            helpChapters.Add(topic_5_3_2_1_9, "5.3.2.1.9 Einzelwerte zählen");
            helpChapters.Add(topic_5_3_2_1_10, "5.3.2.1.10 Spaltenbreite anpassen");
            helpChapters.Add(topic_5_3_2_2, "5.3.2.2 Attributtabelle schließen");
            helpChapters.Add(topic_5_3_2_3, "5.3.2.3 Auswahl");
            helpChapters.Add(topic_5_3_2_3_1, "5.3.2.3.1 Alle Features auswählen");
            helpChapters.Add(topic_5_3_2_3_2, "5.3.2.3.2 Auswahl aufheben");
            helpChapters.Add(topic_5_3_2_3_3, "5.3.2.3.3 Auswahl von anderen Layern aufheben");
            helpChapters.Add(topic_5_3_2_3_4, "5.3.2.3.4 Auswahl umkehren");
            helpChapters.Add(topic_5_3_2_3_5, "5.3.2.3.5 Auswahl nach Attribut");
            helpChapters.Add(topic_5_3_2_3_6, "5.3.2.3.6 Auswahl nach Geometrie");
            helpChapters.Add(topic_5_3_2_4, "5.3.2.4 Höhenprofil erzeugen");
            helpChapters.Add(topic_5_3_2_5, "5.3.2.5 Eigenschaften");
            helpChapters.Add(topic_5_3_3, "5.3.3 Rasterlayer");
            helpChapters.Add(topic_5_3_3_1, "5.3.3.1 Zur vollen Auflösung zoomen");
            helpChapters.Add(topic_5_3_3_2, "5.3.3.2 Zur Auflösung des aktuellen Pyramidenlevels (x) zoomen");
            helpChapters.Add(topic_5_3_3_3, "5.3.3.3 Zu bestimmtem Pyramidenlevel zoomen");            
            helpChapters.Add(topic_5_3_3_4, "5.3.3.4 TMS Cache herunterladen");
            helpChapters.Add(topic_5_3_3_5, "5.3.3.5 Histogramm anzeigen");
            helpChapters.Add(topic_5_3_3_6, "5.3.3.6 Eigenschaften");
            // The escaped quotes mark the special-case name, so at run time this heading reads
            // 5.3.4 Rasterlayer - Sonderfall "Digitale Höhenmodelle".
            helpChapters.Add(topic_5_3_4, "5.3.4 Rasterlayer - Sonderfall \"Digitale Höhenmodelle\"");
            helpChapters.Add(topic_5_3_4_1, "5.3.4.1 Eigenschaften");
            helpChapters.Add(topic_5_3_5, "5.3.5 Rasterlayer - Sonderfall \"RPC-Textur\"");
            helpChapters.Add(topic_5_3_5_1, "5.3.5.1 Ansicht nach Aufnahmewinkel ausrichten");
            helpChapters.Add(topic_5_3_5_2, "5.3.5.2 Eigenschaften");
            helpChapters.Add(topic_5_3_6, "5.3.6 Rasterlayer - Sonderfall \"Mosaiklayer\"");
            helpChapters.Add(topic_5_3_6_1, "5.3.6.1 Zu Mosaiklayer zoomen");
            helpChapters.Add(topic_5_3_6_2, "5.3.6.2 Alle Raster für aktuelle Ansicht aktivieren");
            helpChapters.Add(topic_5_3_6_3, "5.3.6.3 Alle Raster deaktivieren");
            helpChapters.Add(topic_5_3_6_4, "5.3.6.4 Auf Schnittlinie zoomen");
            helpChapters.Add(topic_5_3_6_5, "5.3.6.5 Schnittlinien-Features auswählen");
            helpChapters.Add(topic_5_3_6_6, "5.3.6.6 Eigenschaften (Ebene Mosaik)");
            helpChapters.Add(topic_5_3_6_7, "5.3.6.7 Eigenschaften (Ebene Einzelraster)");
            helpChapters.Add(topic_5_3_7, "5.3.7 Punktwolken");
            helpChapters.Add(topic_5_3_7_1, "5.3.7.1 Eigenschaften");
            helpChapters.Add(topic_5_3_8, "5.3.8 Tabellen");

            // Chapter 6 in German. The quoted type name differs by language under the same key:
            // "Simple" in the English 6.1.1 heading and "Einfach" here.
            helpChapters.Add(topic_6, "6 CyraVel® Symbologie");
            helpChapters.Add(topic_6_1, "6.1 Punktsymbole");
            helpChapters.Add(topic_6_1_1, "6.1.1 Punktsymbol \"Einfach\"");
            helpChapters.Add(topic_6_1_2, "6.1.2 Punktsymbol \"Symbol\"");
            helpChapters.Add(topic_6_2, "6.2 Liniensymbole");
            helpChapters.Add(topic_6_2_1, "6.2.1 Linientyp \"Einfach\"");
            helpChapters.Add(topic_6_2_2, "6.2.2 Linientyp \"Muster\"");
            helpChapters.Add(topic_6_2_3, "6.2.3 Linientyp \"Punktsymbol\"");
            helpChapters.Add(topic_6_3, "6.3 Füllsymbole");
            helpChapters.Add(topic_6_3_1, "6.3.1 Füllsymboltyp \"Vollton\"");
            helpChapters.Add(topic_6_3_2, "6.3.2 Füllsymboltyp \"Gemustert\"");
            helpChapters.Add(topic_6_3_3, "6.3.3 Füllsymboltyp \"Textur\"");
            helpChapters.Add(topic_6_3_4, "6.3.4 Füllsymboltyp \"Symbol\"");
            helpChapters.Add(topic_6_4, "6.4 Beschriftung");
            helpChapters.Add(topic_6_5, "6.5 Farbauswahl");
            helpChapters.Add(topic_6_6, "6.6 3D Punktsymbole");
            helpChapters.Add(topic_6_6_1, "6.6.1 3D Punktsymbol \"Einfach\"");
            helpChapters.Add(topic_6_6_2, "6.6.2 3D Punktsymbol \"Modell\"");
            helpChapters.Add(topic_6_7, "6.7 3D Beschriftung");

            helpChapters.Add(topic_7, "7 Steuerung in der 3D Ansicht");
            helpChapters.Add(topic_7_1, "7.1 Steuerung mit der Maus: Zoom/Verschiebe-Modus");
            helpChapters.Add(topic_7_2, "7.2 Steuerung mit der Maus: First-Person-Modus");
            helpChapters.Add(topic_7_3, "7.3 Steuerung mit der Tastatur");
            helpChapters.Add(topic_7_4, "7.4 Steuerung mit dem X-Input Controller");
            helpChapters.Add(topic_7_5, "7.5 Steuerung mit Gesten: Zoom/Verschiebe-Modus");
            helpChapters.Add(topic_7_6, "7.6 Steuerung mit Gesten: First-Person-Modus");
            helpChapters.Add(topic_7_7, "7.7 Steuerung mit Virtual Reality Controllern");

            helpChapters.Add(topic_8, "8 Virtual Reality Modus");
            helpChapters.Add(topic_8_1, "8.1 Virtual Reality Voraussetzungen");
            helpChapters.Add(topic_8_2, "8.2 Aktionen mit Virtual Reality Controllern");
            helpChapters.Add(topic_8_3, "8.3 Funktionen im Virtual Reality Menü");
            helpChapters.Add(topic_8_3_1, "8.3.1 Orientierung");
            helpChapters.Add(topic_8_3_2, "8.3.2 Übersichtskarte");
            helpChapters.Add(topic_8_3_3, "8.3.3 3D TOC und Werkzeugleiste 3D Fenster");
            helpChapters.Add(topic_8_3_4, "8.3.4 3D Punkt setzen");
            helpChapters.Add(topic_8_3_5, "8.3.5 Multi-User Teilnehmerliste");

            helpChapters.Add(topic_9, "9 Multi-User Modus");
            helpChapters.Add(topic_9_1, "9.1 Multi-User Voraussetzungen");
            helpChapters.Add(topic_9_2, "9.2 Multi-User Funktionalitäten");
            helpChapters.Add(topic_9_2_1, "9.2.1 Mit Multi-User Server verbinden");
            helpChapters.Add(topic_9_2_2, "9.2.2 Multi-User Server erzeugen");
            helpChapters.Add(topic_9_2_3, "9.2.3 Multi-User Teilnehmerliste");
            // Last German entry. Any duplicate Add above would already have thrown
            // ArgumentException, and linkTopics would not have been called.
            helpChapters.Add(topic_9_2_4, "9.2.4 Multi-User Einstellungen");


            // The linker's result is returned unchanged, so the caller gets either the count for
            // the German manual or -1 from the check above.
            return linkTopics(helpProvider, helpChapters, pdfFile);
        }


        /// <summary>
        /// Shared by both languages: this builds the linker over the chapter table and ties forms,
        /// controls and settings tabs to topic keys. It returns the count the linker reports.
        /// </summary>
        private static int linkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
        {

            // The linker is given both the chapter table and the PDF path, so every SetHelpTopic
            // below resolves against the manual of the chosen language.
            PdfHelpTopicsLinker linker = new PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);

            //-------------Definition der Verlinkung der einzelnen Formulare mit den entsprechenden Kapiteln im Help-Manual-------------
            linker.SetHelpTopic(topic_FirstPage, typeof(Forms.CyraVelForm));

            // The whole 3D window goes to chapter 2.2.3, not to one of its subchapters.
            linker.SetHelpTopic(topic_2_2_3, typeof(LibViewer.View3D.Forms.View3DForm));
            
            // Form names written without a namespace, like this one, are resolved through the
            // usings at the top and the enclosing namespaces. A typeof name that cannot be found
            // fails at compile time, unlike the string keys further down.
            linker.SetHelpTopic(topic_3_1_1, typeof(OpenProjectForm));
            
            // The settings form is passed once without a tab name, which ties it to parent chapter
            // 3.4.1. The calls below pass a third argument to name a single tab.
            linker.SetHelpTopic(topic_3_4_1, typeof(SettingsForm));
            // This settings tab is keyed by the name of its TabPage enum member, so renaming a
            // member changes the key and breaks the link to this chapter.
            linker.SetHelpTopic(topic_3_4_1_1, typeof(SettingsForm), SettingsForm.TabPage.Layers.ToString());            
            // Calling ToString on an enum gives the member name, so TabPage.Gps yields "Gps". That
            // text, not the enum's numeric value, is what the linker receives.
            linker.SetHelpTopic(topic_3_4_1_2, typeof(SettingsForm), SettingsForm.TabPage.Gps.ToString());
            linker.SetHelpTopic(topic_3_4_1_3, typeof(SettingsForm), SettingsForm.TabPage.Viewing.ToString());            
            linker.SetHelpTopic(topic_3_4_1_4, typeof(SettingsForm), SettingsForm.TabPage.Edit.ToString());            
            linker.SetHelpTopic(topic_3_4_1_5, typeof(SettingsForm), SettingsForm.TabPage.Shortcut.ToString());            
            linker.SetHelpTopic(topic_3_4_1_6, typeof(SettingsForm), SettingsForm.TabPage.Toolbar.ToString());            
            linker.SetHelpTopic(topic_3_4_1_7, typeof(SettingsForm), SettingsForm.TabPage.Credentials.ToString());
            linker.SetHelpTopic(topic_3_4_1_8, typeof(SettingsForm), SettingsForm.TabPage.Other.ToString());
            // A second form type is given the same key, 3_4_1_8. Passing one key for several types
            // happens repeatedly in this method.
            linker.SetHelpTopic(topic_3_4_1_8, typeof(TmsCacheForm));
       
            // The chapter 4.1 toolbar forms are each linked to a subchapter key, except the
            // measure form, which takes the split-button parent 4.1.13.
            linker.SetHelpTopic(topic_4_1_8, typeof(GoToForm));
            linker.SetHelpTopic(topic_4_1_11, typeof(IdentifyForm));
            linker.SetHelpTopic(topic_4_1_12, typeof(PixelValuesForm));
            linker.SetHelpTopic(topic_4_1_13, typeof(MeasureForm));
            linker.SetHelpTopic(topic_4_1_14, typeof(ProfileForm));

            linker.SetHelpTopic(topic_4_2_1, typeof(FeatureAttributesForm));
            linker.SetHelpTopic(topic_4_2_2, typeof(CoordinatesForm));
            
            // These forms are named by full type name strings instead of typeof, so the compiler
            // does not check them; renaming or moving either class silently drops its link.
            linker.SetHelpTopic(topic_4_4_5, "QUARONEX.LibViewer.Extensions.TimeLine.TimeLineForm");
            // Both time-line forms lead to the same chapter, 4.4.5.
            linker.SetHelpTopic(topic_4_4_5, "QUARONEX.LibViewer.Extensions.TimeLine.CreateTimeLineVideoForm");

            linker.SetHelpTopic(topic_4_5_12, typeof(ExportMapForm));

            // These 3D forms are written with a LibViewer.View3D.Forms prefix, which resolves
            // through the enclosing namespaces rather than the usings.
            linker.SetHelpTopic(topic_4_6_16, typeof(LibViewer.View3D.Forms.CreateScreenshotForm));
            linker.SetHelpTopic(topic_4_6_18, typeof(LibViewer.View3D.Forms.InputConfigurationForm));
            linker.SetHelpTopic(topic_4_6_19, typeof(LibViewer.View3D.Forms.EditConfigForm));

            // This is a user control, not a form, so help is keyed by control type here as well.
            linker.SetHelpTopic(topic_4_7_11, typeof(LibViewer.View3D.Controls.GraphicsCreationUserControl));
            // The multimedia data form goes to 4.7.16 in the graphics toolbar chapter. The 5.2.19
            // multimedia keys are not linked.
            linker.SetHelpTopic(topic_4_7_16, typeof(AddCyraVelMobileDataForm));

            // The flight list and the single flight point form both open chapter 5.2.16.
            linker.SetHelpTopic(topic_5_2_16, typeof(FlightPointsForm));
            linker.SetHelpTopic(topic_5_2_16, typeof(FlightPointForm));

            // The attribute table form comes first, then its dialogs, each linked to its own
            // subchapter key under 5.3.2.1.
            linker.SetHelpTopic(topic_5_3_2_1, typeof(FeatureAttributeTableForm));
            linker.SetHelpTopic(topic_5_3_2_1_2, typeof(SelectByAttributeForm));
            linker.SetHelpTopic(topic_5_3_2_1_3, typeof(SelectByLocationForm));
            linker.SetHelpTopic(topic_5_3_2_1_7, typeof(FieldStatisticsForm));
            // The histogram setup form is linked to the field statistics chapter, not to the
            // raster histogram chapter 5.3.3.5.
            linker.SetHelpTopic(topic_5_3_2_1_7, typeof(SpecifyHistogramForm));
            linker.SetHelpTopic(topic_5_3_2_1_8, typeof(CreateScatterPlotForm));
            linker.SetHelpTopic(topic_5_3_3_4, typeof(DownloadTmsCacheForm));
            // This key is a plain string, not a type name, and the compiler does not check it, so
            // it must match the name the histogram viewer is registered under.
            linker.SetHelpTopic(topic_5_3_3_5, "HistogramViewerHistogram");
            

            // Symbol editor controls are linked to the parent chapter of each symbol kind; only
            // the font symbol form and the pen editors point to subchapters.
            linker.SetHelpTopic(topic_6_1, typeof(LibGo.Drawing.Vector.UI.PointSymbolControl));
            linker.SetHelpTopic(topic_6_1_2, typeof(LibGo.Drawing.Vector.UI.SelectFontSymbolForm));
            linker.SetHelpTopic(topic_6_2, typeof(LibGo.Drawing.Vector.UI.LineSymbolControl));
            // Both pen editors belong to the "Simple" line type, so they share chapter 6.2.1.
            linker.SetHelpTopic(topic_6_2_1, typeof(LibGo.Drawing.Vector.UI.PenCompoundArrayControl));
            linker.SetHelpTopic(topic_6_2_1, typeof(LibGo.Drawing.Vector.UI.PenDashPatternControl));
            // The pattern pen control goes to 6.2.2, the chapter whose heading names the "Pattern"
            // line type.
            linker.SetHelpTopic(topic_6_2_2, typeof(LibGo.Drawing.Vector.UI.PenPatternControl));
            linker.SetHelpTopic(topic_6_3, typeof(LibGo.Drawing.Vector.UI.FillSymbolControl));
            linker.SetHelpTopic(topic_6_4, typeof(LibGo.Drawing.Vector.UI.LabelingControl));
            // The labeling control and the feature labels form both lead to chapter 6.4.
            linker.SetHelpTopic(topic_6_4, typeof(FeatureLabelsForm));
            // The 3D symbol control and the 3D label placement control go to 6.6 and 6.7
            // respectively, not to their subchapters.
            linker.SetHelpTopic(topic_6_6, typeof(LibGo.Drawing.Vector.UI.PointSymbol3DControl));
            linker.SetHelpTopic(topic_6_7, typeof(LibGo.Drawing.Vector.UI.LabelPlacement3DControl));
                        
            // Each multi-user form gets its own 9.2 subchapter key. Chapter 9.1 and the parent 9.2
            // receive no link.
            linker.SetHelpTopic(topic_9_2_1, typeof(LibViewer.View3D.Forms.ConnectMultiUserForm));
            linker.SetHelpTopic(topic_9_2_2, typeof(LibViewer.View3D.Forms.StartServerForm));
            linker.SetHelpTopic(topic_9_2_3, typeof(LibViewer.View3D.Forms.MultiUserForm));
            // Last link call. Every link is made before the count below is read.
            linker.SetHelpTopic(topic_9_2_4, typeof(LibViewer.View3D.Forms.MultiUserSettingsForm));


            // Topics that have a chapter but no form linked above still count only as far as the
            // linker counts them; the value is passed back to the caller unchanged.
            return linker.LinkedTopicsCount;
        }
    }

}
