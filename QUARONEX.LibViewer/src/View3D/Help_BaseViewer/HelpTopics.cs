/*
 * Registers help topics for a 3D viewer against a PDF manual in one of two languages. Each public
 * builder first checks that its language's PDF exists in the program folder's Help subfolder, and
 * returns -1 with a logged warning if it does not. Otherwise it fills a fresh dictionary that maps
 * the shared topic keys declared below to section heading text from that manual, then passes the
 * map and the PDF path to linkTopics. linkTopics wraps them in a PdfHelpTopicsLinker, binds a
 * subset of the keys to forms, controls and commands, and returns the linker's LinkedTopicsCount.
 * The key constants are the only state the two builders share, so both manuals are addressed
 * through one key set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.View3D.Forms;

namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
    /// <summary>
    /// The class holds no fields besides compile-time constants. Nothing is cached between calls,
    /// so each call to CreateHelpEN or CreateHelpDE builds a new dictionary and a new linker.
    /// Calling a builder more than once repeats every SetHelpTopic call against whatever provider
    /// is passed in, and the class does not track which languages were already registered.
    /// </summary>
    public static class HelpTopics
    {
        /// <summary>
        /// Topic keys. Each value is a manual section number with underscores in place of dots, and
        /// each constant name is topic_ followed by that value. For example, topic_2_3_1 holds
        /// "2_3_1", and both builders pair it with a heading that begins "2.3.1". The keys are
        /// ordinary strings under the default dictionary comparer, so two constants with equal
        /// values would collide on Dictionary.Add. FirstPage is the one key that is not a section
        /// number.
        /// </summary>
        private const string topic_FirstPage = "FirstPage";
        /// <summary>
        /// A chapter-level key ends with an underscore, e.g. "1_", and its heading writes the
        /// number with a trailing dot, "1. ...". A sub-section key such as "1_1" has no trailing
        /// underscore, and its heading "1.1 ..." has no dot after the number. The underscore keeps
        /// "1_" and "1_1" as distinct strings.
        /// </summary>
        private const string topic_1_ = "1_";
        private const string topic_1_1 = "1_1";
        private const string topic_1_2 = "1_2";
        /// <summary>
        /// Chapter 2 keys go up to five numeric levels, e.g. "2_3_2_1_1". The depth of a key only
        /// mirrors the numbering; nothing in this class splits or parses a key.
        /// </summary>
        private const string topic_2_ = "2_";
        private const string topic_2_1 = "2_1";
        private const string topic_2_2 = "2_2";
        private const string topic_2_3 = "2_3";
        /// <summary>
        /// Keys under 2_3 come in three groups, 2_3_1, 2_3_2 and 2_3_3. They are declared in
        /// numeric order, but declaration order has no effect, because constants are looked up by
        /// name and not by position.
        /// </summary>
        private const string topic_2_3_1 = "2_3_1";
        private const string topic_2_3_1_1 = "2_3_1_1";
        private const string topic_2_3_1_2 = "2_3_1_2";
        private const string topic_2_3_2 = "2_3_2";
        private const string topic_2_3_2_1 = "2_3_2_1";
        /// <summary>
        /// 2_3_2_1_1 to 2_3_2_1_3 are the only five-level keys with a third child under the vector
        /// layer group. Later groups in 2_3_2 have one or two children each.
        /// </summary>
        private const string topic_2_3_2_1_1 = "2_3_2_1_1";
        private const string topic_2_3_2_1_2 = "2_3_2_1_2";
        private const string topic_2_3_2_1_3 = "2_3_2_1_3";
        private const string topic_2_3_2_2 = "2_3_2_2";
        private const string topic_2_3_2_2_1 = "2_3_2_2_1";
        private const string topic_2_3_2_3 = "2_3_2_3";
        private const string topic_2_3_2_3_1 = "2_3_2_3_1";
        private const string topic_2_3_2_4 = "2_3_2_4";
        private const string topic_2_3_2_4_1 = "2_3_2_4_1";
        private const string topic_2_3_2_5 = "2_3_2_5";
        private const string topic_2_3_2_5_1 = "2_3_2_5_1";
        private const string topic_2_3_2_5_2 = "2_3_2_5_2";
        private const string topic_2_3_2_6 = "2_3_2_6";
        /// <summary>
        /// The 2_3_3_2 keys and their three children, 2_3_3_2_1 to 2_3_3_2_3, form one block. The
        /// builders add them directly after 2_3_3_1 in the same sequence.
        /// </summary>
        private const string topic_2_3_3 = "2_3_3";
        private const string topic_2_3_3_1 = "2_3_3_1";
        private const string topic_2_3_3_2 = "2_3_3_2";
        private const string topic_2_3_3_2_1 = "2_3_3_2_1";
        private const string topic_2_3_3_2_2 = "2_3_3_2_2";
        private const string topic_2_3_3_2_3 = "2_3_3_2_3";
        /// <summary>
        /// Keys under 2_4. Of these, only 2_4_2_2 is also bound to a type in linkTopics, to the
        /// command that turns view points into a flight line.
        /// </summary>
        private const string topic_2_4 = "2_4";
        private const string topic_2_4_1 = "2_4_1";
        private const string topic_2_4_1_1 = "2_4_1_1";
        private const string topic_2_4_1_2 = "2_4_1_2";
        private const string topic_2_4_2 = "2_4_2";
        private const string topic_2_4_2_1 = "2_4_2_1";
        private const string topic_2_4_2_2 = "2_4_2_2";
        private const string topic_2_4_2_3 = "2_4_2_3";
        /// <summary>
        /// Keys under 2_5. None of them is passed to SetHelpTopic, so they reach the linker only
        /// through the dictionary given to its constructor.
        /// </summary>
        private const string topic_2_5 = "2_5";
        private const string topic_2_5_1 = "2_5_1";
        private const string topic_2_5_1_1 = "2_5_1_1";
        private const string topic_2_5_1_2 = "2_5_1_2";
        private const string topic_2_5_2 = "2_5_2";
        private const string topic_2_5_2_1 = "2_5_2_1";
        private const string topic_2_5_2_1_1 = "2_5_2_1_1";
        private const string topic_2_5_2_2 = "2_5_2_2";
        private const string topic_2_5_2_2_1 = "2_5_2_2_1";

        /// <summary>
        /// Chapter 3 keys. 3_2_1 and 3_2_2 are bound in linkTopics by full type name strings
        /// instead of typeof.
        /// </summary>
        private const string topic_3_ = "3_";
        private const string topic_3_1 = "3_1";
        private const string topic_3_1_1 = "3_1_1";
        private const string topic_3_1_2 = "3_1_2";
        private const string topic_3_2 = "3_2";
        private const string topic_3_2_1 = "3_2_1";
        private const string topic_3_2_2 = "3_2_2";

        /// <summary>
        /// Chapter 4 keys. Numbers run as plain integers, so "4_1_10" follows "4_1_9" as its own
        /// value. "4_1_1" and "4_1_10" are different strings, and an exact-key dictionary lookup
        /// never treats one as the other.
        /// </summary>
        private const string topic_4_ = "4_";
        private const string topic_4_1 = "4_1";
        private const string topic_4_1_1 = "4_1_1";
        private const string topic_4_1_2 = "4_1_2";
        private const string topic_4_1_3 = "4_1_3";
        private const string topic_4_1_4 = "4_1_4";
        private const string topic_4_1_5 = "4_1_5";
        private const string topic_4_1_6 = "4_1_6";
        private const string topic_4_1_7 = "4_1_7";
        private const string topic_4_1_8 = "4_1_8";
        private const string topic_4_1_9 = "4_1_9";
        private const string topic_4_1_10 = "4_1_10";
        private const string topic_4_1_11 = "4_1_11";
        private const string topic_4_1_12 = "4_1_12";
        private const string topic_4_1_13 = "4_1_13";
        private const string topic_4_1_14 = "4_1_14";
        private const string topic_4_1_15 = "4_1_15";
        private const string topic_4_1_16 = "4_1_16";
        private const string topic_4_1_17 = "4_1_17";
        private const string topic_4_1_18 = "4_1_18";
        private const string topic_4_1_19 = "4_1_19";
        private const string topic_4_1_20 = "4_1_20";
        private const string topic_4_1_21 = "4_1_21";
        private const string topic_4_1_22 = "4_1_22";
        /// <summary>
        /// The ten 4_2 keys appear in both builders, but linkTopics passes none of them to
        /// SetHelpTopic.
        /// </summary>
        private const string topic_4_2 = "4_2";
        private const string topic_4_2_1 = "4_2_1";
        private const string topic_4_2_2 = "4_2_2";
        private const string topic_4_2_3 = "4_2_3";
        private const string topic_4_2_4 = "4_2_4";
        private const string topic_4_2_5 = "4_2_5";
        private const string topic_4_2_6 = "4_2_6";
        private const string topic_4_2_7 = "4_2_7";
        private const string topic_4_2_8 = "4_2_8";
        private const string topic_4_2_9 = "4_2_9";
        private const string topic_4_2_10 = "4_2_10";

        /// <summary>
        /// Chapter 5 is the largest block, with sub-sections 5_1 to 5_14. Several branches go down
        /// to five levels, e.g. "5_1_2_6_6".
        /// </summary>
        private const string topic_5_ = "5_";
        private const string topic_5_1 = "5_1";
        private const string topic_5_1_1 = "5_1_1";
        private const string topic_5_1_2 = "5_1_2";
        private const string topic_5_1_2_1 = "5_1_2_1";
        private const string topic_5_1_2_1_1 = "5_1_2_1_1";
        private const string topic_5_1_2_1_2 = "5_1_2_1_2";
        private const string topic_5_1_2_2 = "5_1_2_2";
        private const string topic_5_1_2_2_1 = "5_1_2_2_1";
        private const string topic_5_1_2_2_2 = "5_1_2_2_2";
        private const string topic_5_1_2_2_3 = "5_1_2_2_3";
        private const string topic_5_1_2_2_4 = "5_1_2_2_4";
        private const string topic_5_1_2_2_5 = "5_1_2_2_5";
        private const string topic_5_1_2_3 = "5_1_2_3";
        private const string topic_5_1_2_3_1 = "5_1_2_3_1";
        private const string topic_5_1_2_4 = "5_1_2_4";
        private const string topic_5_1_2_4_1 = "5_1_2_4_1";
        private const string topic_5_1_2_5 = "5_1_2_5";
        private const string topic_5_1_2_5_1 = "5_1_2_5_1";
        private const string topic_5_1_2_5_2 = "5_1_2_5_2";
        private const string topic_5_1_2_6 = "5_1_2_6";
        private const string topic_5_1_2_6_1 = "5_1_2_6_1";
        private const string topic_5_1_2_6_2 = "5_1_2_6_2";
        private const string topic_5_1_2_6_3 = "5_1_2_6_3";
        private const string topic_5_1_2_6_4 = "5_1_2_6_4";
        private const string topic_5_1_2_6_5 = "5_1_2_6_5";
        private const string topic_5_1_2_6_6 = "5_1_2_6_6";
        private const string topic_5_1_2_7 = "5_1_2_7";
        private const string topic_5_1_2_7_1 = "5_1_2_7_1";
        private const string topic_5_1_2_8 = "5_1_2_8";
        private const string topic_5_1_2_8_1 = "5_1_2_8_1";
        private const string topic_5_1_2_9 = "5_1_2_9";
        /// <summary>
        /// Keys under 5_2. The branch 5_2_2_3 runs to twelve children, so "5_2_2_3_10" to
        /// "5_2_2_3_12" follow "5_2_2_3_9" as separate strings.
        /// </summary>
        private const string topic_5_2 = "5_2";
        private const string topic_5_2_1 = "5_2_1";
        private const string topic_5_2_2 = "5_2_2";
        private const string topic_5_2_2_1 = "5_2_2_1";
        private const string topic_5_2_2_2 = "5_2_2_2";
        private const string topic_5_2_2_2_1 = "5_2_2_2_1";
        private const string topic_5_2_2_2_2 = "5_2_2_2_2";
        private const string topic_5_2_2_2_3 = "5_2_2_2_3";
        private const string topic_5_2_2_2_4 = "5_2_2_2_4";
        private const string topic_5_2_2_2_5 = "5_2_2_2_5";
        private const string topic_5_2_2_2_6 = "5_2_2_2_6";
        private const string topic_5_2_2_3 = "5_2_2_3";
        private const string topic_5_2_2_3_1 = "5_2_2_3_1";
        private const string topic_5_2_2_3_2 = "5_2_2_3_2";
        private const string topic_5_2_2_3_3 = "5_2_2_3_3";
        private const string topic_5_2_2_3_4 = "5_2_2_3_4";
        private const string topic_5_2_2_3_5 = "5_2_2_3_5";
        private const string topic_5_2_2_3_6 = "5_2_2_3_6";
        private const string topic_5_2_2_3_7 = "5_2_2_3_7";
        private const string topic_5_2_2_3_8 = "5_2_2_3_8";
        private const string topic_5_2_2_3_9 = "5_2_2_3_9";
        private const string topic_5_2_2_3_10 = "5_2_2_3_10";
        private const string topic_5_2_2_3_11 = "5_2_2_3_11";
        private const string topic_5_2_2_3_12 = "5_2_2_3_12";
        private const string topic_5_2_2_4 = "5_2_2_4";
        /// <summary>
        /// 5_3 and 5_4 are separate key groups for two kinds of raster texture entries. 5_4 goes
        /// down to five levels through 5_4_2_1.
        /// </summary>
        private const string topic_5_3 = "5_3";
        private const string topic_5_3_1 = "5_3_1";
        private const string topic_5_3_2 = "5_3_2";
        private const string topic_5_4 = "5_4";
        private const string topic_5_4_1 = "5_4_1";
        private const string topic_5_4_1_1 = "5_4_1_1";
        private const string topic_5_4_2 = "5_4_2";
        private const string topic_5_4_2_1 = "5_4_2_1";
        private const string topic_5_4_2_1_1 = "5_4_2_1_1";
        private const string topic_5_4_2_1_2 = "5_4_2_1_2";
        private const string topic_5_4_2_1_3 = "5_4_2_1_3";
        private const string topic_5_4_2_1_4 = "5_4_2_1_4";
        private const string topic_5_4_2_1_5 = "5_4_2_1_5";
        /// <summary>
        /// 5_5_2_1 to 5_5_2_3 hold the point, line and polygon layer groups. The line and polygon
        /// groups repeat several headings under different final numbers. A dictionary allows that,
        /// because only keys, not values, must be unique.
        /// </summary>
        private const string topic_5_5 = "5_5";
        private const string topic_5_5_1 = "5_5_1";
        private const string topic_5_5_2 = "5_5_2";
        private const string topic_5_5_2_1 = "5_5_2_1";
        private const string topic_5_5_2_1_1 = "5_5_2_1_1";
        private const string topic_5_5_2_1_2 = "5_5_2_1_2";
        private const string topic_5_5_2_1_3 = "5_5_2_1_3";
        private const string topic_5_5_2_1_4 = "5_5_2_1_4";
        private const string topic_5_5_2_1_5 = "5_5_2_1_5";
        private const string topic_5_5_2_1_6 = "5_5_2_1_6";
        private const string topic_5_5_2_2 = "5_5_2_2";
        private const string topic_5_5_2_2_1 = "5_5_2_2_1";
        private const string topic_5_5_2_2_2 = "5_5_2_2_2";
        private const string topic_5_5_2_2_3 = "5_5_2_2_3";
        private const string topic_5_5_2_2_4 = "5_5_2_2_4";
        private const string topic_5_5_2_2_5 = "5_5_2_2_5";
        private const string topic_5_5_2_2_6 = "5_5_2_2_6";
        private const string topic_5_5_2_2_7 = "5_5_2_2_7";
        private const string topic_5_5_2_2_8 = "5_5_2_2_8";
        private const string topic_5_5_2_2_9 = "5_5_2_2_9";
        private const string topic_5_5_2_2_10 = "5_5_2_2_10";
        private const string topic_5_5_2_2_11 = "5_5_2_2_11";
        private const string topic_5_5_2_3 = "5_5_2_3";
        private const string topic_5_5_2_3_1 = "5_5_2_3_1";
        private const string topic_5_5_2_3_2 = "5_5_2_3_2";
        private const string topic_5_5_2_3_3 = "5_5_2_3_3";
        private const string topic_5_5_2_3_4 = "5_5_2_3_4";
        private const string topic_5_5_2_3_5 = "5_5_2_3_5";
        private const string topic_5_5_2_3_6 = "5_5_2_3_6";
        private const string topic_5_5_2_3_7 = "5_5_2_3_7";
        private const string topic_5_5_2_3_8 = "5_5_2_3_8";
        private const string topic_5_5_2_3_9 = "5_5_2_3_9";
        private const string topic_5_5_2_3_10 = "5_5_2_3_10";
        private const string topic_5_5_2_3_11 = "5_5_2_3_11";
        private const string topic_5_5_2_3_12 = "5_5_2_3_12";
        /// <summary>
        /// Keys under 5_6. 5_6_2_5 has ten children, the most of any branch in this part of chapter
        /// 5 apart from the 5_2_2_3, 5_5_2_2 and 5_5_2_3 groups.
        /// </summary>
        private const string topic_5_6 = "5_6";
        private const string topic_5_6_1 = "5_6_1";
        private const string topic_5_6_2 = "5_6_2";
        private const string topic_5_6_2_1 = "5_6_2_1";
        private const string topic_5_6_2_2 = "5_6_2_2";
        private const string topic_5_6_2_3 = "5_6_2_3";
        private const string topic_5_6_2_4 = "5_6_2_4";
        private const string topic_5_6_2_5 = "5_6_2_5";
        private const string topic_5_6_2_5_1 = "5_6_2_5_1";
        private const string topic_5_6_2_5_2 = "5_6_2_5_2";
        private const string topic_5_6_2_5_3 = "5_6_2_5_3";
        private const string topic_5_6_2_5_4 = "5_6_2_5_4";
        private const string topic_5_6_2_5_5 = "5_6_2_5_5";
        private const string topic_5_6_2_5_6 = "5_6_2_5_6";
        private const string topic_5_6_2_5_7 = "5_6_2_5_7";
        private const string topic_5_6_2_5_8 = "5_6_2_5_8";
        private const string topic_5_6_2_5_9 = "5_6_2_5_9";
        private const string topic_5_6_2_5_10 = "5_6_2_5_10";
        private const string topic_5_6_2_6 = "5_6_2_6";
        /// <summary>
        /// 5_7, 5_8 and 5_9 are short groups: a context menu key and a properties key, plus up to
        /// three property sub-keys.
        /// </summary>
        private const string topic_5_7 = "5_7";
        private const string topic_5_7_1 = "5_7_1";
        private const string topic_5_7_2 = "5_7_2";
        private const string topic_5_7_2_1 = "5_7_2_1";
        private const string topic_5_7_2_2 = "5_7_2_2";
        private const string topic_5_7_2_3 = "5_7_2_3";
        private const string topic_5_8 = "5_8";
        private const string topic_5_8_1 = "5_8_1";
        private const string topic_5_8_2 = "5_8_2";
        private const string topic_5_9 = "5_9";
        private const string topic_5_9_1 = "5_9_1";
        private const string topic_5_9_2 = "5_9_2";
        private const string topic_5_9_2_1 = "5_9_2_1";
        private const string topic_5_9_2_2 = "5_9_2_2";
        private const string topic_5_9_2_3 = "5_9_2_3";
        /// <summary>
        /// Keys under 5_10, each with one or two children.
        /// </summary>
        private const string topic_5_10 = "5_10";
        private const string topic_5_10_1 = "5_10_1";
        private const string topic_5_10_1_1 = "5_10_1_1";
        private const string topic_5_10_2 = "5_10_2";
        private const string topic_5_10_2_1 = "5_10_2_1";
        private const string topic_5_10_2_2 = "5_10_2_2";
        /// <summary>
        /// Keys under 5_11. 5_11_1_2 and 5_11_1_2_2 are the two that linkTopics binds to flight
        /// point forms.
        /// </summary>
        private const string topic_5_11 = "5_11";
        private const string topic_5_11_1 = "5_11_1";
        private const string topic_5_11_1_1 = "5_11_1_1";
        private const string topic_5_11_1_2 = "5_11_1_2";
        private const string topic_5_11_1_2_1 = "5_11_1_2_1";
        private const string topic_5_11_1_2_2 = "5_11_1_2_2";
        private const string topic_5_11_2 = "5_11_2";
        private const string topic_5_11_2_1 = "5_11_2_1";
        private const string topic_5_11_2_2 = "5_11_2_2";
        /// <summary>
        /// 5_12 has only its two children, while 5_13 and 5_14 nest one level deeper.
        /// </summary>
        private const string topic_5_12 = "5_12";
        private const string topic_5_12_1 = "5_12_1";
        private const string topic_5_12_2 = "5_12_2";
        private const string topic_5_13 = "5_13";
        private const string topic_5_13_1 = "5_13_1";
        private const string topic_5_13_1_1 = "5_13_1_1";
        private const string topic_5_13_2 = "5_13_2";
        private const string topic_5_13_2_1 = "5_13_2_1";
        private const string topic_5_13_2_2 = "5_13_2_2";
        private const string topic_5_14 = "5_14";
        private const string topic_5_14_1 = "5_14_1";
        private const string topic_5_14_1_1 = "5_14_1_1";
        private const string topic_5_14_2 = "5_14_2";
        private const string topic_5_14_2_1 = "5_14_2_1";

        /// <summary>
        /// Chapter 6 keys. 6_1 and 6_2 are bound in linkTopics to controls from another library,
        /// but 6_1_1 and 6_1_2 are not.
        /// </summary>
        private const string topic_6_ = "6_";
        private const string topic_6_1 = "6_1";
        private const string topic_6_1_1 = "6_1_1";
        private const string topic_6_1_2 = "6_1_2";
        private const string topic_6_2 = "6_2";

        /// <summary>
        /// Chapter 7 has seven flat sub-section keys and no deeper levels.
        /// </summary>
        private const string topic_7_ = "7_";
        private const string topic_7_1 = "7_1";
        private const string topic_7_2 = "7_2";
        private const string topic_7_3 = "7_3";
        private const string topic_7_4 = "7_4";
        private const string topic_7_5 = "7_5";
        private const string topic_7_6 = "7_6";
        private const string topic_7_7 = "7_7";

        /// <summary>
        /// Chapter 8 keys. 8_2 has eight children and 8_3 has five.
        /// </summary>
        private const string topic_8_ = "8_";
        private const string topic_8_1 = "8_1";
        private const string topic_8_2 = "8_2";
        private const string topic_8_2_1 = "8_2_1";
        private const string topic_8_2_2 = "8_2_2";
        private const string topic_8_2_3 = "8_2_3";
        private const string topic_8_2_4 = "8_2_4";
        private const string topic_8_2_5 = "8_2_5";
        private const string topic_8_2_6 = "8_2_6";
        private const string topic_8_2_7 = "8_2_7";
        private const string topic_8_2_8 = "8_2_8";
        private const string topic_8_3 = "8_3";
        private const string topic_8_3_1 = "8_3_1";
        private const string topic_8_3_2 = "8_3_2";
        private const string topic_8_3_3 = "8_3_3";
        private const string topic_8_3_4 = "8_3_4";
        private const string topic_8_3_5 = "8_3_5";

        /// <summary>
        /// Chapter 9 keys. 9_2_1 to 9_2_4 are each bound to a multi-user form in linkTopics, while
        /// 9_1 and 9_2_5 are not.
        /// </summary>
        private const string topic_9_ = "9_";
        private const string topic_9_1 = "9_1";
        private const string topic_9_2 = "9_2";
        private const string topic_9_2_1 = "9_2_1";
        private const string topic_9_2_2 = "9_2_2";
        private const string topic_9_2_3 = "9_2_3";
        private const string topic_9_2_4 = "9_2_4";
        private const string topic_9_2_5 = "9_2_5";

        /// <summary>
        /// Chapter 10 has only its chapter key and no sub-section keys.
        /// </summary>
        private const string topic_10_ = "10_";

        /// <summary>
        /// Builds the English topic map and hands it to linkTopics. If the English PDF is missing,
        /// the method returns -1 before helpProvider is used at all. Otherwise it returns
        /// linkTopics' result unchanged. An exception from Dictionary.Add, such as
        /// ArgumentException for a key added twice, is not caught here and reaches the caller.
        /// </summary>
        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {
            // The path is built by plain string concatenation with Windows backslash separators.
            // The file name is fixed, so if the manual is renamed or moved, this method takes the
            // -1 branch.
            string pdfFile = MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Manual_Ext_3D_2.0.pdf";

            // File.Exists returns false not only for a missing file but also for a null, invalid
            // or inaccessible path. All of those cases end in the same warning and -1.
            if (!File.Exists(pdfFile))
            {
                // The logged message carries the full path that was tried, so the log shows which
                // program folder was resolved.
                GlobalLog.LogWarning("Could not find " + pdfFile, true);
                // -1 is the only value this method produces on its own; every other result comes
                // from linkTopics.
                return -1;
            }

            // A new map is made on each call. Unlike the indexer, Dictionary.Add throws
            // ArgumentException on a repeated key. So adding a constant twice here fails at run
            // time instead of quietly replacing the first heading.
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();

            // The first-page key gets "page_1" instead of a numbered heading. Both builders give
            // it this same value, and it is the key linkTopics binds to the viewer help command
            // type.
            helpChapters.Add(topic_FirstPage, "page_1");

            // From here on, every value is the section number with dots, a space, and the title.
            // For example, topic_1_1 maps to "1.1 Description", and its digits match the key
            // "1_1".
            helpChapters.Add(topic_1_, "1. 3D Viewer"); //first page of chapter 1
            helpChapters.Add(topic_1_1, "1.1 Description");
            helpChapters.Add(topic_1_2, "1.2 System and Hardware Specifications");

            // Chapter 2's English heading matches chapter 1's except for the number, so "1."
            // versus "2." is what tells the two values apart.
            helpChapters.Add(topic_2_, "2. 3D Viewer"); //first page of chapter 2
            helpChapters.Add(topic_2_1, "2.1 Start 3D Viewer");
            helpChapters.Add(topic_2_2, "2.2 User Interface of the 3D Viewer");

            // Titles may contain slashes, e.g. "2.3 Displayable Data / 3D TOC". No escaping is
            // needed, because only backslash and double quote are special in a regular C# string
            // literal.
            helpChapters.Add(topic_2_3, "2.3 Displayable Data / 3D TOC");
            helpChapters.Add(topic_2_3_1, "2.3.1 Digitale Elevation Models (DEMs and 3D Surfaces)");
            helpChapters.Add(topic_2_3_1_1, "2.3.1.1 DEMs and 3D Surfaces");
            helpChapters.Add(topic_2_3_1_2, "2.3.1.2 Add Digital Elevation Models");

            helpChapters.Add(topic_2_3_2, "2.3.2 3D Data");
            helpChapters.Add(topic_2_3_2_1, "2.3.2.1 Vector Layers");
            helpChapters.Add(topic_2_3_2_1_1, "2.3.2.1.1 Add Vector Layers");
            helpChapters.Add(topic_2_3_2_1_2, "2.3.2.1.2 Create New Feature / Edit Features");
            helpChapters.Add(topic_2_3_2_1_3, "2.3.2.1.3 Set Vector Layers to DEM Height");
            helpChapters.Add(topic_2_3_2_2, "2.3.2.2 Point Clouds");
            helpChapters.Add(topic_2_3_2_2_1, "2.3.2.2.1 Add Point Clouds");
            // 2.3.2.3.1 is the entry linkTopics binds to the graphics creation control.
            helpChapters.Add(topic_2_3_2_3, "2.3.2.3 3D Points");
            helpChapters.Add(topic_2_3_2_3_1, "2.3.2.3.1 Add 3D Points");
            helpChapters.Add(topic_2_3_2_4, "2.3.2.4 3D Text Labels");
            helpChapters.Add(topic_2_3_2_4_1, "2.3.2.4.1 Add 3D Text Labels");
            helpChapters.Add(topic_2_3_2_5, "2.3.2.5 3D Models");
            helpChapters.Add(topic_2_3_2_5_1, "2.3.2.5.1 Add 3D Models");
            helpChapters.Add(topic_2_3_2_5_2, "2.3.2.5.2 Create 3D Models");
            helpChapters.Add(topic_2_3_2_6, "2.3.2.6 Other 3D capable Graphics");

            // The texture group ends with the three 2.3.3.2.x entries. They sit one level below
            // "RPC Textures / RPC-based Side Views" and share its number prefix 2.3.3.2.
            helpChapters.Add(topic_2_3_3, "2.3.3 Textures");
            helpChapters.Add(topic_2_3_3_1, "2.3.3.1 Simple (Top) Textures");
            helpChapters.Add(topic_2_3_3_2, "2.3.3.2 RPC Textures / RPC-based Side Views");
            helpChapters.Add(topic_2_3_3_2_1, "2.3.3.2.1 Requirements");
            helpChapters.Add(topic_2_3_3_2_2, "2.3.3.2.2 Method");
            helpChapters.Add(topic_2_3_3_2_3, "2.3.3.2.3 Workflow");

            helpChapters.Add(topic_2_4, "2.4 View Points and Flight Animations");
            helpChapters.Add(topic_2_4_1, "2.4.1 View Points");
            helpChapters.Add(topic_2_4_1_1, "2.4.1.1 Add View Points");
            helpChapters.Add(topic_2_4_1_2, "2.4.1.2 Fly to View Points");
            helpChapters.Add(topic_2_4_2, "2.4.2 Flight Lines");
            helpChapters.Add(topic_2_4_2_1, "2.4.2.1 Add Flight Lines");
            helpChapters.Add(topic_2_4_2_2, "2.4.2.2 Convert View Points to Flight Line");
            helpChapters.Add(topic_2_4_2_3, "2.4.2.3 Start Flights");

            helpChapters.Add(topic_2_5, "2.5 3D Data Analysis");
            helpChapters.Add(topic_2_5_1, "2.5.1 Shading and Shadows");
            helpChapters.Add(topic_2_5_1_1, "2.5.1.1 Shading");
            helpChapters.Add(topic_2_5_1_2, "2.5.1.2 Shadows");
            helpChapters.Add(topic_2_5_2, "2.5.2 Visibility Analysis");
            helpChapters.Add(topic_2_5_2_1, "2.5.2.1 3D Viewshed Analysis");
            helpChapters.Add(topic_2_5_2_1_1, "2.5.2.1.1 Add Viewshed Points");
            helpChapters.Add(topic_2_5_2_2, "2.5.2.2 Sight Lines");
            helpChapters.Add(topic_2_5_2_2_1, "2.5.2.2.1 Add Sight Lines");

            // Chapter 3 entries. The two under 3.2 are the ones linkTopics binds by type name
            // strings.
            helpChapters.Add(topic_3_, "3. 3D Viewer Menu Tools");
            helpChapters.Add(topic_3_1, "3.1 Menu Window");
            helpChapters.Add(topic_3_1_1, "3.1.1 Link 3D Viewer");
            helpChapters.Add(topic_3_1_2, "3.1.2 Show Multi Cursor");
            helpChapters.Add(topic_3_2, "3.2 Menu Tools");
            helpChapters.Add(topic_3_2_1, "3.2.1 Create 3D Model");
            helpChapters.Add(topic_3_2_2, "3.2.2 Create 3D PDF");

            // The toolbar chapter has 22 entries under 4.1 and 10 under 4.2, added in key order.
            // 4.1.15, 4.1.16, 4.1.18 and 4.1.19 are later bound to form types.
            helpChapters.Add(topic_4_, "4. 3D Viewer Toolbars");
            helpChapters.Add(topic_4_1, "4.1 3D Viewer Toolbar");
            helpChapters.Add(topic_4_1_1, "4.1.1 Show/Hide TOC");
            helpChapters.Add(topic_4_1_2, "4.1.2 Enable/Disable DEM Shading");
            helpChapters.Add(topic_4_1_3, "4.1.3 Enable/Disable Shadows");
            helpChapters.Add(topic_4_1_4, "4.1.4 Enable/Disable Viewshed");
            helpChapters.Add(topic_4_1_5, "4.1.5 Enable/Disable Anaglyph Rendering");
            helpChapters.Add(topic_4_1_6, "4.1.6 Enable/Disable NVIDIA 3D Vision");
            helpChapters.Add(topic_4_1_7, "4.1.7 Enable/Disable Direct X Stereo");
            helpChapters.Add(topic_4_1_8, "4.1.8 Enable/Disable Oculus Rift");
            helpChapters.Add(topic_4_1_9, "4.1.9 Enable/Disable Steam VR");
            helpChapters.Add(topic_4_1_10, "4.1.10 Save Current View Point");
            helpChapters.Add(topic_4_1_11, "4.1.11 Record Flight");
            helpChapters.Add(topic_4_1_12, "4.1.12 Start/Pause Animation");
            helpChapters.Add(topic_4_1_13, "4.1.13 Jump Forward/Backward");
            helpChapters.Add(topic_4_1_14, "4.1.14 Stop Animation");
            helpChapters.Add(topic_4_1_15, "4.1.15 Create Video");
            helpChapters.Add(topic_4_1_16, "4.1.16 Create Screenshot");
            helpChapters.Add(topic_4_1_17, "4.1.17 Show Controls");
            helpChapters.Add(topic_4_1_18, "4.1.18 Edit Input Configuration");
            helpChapters.Add(topic_4_1_19, "4.1.19 Edit Configuration");
            helpChapters.Add(topic_4_1_20, "4.1.20 Toggle First Person Mode");
            helpChapters.Add(topic_4_1_21, "4.1.21 Multi User");
            helpChapters.Add(topic_4_1_22, "4.1.22 Show Help");
            // None of the 4.2 entries is bound in linkTopics. They reach the linker only through
            // this map.
            helpChapters.Add(topic_4_2, "4.2 Toolbar for Graphic Elements");
            helpChapters.Add(topic_4_2_1, "4.2.1 Add 3D Point");
            helpChapters.Add(topic_4_2_2, "4.2.2 Add 3D Text Label");
            helpChapters.Add(topic_4_2_3, "4.2.3 Add Model");
            helpChapters.Add(topic_4_2_4, "4.2.4 Add View Point");
            helpChapters.Add(topic_4_2_5, "4.2.5 Add Flight Line");
            helpChapters.Add(topic_4_2_6, "4.2.6 Convert View Points to Flight Line");
            helpChapters.Add(topic_4_2_7, "4.2.7 Add Viewshed Point");
            helpChapters.Add(topic_4_2_8, "4.2.8 Add Sight Line");
            helpChapters.Add(topic_4_2_9, "4.2.9 Add Multimedia");
            helpChapters.Add(topic_4_2_10, "4.2.10 Symbology");

            // Chapter 5 covers map, scene and layer properties, and it has the most entries of any
            // chapter in this map.
            helpChapters.Add(topic_5_, "5. 3D Data and Properties");
            helpChapters.Add(topic_5_1, "5.1 Map/Scene");
            helpChapters.Add(topic_5_1_1, "5.1.1 Map Context Menu");
            helpChapters.Add(topic_5_1_2, "5.1.2 Map Properties (Settings for Scene)");
            helpChapters.Add(topic_5_1_2_1, "5.1.2.1 3D Viewer");
            helpChapters.Add(topic_5_1_2_1_1, "5.1.2.1.1 Exaggeration");
            helpChapters.Add(topic_5_1_2_1_2, "5.1.2.1.2 Background Mode");
            helpChapters.Add(topic_5_1_2_2, "5.1.2.2 Lighting");
            helpChapters.Add(topic_5_1_2_2_1, "5.1.2.2.1 From date and time");
            helpChapters.Add(topic_5_1_2_2_2, "5.1.2.2.2 Azimuth");
            helpChapters.Add(topic_5_1_2_2_3, "5.1.2.2.3 Elevation");
            helpChapters.Add(topic_5_1_2_2_4, "5.1.2.2.4 Ambient");
            helpChapters.Add(topic_5_1_2_2_5, "5.1.2.2.5 Ambient Reflections");
            helpChapters.Add(topic_5_1_2_3, "5.1.2.3 3D Labeling");
            helpChapters.Add(topic_5_1_2_3_1, "5.1.2.3.1 Prevent Overlaps");
            helpChapters.Add(topic_5_1_2_4, "5.1.2.4 Viewshed");
            helpChapters.Add(topic_5_1_2_4_1, "5.1.2.4.1 Click Position Offset");
            helpChapters.Add(topic_5_1_2_5, "5.1.2.5 Stereoscopic View");
            helpChapters.Add(topic_5_1_2_5_1, "5.1.2.5.1 Technique Anaglyph/Side-by-Side/DirectX Stereo/NVIDIA 3D Vision");
            helpChapters.Add(topic_5_1_2_5_2, "5.1.2.5.2 Technique Oculus Rift/Steam VR");
            helpChapters.Add(topic_5_1_2_6, "5.1.2.6 HUD / Visual Hints");
            helpChapters.Add(topic_5_1_2_6_1, "5.1.2.6.1 HUD Color");
            helpChapters.Add(topic_5_1_2_6_2, "5.1.2.6.2 HUD Scaling");
            helpChapters.Add(topic_5_1_2_6_3, "5.1.2.6.3 Show Compass Needle");
            helpChapters.Add(topic_5_1_2_6_4, "5.1.2.6.4 Show Compass Band");
            helpChapters.Add(topic_5_1_2_6_5, "5.1.2.6.5 Show Crosshair");
            helpChapters.Add(topic_5_1_2_6_6, "5.1.2.6.6 Show CoordSys");
            helpChapters.Add(topic_5_1_2_7, "5.1.2.7 Horizontal Plane");
            helpChapters.Add(topic_5_1_2_7_1, "5.1.2.7.1 Show Plane");
            helpChapters.Add(topic_5_1_2_8, "5.1.2.8 Streaming");
            helpChapters.Add(topic_5_1_2_8_1, "5.1.2.8.1 View Dependent Streaming");
            helpChapters.Add(topic_5_1_2_9, "5.1.2.9 On Screen Info");
            // The DEM property entries run to 5.2.2.3.12. Ordering "5.2.2.3.10" after "5.2.2.3.9"
            // matters only for reading, since the dictionary does not keep a sort order.
            helpChapters.Add(topic_5_2, "5.2 Raster Layers (DEMs and 3D Surfaces)");
            helpChapters.Add(topic_5_2_1, "5.2.1 DEM/3D Surface Context Menu");
            helpChapters.Add(topic_5_2_2, "5.2.2 DEM/3D Surface Properties");
            helpChapters.Add(topic_5_2_2_1, "5.2.2.1 DEM");
            helpChapters.Add(topic_5_2_2_2, "5.2.2.2 Common DEM Texture");
            helpChapters.Add(topic_5_2_2_2_1, "5.2.2.2.1 (Auto) Texture Resolution");
            helpChapters.Add(topic_5_2_2_2_2, "5.2.2.2.2 Symbol Scale");
            helpChapters.Add(topic_5_2_2_2_3, "5.2.2.2.3 Draw Selections");
            helpChapters.Add(topic_5_2_2_2_4, "5.2.2.2.4 Combine Texture");
            helpChapters.Add(topic_5_2_2_2_5, "5.2.2.2.5 Only Show one RPC Texture");
            helpChapters.Add(topic_5_2_2_2_6, "5.2.2.2.6 Top Texture Threshold");
            helpChapters.Add(topic_5_2_2_3, "5.2.2.3 Common DEM Settings");
            helpChapters.Add(topic_5_2_2_3_1, "5.2.2.3.1 Shading");
            helpChapters.Add(topic_5_2_2_3_2, "5.2.2.3.2 Contrast");
            helpChapters.Add(topic_5_2_2_3_3, "5.2.2.3.3 Roughness");
            helpChapters.Add(topic_5_2_2_3_4, "5.2.2.3.4 Metallic");
            helpChapters.Add(topic_5_2_2_3_5, "5.2.2.3.5 Shadows/View Obstruction");
            helpChapters.Add(topic_5_2_2_3_6, "5.2.2.3.6 Color Mode");
            helpChapters.Add(topic_5_2_2_3_7, "5.2.2.3.7 Isoline Mode");
            helpChapters.Add(topic_5_2_2_3_8, "5.2.2.3.8 Transparency");
            helpChapters.Add(topic_5_2_2_3_9, "5.2.2.3.9 Level of Detail");
            helpChapters.Add(topic_5_2_2_3_10, "5.2.2.3.10 Simplify Mesh");
            helpChapters.Add(topic_5_2_2_3_11, "5.2.2.3.11 Culling Mode");
            helpChapters.Add(topic_5_2_2_3_12, "5.2.2.3.12 Show Rendering Info");
            helpChapters.Add(topic_5_2_2_4, "5.2.2.4 3D Surface Settings");
            // 5.3 and 5.4 are separate raster groups. 5.4 has the deeper RPC branch down to
            // 5.4.2.1.5.
            helpChapters.Add(topic_5_3, "5.3 Raster Layer (Textures)");
            helpChapters.Add(topic_5_3_1, "5.3.1 Raster Layer (Texture) Context Menu");
            helpChapters.Add(topic_5_3_2, "5.3.2 Raster Layer (Texture) Properties");
            helpChapters.Add(topic_5_4, "5.4 Raster Layer (RPC Textures / RPC-based Side Views)");
            helpChapters.Add(topic_5_4_1, "5.4.1 RPC Texture Context Menu");
            helpChapters.Add(topic_5_4_1_1, "5.4.1.1 Align View by Shooting Angle");
            helpChapters.Add(topic_5_4_2, "5.4.2 RPC Texture Properties");
            helpChapters.Add(topic_5_4_2_1, "5.4.2.1 RPC");
            helpChapters.Add(topic_5_4_2_1_1, "5.4.2.1.1 Use RPC / DEM");
            helpChapters.Add(topic_5_4_2_1_2, "5.4.2.1.2 DEM is geoidal");
            helpChapters.Add(topic_5_4_2_1_3, "5.4.2.1.3 Is Top RPC");
            helpChapters.Add(topic_5_4_2_1_4, "5.4.2.1.4 RPC Texture Priority");
            helpChapters.Add(topic_5_4_2_1_5, "5.4.2.1.5 Line Shift / Sample Shift");
            // 5.5 opens the vector layer block. The next three groups give per-geometry 3D
            // symbology settings.
            helpChapters.Add(topic_5_5, "5.5 Vector Layers");
            helpChapters.Add(topic_5_5_1, "5.5.1 Vector Layer Context Menu");
            helpChapters.Add(topic_5_5_2, "5.5.2 Vector Layer Properties");

            // Point layer group: six entries, 5.5.2.1.1 to 5.5.2.1.6.
            helpChapters.Add(topic_5_5_2_1, "5.5.2.1 3D Symbology - Point Layer");
            helpChapters.Add(topic_5_5_2_1_1, "5.5.2.1.1 3D Point Symbol");
            helpChapters.Add(topic_5_5_2_1_2, "5.5.2.1.2 Show 3D Label / 3D Labeling");
            helpChapters.Add(topic_5_5_2_1_3, "5.5.2.1.3 Base Height Mode");
            helpChapters.Add(topic_5_5_2_1_4, "5.5.2.1.4 Additional Scaling");
            helpChapters.Add(topic_5_5_2_1_5, "5.5.2.1.5 Additional Rotation");
            helpChapters.Add(topic_5_5_2_1_6, "5.5.2.1.6 Shadows/View Obstruction");

            // Line layer group: eleven entries. The title "Show 3D Label / 3D Labeling" is reused
            // from the point group, but here it sits under a different key, 5.5.2.2.1.
            helpChapters.Add(topic_5_5_2_2, "5.5.2.2 3D Symbology - Line Layer");
            helpChapters.Add(topic_5_5_2_2_1, "5.5.2.2.1 Show 3D Label / 3D Labeling");
            helpChapters.Add(topic_5_5_2_2_2, "5.5.2.2.2 Base Height Mode");
            helpChapters.Add(topic_5_5_2_2_3, "5.5.2.2.3 Draw Extruded");
            helpChapters.Add(topic_5_5_2_2_4, "5.5.2.2.4 Draw Points");
            helpChapters.Add(topic_5_5_2_2_5, "5.5.2.2.5 Point Type");
            helpChapters.Add(topic_5_5_2_2_6, "5.5.2.2.6 Symbol Size Unit");
            helpChapters.Add(topic_5_5_2_2_7, "5.5.2.2.7 Symbol Size");
            helpChapters.Add(topic_5_5_2_2_8, "5.5.2.2.8 Shading");
            helpChapters.Add(topic_5_5_2_2_9, "5.5.2.2.9 Roughness");
            helpChapters.Add(topic_5_5_2_2_10, "5.5.2.2.10 Metallic");
            helpChapters.Add(topic_5_5_2_2_11, "5.5.2.2.11 Shadows/View Obstruction");

            // The polygon group has one more entry than the line group, "Draw Base Lines" at
            // 5.5.2.3.4. Every later title in it is therefore shifted by one; for example, Shading
            // is 5.5.2.2.8 for lines but 5.5.2.3.9 for polygons.
            helpChapters.Add(topic_5_5_2_3, "5.5.2.3 3D Symbology - Polygon Layer");
            helpChapters.Add(topic_5_5_2_3_1, "5.5.2.3.1 Show 3D Label / 3D Labeling");
            helpChapters.Add(topic_5_5_2_3_2, "5.5.2.3.2 Base Height Mode");
            helpChapters.Add(topic_5_5_2_3_3, "5.5.2.3.3 Draw Extruded");
            helpChapters.Add(topic_5_5_2_3_4, "5.5.2.3.4 Draw Base Lines");
            helpChapters.Add(topic_5_5_2_3_5, "5.5.2.3.5 Draw Points");
            helpChapters.Add(topic_5_5_2_3_6, "5.5.2.3.6 Point Type");
            helpChapters.Add(topic_5_5_2_3_7, "5.5.2.3.7 Symbol Size Unit");
            helpChapters.Add(topic_5_5_2_3_8, "5.5.2.3.8 Symbol Size");
            helpChapters.Add(topic_5_5_2_3_9, "5.5.2.3.9 Shading");
            helpChapters.Add(topic_5_5_2_3_10, "5.5.2.3.10 Roughness");
            helpChapters.Add(topic_5_5_2_3_11, "5.5.2.3.11 Metallic");
            helpChapters.Add(topic_5_5_2_3_12, "5.5.2.3.12 Shadows/View Obstruction");

            helpChapters.Add(topic_5_6, "5.6 Point Clouds");
            helpChapters.Add(topic_5_6_1, "5.6.1 Point Cloud Context Menu");
            helpChapters.Add(topic_5_6_2, "5.6.2 Point Cloud Properties");
            helpChapters.Add(topic_5_6_2_1, "5.6.2.1 Source");
            helpChapters.Add(topic_5_6_2_2, "5.6.2.2 Extent");
            helpChapters.Add(topic_5_6_2_3, "5.6.2.3 Scale Range");
            helpChapters.Add(topic_5_6_2_4, "5.6.2.4 Symbology");
            helpChapters.Add(topic_5_6_2_5, "5.6.2.5 3D Symbology");
            helpChapters.Add(topic_5_6_2_5_1, "5.6.2.5.1 Level of Detail");
            helpChapters.Add(topic_5_6_2_5_2, "5.6.2.5.2 Point Type");
            helpChapters.Add(topic_5_6_2_5_3, "5.6.2.5.3 Eye Dome Lighting");
            helpChapters.Add(topic_5_6_2_5_4, "5.6.2.5.4 Shading");
            helpChapters.Add(topic_5_6_2_5_5, "5.6.2.5.5 Shadows/View Obstruction");
            helpChapters.Add(topic_5_6_2_5_6, "5.6.2.5.6 Symbol Size Unit");
            helpChapters.Add(topic_5_6_2_5_7, "5.6.2.5.7 Symbol Size");
            helpChapters.Add(topic_5_6_2_5_8, "5.6.2.5.8 LOD Size Scaling");
            helpChapters.Add(topic_5_6_2_5_9, "5.6.2.5.9 Color Mode");
            helpChapters.Add(topic_5_6_2_5_10, "5.6.2.5.10 Show Rendering Info");
            helpChapters.Add(topic_5_6_2_6, "5.6.2.6 On Screen Info");

            // 5.7 to 5.9 each pair a context menu entry with a properties entry and up to three
            // property sub-entries.
            helpChapters.Add(topic_5_7, "5.7 3D Points");
            helpChapters.Add(topic_5_7_1, "5.7.1 3D Point Context Menu");
            helpChapters.Add(topic_5_7_2, "5.7.2 3D Point Properties");
            helpChapters.Add(topic_5_7_2_1, "5.7.2.1 Common Graphics Properties (2D)");
            helpChapters.Add(topic_5_7_2_2, "5.7.2.2 3D Symbology");
            helpChapters.Add(topic_5_7_2_3, "5.7.2.3 Viewshed");

            helpChapters.Add(topic_5_8, "5.8 3D Text Labels");
            helpChapters.Add(topic_5_8_1, "5.8.1 3D Text Label Context Menu");
            helpChapters.Add(topic_5_8_2, "5.8.2 3D Text Label Properties");
            helpChapters.Add(topic_5_9, "5.9 3D Models");
            helpChapters.Add(topic_5_9_1, "5.9.1 3D Model Context Menu");
            helpChapters.Add(topic_5_9_2, "5.9.2 3D Model Properties");
            helpChapters.Add(topic_5_9_2_1, "5.9.2.1 Model");
            helpChapters.Add(topic_5_9_2_2, "5.9.2.2 Symbology");
            helpChapters.Add(topic_5_9_2_3, "5.9.2.3 3D Symbology");

            helpChapters.Add(topic_5_10, "5.10 View Points");
            helpChapters.Add(topic_5_10_1, "5.10.1 View Point Context Menu");
            helpChapters.Add(topic_5_10_1_1, "5.10.1.1 View from Point");
            helpChapters.Add(topic_5_10_2, "5.10.2 View Points Properties");
            helpChapters.Add(topic_5_10_2_1, "5.10.2.1 3D Symbology");
            helpChapters.Add(topic_5_10_2_2, "5.10.2.2 View Angles");

            helpChapters.Add(topic_5_11, "5.11 Flight Lines");
            helpChapters.Add(topic_5_11_1, "5.11.1 Flight Line Context Menu");
            helpChapters.Add(topic_5_11_1_1, "5.11.1.1 Start Flight");
            helpChapters.Add(topic_5_11_1_2, "5.11.1.2 List Flight Points");
            helpChapters.Add(topic_5_11_1_2_1, "5.11.1.2.1 Attribute Table");
            helpChapters.Add(topic_5_11_1_2_2, "5.11.1.2.2 Options");
            helpChapters.Add(topic_5_11_2, "5.11.2 Flight Line Properties");
            helpChapters.Add(topic_5_11_2_1, "5.11.2.1 3D Symbology");
            helpChapters.Add(topic_5_11_2_2, "5.11.2.2 Flight Line");

            // Viewshed points, sight lines and multimedia close chapter 5. 5.12 has no
            // grandchildren, while 5.13 and 5.14 do.
            helpChapters.Add(topic_5_12, "5.12 Viewshed Point");
            helpChapters.Add(topic_5_12_1, "5.12.1 Viewshed Point Context Menu");
            helpChapters.Add(topic_5_12_2, "5.12.2 Viewshed Point Properties");
            helpChapters.Add(topic_5_13, "5.13 Sight Lines");
            helpChapters.Add(topic_5_13_1, "5.13.1 Sight Line Context Menu");
            helpChapters.Add(topic_5_13_1_1, "5.13.1.1 Reload Data");
            helpChapters.Add(topic_5_13_2, "5.13.2 Sight Line Properties");
            helpChapters.Add(topic_5_13_2_1, "5.13.2.1 Geometry");
            helpChapters.Add(topic_5_13_2_2, "5.13.2.2 3D Symbology");

            helpChapters.Add(topic_5_14, "5.14 Multimedia");
            helpChapters.Add(topic_5_14_1, "5.14.1 Multimedia Context Menu");
            helpChapters.Add(topic_5_14_1_1, "5.14.1.1 Open Multimedia");
            helpChapters.Add(topic_5_14_2, "5.14.2 Multimedia Properties");
            helpChapters.Add(topic_5_14_2_1, "5.14.2.1 Multimedia");

            // Chapter 6: linkTopics binds 6.1 and 6.2 to library controls, but not the two 6.1.x
            // entries.
            helpChapters.Add(topic_6_, "6. 3D Symbology");
            helpChapters.Add(topic_6_1, "6.1 3D Point Symbols");
            // The \" escapes put literal double-quote characters around the symbol type name in
            // the heading.
            helpChapters.Add(topic_6_1_1, "6.1.1 3D Point Symbol \"Simple\"");
            helpChapters.Add(topic_6_1_2, "6.1.2 3D Point Symbol \"Model\"");
            helpChapters.Add(topic_6_2, "6.2 3D Labeling");

            // Chapter 7: seven flat control entries with no deeper levels.
            helpChapters.Add(topic_7_, "7. 3D Viewer Controls");
            helpChapters.Add(topic_7_1, "7.1 Mouse Controls: Zoom/Move Mode");
            helpChapters.Add(topic_7_2, "7.2 Mouse Controls: First Person Mode");
            helpChapters.Add(topic_7_3, "7.3 Keyboard Controls");
            helpChapters.Add(topic_7_4, "7.4 X-Input Controller");
            helpChapters.Add(topic_7_5, "7.5 Gesture Controls: Zoom/Move Mode");
            helpChapters.Add(topic_7_6, "7.6 Gesture Controls: First Person Mode");
            helpChapters.Add(topic_7_7, "7.7 Controls with Virtual Reality Controllers");

            // Chapter 8: virtual reality actions, eight under 8.2 and five under 8.3. None of
            // these is bound to a type in linkTopics.
            helpChapters.Add(topic_8_, "8. Virtual Reality Mode");
            helpChapters.Add(topic_8_1, "8.1 Virtual Reality Requirements");
            helpChapters.Add(topic_8_2, "8.2 Actions with Virtual Reality Controllers");
            helpChapters.Add(topic_8_2_1, "8.2.1 Center the world");
            helpChapters.Add(topic_8_2_2, "8.2.2 Hold and move the world");
            helpChapters.Add(topic_8_2_3, "8.2.3 Rotate, move and scale the world");
            helpChapters.Add(topic_8_2_4, "8.2.4 Fly");
            helpChapters.Add(topic_8_2_5, "8.2.5 Rotate");
            helpChapters.Add(topic_8_2_6, "8.2.6 View Beam");
            helpChapters.Add(topic_8_2_7, "8.2.7 Create Sight Lines");
            helpChapters.Add(topic_8_2_8, "8.2.8 Teleport to Eye Height");
            helpChapters.Add(topic_8_3, "8.3 Actions in the Virtual Reality Menu");
            helpChapters.Add(topic_8_3_1, "8.3.1 Orientation");
            helpChapters.Add(topic_8_3_2, "8.3.2 Overview Map");
            helpChapters.Add(topic_8_3_3, "8.3.3 3D TOC and 3D Viewer Toolbar");
            helpChapters.Add(topic_8_3_4, "8.3.4 Add 3D Point");
            helpChapters.Add(topic_8_3_5, "8.3.5 Multi User Participant List");

            // Chapter 9. 9.2.1 to 9.2.4 are bound to multi-user forms, and 9.2.5 is not.
            helpChapters.Add(topic_9_, "9. Multi User Mode");
            helpChapters.Add(topic_9_1, "9.1 Multi User Requirements");
            helpChapters.Add(topic_9_2, "9.2 Multi User Actions");
            helpChapters.Add(topic_9_2_1, "9.2.1 Connect to a Multi User Server");
            helpChapters.Add(topic_9_2_2, "9.2.2 Create Multi User Server");
            helpChapters.Add(topic_9_2_3, "9.2.3 Multi-User Participant List");
            helpChapters.Add(topic_9_2_4, "9.2.4 Multi User Settings");
            helpChapters.Add(topic_9_2_5, "9.2.5 Other Multi User Actions");

            // The index is the last entry. Add order does not affect lookups by key.
            helpChapters.Add(topic_10_, "10. Index");

            // The same dictionary instance goes to linkTopics and is not touched again here. The
            // PDF path passed on is the one File.Exists just checked.
            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        /// <summary>
        /// German counterpart of CreateHelpEN. It runs the same existence check, returns -1 on a
        /// missing file, and registers the same keys, but uses the German manual's file name and
        /// German heading text. The key constants are shared, so a renumbered section affects both
        /// builders at once.
        /// </summary>
        public static int CreateHelpDE(HelpTopicProvider helpProvider)
        {
            // Only the file name differs from the English path. Both files are looked up in the
            // same Help subfolder under MiscHelpers.ProgramFolder.
            string pdfFile = MiscHelpers.ProgramFolder + "\\Help\\CyraVel_Handbuch_Ext_3D_2.0.pdf";

            // The same File.Exists rule applies: an unreadable or invalid path also leads to the
            // warning and -1.
            if (!File.Exists(pdfFile))
            {
                GlobalLog.LogWarning("Could not find " + pdfFile, true);
                return -1;
            }

            // Nothing in the code checks that this builder adds the same keys as the English one.
            // A key left out here would still compile and would only be missing from the German
            // map.
            Dictionary<string, string> helpChapters = new Dictionary<string, string>();

            // The first-page value is "page_1" here as well, matching the English builder exactly.
            helpChapters.Add(topic_FirstPage, "page_1");

            // German values follow the same pattern of number, space and title, e.g. topic_1_1
            // maps to "1.1 Beschreibung".
            helpChapters.Add(topic_1_, "1. 3D Viewer"); //first page of chapter 1
            helpChapters.Add(topic_1_1, "1.1 Beschreibung");
            helpChapters.Add(topic_1_2, "1.2 System- und Hardwareanforderungen");

            // Unlike the English pair, the German chapter 2 heading differs from chapter 1 in more
            // than its number.
            helpChapters.Add(topic_2_, "2. Der 3D Viewer"); //first page of chapter 2
            helpChapters.Add(topic_2_1, "2.1 3D Viewer starten");
            helpChapters.Add(topic_2_2, "2.2 Benutzeroberfläche 3D Viewer");
            helpChapters.Add(topic_2_3, "2.3 Darstellbare Daten / 3D TOC");
            // Umlauts and ß are ordinary characters of the string. They stay correct only if this
            // source file is saved in an encoding the compiler reads as intended, such as UTF-8.
            helpChapters.Add(topic_2_3_1, "2.3.1 Digitale Höhenmodelle (DEMs und 3D Oberflächen)");
            helpChapters.Add(topic_2_3_1_1, "2.3.1.1 DEMs und 3D Oberflächen");
            helpChapters.Add(topic_2_3_1_2, "2.3.1.2 Digitale Höhenmodelle hinzufügen");
            helpChapters.Add(topic_2_3_2, "2.3.2 3D-Daten");
            helpChapters.Add(topic_2_3_2_1, "2.3.2.1 Vektorlayer");
            helpChapters.Add(topic_2_3_2_1_1, "2.3.2.1.1 Vektorlayer hinzufügen");
            helpChapters.Add(topic_2_3_2_1_2, "2.3.2.1.2 Neue Features erfassen / Vektorlayer editieren");
            helpChapters.Add(topic_2_3_2_1_3, "2.3.2.1.3 Vektorlayer auf DEM legen");
            helpChapters.Add(topic_2_3_2_2, "2.3.2.2 Punktwolken");
            helpChapters.Add(topic_2_3_2_2_1, "2.3.2.2.1 Punktwolken hinzufügen");
            helpChapters.Add(topic_2_3_2_3, "2.3.2.3 3D Punkte");
            helpChapters.Add(topic_2_3_2_3_1, "2.3.2.3.1 3D Punkt hinzufügen");
            helpChapters.Add(topic_2_3_2_4, "2.3.2.4 3D Beschriftungen");
            helpChapters.Add(topic_2_3_2_4_1, "2.3.2.4.1 3D Beschriftungen hinzufügen");
            helpChapters.Add(topic_2_3_2_5, "2.3.2.5 3D Modelle");
            helpChapters.Add(topic_2_3_2_5_1, "2.3.2.5.1 3D Modelle hinzufügen");
            helpChapters.Add(topic_2_3_2_5_2, "2.3.2.5.2 3D Modelle erstellen");
            helpChapters.Add(topic_2_3_2_6, "2.3.2.6 Sonstige 3D-fähige Grafiken");
            helpChapters.Add(topic_2_3_3, "2.3.3 Texturen");
            helpChapters.Add(topic_2_3_3_1, "2.3.3.1 Einfache Layer-Texturen");
            helpChapters.Add(topic_2_3_3_2, "2.3.3.2 RPC-Texturen / RPC-basierte Seitenansichten");
            helpChapters.Add(topic_2_3_3_2_1, "2.3.3.2.1 Voraussetzungen");
            helpChapters.Add(topic_2_3_3_2_2, "2.3.3.2.2 Methode");
            helpChapters.Add(topic_2_3_3_2_3, "2.3.3.2.3 Vorgehensweise");

            helpChapters.Add(topic_2_4, "2.4 Ansichtspunkte und Fluganimationen");
            helpChapters.Add(topic_2_4_1, "2.4.1 Ansichtspunkte");
            helpChapters.Add(topic_2_4_1_1, "2.4.1.1 Ansichtspunkt hinzufügen");
            helpChapters.Add(topic_2_4_1_2, "2.4.1.2 Ansichtspunkt anfliegen");
            helpChapters.Add(topic_2_4_2, "2.4.2 Flugbahnen");
            helpChapters.Add(topic_2_4_2_1, "2.4.2.1 Flugbahn hinzufügen");
            helpChapters.Add(topic_2_4_2_2, "2.4.2.2 Ansichtspunkte in Flugbahn umwandeln");
            helpChapters.Add(topic_2_4_2_3, "2.4.2.3 Flug abspielen");

            helpChapters.Add(topic_2_5, "2.5 3D-Datenanalyse");
            helpChapters.Add(topic_2_5_1, "2.5.1 Beleuchtung und Schatten");
            helpChapters.Add(topic_2_5_1_1, "2.5.1.1 Schummerung");
            helpChapters.Add(topic_2_5_1_2, "2.5.1.2 Schatten");
            helpChapters.Add(topic_2_5_2, "2.5.2 Sichtbarkeitsanalyse");
            helpChapters.Add(topic_2_5_2_1, "2.5.2.1 3D Sichtbarkeitsanalyse");
            helpChapters.Add(topic_2_5_2_1_1, "2.5.2.1.1 Sichtbarkeitsanalysepunkte hinzufügen");
            helpChapters.Add(topic_2_5_2_2, "2.5.2.2 Sichtachsen");
            helpChapters.Add(topic_2_5_2_2_1, "2.5.2.2.1 Sichtachse hinzufügen");

            // German chapter 3 entries use the keys that linkTopics binds by type name string, so
            // those bindings also apply to this map.
            helpChapters.Add(topic_3_, "3. 3D Viewer Menüfunktionen");
            helpChapters.Add(topic_3_1, "3.1 Menü Fenster");
            helpChapters.Add(topic_3_1_1, "3.1.1 3D Viewer verknüpfen");
            helpChapters.Add(topic_3_1_2, "3.1.2 Multi-Cursor anzeigen");
            helpChapters.Add(topic_3_2, "3.2 Menü Werkzeuge");
            helpChapters.Add(topic_3_2_1, "3.2.1 3D-Modell erzeugen");
            helpChapters.Add(topic_3_2_2, "3.2.2 3D-PDF erzeugen");

            // Same 4.1 and 4.2 key sets as in the English builder: 22 and 10 entries.
            helpChapters.Add(topic_4_, "4. 3D Viewer Werkzeugleisten");
            helpChapters.Add(topic_4_1, "4.1 Werkzeugleiste 3D Viewer");
            helpChapters.Add(topic_4_1_1, "4.1.1 TOC einblenden/ausblenden");
            helpChapters.Add(topic_4_1_2, "4.1.2 DEM Schummerung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_3, "4.1.3 Schatten aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_4, "4.1.4 Sichtbarkeitsanalyse aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_5, "4.1.5 Anaglyphendarstellung aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_6, "4.1.6 NVIDIA 3D Vision aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_7, "4.1.7 DirectX Stereo aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_8, "4.1.8 Oculus Rift aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_9, "4.1.9 Steam VR aktivieren/deaktivieren");
            helpChapters.Add(topic_4_1_10, "4.1.10 Aktuellen Ansichtspunkt speichern");
            helpChapters.Add(topic_4_1_11, "4.1.11 Flug aufzeichnen");
            helpChapters.Add(topic_4_1_12, "4.1.12 Animation starten/pausieren");
            helpChapters.Add(topic_4_1_13, "4.1.13 Vorspringen/Zurückspringen");
            helpChapters.Add(topic_4_1_14, "4.1.14 Animation beenden");
            helpChapters.Add(topic_4_1_15, "4.1.15 Video erzeugen");
            helpChapters.Add(topic_4_1_16, "4.1.16 Screenshot erzeugen");
            helpChapters.Add(topic_4_1_17, "4.1.17 Steuerung anzeigen");
            helpChapters.Add(topic_4_1_18, "4.1.18 Konfiguration der Steuerung anpassen");
            helpChapters.Add(topic_4_1_19, "4.1.19 Konfiguration anpassen");
            helpChapters.Add(topic_4_1_20, "4.1.20 First-Person-Modus an-/ausschalten");
            helpChapters.Add(topic_4_1_21, "4.1.21 Multi-User");
            helpChapters.Add(topic_4_1_22, "4.1.22 Hilfe anzeigen");
            helpChapters.Add(topic_4_2, "4.2 Werkzeugleiste Grafikelemente");
            helpChapters.Add(topic_4_2_1, "4.2.1 3D Punkt hinzufügen");
            helpChapters.Add(topic_4_2_2, "4.2.2 3D Beschriftung hinzufügen");
            helpChapters.Add(topic_4_2_3, "4.2.3 Modell hinzufügen");
            helpChapters.Add(topic_4_2_4, "4.2.4 Ansichtspunkt hinzufügen");
            helpChapters.Add(topic_4_2_5, "4.2.5 Flugbahn hinzufügen");
            helpChapters.Add(topic_4_2_6, "4.2.6 Ansichtspunkte in Flugbahn umwandeln");
            helpChapters.Add(topic_4_2_7, "4.2.7 Sichtbarkeitsanalysepunkt hinzufügen");
            helpChapters.Add(topic_4_2_8, "4.2.8 Sichtachse hinzufügen");
            helpChapters.Add(topic_4_2_9, "4.2.9 Multimedia hinzufügen");
            helpChapters.Add(topic_4_2_10, "4.2.10 Symbologie");

            // German chapter 5 starts here. Its structure mirrors the English block key for key.
            helpChapters.Add(topic_5_, "5. 3D Daten und deren Eigenschaften");
            helpChapters.Add(topic_5_1, "5.1 Karte/Szene");
            helpChapters.Add(topic_5_1_1, "5.1.1 Karte Kontextmenü");
            helpChapters.Add(topic_5_1_2, "5.1.2 Karte Eigenschaften (Szenen-Einstellungen)");
            helpChapters.Add(topic_5_1_2_1, "5.1.2.1 3D Viewer");
            helpChapters.Add(topic_5_1_2_1_1, "5.1.2.1.1 Überhöhung");
            helpChapters.Add(topic_5_1_2_1_2, "5.1.2.1.2 Hintergrund-Modus");
            helpChapters.Add(topic_5_1_2_2, "5.1.2.2 Beleuchtung");
            helpChapters.Add(topic_5_1_2_2_1, "5.1.2.2.1 Über Datum/Uhrzeit");
            helpChapters.Add(topic_5_1_2_2_2, "5.1.2.2.2 Azimut");
            // The 5.1.2.2.3 key carries a German title whose wording differs from the English
            // "Elevation". Only the value differs; the key is shared.
            helpChapters.Add(topic_5_1_2_2_3, "5.1.2.2.3 Lichtquellenneigung");
            helpChapters.Add(topic_5_1_2_2_4, "5.1.2.2.4 Umgebungslicht");
            helpChapters.Add(topic_5_1_2_2_5, "5.1.2.2.5 Umgebungsreflexion");
            helpChapters.Add(topic_5_1_2_3, "5.1.2.3 3D Beschriftung");
            helpChapters.Add(topic_5_1_2_3_1, "5.1.2.3.1 Überlappende Beschriftungen vermeiden");
            helpChapters.Add(topic_5_1_2_4, "5.1.2.4 Sichtbarkeitsanalyse");
            helpChapters.Add(topic_5_1_2_4_1, "5.1.2.4.1 Klick-Position-Versatz");
            helpChapters.Add(topic_5_1_2_5, "5.1.2.5 Stereoskopische Ansicht");
            helpChapters.Add(topic_5_1_2_5_1, "5.1.2.5.1 Technik Anaglyph/Side-by-Side/DirectX Stereo/NVIDIA 3D Vision");
            helpChapters.Add(topic_5_1_2_5_2, "5.1.2.5.2 Technik Oculus Rift/Steam VR");
            helpChapters.Add(topic_5_1_2_6, "5.1.2.6 HUD / Sichthilfen");
            helpChapters.Add(topic_5_1_2_6_1, "5.1.2.6.1 HUD Farbe");
            helpChapters.Add(topic_5_1_2_6_2, "5.1.2.6.2 HUD Skalierung");
            helpChapters.Add(topic_5_1_2_6_3, "5.1.2.6.3 Zeige Kompassnadel");
            helpChapters.Add(topic_5_1_2_6_4, "5.1.2.6.4 Zeige Kompassband");
            helpChapters.Add(topic_5_1_2_6_5, "5.1.2.6.5 Zeige Fadenkreuz");
            helpChapters.Add(topic_5_1_2_6_6, "5.1.2.6.6 Zeige Koordinatensystem");
            helpChapters.Add(topic_5_1_2_7, "5.1.2.7 Horizontale Ebene");
            helpChapters.Add(topic_5_1_2_7_1, "5.1.2.7.1 Zeige Ebene");
            helpChapters.Add(topic_5_1_2_8, "5.1.2.8 Streaming");
            helpChapters.Add(topic_5_1_2_8_1, "5.1.2.8.1 Blickrichtungsabhängiges Streaming");
            helpChapters.Add(topic_5_1_2_9, "5.1.2.9 Bildschirmausgabe");
            // German DEM and surface property entries, again running to 5.2.2.3.12.
            helpChapters.Add(topic_5_2, "5.2 Rasterlayer (DEMs und 3D Oberflächen)");
            helpChapters.Add(topic_5_2_1, "5.2.1 DEM/3D Oberfläche Kontextmenü");
            helpChapters.Add(topic_5_2_2, "5.2.2 DEM/3D Oberfläche Eigenschaften");
            helpChapters.Add(topic_5_2_2_1, "5.2.2.1 DEM");
            helpChapters.Add(topic_5_2_2_2, "5.2.2.2 Gemeinsame DEM Textur");
            helpChapters.Add(topic_5_2_2_2_1, "5.2.2.2.1 (Auto) Texturauflösung");
            helpChapters.Add(topic_5_2_2_2_2, "5.2.2.2.2 Symbolskalierung");
            helpChapters.Add(topic_5_2_2_2_3, "5.2.2.2.3 Zeichne Kartenauswahl");
            helpChapters.Add(topic_5_2_2_2_4, "5.2.2.2.4 Texturkombination");
            helpChapters.Add(topic_5_2_2_2_5, "5.2.2.2.5 Nur eine RPC-Textur anzeigen");
            helpChapters.Add(topic_5_2_2_2_6, "5.2.2.2.6 Top-Textur-Grenzwert");
            helpChapters.Add(topic_5_2_2_3, "5.2.2.3 Gemeinsame DEM Einstellungen");
            helpChapters.Add(topic_5_2_2_3_1, "5.2.2.3.1 Schummerung");
            helpChapters.Add(topic_5_2_2_3_2, "5.2.2.3.2 Kontrast");
            helpChapters.Add(topic_5_2_2_3_3, "5.2.2.3.3 Rauigkeit");
            helpChapters.Add(topic_5_2_2_3_4, "5.2.2.3.4 Metallisch");
            helpChapters.Add(topic_5_2_2_3_5, "5.2.2.3.5 Schatten/Sichthindernis");
            helpChapters.Add(topic_5_2_2_3_6, "5.2.2.3.6 Farbmodus");
            helpChapters.Add(topic_5_2_2_3_7, "5.2.2.3.7 Isolinien-Modus");
            helpChapters.Add(topic_5_2_2_3_8, "5.2.2.3.8 Transparenz");
            helpChapters.Add(topic_5_2_2_3_9, "5.2.2.3.9 Detaillierungsgrad");
            helpChapters.Add(topic_5_2_2_3_10, "5.2.2.3.10 Mesh-Vereinfachung");
            helpChapters.Add(topic_5_2_2_3_11, "5.2.2.3.11 Culling-Modus");
            helpChapters.Add(topic_5_2_2_3_12, "5.2.2.3.12 Zeige Rendering Info");
            helpChapters.Add(topic_5_2_2_4, "5.2.2.4 3D Oberflächeneinstellungen");
            helpChapters.Add(topic_5_3, "5.3 Rasterlayer (Texturen)");
            helpChapters.Add(topic_5_3_1, "5.3.1 Rasterlayer (Textur) Kontextmenü");
            helpChapters.Add(topic_5_3_2, "5.3.2 Rasterlayer (Textur) Eigenschaften");
            // German RPC texture block down to 5.4.2.1.5, with the same keys as the English one.
            helpChapters.Add(topic_5_4, "5.4 Rasterlayer (RPC-Texturen/RPC-basierte Seitenansichten)");
            helpChapters.Add(topic_5_4_1, "5.4.1 RPC-Textur Kontextmenü");
            helpChapters.Add(topic_5_4_1_1, "5.4.1.1 Ansicht nach Aufnahmewinkel ausrichten");
            helpChapters.Add(topic_5_4_2, "5.4.2 RPC-Textur Eigenschaften");
            helpChapters.Add(topic_5_4_2_1, "5.4.2.1 RPC");
            helpChapters.Add(topic_5_4_2_1_1, "5.4.2.1.1 Benutze RPC / DEM");
            helpChapters.Add(topic_5_4_2_1_2, "5.4.2.1.2 DEM ist geoidal");
            helpChapters.Add(topic_5_4_2_1_3, "5.4.2.1.3 Ist Top-RPC");
            helpChapters.Add(topic_5_4_2_1_4, "5.4.2.1.4 RPC-Textur Priorität");
            helpChapters.Add(topic_5_4_2_1_5, "5.4.2.1.5 Zeilenversatz / Spaltenversatz");
            helpChapters.Add(topic_5_5, "5.5 Vektorlayer");
            helpChapters.Add(topic_5_5_1, "5.5.1 Vektorlayer Kontextmenü");
            helpChapters.Add(topic_5_5_2, "5.5.2 Vektorlayer Eigenschaften");

            // The point, line and polygon groups keep the English numbering. So the one-step shift
            // in the polygon group applies here too: Schummerung is 5.5.2.2.8 for lines and
            // 5.5.2.3.9 for polygons.
            helpChapters.Add(topic_5_5_2_1, "5.5.2.1 3D Symbologie - Punktlayer");
            helpChapters.Add(topic_5_5_2_1_1, "5.5.2.1.1 3D Punktsymbol");
            helpChapters.Add(topic_5_5_2_1_2, "5.5.2.1.2 3D Beschriftung (anzeigen)");
            helpChapters.Add(topic_5_5_2_1_3, "5.5.2.1.3 Basishöhen-Modus");
            helpChapters.Add(topic_5_5_2_1_4, "5.5.2.1.4 Zusätzliche Skalierung");
            helpChapters.Add(topic_5_5_2_1_5, "5.5.2.1.5 Zusätzliche Rotation");
            helpChapters.Add(topic_5_5_2_1_6, "5.5.2.1.6 Schatten/Sichthindernis");

            helpChapters.Add(topic_5_5_2_2, "5.5.2.2 3D Symbologie - Linienlayer");
            helpChapters.Add(topic_5_5_2_2_1, "5.5.2.2.1 3D Beschriftung (anzeigen)");
            helpChapters.Add(topic_5_5_2_2_2, "5.5.2.2.2 Basishöhen-Modus");
            helpChapters.Add(topic_5_5_2_2_3, "5.5.2.2.3 Extrusion");
            helpChapters.Add(topic_5_5_2_2_4, "5.5.2.2.4 Zeichne Stützpunkte");
            helpChapters.Add(topic_5_5_2_2_5, "5.5.2.2.5 Punktsymbol");
            helpChapters.Add(topic_5_5_2_2_6, "5.5.2.2.6 Symbolgrößeneinheit");
            helpChapters.Add(topic_5_5_2_2_7, "5.5.2.2.7 Symbolgröße");
            helpChapters.Add(topic_5_5_2_2_8, "5.5.2.2.8 Schummerung");
            helpChapters.Add(topic_5_5_2_2_9, "5.5.2.2.9 Rauigkeit");
            helpChapters.Add(topic_5_5_2_2_10, "5.5.2.2.10 Metallisch");
            helpChapters.Add(topic_5_5_2_2_11, "5.5.2.2.11 Schatten/Sichthindernis");

            helpChapters.Add(topic_5_5_2_3, "5.5.2.3 3D Symbologie - Polygonlayer");
            helpChapters.Add(topic_5_5_2_3_1, "5.5.2.3.1 3D Beschriftung (anzeigen)");
            helpChapters.Add(topic_5_5_2_3_2, "5.5.2.3.2 Basishöhen-Modus");
            helpChapters.Add(topic_5_5_2_3_3, "5.5.2.3.3 Extrusion");
            helpChapters.Add(topic_5_5_2_3_4, "5.5.2.3.4 Zeichne Basislinien");
            helpChapters.Add(topic_5_5_2_3_5, "5.5.2.3.5 Zeichne Stützpunkte");
            helpChapters.Add(topic_5_5_2_3_6, "5.5.2.3.6 Punktsymbol");
            helpChapters.Add(topic_5_5_2_3_7, "5.5.2.3.7 Symbolgrößeneinheit");
            helpChapters.Add(topic_5_5_2_3_8, "5.5.2.3.8 Symbolgröße");
            helpChapters.Add(topic_5_5_2_3_9, "5.5.2.3.9 Schummerung");
            helpChapters.Add(topic_5_5_2_3_10, "5.5.2.3.10 Rauigkeit");
            helpChapters.Add(topic_5_5_2_3_11, "5.5.2.3.11 Metallisch");
            helpChapters.Add(topic_5_5_2_3_12, "5.5.2.3.12 Schatten/Sichthindernis");

            helpChapters.Add(topic_5_6, "5.6 Punktwolken");
            helpChapters.Add(topic_5_6_1, "5.6.1 Punktwolke Kontextmenü");
            helpChapters.Add(topic_5_6_2, "5.6.2 Punktwolke Eigenschaften");
            helpChapters.Add(topic_5_6_2_1, "5.6.2.1 Quelle");
            helpChapters.Add(topic_5_6_2_2, "5.6.2.2 Ausdehnung");
            helpChapters.Add(topic_5_6_2_3, "5.6.2.3 Maßstabsbereich");
            helpChapters.Add(topic_5_6_2_4, "5.6.2.4 Symbologie");
            helpChapters.Add(topic_5_6_2_5, "5.6.2.5 3D Symbologie");
            helpChapters.Add(topic_5_6_2_5_1, "5.6.2.5.1 Detaillierungsgrad");
            helpChapters.Add(topic_5_6_2_5_2, "5.6.2.5.2 Punktsymbol");
            helpChapters.Add(topic_5_6_2_5_3, "5.6.2.5.3 Eye Dome Lighting");
            helpChapters.Add(topic_5_6_2_5_4, "5.6.2.5.4 Schummerung");
            helpChapters.Add(topic_5_6_2_5_5, "5.6.2.5.5 Schatten/Sichthindernis");
            helpChapters.Add(topic_5_6_2_5_6, "5.6.2.5.6 Symbolgrößeneinheit");
            helpChapters.Add(topic_5_6_2_5_7, "5.6.2.5.7 Symbolgröße");
            helpChapters.Add(topic_5_6_2_5_8, "5.6.2.5.8 LOD-Größenskalierung");
            helpChapters.Add(topic_5_6_2_5_9, "5.6.2.5.9 Farbmodus");
            helpChapters.Add(topic_5_6_2_5_10, "5.6.2.5.10 Zeige Rendering Info");
            helpChapters.Add(topic_5_6_2_6, "5.6.2.6 Bildschirmausgabe");

            helpChapters.Add(topic_5_7, "5.7 3D Punkte");
            helpChapters.Add(topic_5_7_1, "5.7.1 3D Punkt Kontextmenü");
            helpChapters.Add(topic_5_7_2, "5.7.2 3D Punkt Eigenschaften");
            helpChapters.Add(topic_5_7_2_1, "5.7.2.1 Allgemeine Grafik-Eigenschaften (2D)");
            helpChapters.Add(topic_5_7_2_2, "5.7.2.2 3D Symbologie");
            helpChapters.Add(topic_5_7_2_3, "5.7.2.3 Sichtbarkeitsanalyse");

            helpChapters.Add(topic_5_8, "5.8 3D Beschriftungen");
            helpChapters.Add(topic_5_8_1, "5.8.1 3D Beschriftung Kontextmenü");
            helpChapters.Add(topic_5_8_2, "5.8.2 3D Beschriftung Eigenschaften");
            helpChapters.Add(topic_5_9, "5.9 3D Modelle");
            helpChapters.Add(topic_5_9_1, "5.9.1 3D Modell Kontextmenü");
            helpChapters.Add(topic_5_9_2, "5.9.2 3D Modell Eigenschaften");
            helpChapters.Add(topic_5_9_2_1, "5.9.2.1 Modell");
            helpChapters.Add(topic_5_9_2_2, "5.9.2.2 Symbologie");
            helpChapters.Add(topic_5_9_2_3, "5.9.2.3 3D Symbologie");

            helpChapters.Add(topic_5_10, "5.10 Ansichtspunkte");
            helpChapters.Add(topic_5_10_1, "5.10.1 Ansichtspunkt Kontextmenü");
            helpChapters.Add(topic_5_10_1_1, "5.10.1.1 Vom Punkt aus schauen");
            helpChapters.Add(topic_5_10_2, "5.10.2 Ansichtspunkt Eigenschaften");
            helpChapters.Add(topic_5_10_2_1, "5.10.2.1 3D Symbologie");
            helpChapters.Add(topic_5_10_2_2, "5.10.2.2 Blickwinkel");

            helpChapters.Add(topic_5_11, "5.11 Flugbahnen");
            helpChapters.Add(topic_5_11_1, "5.11.1 Flugbahn Kontextmenü");
            helpChapters.Add(topic_5_11_1_1, "5.11.1.1 Flug starten");
            helpChapters.Add(topic_5_11_1_2, "5.11.1.2 Flugpunkte auflisten");
            helpChapters.Add(topic_5_11_1_2_1, "5.11.1.2.1 Attributtabelle");
            helpChapters.Add(topic_5_11_1_2_2, "5.11.1.2.2 Optionen");
            helpChapters.Add(topic_5_11_2, "5.11.2 Flugbahn Eigenschaften");
            helpChapters.Add(topic_5_11_2_1, "5.11.2.1 3D Symbologie");
            helpChapters.Add(topic_5_11_2_2, "5.11.2.2 Flugbahn");
            helpChapters.Add(topic_5_12, "5.12 Sichtbarkeitsanalysepunkte");
            helpChapters.Add(topic_5_12_1, "5.12.1 Sichtbarkeitsanalysepunkt Kontextmenü");
            helpChapters.Add(topic_5_12_2, "5.12.2 Sichtbarkeitsanalysepunkt Eigenschaften");
            helpChapters.Add(topic_5_13, "5.13 Sichtachsen");
            helpChapters.Add(topic_5_13_1, "5.13.1 Sichtachse Kontextmenü");
            helpChapters.Add(topic_5_13_1_1, "5.13.1.1 Daten neu laden");
            helpChapters.Add(topic_5_13_2, "5.13.2 Sichtachse Eigenschaften");
            helpChapters.Add(topic_5_13_2_1, "5.13.2.1 Geometrie");
            helpChapters.Add(topic_5_13_2_2, "5.13.2.2 3D Symbologie");

            helpChapters.Add(topic_5_14, "5.14 Multimedia");
            helpChapters.Add(topic_5_14_1, "5.14.1 Multimedia Kontextmenü");
            helpChapters.Add(topic_5_14_1_1, "5.14.1.1 Multimedia öffnen");
            helpChapters.Add(topic_5_14_2, "5.14.2 Multimedia Eigenschaften");
            helpChapters.Add(topic_5_14_2_1, "5.14.2.1 Multimedia");

            helpChapters.Add(topic_6_, "6. 3D Symbologie");
            helpChapters.Add(topic_6_1, "6.1 3D Punktsymbole");
            // As in the English builder, \" places literal quotes around the symbol type name.
            helpChapters.Add(topic_6_1_1, "6.1.1 3D Punktsymbol \"Einfach\"");
            helpChapters.Add(topic_6_1_2, "6.1.2 3D Punktsymbol \"Modell\"");
            helpChapters.Add(topic_6_2, "6.2 3D Beschriftung");

            // German chapter 7 keeps the same seven flat keys 7_1 to 7_7.
            helpChapters.Add(topic_7_, "7. 3D Viewer Steuerung");
            helpChapters.Add(topic_7_1, "7.1 Steuerung mit der Maus: Zoom/Verschiebe-Modus");
            helpChapters.Add(topic_7_2, "7.2 Steuerung mit der Maus: First-Person-Modus");
            helpChapters.Add(topic_7_3, "7.3 Steuerung mit der Tastatur");
            helpChapters.Add(topic_7_4, "7.4 Steuerung mit dem X-Input Controller");
            helpChapters.Add(topic_7_5, "7.5 Steuerung mit Gesten: Zoom/Verschiebe-Modus");
            helpChapters.Add(topic_7_6, "7.6 Steuerung mit Gesten: First-Person-Modus");
            helpChapters.Add(topic_7_7, "7.7 Steuerung mit Virtual Reality Controllern");

            // German chapter 8 keeps the eight 8.2 and five 8.3 entries.
            helpChapters.Add(topic_8_, "8. Virtual Reality Modus");
            helpChapters.Add(topic_8_1, "8.1 Virtual Reality Voraussetzungen");
            helpChapters.Add(topic_8_2, "8.2 Aktionen mit Virtual Reality Controllern");
            helpChapters.Add(topic_8_2_1, "8.2.1 Welt zentrieren");
            helpChapters.Add(topic_8_2_2, "8.2.2 Welt festhalten und verschieben");
            helpChapters.Add(topic_8_2_3, "8.2.3 Welt drehen, verschieben und skalieren");
            helpChapters.Add(topic_8_2_4, "8.2.4 Fliegen");
            helpChapters.Add(topic_8_2_5, "8.2.5 Drehen");
            helpChapters.Add(topic_8_2_6, "8.2.6 Sichtstrahl einblenden");
            helpChapters.Add(topic_8_2_7, "8.2.7 Sichtachse erzeugen");
            helpChapters.Add(topic_8_2_8, "8.2.8 Auf Augenhöhe teleportieren");
            helpChapters.Add(topic_8_3, "8.3 Funktionen im Virtual Reality Menü");
            helpChapters.Add(topic_8_3_1, "8.3.1 Orientierung");
            helpChapters.Add(topic_8_3_2, "8.3.2 Übersichtskarte");
            helpChapters.Add(topic_8_3_3, "8.3.3 3D TOC und Werkzeugleiste 3D Viewer");
            helpChapters.Add(topic_8_3_4, "8.3.4 3D Punkt setzen");
            helpChapters.Add(topic_8_3_5, "8.3.5 Multi-User Teilnehmerliste");

            // German chapter 9. The four bound keys, 9_2_1 to 9_2_4, are present here too.
            helpChapters.Add(topic_9_, "9. Multi-User Modus");
            helpChapters.Add(topic_9_1, "9.1 Multi-User Voraussetzungen");
            helpChapters.Add(topic_9_2, "9.2 Multi-User Funktionalitäten");
            helpChapters.Add(topic_9_2_1, "9.2.1 Mit Multi-User Server verbinden");
            helpChapters.Add(topic_9_2_2, "9.2.2 Multi-User Server erzeugen");
            helpChapters.Add(topic_9_2_3, "9.2.3 Multi-User Teilnehmerliste");
            helpChapters.Add(topic_9_2_4, "9.2.4 Multi-User Einstellungen");
            helpChapters.Add(topic_9_2_5, "9.2.5 Sonstige Multi-User Funktionalitäten");

            // The German index heading is worded differently from the English one. The key
            // topic_10_ is the same.
            helpChapters.Add(topic_10_, "10. Funktionsübersicht / Index");


            // As in the English builder, the map and the checked path go straight to linkTopics,
            // and its result is returned unchanged.
            return linkTopics(helpProvider, helpChapters, pdfFile);
        }

        /// <summary>
        /// Shared by both builders. It wraps the chosen map and PDF path in one PdfHelpTopicsLinker
        /// and binds selected keys to types. The keys passed here do not depend on language, so the
        /// same 18 bindings are requested whichever map came in. Entries not named here reach the
        /// linker only through the constructor's map. No exception handling is done here, so a
        /// failure inside the linker propagates to the public builder and then to its caller.
        /// </summary>
        private static int linkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
        {
            // The provider, map and path go in together at construction. Every SetHelpTopic call
            // below is made on this one instance, after construction.
            PdfHelpTopicsLinker linker = new PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);

            // The first-page key, whose map value is "page_1", is bound to the viewer help command
            // type.
            linker.SetHelpTopic(topic_FirstPage, typeof(MapCommands.Open3DViewerHelpCommand));

            // The main 3D form is bound to 2.2, the user interface section, not to the chapter key
            // 2_.
            linker.SetHelpTopic(topic_2_2, typeof(View3DForm));
            // The graphics creation control is bound to 2.3.2.3.1, the adding-3D-points section.
            // It is not bound to the 4.2 toolbar entries.
            linker.SetHelpTopic(topic_2_3_2_3_1, typeof(Controls.GraphicsCreationUserControl));

            linker.SetHelpTopic(topic_2_4_2_2, typeof(ViewPointsToFlightLineCommand));

            // These two forms are named by full type name strings instead of typeof, so this file
            // compiles without referencing their assembly. The flip side is that a misspelt or
            // moved name is not caught by the compiler.
            linker.SetHelpTopic(topic_3_2_1, "QUARONEX.LibViewer.Extensions.ModelCreation.Forms.ModelCreationForm");
            linker.SetHelpTopic(topic_3_2_2, "QUARONEX.LibViewer.Extensions.ModelCreation.Forms.U3DPDFCreationForm");

            // Form types for toolbar entries 4.1.15, 4.1.16, 4.1.18 and 4.1.19. 4.1.17 and the
            // other 4.1 entries get no binding here.
            linker.SetHelpTopic(topic_4_1_15, typeof(CreateVideoForm));
            linker.SetHelpTopic(topic_4_1_16, typeof(CreateScreenshotForm));
            linker.SetHelpTopic(topic_4_1_18, typeof(InputConfigurationForm));
            linker.SetHelpTopic(topic_4_1_19, typeof(EditConfigForm));

            // The flight point list form is bound to 5.11.1.2. The single flight point form is
            // bound to its Options child, 5.11.1.2.2, and not to the attribute table entry
            // 5.11.1.2.1.
            linker.SetHelpTopic(topic_5_11_1_2, typeof(FlightPointsForm));
            linker.SetHelpTopic(topic_5_11_1_2_2, typeof(FlightPointForm));

            // Controls from another library, written with full namespaces. They are bound to the
            // chapter 6 headings, not to the per-layer 3D symbology or labeling entries in chapter
            // 5.
            linker.SetHelpTopic(topic_6_1, typeof(QUARONEX.LibGo.Drawing.Vector.UI.PointSymbol3DControl));
            linker.SetHelpTopic(topic_6_2, typeof(QUARONEX.LibGo.Drawing.Vector.UI.LabelPlacement3DControl));

            // Each multi-user form is bound to its own 9.2 sub-section, in numeric order from
            // 9.2.1 to 9.2.4.
            linker.SetHelpTopic(topic_9_2_1, typeof(ConnectMultiUserForm));
            linker.SetHelpTopic(topic_9_2_2, typeof(StartServerForm));
            linker.SetHelpTopic(topic_9_2_3, typeof(MultiUserForm));
            linker.SetHelpTopic(topic_9_2_4, typeof(MultiUserSettingsForm));


            // The result is whatever the linker reports after the calls above. This method adds no
            // count of its own and never returns -1 itself.
            return linker.LinkedTopicsCount;
        }
    }
}
