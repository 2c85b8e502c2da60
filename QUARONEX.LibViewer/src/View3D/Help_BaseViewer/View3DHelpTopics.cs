/*
 * Registers the 3D viewer's context help for one language at a time. CreateHelpEN and CreateHelpDE
 * each look for their PDF manual and build a table that maps short topic ids to that manual's
 * chapter headlines. The table and the PDF path then go to the shared linkTopics, which creates a
 * PdfHelpTopicsLinker and pairs a fixed set of forms, commands and controls with individual ids.
 * The two public methods differ only in the file name and the headline texts; they use the same id
 * constants, so the caller's choice of language decides which manual those types are linked to. A
 * missing PDF ends the call early with a logged warning and -1; otherwise the linker's count of
 * linked topics is returned. No state is kept between calls.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Generic;
using System.IO;

namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
    /// <summary>
    /// The class holds nothing but compile-time constants, so every call to a Create method starts
    /// from scratch with a new table and a new linker. Calling it twice repeats the whole
    /// registration against the given HelpTopicProvider, and how that provider treats repeated
    /// registrations is left to the provider.
    /// </summary>
    public static class View3DHelpTopics
    {
        /// <summary>
        /// Id of the manual's start page. It is the only key whose value is not a numbered chapter
        /// headline but the text page_1. linkTopics pairs it with Open3DViewerHelpCommand, so that
        /// command's topic is the start of the manual and not a chapter.
        /// </summary>
        private const string topic_FirstPage = "FirstPage";
        /// <summary>
        /// Every other id is the chapter number with its dots replaced by underscores, so the value
        /// 2_3_1 pairs with the headline that begins 2.3.1 in both dictionaries. For top-level
        /// chapters 1 through 9 the dictionaries write the key as a literal such as "1" instead of
        /// the constant; this gives the same key because the strings are equal.
        /// </summary>
        private const string topic_1 = "1";
        /// <summary>
        /// The only id under chapter 1. Both dictionaries map it to the headline numbered 1.1, the
        /// system and hardware requirements section, so neither manual has further chapter 1
        /// subsections registered.
        /// </summary>
        private const string topic_1_1 = "1_1";
        /// <summary>
        /// The ids from here to topic_2_5_2_2_1 cover chapter 2: starting the viewer, its user
        /// interface, the displayable data, view points and flights, and analysis. linkTopics pairs
        /// topic_2_2, the user-interface section, with the View3DForm type, the one chapter 2 id
        /// tied to the main 3D form.
        /// </summary>
        private const string topic_2 = "2";
        private const string topic_2_1 = "2_1";
        private const string topic_2_2 = "2_2";
        private const string topic_2_3 = "2_3";
        /// <summary>
        /// The elevation-model group has two children: an overview and an adding page. The values
        /// are passed to the linker unchanged as headline strings, so any wording in them has to
        /// follow the manual's headline character for character, including the leading number.
        /// </summary>
        private const string topic_2_3_1 = "2_3_1";
        private const string topic_2_3_1_1 = "2_3_1_1";
        private const string topic_2_3_1_2 = "2_3_1_2";
        /// <summary>
        /// 2_3_2 has six direct children, 2_3_2_1 to 2_3_2_6, and five of them go one level deeper.
        /// For example, topic_2_3_2_1_3 maps to "2.3.2.1.3 Set Vector Layers to DEM Height" in
        /// English and to "2.3.2.1.3 Vektorlayer auf DEM legen" in German. Only topic_2_3_2_3_1
        /// from this group is paired with a type in linkTopics, namely GraphicsCreationUserControl.
        /// </summary>
        private const string topic_2_3_2 = "2_3_2";
        private const string topic_2_3_2_1 = "2_3_2_1";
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
        /// The texture group: 2_3_3_1 for simple top textures and 2_3_3_2 for RPC-based side views,
        /// which splits into requirements, method and workflow (2_3_3_2_1 to 2_3_3_2_3). No texture
        /// id is paired with a type in linkTopics, so these ids reach the linker only through the
        /// dictionaries.
        /// </summary>
        private const string topic_2_3_3 = "2_3_3";
        private const string topic_2_3_3_1 = "2_3_3_1";
        private const string topic_2_3_3_2 = "2_3_3_2";
        private const string topic_2_3_3_2_1 = "2_3_3_2_1";
        private const string topic_2_3_3_2_2 = "2_3_3_2_2";
        private const string topic_2_3_3_2_3 = "2_3_3_2_3";
        /// <summary>
        /// 2_4 covers view points (2_4_1) and flight lines (2_4_2). linkTopics pairs topic_2_4_2_2,
        /// converting view points to a flight line, with ViewPointsToFlightLineCommand. The toolbar
        /// entry with the same subject, topic_4_2_6, is a separate key and is not paired with any
        /// type.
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
        /// The analysis ids end at 2_5_2_2_1. The same subjects (shading, shadows, viewshed, sight
        /// lines) come back as toolbar switches under 4_1 and as settings under 5_1_2 and 5_2_2_3,
        /// each under its own id. One subject can therefore be reached through several headlines in
        /// the same manual.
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
        /// Chapter 3 covers the menu tools: 3_1 is the window menu and 3_2 the tools menu.
        /// topic_3_2_1 and topic_3_2_2 are the only ids that linkTopics pairs with a type name
        /// written as a string, not with a Type object.
        /// </summary>
        private const string topic_3 = "3";
        private const string topic_3_1 = "3_1";
        private const string topic_3_1_1 = "3_1_1";
        private const string topic_3_1_2 = "3_1_2";
        private const string topic_3_2 = "3_2";
        private const string topic_3_2_1 = "3_2_1";
        private const string topic_3_2_2 = "3_2_2";
        /// <summary>
        /// Chapter 4 holds the two toolbars: 4_1 with 24 numbered entries and 4_2 with 10. Keys are
        /// compared as whole strings, so 4_1_1, 4_1_10 and 4_1_11 are three distinct keys even
        /// though they share a prefix, and their order here has no effect on lookups.
        /// </summary>
        private const string topic_4 = "4";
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
        /// <summary>
        /// In the run from 4_1_17 to 4_1_21, linkTopics pairs four ids with forms: 4_1_17 with
        /// CreateVideoForm, 4_1_18 with CreateScreenshotForm, 4_1_20 with InputConfigurationForm
        /// and 4_1_21 with EditConfigForm. 4_1_19, show controls, sits between them and has no
        /// type.
        /// </summary>
        private const string topic_4_1_17 = "4_1_17";
        private const string topic_4_1_18 = "4_1_18";
        private const string topic_4_1_19 = "4_1_19";
        private const string topic_4_1_20 = "4_1_20";
        private const string topic_4_1_21 = "4_1_21";
        private const string topic_4_1_22 = "4_1_22";
        private const string topic_4_1_23 = "4_1_23";
        private const string topic_4_1_24 = "4_1_24";
        /// <summary>
        /// The graphics toolbar entries 4_2_1 to 4_2_10 cover subjects that chapter 2 also
        /// describes, such as adding a 3D point, a view point or a flight line, but under their own
        /// ids. None of the 4_2 ids is paired with a type in linkTopics. Where chapter 2 and
        /// chapter 4 share a subject, the type link goes to the chapter 2 id.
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
        /// Chapter 5 is the largest block. It has one subsection per kind of scene item, 5_1 to
        /// 5_14, and in each of them child 1 is the context-menu page and child 2 the properties
        /// page. For example, 5_7_1 is the 3D point context menu and 5_7_2 its properties.
        /// </summary>
        private const string topic_5 = "5";
        private const string topic_5_1 = "5_1";
        private const string topic_5_1_1 = "5_1_1";
        /// <summary>
        /// 5_1_2, the map properties, has twelve children, 5_1_2_1 to 5_1_2_12. Only 5_1_2_8,
        /// stereoscopic view, goes one level deeper, with two technique pages (5_1_2_8_1 and
        /// 5_1_2_8_2).
        /// </summary>
        private const string topic_5_1_2 = "5_1_2";
        private const string topic_5_1_2_1 = "5_1_2_1";
        private const string topic_5_1_2_2 = "5_1_2_2";
        private const string topic_5_1_2_3 = "5_1_2_3";
        private const string topic_5_1_2_4 = "5_1_2_4";
        private const string topic_5_1_2_5 = "5_1_2_5";
        private const string topic_5_1_2_6 = "5_1_2_6";
        private const string topic_5_1_2_7 = "5_1_2_7";
        private const string topic_5_1_2_8 = "5_1_2_8";
        private const string topic_5_1_2_8_1 = "5_1_2_8_1";
        private const string topic_5_1_2_8_2 = "5_1_2_8_2";
        private const string topic_5_1_2_9 = "5_1_2_9";
        private const string topic_5_1_2_10 = "5_1_2_10";
        private const string topic_5_1_2_11 = "5_1_2_11";
        private const string topic_5_1_2_12 = "5_1_2_12";
        /// <summary>
        /// The DEM and 3D-surface subsection. Its properties page 5_2_2 contains the widest groups
        /// in the table: 5_2_2_2 with seven children and 5_2_2_3 with twelve. Each value starts
        /// with its chapter number, so a renumbered manual means rewriting every shifted value in
        /// both dictionaries, not only the headline that moved.
        /// </summary>
        private const string topic_5_2 = "5_2";
        private const string topic_5_2_1 = "5_2_1";
        private const string topic_5_2_1_1 = "5_2_1_1";
        private const string topic_5_2_1_2 = "5_2_1_2";
        private const string topic_5_2_2 = "5_2_2";
        private const string topic_5_2_2_1 = "5_2_2_1";
        private const string topic_5_2_2_2 = "5_2_2_2";
        private const string topic_5_2_2_2_1 = "5_2_2_2_1";
        private const string topic_5_2_2_2_2 = "5_2_2_2_2";
        private const string topic_5_2_2_2_3 = "5_2_2_2_3";
        private const string topic_5_2_2_2_4 = "5_2_2_2_4";
        private const string topic_5_2_2_2_5 = "5_2_2_2_5";
        private const string topic_5_2_2_2_6 = "5_2_2_2_6";
        private const string topic_5_2_2_2_7 = "5_2_2_2_7";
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
        /// 5_3 is for plain texture raster layers and has just its context menu and properties
        /// pages, 5_3_1 and 5_3_2, with no deeper ids.
        /// </summary>
        private const string topic_5_3 = "5_3";
        private const string topic_5_3_1 = "5_3_1";
        private const string topic_5_3_2 = "5_3_2";
        /// <summary>
        /// The RPC texture subsection. Its context menu has one action page, 5_4_1_1. Its
        /// properties page leads to 5_4_2_1, which lists five single-option pages, 5_4_2_1_1 to
        /// 5_4_2_1_5.
        /// </summary>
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
        /// The vector-layer properties in 5_5_2 split into height mode, 3D symbology, labeling and
        /// shadows. 5_5_2_4 and its only child 5_5_2_4_1 have the same headline text apart from the
        /// number, in both languages. The number prefix is what tells their values apart, and the
        /// keys stay distinct either way.
        /// </summary>
        private const string topic_5_5 = "5_5";
        private const string topic_5_5_1 = "5_5_1";
        private const string topic_5_5_2 = "5_5_2";
        private const string topic_5_5_2_1 = "5_5_2_1";
        private const string topic_5_5_2_1_1 = "5_5_2_1_1";
        private const string topic_5_5_2_1_2 = "5_5_2_1_2";
        private const string topic_5_5_2_1_3 = "5_5_2_1_3";
        private const string topic_5_5_2_2 = "5_5_2_2";
        private const string topic_5_5_2_2_1 = "5_5_2_2_1";
        private const string topic_5_5_2_2_2 = "5_5_2_2_2";
        private const string topic_5_5_2_2_3 = "5_5_2_2_3";
        private const string topic_5_5_2_2_4 = "5_5_2_2_4";
        private const string topic_5_5_2_2_5 = "5_5_2_2_5";
        private const string topic_5_5_2_2_6 = "5_5_2_2_6";
        private const string topic_5_5_2_2_7 = "5_5_2_2_7";
        private const string topic_5_5_2_2_8 = "5_5_2_2_8";
        private const string topic_5_5_2_3 = "5_5_2_3";
        private const string topic_5_5_2_3_1 = "5_5_2_3_1";
        private const string topic_5_5_2_3_2 = "5_5_2_3_2";
        private const string topic_5_5_2_4 = "5_5_2_4";
        private const string topic_5_5_2_4_1 = "5_5_2_4_1";
        /// <summary>
        /// Point cloud properties. 5_6_2_1 has ten children, and 5_6_2_1_10 has the same title as
        /// 5_2_2_3_12 (show rendering info). They remain separate pages and separate keys, one for
        /// point clouds and one for DEMs.
        /// </summary>
        private const string topic_5_6 = "5_6";
        private const string topic_5_6_1 = "5_6_1";
        private const string topic_5_6_2 = "5_6_2";
        private const string topic_5_6_2_1 = "5_6_2_1";
        private const string topic_5_6_2_1_1 = "5_6_2_1_1";
        private const string topic_5_6_2_1_2 = "5_6_2_1_2";
        private const string topic_5_6_2_1_3 = "5_6_2_1_3";
        private const string topic_5_6_2_1_4 = "5_6_2_1_4";
        private const string topic_5_6_2_1_5 = "5_6_2_1_5";
        private const string topic_5_6_2_1_6 = "5_6_2_1_6";
        private const string topic_5_6_2_1_7 = "5_6_2_1_7";
        private const string topic_5_6_2_1_8 = "5_6_2_1_8";
        private const string topic_5_6_2_1_9 = "5_6_2_1_9";
        private const string topic_5_6_2_1_10 = "5_6_2_1_10";
        /// <summary>
        /// 5_7, 5_8 and 5_9 cover single graphic items: 3D points, text labels and models. None of
        /// their ids is paired with a type in linkTopics.
        /// </summary>
        private const string topic_5_7 = "5_7";
        private const string topic_5_7_1 = "5_7_1";
        private const string topic_5_7_2 = "5_7_2";
        private const string topic_5_7_2_1 = "5_7_2_1";
        private const string topic_5_7_2_2 = "5_7_2_2";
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
        /// 5_10 covers view points. 5_10_1_1 titles a view-from-point action, and 5_12_1_1 has a
        /// similar title for viewshed points. The two are separate ids with different values.
        /// </summary>
        private const string topic_5_10 = "5_10";
        private const string topic_5_10_1 = "5_10_1";
        private const string topic_5_10_1_1 = "5_10_1_1";
        private const string topic_5_10_2 = "5_10_2";
        private const string topic_5_10_2_1 = "5_10_2_1";
        private const string topic_5_10_2_2 = "5_10_2_2";
        /// <summary>
        /// Flight lines. linkTopics pairs 5_11_1_3 (list flight points) with FlightPointsForm and
        /// its child 5_11_1_3_2 (options) with FlightPointForm. 5_11_1_3_1 (attribute table)
        /// between them has no type.
        /// </summary>
        private const string topic_5_11 = "5_11";
        private const string topic_5_11_1 = "5_11_1";
        private const string topic_5_11_1_1 = "5_11_1_1";
        private const string topic_5_11_1_2 = "5_11_1_2";
        private const string topic_5_11_1_3 = "5_11_1_3";
        private const string topic_5_11_1_3_1 = "5_11_1_3_1";
        private const string topic_5_11_1_3_2 = "5_11_1_3_2";
        private const string topic_5_11_2 = "5_11_2";
        private const string topic_5_11_2_1 = "5_11_2_1";
        private const string topic_5_11_2_2 = "5_11_2_2";
        /// <summary>
        /// 5_12 to 5_14 cover viewshed points, sight lines and multimedia. Each follows the
        /// context-menu and properties layout of chapter 5, and none is paired with a type.
        /// </summary>
        private const string topic_5_12 = "5_12";
        private const string topic_5_12_1 = "5_12_1";
        private const string topic_5_12_1_1 = "5_12_1_1";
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
        /// Chapter 6, 3D symbology. linkTopics pairs each of the four direct children, 6_1 to 6_4,
        /// with a control from the LibGo drawing UI namespace: PointSymbol3DControl,
        /// LineSymbol3DControl, Material3DControl and LabelPlacement3DControl. The deeper ids
        /// 6_1_1, 6_1_2 and 6_3_1 to 6_3_3 are not paired.
        /// </summary>
        private const string topic_6 = "6";
        private const string topic_6_1 = "6_1";
        private const string topic_6_1_1 = "6_1_1";
        private const string topic_6_1_2 = "6_1_2";
        private const string topic_6_2 = "6_2";
        private const string topic_6_3 = "6_3";
        private const string topic_6_3_1 = "6_3_1";
        private const string topic_6_3_2 = "6_3_2";
        private const string topic_6_3_3 = "6_3_3";
        private const string topic_6_4 = "6_4";
        /// <summary>
        /// Chapter 7 lists the viewer controls on seven pages, 7_1 to 7_7, one per input device or
        /// mode. None of them is paired with a type.
        /// </summary>
        private const string topic_7 = "7";
        private const string topic_7_1 = "7_1";
        private const string topic_7_2 = "7_2";
        private const string topic_7_3 = "7_3";
        private const string topic_7_4 = "7_4";
        private const string topic_7_5 = "7_5";
        private const string topic_7_6 = "7_6";
        private const string topic_7_7 = "7_7";
        /// <summary>
        /// Chapter 8 covers virtual reality mode. 8_3 has five menu-function pages, 8_3_1 to 8_3_5,
        /// and none of them is paired with a type.
        /// </summary>
        private const string topic_8 = "8";
        private const string topic_8_1 = "8_1";
        private const string topic_8_2 = "8_2";
        private const string topic_8_3 = "8_3";
        private const string topic_8_3_1 = "8_3_1";
        private const string topic_8_3_2 = "8_3_2";
        private const string topic_8_3_3 = "8_3_3";
        private const string topic_8_3_4 = "8_3_4";
        private const string topic_8_3_5 = "8_3_5";
        /// <summary>
        /// Chapter 9 covers multi-user mode. linkTopics pairs 9_2_1 to 9_2_4 one by one with
        /// ConnectMultiUserForm, StartServerForm, MultiUserForm and MultiUserSettingsForm. 9_1 and
        /// 9_2_5 have no type.
        /// </summary>
        private const string topic_9 = "9";
        private const string topic_9_1 = "9_1";
        private const string topic_9_2 = "9_2";
        private const string topic_9_2_1 = "9_2_1";
        private const string topic_9_2_2 = "9_2_2";
        private const string topic_9_2_3 = "9_2_3";
        private const string topic_9_2_4 = "9_2_4";
        private const string topic_9_2_5 = "9_2_5";
        /// <summary>
        /// The index chapter. Unlike chapters 1 to 9, the dictionaries use its constant, not a
        /// literal, as the key; both forms give the same string.
        /// </summary>
        private const string topic_10 = "10";

        /// <summary>
        /// Maps all help topics (= headlines) in the English help file to the corresponding help pages and links the topics. Expects the help file in the Help subfolder of the program folder.
        /// </summary>
        public static int CreateHelpEN(HelpTopicProvider helpProvider)
        {
            // The English manual's file name is fixed here, so renaming the PDF or moving it out
            // of the Help folder means changing this string. The path is the program folder
            // followed by the Help part.
            string helpFile = MiscHelpers.ProgramFolder + @"\Help\CyraVel_Manual_Ext_3D_3.2.pdf";
            // File.Exists returns false rather than throwing for a missing file, an invalid path
            // or a file the process cannot access. All of those cases take the early return below.
            if (!File.Exists(helpFile))
            {
                // The log entry holds the full path that was tried, so the missing file can be
                // found from the log alone. Nothing has been registered with the provider at this
                // point.
                QUARONEX.LibGo.Helpers.GlobalLog.LogWarning("Could not find " + helpFile);
                // -1 is the failure result. On success the method returns the linker's count
                // instead, so a caller can test for -1 to detect a missing manual.
                return -1;
            }
            // Every key may appear only once. The collection initializer calls Add for each pair,
            // and Dictionary.Add throws ArgumentException on a duplicate key, which would stop
            // this method after the file check has already passed. Keys use the default string
            // comparer, which is ordinal and case-sensitive, so they must match the constants
            // exactly.
            var helpChapters = new Dictionary<string, string>
            {
                {topic_FirstPage, "page_1"},
                {"1", "1 About CyraVel® and the Extension 3D Viewer"},
                {topic_1_1, "1.1 System and Hardware Specifications"},
                {"2", "2 3D Viewer"},
                {topic_2_1, "2.1 Start 3D Viewer" },
                {topic_2_2, "2.2 User Interface of the 3D Viewer"},
                {topic_2_3, "2.3 Displayable Data / 3D TOC"},
                {topic_2_3_1, "2.3.1 Digitale Elevation Models (DEMs and 3D Surfaces)"},
                {topic_2_3_1_1, "2.3.1.1 DEMs and 3D Surfaces"},
                {topic_2_3_1_2, "2.3.1.2 Add Digital Elevation Models"},
                {topic_2_3_2, "2.3.2 3D Data"},
                {topic_2_3_2_1, "2.3.2.1 Vector Layers"},
                {topic_2_3_2_1_1, "2.3.2.1.1 Add Vector Layers"},
                {topic_2_3_2_1_2, "2.3.2.1.2 Create New Feature / Edit Features"},
                {topic_2_3_2_1_3, "2.3.2.1.3 Set Vector Layers to DEM Height"},
                {topic_2_3_2_2, "2.3.2.2 Point Clouds"},
                {topic_2_3_2_2_1, "2.3.2.2.1 Add Point Clouds"},
                {topic_2_3_2_3, "2.3.2.3 3D Points"},
                {topic_2_3_2_3_1, "2.3.2.3.1 Add 3D Points"},
                {topic_2_3_2_4, "2.3.2.4 3D Text Labels"},
                {topic_2_3_2_4_1, "2.3.2.4.1 Add 3D Text Labels"},
                {topic_2_3_2_5, "2.3.2.5 3D Models"},
                {topic_2_3_2_5_1, "2.3.2.5.1 Add 3D Models"},
                {topic_2_3_2_5_2, "2.3.2.5.2 Create 3D Models" },
                {topic_2_3_2_6, "2.3.2.6 Other 3D capable Graphics"},
                {topic_2_3_3, "2.3.3 Textures"},
                {topic_2_3_3_1, "2.3.3.1 Simple (Top) Textures"},
                {topic_2_3_3_2, "2.3.3.2 RPC Textures / RPC-based Side Views"},
                {topic_2_3_3_2_1, "2.3.3.2.1 Requirements"},
                {topic_2_3_3_2_2, "2.3.3.2.2 Method"},
                {topic_2_3_3_2_3, "2.3.3.2.3 Workflow"},
                {topic_2_4, "2.4 View Points and Flight Animations"},
                {topic_2_4_1, "2.4.1 View Points"},
                {topic_2_4_1_1, "2.4.1.1 Add View Points"},
                {topic_2_4_1_2, "2.4.1.2 Fly to View Points"},
                {topic_2_4_2, "2.4.2 Flight Lines"},
                {topic_2_4_2_1, "2.4.2.1 Add Flight Lines"},
                {topic_2_4_2_2, "2.4.2.2 Convert View Points to Flight Line"},
                {topic_2_4_2_3, "2.4.2.3 Start Flights"},
                {topic_2_5, "2.5 3D Data Analysis"},
                {topic_2_5_1, "2.5.1 Shading and Shadows"},
                {topic_2_5_1_1, "2.5.1.1 Shading"},
                {topic_2_5_1_2, "2.5.1.2 Shadows"},
                {topic_2_5_2, "2.5.2 Visibility Analysis"},
                {topic_2_5_2_1, "2.5.2.1 3D Viewshed"},
                {topic_2_5_2_1_1, "2.5.2.1.1 Add Viewshed Points" },
                {topic_2_5_2_2, "2.5.2.2 Sight Lines"},
                {topic_2_5_2_2_1, "2.5.2.2.1 Add Sight Lines"},
                {"3", "3 3D Viewer Menu Tools"},
                {topic_3_1, "3.1 Menu Window"},
                {topic_3_1_1, "3.1.1 Link 3D Viewer"},
                {topic_3_1_2, "3.1.2 Show Multi Cursor" },
                {topic_3_2, "3.2 Menu Tools"},
                {topic_3_2_1, "3.2.1 Create 3D Model"},
                {topic_3_2_2, "3.2.2 Create 3D PDF"},
                {"4", "4 3D Viewer Toolbars"},
                {topic_4_1, "4.1 3D Viewer Toolbar"},
                {topic_4_1_1, "4.1.1 Separate/Embed TOC"},
                {topic_4_1_2, "4.1.2 Show/Hide TOC"},
                {topic_4_1_3, "4.1.3 Activate TOC"},
                {topic_4_1_4, "4.1.4 Enable/Disable DEM Shading" },
                {topic_4_1_5, "4.1.5 Enable/Disable Shadows" },
                {topic_4_1_6, "4.1.6 Enable/Disable Viewshed"},
                {topic_4_1_7, "4.1.7 Enable/Disable Anaglyph Rendering" },
                {topic_4_1_8, "4.1.8 Enable/Disable Direct X Stereo" },
                {topic_4_1_9, "4.1.9 Enable/Disable Oculus Rift" },
                {topic_4_1_10, "4.1.10 Enable/Disable SteamVR"},
                {topic_4_1_11, "4.1.11 Enable/Disable OpenXR"},
                {topic_4_1_12, "4.1.12 Save Current View Point"},
                {topic_4_1_13, "4.1.13 Record Flight"},
                {topic_4_1_14, "4.1.14 Start/Pause Animation"},
                {topic_4_1_15, "4.1.15 Jump Forward/Backward"},
                {topic_4_1_16, "4.1.16 Stop Animation"},
                {topic_4_1_17, "4.1.17 Create Video"},
                {topic_4_1_18, "4.1.18 Create Screenshot"},
                {topic_4_1_19, "4.1.19 Show Controls"},
                {topic_4_1_20, "4.1.20 Edit Input Configuration"},
                {topic_4_1_21, "4.1.21 Edit Configuration" },
                {topic_4_1_22, "4.1.22 Toggle First Person Mode" },
                {topic_4_1_23, "4.1.23 Multi User" },
                {topic_4_1_24, "4.1.24 Show Help" },
                {topic_4_2, "4.2 Graphics Toolbar"},
                {topic_4_2_1, "4.2.1 Add 3D Point"},
                {topic_4_2_2, "4.2.2 Add 3D Text Label"},
                {topic_4_2_3, "4.2.3 Add 3D Model"},
                {topic_4_2_4, "4.2.4 Add View Point"},
                {topic_4_2_5, "4.2.5 Add Flight Line"},
                {topic_4_2_6, "4.2.6 Convert View Points to Flight Line"},
                {topic_4_2_7, "4.2.7 Add Viewshed Point"},
                {topic_4_2_8, "4.2.8 Add Sight Line"},
                {topic_4_2_9, "4.2.9 Add Multimedia"},
                {topic_4_2_10, "4.2.10 Symbology"},
                {"5", "5 3D Data and Properties"},
                {topic_5_1, "5.1 Map/Scene"},
                {topic_5_1_1, "5.1.1 Map Context Menu"},
                {topic_5_1_2, "5.1.2 Map Properties (Basic 3D Scene Settings)"},
                {topic_5_1_2_1, "5.1.2.1 Project"},
                {topic_5_1_2_2, "5.1.2.2 Lighting Direction"},
                {topic_5_1_2_3, "5.1.2.3 Lighting"},
                {topic_5_1_2_4, "5.1.2.4 3D Lighting"},
                {topic_5_1_2_5, "5.1.2.5 3D Viewer"},
                {topic_5_1_2_6, "5.1.2.6 3D Labeling"},
                {topic_5_1_2_7, "5.1.2.7 Viewshed"},
                {topic_5_1_2_8, "5.1.2.8 Stereoscopic View"},
                {topic_5_1_2_8_1, "5.1.2.8.1 Technique Anaglyph, Side-by-Side, or DirectX Stereo" },
                {topic_5_1_2_8_2, "5.1.2.8.2 Technique Oculus Rift, SteamVR, or OpenXR" },
                {topic_5_1_2_9, "5.1.2.9 HUD / Visual Hints" },
                {topic_5_1_2_10, "5.1.2.10 Horizontal Plane" },
                {topic_5_1_2_11, "5.1.2.11 Streaming" },
                {topic_5_1_2_12, "5.1.2.12 On Screen Info" },
                {topic_5_2, "5.2 Raster Layers (DEMs and 3D Surfaces)"},
                {topic_5_2_1, "5.2.1 DEM/3D Surface Context Menu"},
                {topic_5_2_1_1, "5.2.1.1 Export Common DEM Properties" },
                {topic_5_2_1_2, "5.2.1.2 Import Common DEM Properties" },
                {topic_5_2_2, "5.2.2 DEM/3D Surface Properties"},
                {topic_5_2_2_1, "5.2.2.1 DEM"},
                {topic_5_2_2_2, "5.2.2.2 Common DEM Texture"},
                {topic_5_2_2_2_1, "5.2.2.2.1 (Auto) Texture Resolution"},
                {topic_5_2_2_2_2, "5.2.2.2.2 Symbol Scale"},
                {topic_5_2_2_2_3, "5.2.2.2.3 Texture Map Scale"},
                {topic_5_2_2_2_4, "5.2.2.2.4 Draw Selections"},
                {topic_5_2_2_2_5, "5.2.2.2.5 Combine Texture"},
                {topic_5_2_2_2_6, "5.2.2.2.6 Only Show one RPC Texture" },
                {topic_5_2_2_2_7, "5.2.2.2.7 Top Texture Threshold" },
                {topic_5_2_2_3, "5.2.2.3 Common DEM Settings"},
                {topic_5_2_2_3_1, "5.2.2.3.1 Shading"},
                {topic_5_2_2_3_2, "5.2.2.3.2 Contrast"},
                {topic_5_2_2_3_3, "5.2.2.3.3 Roughness"},
                {topic_5_2_2_3_4, "5.2.2.3.4 Metallic" },
                {topic_5_2_2_3_5, "5.2.2.3.5 Shadows/View Obstruction"},
                {topic_5_2_2_3_6, "5.2.2.3.6 Color Mode"},
                {topic_5_2_2_3_7, "5.2.2.3.7 Isoline Mode"},
                {topic_5_2_2_3_8, "5.2.2.3.8 Transparency"},
                {topic_5_2_2_3_9, "5.2.2.3.9 Level of Detail"},
                {topic_5_2_2_3_10, "5.2.2.3.10 Simplify Mesh"},
                {topic_5_2_2_3_11, "5.2.2.3.11 Culling Mode" },
                {topic_5_2_2_3_12, "5.2.2.3.12 Show Rendering Info" },
                {topic_5_2_2_4, "5.2.2.4 3D Surface Settings"},
                {topic_5_3, "5.3 Raster Layer (Textures)"},
                {topic_5_3_1, "5.3.1 Raster Layer (Texture) Context Menu"},
                {topic_5_3_2, "5.3.2 Raster Layer (Texture) Properties"},
                {topic_5_4, "5.4 Raster Layer (RPC Textures / RPC-based Side Views)"},
                {topic_5_4_1, "5.4.1 RPC Texture Context Menu"},
                {topic_5_4_1_1, "5.4.1.1 Align View by Shooting Angle" },
                {topic_5_4_2, "5.4.2 RPC Texture Properties"},
                {topic_5_4_2_1, "5.4.2.1 RPC"},
                {topic_5_4_2_1_1, "5.4.2.1.1 Use RPC / DEM"},
                {topic_5_4_2_1_2, "5.4.2.1.2 DEM is geoidal"},
                {topic_5_4_2_1_3, "5.4.2.1.3 Is Top RPC"},
                {topic_5_4_2_1_4, "5.4.2.1.4 RPC Texture Priority"},
                {topic_5_4_2_1_5, "5.4.2.1.5 Line Shift / Sample Shift"},
                {topic_5_5, "5.5 Vector Layers"},
                {topic_5_5_1, "5.5.1 Vector Layer Context Menu"},
                {topic_5_5_2, "5.5.2 Vector Layer Properties"},
                {topic_5_5_2_1, "5.5.2.1 3D Height Mode"},
                {topic_5_5_2_1_1, "5.5.2.1.1 Base Height Mode"},
                {topic_5_5_2_1_2, "5.5.2.1.2 Extrusion Height Mode"},
                {topic_5_5_2_1_3, "5.5.2.1.3 Extrusion Width Mode"},
                {topic_5_5_2_2, "5.5.2.2 3D Symbology"},
                {topic_5_5_2_2_1, "5.5.2.2.1 3D Point Symbol"},
                {topic_5_5_2_2_2, "5.5.2.2.2 3D Line Symbol"},
                {topic_5_5_2_2_3, "5.5.2.2.3 3D Top Material"},
                {topic_5_5_2_2_4, "5.5.2.2.4 3D Side Material" },
                {topic_5_5_2_2_5, "5.5.2.2.5 Additional Scaling"},
                {topic_5_5_2_2_6, "5.5.2.2.6 Additional Rotation"},
                {topic_5_5_2_2_7, "5.5.2.2.7 Draw Lines"},
                {topic_5_5_2_2_8, "5.5.2.2.8 Draw Points"},
                {topic_5_5_2_3, "5.5.2.3 3D Labeling"},
                {topic_5_5_2_3_1, "5.5.2.3.1 Show 3D Label"},
                {topic_5_5_2_3_2, "5.5.2.3.2 Label Priority Expression"},
                {topic_5_5_2_4, "5.5.2.4 Shadows/View Obstruction"},
                {topic_5_5_2_4_1, "5.5.2.4.1 Shadows/View Obstruction" },
                {topic_5_6, "5.6 Point Clouds"},
                {topic_5_6_1, "5.6.1 Point Cloud Context Menu"},
                {topic_5_6_2, "5.6.2 Point Cloud Properties"},
                {topic_5_6_2_1, "5.6.2.1 3D Symbology"},
                {topic_5_6_2_1_1, "5.6.2.1.1 Level of Detail" },
                {topic_5_6_2_1_2, "5.6.2.1.2 Point Type"},
                {topic_5_6_2_1_3, "5.6.2.1.3 Eye Dome Lighting"},
                {topic_5_6_2_1_4, "5.6.2.1.4 Shading"},
                {topic_5_6_2_1_5, "5.6.2.1.5 Shadows/View Obstruction" },
                {topic_5_6_2_1_6, "5.6.2.1.6 Symbol Size Unit"},
                {topic_5_6_2_1_7, "5.6.2.1.7 Symbol Size"},
                {topic_5_6_2_1_8, "5.6.2.1.8 LOD Size Scaling"},
                {topic_5_6_2_1_9, "5.6.2.1.9 Color Mode"},
                {topic_5_6_2_1_10, "5.6.2.1.10 Show Rendering Info" },
                {topic_5_7, "5.7 3D Points"},
                {topic_5_7_1, "5.7.1 3D Point Context Menu"},
                {topic_5_7_2, "5.7.2 3D Point Properties"},
                {topic_5_7_2_1, "5.7.2.1 3D Symbology"},
                {topic_5_7_2_2, "5.7.2.2 Viewshed" },
                {topic_5_8, "5.8 3D Text Labels"},
                {topic_5_8_1, "5.8.1 3D Text Label Context Menu"},
                {topic_5_8_2, "5.8.2 3D Text Label Properties"},
                {topic_5_9, "5.9 3D Models"},
                {topic_5_9_1, "5.9.1 3D Model Context Menu"},
                {topic_5_9_2, "5.9.2 3D Model Properties"},
                {topic_5_9_2_1, "5.9.2.1 Model"},
                {topic_5_9_2_2, "5.9.2.2 Symbology" },
                {topic_5_9_2_3, "5.9.2.3 3D Symbology"},
                {topic_5_10, "5.10 View Points"},
                {topic_5_10_1, "5.10.1 View Point Context Menu"},
                {topic_5_10_1_1, "5.10.1.1 View from Point"},
                {topic_5_10_2, "5.10.2 View Points Properties"},
                {topic_5_10_2_1, "5.10.2.1 3D Symbology"},
                {topic_5_10_2_2, "5.10.2.2 View Angles"},
                {topic_5_11, "5.11 Flight Lines"},
                {topic_5_11_1, "5.11.1 Flight Line Context Menu"},
                {topic_5_11_1_1, "5.11.1.1 Start Flight"},
                {topic_5_11_1_2, "5.11.1.2 Set View to Start Point"},
                {topic_5_11_1_3, "5.11.1.3 List Flight Points"},
                {topic_5_11_1_3_1, "5.11.1.3.1 Attribute Table"},
                {topic_5_11_1_3_2, "5.11.1.3.2 Options"},
                {topic_5_11_2, "5.11.2 Flight Line Properties"},
                {topic_5_11_2_1, "5.11.2.1 3D Symbology"},
                {topic_5_11_2_2, "5.11.2.2 Flight Line"},
                {topic_5_12, "5.12 Viewshed Point"},
                {topic_5_12_1, "5.12.1 Viewshed Point Context Menu" },
                {topic_5_12_1_1, "5.12.1.1 View from Point" },
                {topic_5_12_2, "5.12.2 Viewshed Point Properties" },
                {topic_5_13, "5.13 Sight Lines"},
                {topic_5_13_1, "5.13.1 Sight Line Context Menu"},
                {topic_5_13_1_1, "5.13.1.1 Reload Data" },
                {topic_5_13_2, "5.13.2 Sight Line Properties"},
                {topic_5_13_2_1, "5.13.2.1 Geometry"},
                {topic_5_13_2_2, "5.13.2.2 3D Symbology"},
                {topic_5_14, "5.14 Multimedia"},
                {topic_5_14_1, "5.14.1 Multimedia Context Menu"},
                {topic_5_14_1_1, "5.14.1.1 Open Multimedia"},
                {topic_5_14_2, "5.14.2 Multimedia Properties"},
                {topic_5_14_2_1, "5.14.2.1 Multimedia"},
                {"6", "6 3D Symbology"},
                {topic_6_1, "6.1 3D Point Symbols"},
                {topic_6_1_1, "6.1.1 3D Point Symbol \"Simple\""},
                {topic_6_1_2, "6.1.2 3D Point Symbol \"Model\"" },
                {topic_6_2, "6.2 3D Line Symbols"},
                {topic_6_3, "6.3 3D Material"},
                {topic_6_3_1, "6.3.1 Material Style \"Simple Color\""},
                {topic_6_3_2, "6.3.2 Material Style \"Simple Texture\""},
                {topic_6_3_3, "6.3.3 Material Style \"Complex Material\""},
                {topic_6_4, "6.4 3D Labeling"},
                {"7", "7 3D Viewer Controls"},
                {topic_7_1, "7.1 Mouse Controls: Zoom/Move Mode"},
                {topic_7_2, "7.2 Mouse Controls: First Person Mode"},
                {topic_7_3, "7.3 Keyboard Controls"},
                {topic_7_4, "7.4 X-Input Controller"},
                {topic_7_5, "7.5 Gesture Controls: Zoom/Move Mode"},
                {topic_7_6, "7.6 Gesture Controls: First Person Mode"},
                {topic_7_7, "7.7 Controls with Virtual Reality Controllers"},
                {"8", "8 Virtual Reality Mode"},
                {topic_8_1, "8.1 Virtual Reality Requirements"},
                {topic_8_2, "8.2 Actions with Virtual Reality Controllers"},
                {topic_8_3, "8.3 Actions in the Virtual Reality Menu"},
                {topic_8_3_1, "8.3.1 Orientation"},
                {topic_8_3_2, "8.3.2 Overview Map" },
                {topic_8_3_3, "8.3.3 3D TOC and 3D Viewer Toolbar"},
                {topic_8_3_4, "8.3.4 Add 3D Point"},
                {topic_8_3_5, "8.3.5 Multi User Participant List"},
                {"9", "9 Multi User Mode"},
                {topic_9_1, "9.1 Multi User Requirements"},
                {topic_9_2, "9.2 Multi User Actions"},
                {topic_9_2_1, "9.2.1 Connect to a Multi User Server"},
                {topic_9_2_2, "9.2.2 Create Multi User Server"},
                {topic_9_2_3, "9.2.3 Multi User Participant List"},
                {topic_9_2_4, "9.2.4 Multi User Settings"},
                {topic_9_2_5, "9.2.5 Other Multi User Actions"},
                {topic_10, "10 Index"},
            };
            // Passes the English table and path to the shared routine. Whatever it returns,
            // normally the linker's count, becomes this method's result.
            return linkTopics(helpProvider, helpChapters, helpFile);
        }

        /// <summary>
        /// Maps all help topics (= headlines) in the German help file to the corresponding help pages and links the topics. Expects the help file in the Help subfolder of the program folder.
        /// </summary>
        public static int CreateHelpDE(HelpTopicProvider helpProvider)
        {
            // Built the same way as the English path but with the German manual's file name. The
            // escaped backslashes give the same separators as the verbatim string in CreateHelpEN,
            // and the parentheses have no effect.
            string helpFile = MiscHelpers.ProgramFolder + ("\\Help\\CyraVel_Handbuch_Ext_3D_3.2.pdf");
            // Same failure handling as the English method: a missing file logs a warning, returns
            // -1 and links nothing for this language.
            if (!File.Exists(helpFile))
            {
                QUARONEX.LibGo.Helpers.GlobalLog.LogWarning("Could not find " + helpFile);
                return -1;
            }
            // Uses the same keys as the English table, with German headlines as values. Because
            // linkTopics does not know the language, keeping both key sets identical makes every
            // id it uses resolve in either table; an id added to one dictionary has to be added to
            // the other.
            var helpChapters = new Dictionary<string, string>
            {
                {topic_FirstPage, "page_1"},
                {"1", "1 Über CyraVel® und die Erweiterung 3D Viewer"},
                {topic_1_1, "1.1 System- und Hardwareanforderungen"},
                {"2", "2 Der 3D Viewer"},
                {topic_2_1, "2.1 3D Viewer starten" },
                {topic_2_2, "2.2 Benutzeroberfläche 3D Viewer / 3D Fenster"},
                {topic_2_3, "2.3 Darstellbare Daten / 3D TOC"},
                {topic_2_3_1, "2.3.1 Digitale Höhenmodelle (DEMs und 3D Oberflächen)"},
                {topic_2_3_1_1, "2.3.1.1 DEMs und 3D Oberflächen"},
                {topic_2_3_1_2, "2.3.1.2 Digitale Höhenmodelle hinzufügen"},
                {topic_2_3_2, "2.3.2 3D Daten"},
                {topic_2_3_2_1, "2.3.2.1 Vektorlayer"},
                {topic_2_3_2_1_1, "2.3.2.1.1 Vektorlayer hinzufügen"},
                {topic_2_3_2_1_2, "2.3.2.1.2 Neue Features erfassen / Vektorlayer editieren"},
                {topic_2_3_2_1_3, "2.3.2.1.3 Vektorlayer auf DEM legen"},
                {topic_2_3_2_2, "2.3.2.2 Punktwolken"},
                {topic_2_3_2_2_1, "2.3.2.2.1 Punktwolken hinzufügen"},
                {topic_2_3_2_3, "2.3.2.3 3D Punkte"},
                {topic_2_3_2_3_1, "2.3.2.3.1 3D Punkt hinzufügen"},
                {topic_2_3_2_4, "2.3.2.4 3D Beschriftungen"},
                {topic_2_3_2_4_1, "2.3.2.4.1 3D Beschriftungen hinzufügen"},
                {topic_2_3_2_5, "2.3.2.5 3D Modelle"},
                {topic_2_3_2_5_1, "2.3.2.5.1 3D Modelle hinzufügen"},
                {topic_2_3_2_5_2, "2.3.2.5.2 3D Modelle erstellen" },
                {topic_2_3_2_6, "2.3.2.6 Sonstige 3D-fähige Grafiken"},
                {topic_2_3_3, "2.3.3 Texturen"},
                {topic_2_3_3_1, "2.3.3.1 Einfache Layer-Texturen"},
                {topic_2_3_3_2, "2.3.3.2 RPC-Texturen / RPC-basierte Seitenansichten"},
                {topic_2_3_3_2_1, "2.3.3.2.1 Voraussetzungen"},
                {topic_2_3_3_2_2, "2.3.3.2.2 Methode"},
                {topic_2_3_3_2_3, "2.3.3.2.3 Vorgehensweise"},
                {topic_2_4, "2.4 Ansichtspunkte und Fluganimationen"},
                {topic_2_4_1, "2.4.1 Ansichtspunkte"},
                {topic_2_4_1_1, "2.4.1.1 Ansichtspunkt hinzufügen"},
                {topic_2_4_1_2, "2.4.1.2 Ansichtspunkt anfliegen"},
                {topic_2_4_2, "2.4.2 Flugbahnen"},
                {topic_2_4_2_1, "2.4.2.1 Flugbahn hinzufügen"},
                {topic_2_4_2_2, "2.4.2.2 Ansichtspunkte in Flugbahn umwandeln"},
                {topic_2_4_2_3, "2.4.2.3 Flug abspielen"},
                {topic_2_5, "2.5 3D Datenanalyse"},
                {topic_2_5_1, "2.5.1 Beleuchtung und Schatten"},
                {topic_2_5_1_1, "2.5.1.1 Schummerung"},
                {topic_2_5_1_2, "2.5.1.2 Schatten"},
                {topic_2_5_2, "2.5.2 Sichtbarkeitsanalyse"},
                {topic_2_5_2_1, "2.5.2.1 3D Sichtbarkeitsanalyse"},
                {topic_2_5_2_1_1, "2.5.2.1.1 Sichtbarkeitsanalysepunkte hinzufügen"},
                {topic_2_5_2_2, "2.5.2.2 Sichtachsen"},
                {topic_2_5_2_2_1, "2.5.2.2.1 Sichtachse hinzufügen"},
                {"3", "3 3D Viewer Menüfunktionen"},
                {topic_3_1, "3.1 Menü Fenster"},
                {topic_3_1_1, "3.1.1 3D Viewer verknüpfen"},
                {topic_3_1_2, "3.1.2 Multi-Cursor anzeigen"},
                {topic_3_2, "3.2 Menü Werkzeuge"},
                {topic_3_2_1, "3.2.1 3D Modell erzeugen"},
                {topic_3_2_2, "3.2.2 3D PDF erzeugen"},
                {"4", "4 3D Viewer Werkzeugleisten"},
                {topic_4_1, "4.1 Werkzeugleiste 3D Fenster"},
                {topic_4_1_1, "4.1.1 TOC trennen/einbetten"},
                {topic_4_1_2, "4.1.2 TOC einblenden/ausblenden"},
                {topic_4_1_3, "4.1.3 TOC aktivieren"},
                {topic_4_1_4, "4.1.4 DEM Schummerung aktivieren/deaktivieren"},
                {topic_4_1_5, "4.1.5 Schatten aktivieren/deaktivieren"},
                {topic_4_1_6, "4.1.6 Sichtbarkeitsanalyse aktivieren/deaktivieren"},
                {topic_4_1_7, "4.1.7 Anaglyphendarstellung aktivieren/deaktivieren"},
                {topic_4_1_8, "4.1.8 DirectX Stereo aktivieren/deaktivieren"},
                {topic_4_1_9, "4.1.9 Oculus Rift aktivieren/deaktivieren"},
                {topic_4_1_10, "4.1.10 SteamVR aktivieren/deaktivieren"},
                {topic_4_1_11, "4.1.11 OpenXR aktivieren/deaktivieren"},
                {topic_4_1_12, "4.1.12 Aktuellen Ansichtspunkt speichern"},
                {topic_4_1_13, "4.1.13 Flug aufzeichnen"},
                {topic_4_1_14, "4.1.14 Animation starten/pausieren"},
                {topic_4_1_15, "4.1.15 Vorspringen/Zurückspringen"},
                {topic_4_1_16, "4.1.16 Animation beenden"},
                {topic_4_1_17, "4.1.17 Video erzeugen"},
                {topic_4_1_18, "4.1.18 Screenshot erzeugen"},
                {topic_4_1_19, "4.1.19 Steuerung anzeigen"},
                {topic_4_1_20, "4.1.20 Konfiguration der Steuerung anpassen"},
                {topic_4_1_21, "4.1.21 Konfiguration anpassen"},
                {topic_4_1_22, "4.1.22 First-Person-Modus an-/ausschalten" },
                {topic_4_1_23, "4.1.23 Multi-User" },
                {topic_4_1_24, "4.1.24 Hilfe anzeigen" },
                {topic_4_2, "4.2 Werkzeugleiste Grafiken"},
                {topic_4_2_1, "4.2.1 3D Punkt hinzufügen"},
                {topic_4_2_2, "4.2.2 3D Beschriftung hinzufügen"},
                {topic_4_2_3, "4.2.3 3D Modell hinzufügen"},
                {topic_4_2_4, "4.2.4 Ansichtspunkt hinzufügen"},
                {topic_4_2_5, "4.2.5 Flugbahn hinzufügen"},
                {topic_4_2_6, "4.2.6 Ansichtspunkte in Flugbahn umwandeln"},
                {topic_4_2_7, "4.2.7 Sichtbarkeitsanalysepunkt hinzufügen"},
                {topic_4_2_8, "4.2.8 Sichtachse hinzufügen"},
                {topic_4_2_9, "4.2.9 Multimedia hinzufügen"},
                {topic_4_2_10, "4.2.10 Symbologie"},
                {"5", "5 3D Layer und deren Eigenschaften"},
                {topic_5_1, "5.1 Karte/Szene"},
                {topic_5_1_1, "5.1.1 Karte Kontextmenü"},
                {topic_5_1_2, "5.1.2 Karte Eigenschaften (Grundeinstellungen 3D Szene)"},
                {topic_5_1_2_1, "5.1.2.1 Projekt"},
                {topic_5_1_2_2, "5.1.2.2 Beleuchtungsrichtung"},
                {topic_5_1_2_3, "5.1.2.3 Beleuchtung"},
                {topic_5_1_2_4, "5.1.2.4 3D Beleuchtung"},
                {topic_5_1_2_5, "5.1.2.5 3D Viewer"},
                {topic_5_1_2_6, "5.1.2.6 3D Beschriftung"},
                {topic_5_1_2_7, "5.1.2.7 Sichtbarkeitsanalyse"},
                {topic_5_1_2_8, "5.1.2.8 Stereoskopische Ansicht"},
                {topic_5_1_2_8_1, "5.1.2.8.1 Technik Anaglyph, Side-by-Side oder DirectX Stereo" },
                {topic_5_1_2_8_2, "5.1.2.8.2 Technik Oculus Rift, SteamVR oder OpenXR" },
                {topic_5_1_2_9, "5.1.2.9 HUD / Sichthilfen" },
                {topic_5_1_2_10, "5.1.2.10 Horizontale Ebene" },
                {topic_5_1_2_11, "5.1.2.11 Streaming" },
                {topic_5_1_2_12, "5.1.2.12 Bildschirmausgabe" },
                {topic_5_2, "5.2 Rasterlayer (DEMs und 3D Oberflächen)"},
                {topic_5_2_1, "5.2.1 DEM/3D Oberfläche Kontextmenü"},
                {topic_5_2_1_1, "5.2.1.1 Gemeinsame DEM-Eigenschaften exportieren" },
                {topic_5_2_1_2, "5.2.1.2 Gemeinsame DEM-Eigenschaften importieren" },
                {topic_5_2_2, "5.2.2 DEM/3D Oberfläche Eigenschaften"},
                {topic_5_2_2_1, "5.2.2.1 DEM"},
                {topic_5_2_2_2, "5.2.2.2 Gemeinsame DEM Textur"},
                {topic_5_2_2_2_1, "5.2.2.2.1 (Auto) Texturauflösung"},
                {topic_5_2_2_2_2, "5.2.2.2.2 Symbolskalierung"},
                {topic_5_2_2_2_3, "5.2.2.2.3 Texturmaßstab"},
                {topic_5_2_2_2_4, "5.2.2.2.4 Zeichne Kartenauswahl"},
                {topic_5_2_2_2_5, "5.2.2.2.5 Texturkombination"},
                {topic_5_2_2_2_6, "5.2.2.2.6 Nur eine RPC-Textur anzeigen" },
                {topic_5_2_2_2_7, "5.2.2.2.7 Top-Textur-Grenzwert" },
                {topic_5_2_2_3, "5.2.2.3 Gemeinsame DEM Einstellungen"},
                {topic_5_2_2_3_1, "5.2.2.3.1 Schummerung"},
                {topic_5_2_2_3_2, "5.2.2.3.2 Kontrast"},
                {topic_5_2_2_3_3, "5.2.2.3.3 Rauigkeit"},
                {topic_5_2_2_3_4, "5.2.2.3.4 Metallisch" },
                {topic_5_2_2_3_5, "5.2.2.3.5 Schatten/Sichthindernis"},
                {topic_5_2_2_3_6, "5.2.2.3.6 Farbmodus"},
                {topic_5_2_2_3_7, "5.2.2.3.7 Isolinien-Modus"},
                {topic_5_2_2_3_8, "5.2.2.3.8 Transparenz"},
                {topic_5_2_2_3_9, "5.2.2.3.9 Detaillierungsgrad"},
                {topic_5_2_2_3_10, "5.2.2.3.10 Mesh-Vereinfachung"},
                {topic_5_2_2_3_11, "5.2.2.3.11 Culling-Modus"},
                {topic_5_2_2_3_12, "5.2.2.3.12 Zeige Rendering Info" },
                {topic_5_2_2_4, "5.2.2.4 3D Oberflächeneinstellungen"},
                {topic_5_3, "5.3 Rasterlayer (Texturen)"},
                {topic_5_3_1, "5.3.1 Rasterlayer (Textur) Kontextmenü"},
                {topic_5_3_2, "5.3.2 Rasterlayer (Textur) Eigenschaften"},
                {topic_5_4, "5.4 Rasterlayer (RPC-Texturen/RPC-basierte Seitenansichten)"},
                {topic_5_4_1, "5.4.1 RPC-Textur Kontextmenü"},
                {topic_5_4_1_1, "5.4.1.1 Ansicht nach Aufnahmewinkel ausrichten" },
                {topic_5_4_2, "5.4.2 RPC-Textur Eigenschaften"},
                {topic_5_4_2_1, "5.4.2.1 RPC"},
                {topic_5_4_2_1_1, "5.4.2.1.1 Benutze RPC / DEM"},
                {topic_5_4_2_1_2, "5.4.2.1.2 DEM ist geoidal"},
                {topic_5_4_2_1_3, "5.4.2.1.3 Ist Top-RPC"},
                {topic_5_4_2_1_4, "5.4.2.1.4 RPC-Textur Priorität"},
                {topic_5_4_2_1_5, "5.4.2.1.5 Zeilenversatz / Spaltenversatz"},
                {topic_5_5, "5.5 Vektorlayer"},
                {topic_5_5_1, "5.5.1 Vektorlayer Kontextmenü"},
                {topic_5_5_2, "5.5.2 Vektorlayer Eigenschaften"},
                {topic_5_5_2_1, "5.5.2.1 3D Höhenmodus"},
                {topic_5_5_2_1_1, "5.5.2.1.1 Basishöhen-Modus"},
                {topic_5_5_2_1_2, "5.5.2.1.2 Extrusionshöhen-Modus"},
                {topic_5_5_2_1_3, "5.5.2.1.3 Extrusionsbreiten-Modus"},
                {topic_5_5_2_2, "5.5.2.2 3D Symbologie"},
                {topic_5_5_2_2_1, "5.5.2.2.1 3D Punktsymbol"},
                {topic_5_5_2_2_2, "5.5.2.2.2 3D Liniensymbol"},
                {topic_5_5_2_2_3, "5.5.2.2.3 3D Top-Material"},
                {topic_5_5_2_2_4, "5.5.2.2.4 3D Seiten-Material"},
                {topic_5_5_2_2_5, "5.5.2.2.5 Zusätzliche Skalierung"},
                {topic_5_5_2_2_6, "5.5.2.2.6 Zusätzliche Rotation"},
                {topic_5_5_2_2_7, "5.5.2.2.7 Zeichne Linien"},
                {topic_5_5_2_2_8, "5.5.2.2.8 Zeichne Punkte"},
                {topic_5_5_2_3, "5.5.2.3 3D Beschriftung"},
                {topic_5_5_2_3_1, "5.5.2.3.1 3D Beschriftung anzeigen"},
                {topic_5_5_2_3_2, "5.5.2.3.2 Beschriftungspriorität-Ausdruck"},
                {topic_5_5_2_4, "5.5.2.4 Schatten/Sichthindernis"},
                {topic_5_5_2_4_1, "5.5.2.4.1 Schatten/Sichthindernis" },
                {topic_5_6, "5.6 Punktwolken"},
                {topic_5_6_1, "5.6.1 Punktwolke Kontextmenü"},
                {topic_5_6_2, "5.6.2 Punktwolke Eigenschaften"},
                {topic_5_6_2_1, "5.6.2.1 3D Symbologie"},
                {topic_5_6_2_1_1, "5.6.2.1.1 Detaillierungsgrad"},
                {topic_5_6_2_1_2, "5.6.2.1.2 Punktsymbol"},
                {topic_5_6_2_1_3, "5.6.2.1.3 Eye Dome Lighting"},
                {topic_5_6_2_1_4, "5.6.2.1.4 Schummerung"},
                {topic_5_6_2_1_5, "5.6.2.1.5 Schatten/Sichthindernis"},
                {topic_5_6_2_1_6, "5.6.2.1.6 Symbolgrößeneinheit"},
                {topic_5_6_2_1_7, "5.6.2.1.7 Symbolgröße"},
                {topic_5_6_2_1_8, "5.6.2.1.8 LOD-Größenskalierung"},
                {topic_5_6_2_1_9, "5.6.2.1.9 Farbmodus"},
                {topic_5_6_2_1_10, "5.6.2.1.10 Zeige Rendering Info" },
                {topic_5_7, "5.7 3D Punkte"},
                {topic_5_7_1, "5.7.1 3D Punkt Kontextmenü"},
                {topic_5_7_2, "5.7.2 3D Punkt Eigenschaften"},
                {topic_5_7_2_1, "5.7.2.1 3D Symbologie"},
                {topic_5_7_2_2, "5.7.2.2 Sichtbarkeitsanalyse" },
                {topic_5_8, "5.8 3D Beschriftungen"},
                {topic_5_8_1, "5.8.1 3D Beschriftung Kontextmenü"},
                {topic_5_8_2, "5.8.2 3D Beschriftung Eigenschaften"},
                {topic_5_9, "5.9 3D Modelle"},
                {topic_5_9_1, "5.9.1 3D Modell Kontextmenü"},
                {topic_5_9_2, "5.9.2 3D Modell Eigenschaften"},
                {topic_5_9_2_1, "5.9.2.1 Modell"},
                {topic_5_9_2_2, "5.9.2.2 Symbologie" },
                {topic_5_9_2_3, "5.9.2.3 3D Symbologie"},
                {topic_5_10, "5.10 Ansichtspunkte"},
                {topic_5_10_1, "5.10.1 Ansichtspunkt Kontextmenü"},
                {topic_5_10_1_1, "5.10.1.1 Vom Punkt aus schauen"},
                {topic_5_10_2, "5.10.2 Ansichtspunkt Eigenschaften"},
                {topic_5_10_2_1, "5.10.2.1 3D Symbologie"},
                {topic_5_10_2_2, "5.10.2.2 Blickwinkel"},
                {topic_5_11, "5.11 Flugbahnen"},
                {topic_5_11_1, "5.11.1 Flugbahn Kontextmenü"},
                {topic_5_11_1_1, "5.11.1.1 Flug starten"},
                {topic_5_11_1_2, "5.11.1.2 Ansicht auf Startpunkt setzen"},
                {topic_5_11_1_3, "5.11.1.3 Flugpunkte auflisten"},
                {topic_5_11_1_3_1, "5.11.1.3.1 Attributtabelle"},
                {topic_5_11_1_3_2, "5.11.1.3.2 Optionen"},
                {topic_5_11_2, "5.11.2 Flugbahn Eigenschaften"},
                {topic_5_11_2_1, "5.11.2.1 3D Symbologie"},
                {topic_5_11_2_2, "5.11.2.2 Flugbahn"},
                {topic_5_12, "5.12 Sichtbarkeitsanalysepunkte"},
                {topic_5_12_1, "5.12.1 Sichtbarkeitsanalysepunkt Kontextmenü" },
                {topic_5_12_1_1, "5.12.1.1 Von Punkt aus schauen" },
                {topic_5_12_2, "5.12.2 Sichtbarkeitsanalysepunkt Eigenschaften" },
                {topic_5_13, "5.13 Sichtachsen"},
                {topic_5_13_1, "5.13.1 Sichtachse Kontextmenü"},
                {topic_5_13_1_1, "5.13.1.1 Daten neu laden" },
                {topic_5_13_2, "5.13.2 Sichtachse Eigenschaften"},
                {topic_5_13_2_1, "5.13.2.1 Geometrie"},
                {topic_5_13_2_2, "5.13.2.2 3D Symbologie"},
                {topic_5_14, "5.14 Multimedia"},
                {topic_5_14_1, "5.14.1 Multimedia Kontextmenü"},
                {topic_5_14_1_1, "5.14.1.1 Multimedia öffnen"},
                {topic_5_14_2, "5.14.2 Multimedia Eigenschaften"},
                {topic_5_14_2_1, "5.14.2.1 Multimedia"},
                {"6", "6 3D Symbologie"},
                {topic_6_1, "6.1 3D Punktsymbole"},
                {topic_6_1_1, "6.1.1 3D Punktsymbol \"Einfach\""},
                {topic_6_1_2, "6.1.2 3D Punktsymbol \"Modell\"" },
                {topic_6_2, "6.2 3D Liniensymbole"},
                {topic_6_3, "6.3 3D Material"},
                {topic_6_3_1, "6.3.1 Material-Stil \"Einfache Farbe\""},
                {topic_6_3_2, "6.3.2 Material-Stil \"Einfache Textur\""},
                {topic_6_3_3, "6.3.3 Material-Stil \"Komplexes Material\""},
                {topic_6_4, "6.4 3D Beschriftung"},
                {"7", "7 3D Viewer Steuerung"},
                {topic_7_1, "7.1 Steuerung mit der Maus: Zoom/Verschiebe-Modus"},
                {topic_7_2, "7.2 Steuerung mit der Maus: First-Person-Modus"},
                {topic_7_3, "7.3 Steuerung mit der Tastatur"},
                {topic_7_4, "7.4 Steuerung mit dem X-Input Controller"},
                {topic_7_5, "7.5 Steuerung mit Gesten: Zoom/Verschiebe-Modus"},
                {topic_7_6, "7.6 Steuerung mit Gesten: First-Person-Modus"},
                {topic_7_7, "7.7 Steuerung mit Virtual Reality Controllern"},
                {"8", "8 Virtual Reality Modus"},
                {topic_8_1, "8.1 Virtual Reality Voraussetzungen"},
                {topic_8_2, "8.2 Aktionen mit Virtual Reality Controllern"},
                {topic_8_3, "8.3 Funktionen im Virtual Reality Menü"},
                {topic_8_3_1, "8.3.1 Orientierung"},
                {topic_8_3_2, "8.3.2 Übersichtskarte" },
                {topic_8_3_3, "8.3.3 3D TOC und Werkzeugleiste 3D Fenster"},
                {topic_8_3_4, "8.3.4 3D Punkt setzen"},
                {topic_8_3_5, "8.3.5 Multi-User Teilnehmerliste"},
                {"9", "9 Multi-User Modus"},
                {topic_9_1, "9.1 Multi-User Voraussetzungen"},
                {topic_9_2, "9.2 Multi-User Funktionalitäten"},
                {topic_9_2_1, "9.2.1 Mit Multi-User Server verbinden"},
                {topic_9_2_2, "9.2.2 Multi-User Server erzeugen"},
                {topic_9_2_3, "9.2.3 Multi-User Teilnehmerliste"},
                {topic_9_2_4, "9.2.4 Multi-User Einstellungen"},
                {topic_9_2_5, "9.2.5 Sonstige Multi-User Funktionalitäten"},
                {topic_10, "10 Funktionsübersicht / Index"},
            };
            // The same shared routine as in CreateHelpEN, so both languages register the same
            // twenty type-to-topic pairs and differ only in the headlines and the PDF behind them.
            return linkTopics(helpProvider, helpChapters, helpFile);
        }

        /// <summary>
        /// Builds one PdfHelpTopicsLinker for the given provider, table and PDF, pairs twenty ids
        /// with a type or type name each, and returns the linker's LinkedTopicsCount. Each id
        /// passed to SetHelpTopic comes from the same constants used to build the tables, so its
        /// spelling cannot differ between the pairing and the dictionary key.
        /// </summary>
        private static int linkTopics(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
        {
            // A new linker is created on each call. All the SetHelpTopic calls below go to this
            // instance, so they can only follow its construction.
            PdfHelpTopicsLinker linker = new PdfHelpTopicsLinker(helpProvider, helpChapters, pdfFile);
            // The start-page id is paired with Open3DViewerHelpCommand. This call and all the ones
            // after it pass null as the third argument.
            linker.SetHelpTopic(topic_FirstPage, typeof(QUARONEX.LibViewer.View3D.MapCommands.Open3DViewerHelpCommand), null);
            linker.SetHelpTopic(topic_2_2, typeof(QUARONEX.LibViewer.View3D.Forms.View3DForm), null);
            // Pairs the add-3D-points page with GraphicsCreationUserControl; this id is five
            // levels deep, not a chapter heading.
            linker.SetHelpTopic(topic_2_3_2_3_1, typeof(QUARONEX.LibViewer.View3D.Controls.GraphicsCreationUserControl), null);
            linker.SetHelpTopic(topic_2_4_2_2, typeof(QUARONEX.LibViewer.MapCommands.ViewPointsToFlightLineCommand), null);
            // These two calls give the type by its full name as a string, so the compiler does not
            // check that the type exists. Renaming either form or moving it to another namespace
            // would still build but would leave this pairing on the old name.
            linker.SetHelpTopic(topic_3_2_1, "QUARONEX.LibViewer.Extensions.ModelCreation.Forms.ModelCreationForm", null);
            linker.SetHelpTopic(topic_3_2_2, "QUARONEX.LibViewer.Extensions.ModelCreation.Forms.U3DPDFCreationForm", null);
            // These four toolbar ids, 4_1_17, 4_1_18, 4_1_20 and 4_1_21, are paired with the
            // video, screenshot, input-configuration and configuration forms, in that order.
            linker.SetHelpTopic(topic_4_1_17, typeof(QUARONEX.LibViewer.View3D.Forms.CreateVideoForm), null);
            linker.SetHelpTopic(topic_4_1_18, typeof(QUARONEX.LibViewer.View3D.Forms.CreateScreenshotForm), null);
            linker.SetHelpTopic(topic_4_1_20, typeof(QUARONEX.LibViewer.View3D.Forms.InputConfigurationForm), null);
            linker.SetHelpTopic(topic_4_1_21, typeof(QUARONEX.LibViewer.View3D.Forms.EditConfigForm), null);
            // The flight-point list page and its options child are paired with two different
            // forms, FlightPointsForm and FlightPointForm, whose names differ by one letter.
            linker.SetHelpTopic(topic_5_11_1_3, typeof(QUARONEX.LibViewer.Forms.FlightPointsForm), null);
            linker.SetHelpTopic(topic_5_11_1_3_2, typeof(QUARONEX.LibViewer.Forms.FlightPointForm), null);
            // The four chapter 6 headings are paired with controls from the LibGo drawing library
            // rather than with forms in the viewer.
            linker.SetHelpTopic(topic_6_1, typeof(QUARONEX.LibGo.Drawing.Vector.UI.PointSymbol3DControl), null);
            linker.SetHelpTopic(topic_6_2, typeof(QUARONEX.LibGo.Drawing.Vector.UI.LineSymbol3DControl), null);
            linker.SetHelpTopic(topic_6_3, typeof(QUARONEX.LibGo.Drawing.Vector.UI.Material3DControl), null);
            linker.SetHelpTopic(topic_6_4, typeof(QUARONEX.LibGo.Drawing.Vector.UI.LabelPlacement3DControl), null);
            // The last four pairings go to the multi-user forms, in the same order as the manual's
            // 9_2_1 to 9_2_4.
            linker.SetHelpTopic(topic_9_2_1, typeof(QUARONEX.LibViewer.View3D.Forms.ConnectMultiUserForm), null);
            linker.SetHelpTopic(topic_9_2_2, typeof(QUARONEX.LibViewer.View3D.Forms.StartServerForm), null);
            linker.SetHelpTopic(topic_9_2_3, typeof(QUARONEX.LibViewer.View3D.Forms.MultiUserForm), null);
            linker.SetHelpTopic(topic_9_2_4, typeof(QUARONEX.LibViewer.View3D.Forms.MultiUserSettingsForm), null);
            // The count is read after all twenty SetHelpTopic calls, so it reflects every pairing
            // made above. It is returned as the linker reports it, without any check here.
            return linker.LinkedTopicsCount;
        }
    }
}
