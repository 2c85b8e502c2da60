/*
 * Declares a static partial class whose members here are private string constants, each holding
 * the text that follows "topic_" in its own name, such as "3_1_5" for topic_3_1_5. Apart from
 * "FirstPage", every value is a chain of positive whole numbers joined by underscores, one to five
 * segments deep. Dropping the last "_n" segment gives another value declared here, so the set
 * forms a tree with the ten top-level values "1" through "10" at its roots. Nothing is computed or
 * changed at run time, so no order of calls applies; the only state is these compile-time
 * literals.
 */
namespace QUARONEX.CyraVel.Helpers
{
    public static partial class HelpTopics
    {
        /// <summary>
        /// This is the only value here that is not built from underscore-joined numbers. Any code
        /// that splits a value on '_' and parses the pieces as integers must handle this one
        /// separately.
        /// </summary>
        private const string topic_FirstPage = "FirstPage";

        /// <summary>
        /// The root of a two-child branch, "1_1" and "1_2". In an ordinal string comparison, "1" is
        /// a prefix of "10" as well as of its own children. So a bare StartsWith("1") test matches
        /// the top-level "10" too, while StartsWith("1_") matches only this branch.
        /// </summary>
        private const string topic_1 = "1";
        private const string topic_1_1 = "1_1";
        private const string topic_1_2 = "1_2";

        /// <summary>
        /// A top-level value with three direct children: "2_1", "2_2" and "2_3". Of these, only
        /// "2_1" has no entries beneath it.
        /// </summary>
        private const string topic_2 = "2";

        /// <summary>
        /// A childless entry listed next to "2_2", which has three children, "2_2_1" to "2_2_3".
        /// </summary>
        private const string topic_2_1 = "2_1";
        private const string topic_2_2 = "2_2";

        /// <summary>
        /// The three children of "2_2" hold three, four and five sub-entries respectively.
        /// Splitting "2_2_1_3" on '_' gives four segments, and the last one, 3, is its position
        /// under "2_2_1".
        /// </summary>
        private const string topic_2_2_1 = "2_2_1";
        private const string topic_2_2_1_1 = "2_2_1_1";
        private const string topic_2_2_1_2 = "2_2_1_2";
        private const string topic_2_2_1_3 = "2_2_1_3";
        /// <summary>
        /// The second child of "2_2", with four children running from "2_2_2_1" to "2_2_2_4".
        /// </summary>
        private const string topic_2_2_2 = "2_2_2";
        private const string topic_2_2_2_1 = "2_2_2_1";
        private const string topic_2_2_2_2 = "2_2_2_2";
        private const string topic_2_2_2_3 = "2_2_2_3";
        private const string topic_2_2_2_4 = "2_2_2_4";

        /// <summary>
        /// The third child of "2_2", with five children, "2_2_3_1" through "2_2_3_5", each four
        /// segments deep.
        /// </summary>
        private const string topic_2_2_3 = "2_2_3";
        private const string topic_2_2_3_1 = "2_2_3_1";
        private const string topic_2_2_3_2 = "2_2_3_2";
        private const string topic_2_2_3_3 = "2_2_3_3";
        private const string topic_2_2_3_4 = "2_2_3_4";
        private const string topic_2_2_3_5 = "2_2_3_5";

        /// <summary>
        /// The third child of "2", with children "2_3_1", "2_3_2" and "2_3_3". Only "2_3_1" goes a
        /// level deeper, with two entries.
        /// </summary>
        private const string topic_2_3 = "2_3";
        private const string topic_2_3_1 = "2_3_1";
        private const string topic_2_3_1_1 = "2_3_1_1";
        private const string topic_2_3_1_2 = "2_3_1_2";
        private const string topic_2_3_2 = "2_3_2";
        private const string topic_2_3_3 = "2_3_3";

        /// <summary>
        /// A top-level value with six children, "3_1" through "3_6". It is the branch with the most
        /// entries at the fifth level.
        /// </summary>
        private const string topic_3 = "3";

        /// <summary>
        /// The first child of "3", with seven children, "3_1_1" to "3_1_7". Of these, "3_1_5"
        /// carries the largest group.
        /// </summary>
        private const string topic_3_1 = "3_1";

        private const string topic_3_1_1 = "3_1_1";
        private const string topic_3_1_2 = "3_1_2";
        private const string topic_3_1_3 = "3_1_3";
        private const string topic_3_1_4 = "3_1_4";

        /// <summary>
        /// This entry has eighteen children, "3_1_5_1" to "3_1_5_18". The numbers are not
        /// zero-padded, so an ordinal sort places "3_1_5_10" through "3_1_5_18" between "3_1_5_1"
        /// and "3_1_5_2". Numeric order needs the segments parsed as integers.
        /// </summary>
        private const string topic_3_1_5 = "3_1_5";
        /// <summary>
        /// "3_1_5_1" is a plain string prefix of "3_1_5_10" to "3_1_5_18" and of "3_1_5_15_1". A
        /// descendant test must therefore append '_' before a StartsWith check:
        /// "3_1_5_15_2".StartsWith("3_1_5_1_") is false, but the same test without the trailing
        /// underscore is true.
        /// </summary>
        private const string topic_3_1_5_1 = "3_1_5_1";
        private const string topic_3_1_5_2 = "3_1_5_2";
        private const string topic_3_1_5_3 = "3_1_5_3";
        private const string topic_3_1_5_4 = "3_1_5_4";
        private const string topic_3_1_5_5 = "3_1_5_5";
        private const string topic_3_1_5_6 = "3_1_5_6";
        /// <summary>
        /// One of two fifth-level parents under "3_1_5". It has three children, "3_1_5_7_1" to
        /// "3_1_5_7_3", and these are the deepest values in branch "3".
        /// </summary>
        private const string topic_3_1_5_7 = "3_1_5_7";
        private const string topic_3_1_5_7_1 = "3_1_5_7_1";
        private const string topic_3_1_5_7_2 = "3_1_5_7_2";
        private const string topic_3_1_5_7_3 = "3_1_5_7_3";
        private const string topic_3_1_5_8 = "3_1_5_8";
        private const string topic_3_1_5_9 = "3_1_5_9";
        private const string topic_3_1_5_10 = "3_1_5_10";
        private const string topic_3_1_5_11 = "3_1_5_11";
        private const string topic_3_1_5_12 = "3_1_5_12";
        private const string topic_3_1_5_13 = "3_1_5_13";
        private const string topic_3_1_5_14 = "3_1_5_14";
        /// <summary>
        /// The second child of "3_1_5" with its own entries: two values, "3_1_5_15_1" and
        /// "3_1_5_15_2". Its parent is found by cutting "3_1_5_15_1" at the last underscore.
        /// </summary>
        private const string topic_3_1_5_15 = "3_1_5_15";
        private const string topic_3_1_5_15_1 = "3_1_5_15_1";
        private const string topic_3_1_5_15_2 = "3_1_5_15_2";
        /// <summary>
        /// The last three children of "3_1_5" have no entries beneath them. That brings the sibling
        /// count to eighteen.
        /// </summary>
        private const string topic_3_1_5_16 = "3_1_5_16";
        private const string topic_3_1_5_17 = "3_1_5_17";
        private const string topic_3_1_5_18 = "3_1_5_18";

        /// <summary>
        /// The sixth child of "3_1", with two children, "3_1_6_1" and "3_1_6_2".
        /// </summary>
        private const string topic_3_1_6 = "3_1_6";
        private const string topic_3_1_6_1 = "3_1_6_1";
        private const string topic_3_1_6_2 = "3_1_6_2";

        /// <summary>
        /// The last child of "3_1". It has no entries beneath it.
        /// </summary>
        private const string topic_3_1_7 = "3_1_7";

        /// <summary>
        /// The second child of "3", with eight childless entries, "3_2_1" to "3_2_8". All are
        /// single-digit, so here the ordinal and numeric orders agree.
        /// </summary>
        private const string topic_3_2 = "3_2";
        private const string topic_3_2_1 = "3_2_1";
        private const string topic_3_2_2 = "3_2_2";
        private const string topic_3_2_3 = "3_2_3";
        private const string topic_3_2_4 = "3_2_4";
        private const string topic_3_2_5 = "3_2_5";
        private const string topic_3_2_6 = "3_2_6";
        private const string topic_3_2_7 = "3_2_7";
        private const string topic_3_2_8 = "3_2_8";

        /// <summary>
        /// The third child of "3", with seven children, "3_3_1" to "3_3_7". Those children have 9,
        /// 14, 21, 15, 7, 1 and 1 entries, so this is the largest third-level branch in the class.
        /// </summary>
        private const string topic_3_3 = "3_3";

        /// <summary>
        /// The first child of "3_3", with nine single-digit children, "3_3_1_1" to "3_3_1_9".
        /// </summary>
        private const string topic_3_3_1 = "3_3_1";
        private const string topic_3_3_1_1 = "3_3_1_1";
        private const string topic_3_3_1_2 = "3_3_1_2";
        private const string topic_3_3_1_3 = "3_3_1_3";
        private const string topic_3_3_1_4 = "3_3_1_4";
        private const string topic_3_3_1_5 = "3_3_1_5";
        private const string topic_3_3_1_6 = "3_3_1_6";
        private const string topic_3_3_1_7 = "3_3_1_7";
        private const string topic_3_3_1_8 = "3_3_1_8";
        private const string topic_3_3_1_9 = "3_3_1_9";

        /// <summary>
        /// The second child of "3_3", with fourteen children. In an ordinal sort, "3_3_2_10" to
        /// "3_3_2_14" fall between "3_3_2_1" and "3_3_2_2".
        /// </summary>
        private const string topic_3_3_2 = "3_3_2";
        private const string topic_3_3_2_1 = "3_3_2_1";
        private const string topic_3_3_2_2 = "3_3_2_2";
        private const string topic_3_3_2_3 = "3_3_2_3";
        private const string topic_3_3_2_4 = "3_3_2_4";
        private const string topic_3_3_2_5 = "3_3_2_5";
        private const string topic_3_3_2_6 = "3_3_2_6";
        private const string topic_3_3_2_7 = "3_3_2_7";
        private const string topic_3_3_2_8 = "3_3_2_8";
        private const string topic_3_3_2_9 = "3_3_2_9";
        private const string topic_3_3_2_10 = "3_3_2_10";
        private const string topic_3_3_2_11 = "3_3_2_11";
        private const string topic_3_3_2_12 = "3_3_2_12";
        private const string topic_3_3_2_13 = "3_3_2_13";
        private const string topic_3_3_2_14 = "3_3_2_14";

        /// <summary>
        /// The third child of "3_3", with twenty-one children, "3_3_3_1" to "3_3_3_21". This is one
        /// of the largest sibling groups here; "4_2_16", "4_9" and "5_4_1" have groups of
        /// twenty-one or more too. The value "3_3_3_2" is a string prefix of "3_3_3_20" and
        /// "3_3_3_21".
        /// </summary>
        private const string topic_3_3_3 = "3_3_3";
        private const string topic_3_3_3_1 = "3_3_3_1";
        private const string topic_3_3_3_2 = "3_3_3_2";
        private const string topic_3_3_3_3 = "3_3_3_3";
        private const string topic_3_3_3_4 = "3_3_3_4";
        private const string topic_3_3_3_5 = "3_3_3_5";
        private const string topic_3_3_3_6 = "3_3_3_6";
        private const string topic_3_3_3_7 = "3_3_3_7";
        private const string topic_3_3_3_8 = "3_3_3_8";
        private const string topic_3_3_3_9 = "3_3_3_9";
        private const string topic_3_3_3_10 = "3_3_3_10";
        private const string topic_3_3_3_11 = "3_3_3_11";
        private const string topic_3_3_3_12 = "3_3_3_12";
        private const string topic_3_3_3_13 = "3_3_3_13";
        private const string topic_3_3_3_14 = "3_3_3_14";
        private const string topic_3_3_3_15 = "3_3_3_15";
        private const string topic_3_3_3_16 = "3_3_3_16";
        private const string topic_3_3_3_17 = "3_3_3_17";
        private const string topic_3_3_3_18 = "3_3_3_18";
        private const string topic_3_3_3_19 = "3_3_3_19";
        private const string topic_3_3_3_20 = "3_3_3_20";
        private const string topic_3_3_3_21 = "3_3_3_21";
        
        /// <summary>
        /// The fourth child of "3_3", with fifteen children, "3_3_4_1" to "3_3_4_15". None of them
        /// go deeper.
        /// </summary>
        private const string topic_3_3_4 = "3_3_4";
        private const string topic_3_3_4_1 = "3_3_4_1";
        private const string topic_3_3_4_2 = "3_3_4_2";
        private const string topic_3_3_4_3 = "3_3_4_3";
        private const string topic_3_3_4_4 = "3_3_4_4";
        private const string topic_3_3_4_5 = "3_3_4_5";
        private const string topic_3_3_4_6 = "3_3_4_6";
        private const string topic_3_3_4_7 = "3_3_4_7";
        private const string topic_3_3_4_8 = "3_3_4_8";
        private const string topic_3_3_4_9 = "3_3_4_9";
        private const string topic_3_3_4_10 = "3_3_4_10";
        private const string topic_3_3_4_11 = "3_3_4_11";
        private const string topic_3_3_4_12 = "3_3_4_12";
        private const string topic_3_3_4_13 = "3_3_4_13";
        private const string topic_3_3_4_14 = "3_3_4_14";
        private const string topic_3_3_4_15 = "3_3_4_15";

        /// <summary>
        /// The fifth child of "3_3", with seven children, "3_3_5_1" to "3_3_5_7".
        /// </summary>
        private const string topic_3_3_5 = "3_3_5";
        private const string topic_3_3_5_1 = "3_3_5_1";
        private const string topic_3_3_5_2 = "3_3_5_2";
        private const string topic_3_3_5_3 = "3_3_5_3";
        private const string topic_3_3_5_4 = "3_3_5_4";
        private const string topic_3_3_5_5 = "3_3_5_5";
        private const string topic_3_3_5_6 = "3_3_5_6";
        private const string topic_3_3_5_7 = "3_3_5_7";

        /// <summary>
        /// The sixth child of "3_3", with a single child, "3_3_6_1".
        /// </summary>
        private const string topic_3_3_6 = "3_3_6";
        private const string topic_3_3_6_1 = "3_3_6_1";
        
        /// <summary>
        /// The last child of "3_3", again with a single child, "3_3_7_1".
        /// </summary>
        private const string topic_3_3_7 = "3_3_7";
        private const string topic_3_3_7_1 = "3_3_7_1";
        
        /// <summary>
        /// The fourth child of "3", with seven childless entries, "3_4_1" to "3_4_7".
        /// </summary>
        private const string topic_3_4 = "3_4";
        private const string topic_3_4_1 = "3_4_1";
        private const string topic_3_4_2 = "3_4_2";
        private const string topic_3_4_3 = "3_4_3";
        private const string topic_3_4_4 = "3_4_4";
        private const string topic_3_4_5 = "3_4_5";
        private const string topic_3_4_6 = "3_4_6";
        private const string topic_3_4_7 = "3_4_7";

        /// <summary>
        /// The fifth child of "3", with five children. Only "3_5_1" has sub-entries, thirteen of
        /// them. After those come the childless "3_5_2" to "3_5_5".
        /// </summary>
        private const string topic_3_5 = "3_5";
        /// <summary>
        /// "3_5_1" is a string prefix of "3_5_1_10" through "3_5_1_13". So an ordinal sort of this
        /// group reads "3_5_1_1", "3_5_1_10", ..., "3_5_1_13", "3_5_1_2".
        /// </summary>
        private const string topic_3_5_1 = "3_5_1";
        private const string topic_3_5_1_1 = "3_5_1_1";
        private const string topic_3_5_1_2 = "3_5_1_2";
        private const string topic_3_5_1_3 = "3_5_1_3";
        private const string topic_3_5_1_4 = "3_5_1_4";
        private const string topic_3_5_1_5 = "3_5_1_5";
        private const string topic_3_5_1_6 = "3_5_1_6";
        private const string topic_3_5_1_7 = "3_5_1_7";
        private const string topic_3_5_1_8 = "3_5_1_8";
        private const string topic_3_5_1_9 = "3_5_1_9";
        private const string topic_3_5_1_10 = "3_5_1_10";
        private const string topic_3_5_1_11 = "3_5_1_11";
        private const string topic_3_5_1_12 = "3_5_1_12";
        private const string topic_3_5_1_13 = "3_5_1_13";
        private const string topic_3_5_2 = "3_5_2";
        private const string topic_3_5_3 = "3_5_3";
        private const string topic_3_5_4 = "3_5_4";
        private const string topic_3_5_5 = "3_5_5";

        /// <summary>
        /// The last child of "3", with two children, "3_6_1" and "3_6_2".
        /// </summary>
        private const string topic_3_6 = "3_6";
        private const string topic_3_6_1 = "3_6_1";
        private const string topic_3_6_2 = "3_6_2";

        /// <summary>
        /// A top-level value with nine children, "4_1" to "4_9". Only "4_4" among them has nothing
        /// beneath it.
        /// </summary>
        private const string topic_4 = "4";

        /// <summary>
        /// The first child of "4", with seventeen children, "4_1_1" to "4_1_17". Five of them have
        /// their own entries: "4_1_2", "4_1_5", "4_1_15", "4_1_16" and "4_1_17".
        /// </summary>
        private const string topic_4_1 = "4_1";
        private const string topic_4_1_1 = "4_1_1";
        private const string topic_4_1_2 = "4_1_2";
        /// <summary>
        /// The two children of "4_1_2" sit directly under their parent, ahead of the childless
        /// "4_1_3" and "4_1_4".
        /// </summary>
        private const string topic_4_1_2_1 = "4_1_2_1";
        private const string topic_4_1_2_2 = "4_1_2_2";
        private const string topic_4_1_3 = "4_1_3";
        private const string topic_4_1_4 = "4_1_4";
        private const string topic_4_1_5 = "4_1_5";
        /// <summary>
        /// The two children of "4_1_5" follow it directly. They use the same four-segment form as
        /// those of "4_1_2".
        /// </summary>
        private const string topic_4_1_5_1 = "4_1_5_1";
        private const string topic_4_1_5_2 = "4_1_5_2";
        private const string topic_4_1_6 = "4_1_6";
        private const string topic_4_1_7 = "4_1_7";
        private const string topic_4_1_8 = "4_1_8";
        private const string topic_4_1_9 = "4_1_9";
        private const string topic_4_1_10 = "4_1_10";
        private const string topic_4_1_11 = "4_1_11";
        private const string topic_4_1_12 = "4_1_12";
        private const string topic_4_1_13 = "4_1_13";
        private const string topic_4_1_14 = "4_1_14";
        /// <summary>
        /// "4_1_15" has three children. Because "4_1_1" is a string prefix of both "4_1_15" and
        /// "4_1_15_1", a test for entries under "4_1_1" must compare against "4_1_1_", not against
        /// "4_1_1".
        /// </summary>
        private const string topic_4_1_15 = "4_1_15";
        private const string topic_4_1_15_1 = "4_1_15_1";
        private const string topic_4_1_15_2 = "4_1_15_2";
        private const string topic_4_1_15_3 = "4_1_15_3";
        /// <summary>
        /// "4_1_16" has five children, "4_1_16_1" to "4_1_16_5".
        /// </summary>
        private const string topic_4_1_16 = "4_1_16";
        private const string topic_4_1_16_1 = "4_1_16_1"; 
        private const string topic_4_1_16_2 = "4_1_16_2";
        private const string topic_4_1_16_3 = "4_1_16_3";
        private const string topic_4_1_16_4 = "4_1_16_4";
        private const string topic_4_1_16_5 = "4_1_16_5"; 
        /// <summary>
        /// "4_1_17" closes the seventeen children of "4_1" and has two children of its own.
        /// </summary>
        private const string topic_4_1_17 = "4_1_17";
        private const string topic_4_1_17_1 = "4_1_17_1"; 
        private const string topic_4_1_17_2 = "4_1_17_2";

        /// <summary>
        /// The second child of "4", with seventeen children. The last three of them hold most of
        /// the deeper entries: eleven, twenty-one and thirteen.
        /// </summary>
        private const string topic_4_2 = "4_2";
        private const string topic_4_2_1 = "4_2_1";
        private const string topic_4_2_2 = "4_2_2";
        private const string topic_4_2_3 = "4_2_3";
        private const string topic_4_2_4 = "4_2_4";
        /// <summary>
        /// The three children of "4_2_4". Splitting "4_2_4_3" on '_' gives 4, 2, 4 and 3, so the
        /// last segment gives its position among the children of "4_2_4".
        /// </summary>
        private const string topic_4_2_4_1 = "4_2_4_1";
        private const string topic_4_2_4_2 = "4_2_4_2";
        private const string topic_4_2_4_3 = "4_2_4_3";
        private const string topic_4_2_5 = "4_2_5";
        private const string topic_4_2_6 = "4_2_6";
        private const string topic_4_2_7 = "4_2_7";
        /// <summary>
        /// The two children of "4_2_7", followed by the childless "4_2_8" to "4_2_13".
        /// </summary>
        private const string topic_4_2_7_1 = "4_2_7_1";
        private const string topic_4_2_7_2 = "4_2_7_2";
        private const string topic_4_2_8 = "4_2_8";
        private const string topic_4_2_9 = "4_2_9";
        private const string topic_4_2_10 = "4_2_10";
        private const string topic_4_2_11 = "4_2_11";
        private const string topic_4_2_12 = "4_2_12";
        private const string topic_4_2_13 = "4_2_13";
        private const string topic_4_2_14 = "4_2_14";
        /// <summary>
        /// The two children of "4_2_14". The value "4_2_1" is a string prefix of "4_2_14_1" as well
        /// as of "4_2_10" through "4_2_17".
        /// </summary>
        private const string topic_4_2_14_1 = "4_2_14_1";
        private const string topic_4_2_14_2 = "4_2_14_2";
        /// <summary>
        /// "4_2_15" has eleven children, "4_2_15_1" to "4_2_15_11". Ordinally, "4_2_15_10" and
        /// "4_2_15_11" sort before "4_2_15_2".
        /// </summary>
        private const string topic_4_2_15 = "4_2_15";
        private const string topic_4_2_15_1 = "4_2_15_1";
        private const string topic_4_2_15_2 = "4_2_15_2";
        private const string topic_4_2_15_3 = "4_2_15_3";
        private const string topic_4_2_15_4 = "4_2_15_4";
        private const string topic_4_2_15_5 = "4_2_15_5";
        private const string topic_4_2_15_6 = "4_2_15_6";
        private const string topic_4_2_15_7 = "4_2_15_7";
        private const string topic_4_2_15_8 = "4_2_15_8";
        private const string topic_4_2_15_9 = "4_2_15_9";
        private const string topic_4_2_15_10 = "4_2_15_10";
        private const string topic_4_2_15_11 = "4_2_15_11";
        /// <summary>
        /// "4_2_16" has twenty-one children, "4_2_16_1" to "4_2_16_21". A numeric sort needs the
        /// last segment parsed: 2 sorts before 10 as numbers, but "4_2_16_10" sorts before
        /// "4_2_16_2" as text.
        /// </summary>
        private const string topic_4_2_16 = "4_2_16";
        private const string topic_4_2_16_1 = "4_2_16_1";
        private const string topic_4_2_16_2 = "4_2_16_2";
        private const string topic_4_2_16_3 = "4_2_16_3";
        private const string topic_4_2_16_4 = "4_2_16_4";
        private const string topic_4_2_16_5 = "4_2_16_5";
        private const string topic_4_2_16_6 = "4_2_16_6";
        private const string topic_4_2_16_7 = "4_2_16_7";
        private const string topic_4_2_16_8 = "4_2_16_8";
        private const string topic_4_2_16_9 = "4_2_16_9";
        private const string topic_4_2_16_10 = "4_2_16_10";
        private const string topic_4_2_16_11 = "4_2_16_11";
        private const string topic_4_2_16_12 = "4_2_16_12";
        private const string topic_4_2_16_13 = "4_2_16_13";
        private const string topic_4_2_16_14 = "4_2_16_14";
        private const string topic_4_2_16_15 = "4_2_16_15";
        private const string topic_4_2_16_16 = "4_2_16_16";
        private const string topic_4_2_16_17 = "4_2_16_17";
        private const string topic_4_2_16_18 = "4_2_16_18";
        private const string topic_4_2_16_19 = "4_2_16_19";
        private const string topic_4_2_16_20 = "4_2_16_20";
        private const string topic_4_2_16_21 = "4_2_16_21";
        /// <summary>
        /// "4_2_17" has thirteen children, "4_2_17_1" to "4_2_17_13". It is the last child of
        /// "4_2".
        /// </summary>
        private const string topic_4_2_17 = "4_2_17";
        private const string topic_4_2_17_1 = "4_2_17_1";
        private const string topic_4_2_17_2 = "4_2_17_2";
        private const string topic_4_2_17_3 = "4_2_17_3";
        private const string topic_4_2_17_4 = "4_2_17_4";
        private const string topic_4_2_17_5 = "4_2_17_5";
        private const string topic_4_2_17_6 = "4_2_17_6";
        private const string topic_4_2_17_7 = "4_2_17_7";
        private const string topic_4_2_17_8 = "4_2_17_8";
        private const string topic_4_2_17_9 = "4_2_17_9";
        private const string topic_4_2_17_10 = "4_2_17_10";
        private const string topic_4_2_17_11 = "4_2_17_11";
        private const string topic_4_2_17_12 = "4_2_17_12";
        private const string topic_4_2_17_13 = "4_2_17_13";
        
        /// <summary>
        /// The third child of "4", with two children. Only the second, "4_3_2", goes deeper, with
        /// eight entries.
        /// </summary>
        private const string topic_4_3 = "4_3";
        private const string topic_4_3_1 = "4_3_1";
        private const string topic_4_3_2 = "4_3_2";
        /// <summary>
        /// The eight children of "4_3_2", "4_3_2_1" to "4_3_2_8", all four segments deep.
        /// </summary>
        private const string topic_4_3_2_1 = "4_3_2_1";
        private const string topic_4_3_2_2 = "4_3_2_2";
        private const string topic_4_3_2_3 = "4_3_2_3";
        private const string topic_4_3_2_4 = "4_3_2_4";
        private const string topic_4_3_2_5 = "4_3_2_5";
        private const string topic_4_3_2_6 = "4_3_2_6";
        private const string topic_4_3_2_7 = "4_3_2_7";
        private const string topic_4_3_2_8 = "4_3_2_8";
        
        /// <summary>
        /// The fourth child of "4". It has no entries beneath it, unlike its eight siblings.
        /// </summary>
        private const string topic_4_4 = "4_4";

        /// <summary>
        /// The fifth child of "4", with five childless children, "4_5_1" to "4_5_5".
        /// </summary>
        private const string topic_4_5 = "4_5";
        private const string topic_4_5_1 = "4_5_1";
        private const string topic_4_5_2 = "4_5_2";
        private const string topic_4_5_3 = "4_5_3";
        private const string topic_4_5_4 = "4_5_4";
        private const string topic_4_5_5 = "4_5_5";

        /// <summary>
        /// The sixth child of "4", with three children, "4_6_1" to "4_6_3".
        /// </summary>
        private const string topic_4_6 = "4_6";
        private const string topic_4_6_1 = "4_6_1";
        private const string topic_4_6_2 = "4_6_2";
        private const string topic_4_6_3 = "4_6_3";

        /// <summary>
        /// The seventh child of "4", with a single child, "4_7_1".
        /// </summary>
        private const string topic_4_7 = "4_7";
        private const string topic_4_7_1 = "4_7_1";

        /// <summary>
        /// The eighth child of "4", with twelve children. "4_8_10" to "4_8_12" sort ordinally right
        /// after "4_8_1".
        /// </summary>
        private const string topic_4_8 = "4_8";
        private const string topic_4_8_1 = "4_8_1";
        private const string topic_4_8_2 = "4_8_2";
        private const string topic_4_8_3 = "4_8_3";
        private const string topic_4_8_4 = "4_8_4";
        private const string topic_4_8_5 = "4_8_5";
        private const string topic_4_8_6 = "4_8_6";
        private const string topic_4_8_7 = "4_8_7";
        private const string topic_4_8_8 = "4_8_8";
        private const string topic_4_8_9 = "4_8_9";
        private const string topic_4_8_10 = "4_8_10";
        private const string topic_4_8_11 = "4_8_11";
        private const string topic_4_8_12 = "4_8_12";

        /// <summary>
        /// The last child of "4", with twenty-one childless children, "4_9_1" to "4_9_21". The text
        /// "4_9_2" is a prefix of "4_9_20" and "4_9_21".
        /// </summary>
        private const string topic_4_9 = "4_9";
        private const string topic_4_9_1 = "4_9_1";
        private const string topic_4_9_2 = "4_9_2";
        private const string topic_4_9_3 = "4_9_3";
        private const string topic_4_9_4 = "4_9_4";
        private const string topic_4_9_5 = "4_9_5";
        private const string topic_4_9_6 = "4_9_6";
        private const string topic_4_9_7 = "4_9_7";
        private const string topic_4_9_8 = "4_9_8";
        private const string topic_4_9_9 = "4_9_9";
        private const string topic_4_9_10 = "4_9_10";
        private const string topic_4_9_11 = "4_9_11";
        private const string topic_4_9_12 = "4_9_12";
        private const string topic_4_9_13 = "4_9_13";
        private const string topic_4_9_14 = "4_9_14";
        private const string topic_4_9_15 = "4_9_15";
        private const string topic_4_9_16 = "4_9_16";
        private const string topic_4_9_17 = "4_9_17";
        private const string topic_4_9_18 = "4_9_18";
        private const string topic_4_9_19 = "4_9_19";
        private const string topic_4_9_20 = "4_9_20";
        private const string topic_4_9_21 = "4_9_21";

        /// <summary>
        /// A top-level value with ten children, "5_1" to "5_10". It is the largest top-level
        /// branch. "5_1" is a string prefix of "5_10", so a bare StartsWith("5_1") also matches
        /// that sibling.
        /// </summary>
        private const string topic_5 = "5";

        /// <summary>
        /// The first child of "5", with nine children. Only the last, "5_1_9", has entries: four of
        /// them.
        /// </summary>
        private const string topic_5_1 = "5_1";
        private const string topic_5_1_1 = "5_1_1";
        private const string topic_5_1_2 = "5_1_2";
        private const string topic_5_1_3 = "5_1_3";
        private const string topic_5_1_4 = "5_1_4";
        private const string topic_5_1_5 = "5_1_5";
        private const string topic_5_1_6 = "5_1_6";
        private const string topic_5_1_7 = "5_1_7";
        private const string topic_5_1_8 = "5_1_8";
        private const string topic_5_1_9 = "5_1_9";
        /// <summary>
        /// The four children of "5_1_9", "5_1_9_1" to "5_1_9_4".
        /// </summary>
        private const string topic_5_1_9_1 = "5_1_9_1";
        private const string topic_5_1_9_2 = "5_1_9_2";
        private const string topic_5_1_9_3 = "5_1_9_3";
        private const string topic_5_1_9_4 = "5_1_9_4";

        /// <summary>
        /// The second child of "5", with fourteen children, "5_2_1" to "5_2_14". Every one of them
        /// has at least two entries of its own.
        /// </summary>
        private const string topic_5_2 = "5_2";

        /// <summary>
        /// The first child of "5_2", with thirteen children. Two of those, "5_2_1_9" and
        /// "5_2_1_10", hold fifth-level entries.
        /// </summary>
        private const string topic_5_2_1 = "5_2_1";
        private const string topic_5_2_1_1 = "5_2_1_1";
        private const string topic_5_2_1_2 = "5_2_1_2";
        private const string topic_5_2_1_3 = "5_2_1_3";
        private const string topic_5_2_1_4 = "5_2_1_4";
        private const string topic_5_2_1_5 = "5_2_1_5";
        private const string topic_5_2_1_6 = "5_2_1_6";
        private const string topic_5_2_1_7 = "5_2_1_7";
        private const string topic_5_2_1_8 = "5_2_1_8";

        /// <summary>
        /// "5_2_1_9" has three children, five segments deep. Removing "_1" from "5_2_1_9_1" gives
        /// back this value.
        /// </summary>
        private const string topic_5_2_1_9 = "5_2_1_9";
        private const string topic_5_2_1_9_1 = "5_2_1_9_1";
        private const string topic_5_2_1_9_2 = "5_2_1_9_2";
        private const string topic_5_2_1_9_3 = "5_2_1_9_3";

        /// <summary>
        /// "5_2_1_10" has two children. Since "5_2_1_1" is a string prefix of "5_2_1_10_1",
        /// descendant checks need a trailing underscore on the parent.
        /// </summary>
        private const string topic_5_2_1_10 = "5_2_1_10";
        private const string topic_5_2_1_10_1 = "5_2_1_10_1";
        private const string topic_5_2_1_10_2 = "5_2_1_10_2";

        /// <summary>
        /// The last three children of "5_2_1" have no entries beneath them. That brings the count
        /// to thirteen.
        /// </summary>
        private const string topic_5_2_1_11 = "5_2_1_11";
        private const string topic_5_2_1_12 = "5_2_1_12";
        private const string topic_5_2_1_13 = "5_2_1_13";

        /// <summary>
        /// The second child of "5_2", with nine children, "5_2_2_1" to "5_2_2_9".
        /// </summary>
        private const string topic_5_2_2 = "5_2_2";
        private const string topic_5_2_2_1 = "5_2_2_1";
        private const string topic_5_2_2_2 = "5_2_2_2";
        private const string topic_5_2_2_3 = "5_2_2_3";
        private const string topic_5_2_2_4 = "5_2_2_4";
        private const string topic_5_2_2_5 = "5_2_2_5";
        private const string topic_5_2_2_6 = "5_2_2_6";
        private const string topic_5_2_2_7 = "5_2_2_7";
        private const string topic_5_2_2_8 = "5_2_2_8";
        private const string topic_5_2_2_9 = "5_2_2_9";

        /// <summary>
        /// "5_2_3" to "5_2_9" each have two children, except "5_2_5", which has five.
        /// </summary>
        private const string topic_5_2_3 = "5_2_3";
        private const string topic_5_2_3_1 = "5_2_3_1";
        private const string topic_5_2_3_2 = "5_2_3_2";

        private const string topic_5_2_4 = "5_2_4";
        private const string topic_5_2_4_1 = "5_2_4_1";
        private const string topic_5_2_4_2 = "5_2_4_2";

        /// <summary>
        /// "5_2_5" has five children, "5_2_5_1" to "5_2_5_5". It is the largest group among "5_2_3"
        /// through "5_2_14".
        /// </summary>
        private const string topic_5_2_5 = "5_2_5";
        private const string topic_5_2_5_1 = "5_2_5_1";
        private const string topic_5_2_5_2 = "5_2_5_2";
        private const string topic_5_2_5_3 = "5_2_5_3";
        private const string topic_5_2_5_4 = "5_2_5_4";
        private const string topic_5_2_5_5 = "5_2_5_5";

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

        /// <summary>
        /// "5_2_10" has three children. "5_2_10" through "5_2_14" sort ordinally between "5_2_1"
        /// and "5_2_2".
        /// </summary>
        private const string topic_5_2_10 = "5_2_10";
        private const string topic_5_2_10_1 = "5_2_10_1";
        private const string topic_5_2_10_2 = "5_2_10_2";
        private const string topic_5_2_10_3 = "5_2_10_3";

        /// <summary>
        /// "5_2_11", "5_2_12" and "5_2_13" each have two children.
        /// </summary>
        private const string topic_5_2_11 = "5_2_11";
        private const string topic_5_2_11_1 = "5_2_11_1";
        private const string topic_5_2_11_2 = "5_2_11_2";

        private const string topic_5_2_12 = "5_2_12";
        private const string topic_5_2_12_1 = "5_2_12_1";
        private const string topic_5_2_12_2 = "5_2_12_2";

        private const string topic_5_2_13 = "5_2_13";
        private const string topic_5_2_13_1 = "5_2_13_1";
        private const string topic_5_2_13_2 = "5_2_13_2";

        /// <summary>
        /// "5_2_14", the last child of "5_2", has three children, "5_2_14_1" to "5_2_14_3".
        /// </summary>
        private const string topic_5_2_14 = "5_2_14";
        private const string topic_5_2_14_1 = "5_2_14_1";
        private const string topic_5_2_14_2 = "5_2_14_2";
        private const string topic_5_2_14_3 = "5_2_14_3";

        /// <summary>
        /// The third child of "5", with twenty-two childless children, "5_3_1" to "5_3_22". This is
        /// the largest sibling group in the class.
        /// </summary>
        private const string topic_5_3 = "5_3";
        private const string topic_5_3_1 = "5_3_1";
        private const string topic_5_3_2 = "5_3_2";
        private const string topic_5_3_3 = "5_3_3";
        private const string topic_5_3_4 = "5_3_4";
        private const string topic_5_3_5 = "5_3_5";
        private const string topic_5_3_6 = "5_3_6";
        private const string topic_5_3_7 = "5_3_7";
        private const string topic_5_3_8 = "5_3_8";
        private const string topic_5_3_9 = "5_3_9";
        private const string topic_5_3_10 = "5_3_10";
        private const string topic_5_3_11 = "5_3_11";
        private const string topic_5_3_12 = "5_3_12";
        private const string topic_5_3_13 = "5_3_13";
        private const string topic_5_3_14 = "5_3_14";
        private const string topic_5_3_15 = "5_3_15";
        private const string topic_5_3_16 = "5_3_16";
        private const string topic_5_3_17 = "5_3_17";
        private const string topic_5_3_18 = "5_3_18";
        private const string topic_5_3_19 = "5_3_19";
        private const string topic_5_3_20 = "5_3_20";
        private const string topic_5_3_21 = "5_3_21";
        private const string topic_5_3_22 = "5_3_22";

        /// <summary>
        /// The fourth child of "5", with twelve children, "5_4_1" to "5_4_12". Five of them have
        /// their own entries: "5_4_1", "5_4_5", "5_4_6", "5_4_7" and "5_4_8".
        /// </summary>
        private const string topic_5_4 = "5_4";
        /// <summary>
        /// "5_4_1" has twenty-two children. Only "5_4_1_21" goes deeper, with thirteen fifth-level
        /// entries.
        /// </summary>
        private const string topic_5_4_1 = "5_4_1";
        private const string topic_5_4_1_1 = "5_4_1_1";
        private const string topic_5_4_1_2 = "5_4_1_2";
        private const string topic_5_4_1_3 = "5_4_1_3";
        private const string topic_5_4_1_4 = "5_4_1_4";
        private const string topic_5_4_1_5 = "5_4_1_5";
        private const string topic_5_4_1_6 = "5_4_1_6";
        private const string topic_5_4_1_7 = "5_4_1_7";
        private const string topic_5_4_1_8 = "5_4_1_8";
        private const string topic_5_4_1_9 = "5_4_1_9";
        private const string topic_5_4_1_10 = "5_4_1_10";
        private const string topic_5_4_1_11 = "5_4_1_11";
        private const string topic_5_4_1_12 = "5_4_1_12";
        private const string topic_5_4_1_13 = "5_4_1_13";
        private const string topic_5_4_1_14 = "5_4_1_14";
        private const string topic_5_4_1_15 = "5_4_1_15";
        private const string topic_5_4_1_16 = "5_4_1_16";
        private const string topic_5_4_1_17 = "5_4_1_17";
        private const string topic_5_4_1_18 = "5_4_1_18";
        private const string topic_5_4_1_19 = "5_4_1_19";
        private const string topic_5_4_1_20 = "5_4_1_20";
        /// <summary>
        /// "5_4_1_21" has thirteen children, "5_4_1_21_1" to "5_4_1_21_13". Values such as
        /// "5_4_1_21_10" are eleven characters long, the longest in the class.
        /// </summary>
        private const string topic_5_4_1_21 = "5_4_1_21";
        private const string topic_5_4_1_21_1 = "5_4_1_21_1";
        private const string topic_5_4_1_21_2 = "5_4_1_21_2";
        private const string topic_5_4_1_21_3 = "5_4_1_21_3";
        private const string topic_5_4_1_21_4 = "5_4_1_21_4";
        private const string topic_5_4_1_21_5 = "5_4_1_21_5";
        private const string topic_5_4_1_21_6 = "5_4_1_21_6";
        private const string topic_5_4_1_21_7 = "5_4_1_21_7";
        private const string topic_5_4_1_21_8 = "5_4_1_21_8";
        private const string topic_5_4_1_21_9 = "5_4_1_21_9";
        private const string topic_5_4_1_21_10 = "5_4_1_21_10";
        private const string topic_5_4_1_21_11 = "5_4_1_21_11";
        private const string topic_5_4_1_21_12 = "5_4_1_21_12";
        private const string topic_5_4_1_21_13 = "5_4_1_21_13";
        /// <summary>
        /// "5_4_1_22" is the last child of "5_4_1". It follows the thirteen fifth-level entries of
        /// its preceding sibling.
        /// </summary>
        private const string topic_5_4_1_22 = "5_4_1_22";

        /// <summary>
        /// The childless "5_4_2" to "5_4_4" sit between the two parents "5_4_1" and "5_4_5".
        /// </summary>
        private const string topic_5_4_2 = "5_4_2";
        private const string topic_5_4_3 = "5_4_3";
        private const string topic_5_4_4 = "5_4_4";

        /// <summary>
        /// "5_4_5" has nine single-digit children, "5_4_5_1" to "5_4_5_9".
        /// </summary>
        private const string topic_5_4_5 = "5_4_5";
        private const string topic_5_4_5_1 = "5_4_5_1";
        private const string topic_5_4_5_2 = "5_4_5_2";
        private const string topic_5_4_5_3 = "5_4_5_3";
        private const string topic_5_4_5_4 = "5_4_5_4";
        private const string topic_5_4_5_5 = "5_4_5_5";
        private const string topic_5_4_5_6 = "5_4_5_6";
        private const string topic_5_4_5_7 = "5_4_5_7";
        private const string topic_5_4_5_8 = "5_4_5_8";
        private const string topic_5_4_5_9 = "5_4_5_9";

        /// <summary>
        /// "5_4_6" has two children.
        /// </summary>
        private const string topic_5_4_6 = "5_4_6";
        private const string topic_5_4_6_1 = "5_4_6_1";
        private const string topic_5_4_6_2 = "5_4_6_2";


        /// <summary>
        /// "5_4_7" has three children.
        /// </summary>
        private const string topic_5_4_7 = "5_4_7";
        private const string topic_5_4_7_1 = "5_4_7_1";
        private const string topic_5_4_7_2 = "5_4_7_2";
        private const string topic_5_4_7_3 = "5_4_7_3";


        /// <summary>
        /// "5_4_8" has three children.
        /// </summary>
        private const string topic_5_4_8 = "5_4_8";
        private const string topic_5_4_8_1 = "5_4_8_1";
        private const string topic_5_4_8_2 = "5_4_8_2";
        private const string topic_5_4_8_3 = "5_4_8_3";


        /// <summary>
        /// The last four children of "5_4", "5_4_9" to "5_4_12", have no entries beneath them.
        /// </summary>
        private const string topic_5_4_9 = "5_4_9";
        private const string topic_5_4_10 = "5_4_10";
        private const string topic_5_4_11 = "5_4_11";
        private const string topic_5_4_12 = "5_4_12";

        /// <summary>
        /// The fifth child of "5", with ten children, "5_5_1" to "5_5_10". "5_5_3", "5_5_4" and
        /// "5_5_8" have entries of their own.
        /// </summary>
        private const string topic_5_5 = "5_5";
        private const string topic_5_5_1 = "5_5_1";
        private const string topic_5_5_2 = "5_5_2";

        /// <summary>
        /// "5_5_3" has two children.
        /// </summary>
        private const string topic_5_5_3 = "5_5_3";
        private const string topic_5_5_3_1 = "5_5_3_1";
        private const string topic_5_5_3_2 = "5_5_3_2";

        /// <summary>
        /// "5_5_4" has two children. The first, "5_5_4_1", has five fifth-level entries, which are
        /// listed before its sibling "5_5_4_2".
        /// </summary>
        private const string topic_5_5_4 = "5_5_4";
        private const string topic_5_5_4_1 = "5_5_4_1";
        private const string topic_5_5_4_1_1 = "5_5_4_1_1";
        private const string topic_5_5_4_1_2 = "5_5_4_1_2";
        private const string topic_5_5_4_1_3 = "5_5_4_1_3";
        private const string topic_5_5_4_1_4 = "5_5_4_1_4";
        private const string topic_5_5_4_1_5 = "5_5_4_1_5";
        private const string topic_5_5_4_2 = "5_5_4_2";


        /// <summary>
        /// "5_5_5", "5_5_6" and "5_5_7" are childless siblings between "5_5_4" and "5_5_8".
        /// </summary>
        private const string topic_5_5_5 = "5_5_5";
        private const string topic_5_5_6 = "5_5_6";
        private const string topic_5_5_7 = "5_5_7";

        /// <summary>
        /// "5_5_8" has seven children. The fourth, "5_5_8_4", has five fifth-level entries,
        /// "5_5_8_4_1" to "5_5_8_4_5".
        /// </summary>
        private const string topic_5_5_8 = "5_5_8";
        private const string topic_5_5_8_1 = "5_5_8_1";
        private const string topic_5_5_8_2 = "5_5_8_2";
        private const string topic_5_5_8_3 = "5_5_8_3";
        private const string topic_5_5_8_4 = "5_5_8_4";
        private const string topic_5_5_8_4_1 = "5_5_8_4_1";
        private const string topic_5_5_8_4_2 = "5_5_8_4_2";
        private const string topic_5_5_8_4_3 = "5_5_8_4_3";
        private const string topic_5_5_8_4_4 = "5_5_8_4_4";
        private const string topic_5_5_8_4_5 = "5_5_8_4_5";
        private const string topic_5_5_8_5 = "5_5_8_5";
        private const string topic_5_5_8_6 = "5_5_8_6";
        private const string topic_5_5_8_7 = "5_5_8_7";

        /// <summary>
        /// "5_5_9" and "5_5_10" close the ten children of "5_5". Ordinally, "5_5_10" sorts right
        /// after "5_5_1".
        /// </summary>
        private const string topic_5_5_9 = "5_5_9";
        private const string topic_5_5_10 = "5_5_10";

        /// <summary>
        /// The sixth child of "5", with eleven children. Only "5_6_5" has entries, two of them.
        /// </summary>
        private const string topic_5_6 = "5_6";
        private const string topic_5_6_1 = "5_6_1";
        private const string topic_5_6_2 = "5_6_2";
        private const string topic_5_6_3 = "5_6_3";
        private const string topic_5_6_4 = "5_6_4";

        /// <summary>
        /// "5_6_5" has two children.
        /// </summary>
        private const string topic_5_6_5 = "5_6_5";
        private const string topic_5_6_5_1 = "5_6_5_1";
        private const string topic_5_6_5_2 = "5_6_5_2";
        
        /// <summary>
        /// "5_6_6" to "5_6_11" are childless. "5_6_10" and "5_6_11" sort before "5_6_2" as text.
        /// </summary>
        private const string topic_5_6_6 = "5_6_6";
        private const string topic_5_6_7 = "5_6_7";
        private const string topic_5_6_8 = "5_6_8";
        private const string topic_5_6_9 = "5_6_9";
        private const string topic_5_6_10 = "5_6_10";
        private const string topic_5_6_11 = "5_6_11";

        /// <summary>
        /// The seventh child of "5", with twelve children. "5_7_5" and "5_7_7" have their own
        /// entries.
        /// </summary>
        private const string topic_5_7 = "5_7";
        private const string topic_5_7_1 = "5_7_1";
        private const string topic_5_7_2 = "5_7_2";
        private const string topic_5_7_3 = "5_7_3";
        private const string topic_5_7_4 = "5_7_4";

        /// <summary>
        /// "5_7_5" has twelve children. The second, "5_7_5_2", has six fifth-level entries.
        /// </summary>
        private const string topic_5_7_5 = "5_7_5";
        private const string topic_5_7_5_1 = "5_7_5_1";
        private const string topic_5_7_5_2 = "5_7_5_2";
        private const string topic_5_7_5_2_1 = "5_7_5_2_1";
        private const string topic_5_7_5_2_2 = "5_7_5_2_2";
        private const string topic_5_7_5_2_3 = "5_7_5_2_3";
        private const string topic_5_7_5_2_4 = "5_7_5_2_4";
        private const string topic_5_7_5_2_5 = "5_7_5_2_5";
        private const string topic_5_7_5_2_6 = "5_7_5_2_6";
        private const string topic_5_7_5_3 = "5_7_5_3";
        private const string topic_5_7_5_4 = "5_7_5_4";
        private const string topic_5_7_5_5 = "5_7_5_5";
        private const string topic_5_7_5_6 = "5_7_5_6";
        private const string topic_5_7_5_7 = "5_7_5_7";
        private const string topic_5_7_5_8 = "5_7_5_8";
        private const string topic_5_7_5_9 = "5_7_5_9";
        private const string topic_5_7_5_10 = "5_7_5_10";
        private const string topic_5_7_5_11 = "5_7_5_11";
        private const string topic_5_7_5_12 = "5_7_5_12";

        /// <summary>
        /// "5_7_6" is childless; "5_7_7" has a single child, "5_7_7_1".
        /// </summary>
        private const string topic_5_7_6 = "5_7_6";
        private const string topic_5_7_7 = "5_7_7";
        private const string topic_5_7_7_1 = "5_7_7_1";

        /// <summary>
        /// "5_7_8" to "5_7_12" are childless and close the twelve children of "5_7".
        /// </summary>
        private const string topic_5_7_8 = "5_7_8";
        private const string topic_5_7_9 = "5_7_9";
        private const string topic_5_7_10 = "5_7_10";
        private const string topic_5_7_11 = "5_7_11";
        private const string topic_5_7_12 = "5_7_12";

        /// <summary>
        /// The eighth child of "5", with two children. "5_8_1" has eleven entries and "5_8_2" has
        /// eight.
        /// </summary>
        private const string topic_5_8 = "5_8";
        private const string topic_5_8_1 = "5_8_1";
        private const string topic_5_8_1_1 = "5_8_1_1";
        private const string topic_5_8_1_2 = "5_8_1_2";
        private const string topic_5_8_1_3 = "5_8_1_3";
        private const string topic_5_8_1_4 = "5_8_1_4";
        private const string topic_5_8_1_5 = "5_8_1_5";
        private const string topic_5_8_1_6 = "5_8_1_6";
        private const string topic_5_8_1_7 = "5_8_1_7";
        private const string topic_5_8_1_8 = "5_8_1_8";
        private const string topic_5_8_1_9 = "5_8_1_9";
        private const string topic_5_8_1_10 = "5_8_1_10";
        private const string topic_5_8_1_11 = "5_8_1_11";
        private const string topic_5_8_2 = "5_8_2";
        private const string topic_5_8_2_1 = "5_8_2_1";
        private const string topic_5_8_2_2 = "5_8_2_2";
        private const string topic_5_8_2_3 = "5_8_2_3";
        private const string topic_5_8_2_4 = "5_8_2_4";
        private const string topic_5_8_2_5 = "5_8_2_5";
        private const string topic_5_8_2_6 = "5_8_2_6";
        private const string topic_5_8_2_7 = "5_8_2_7";
        private const string topic_5_8_2_8 = "5_8_2_8";

        /// <summary>
        /// "5_9" has one child, "5_9_1". "5_10" has none and is the last child of "5".
        /// </summary>
        private const string topic_5_9 = "5_9";
        private const string topic_5_9_1 = "5_9_1";
        private const string topic_5_10 = "5_10";

        /// <summary>
        /// A top-level value with five children, "6_1" to "6_5". Only the first three have entries
        /// beneath them.
        /// </summary>
        private const string topic_6 = "6";

        /// <summary>
        /// "6_1" and "6_2" have three children each.
        /// </summary>
        private const string topic_6_1 = "6_1";
        private const string topic_6_1_1 = "6_1_1";
        private const string topic_6_1_2 = "6_1_2";
        private const string topic_6_1_3 = "6_1_3";

        private const string topic_6_2 = "6_2";
        private const string topic_6_2_1 = "6_2_1";
        private const string topic_6_2_2 = "6_2_2";
        private const string topic_6_2_3 = "6_2_3";

        /// <summary>
        /// "6_3" has four children. "6_4" and "6_5" are childless.
        /// </summary>
        private const string topic_6_3 = "6_3";
        private const string topic_6_3_1 = "6_3_1";
        private const string topic_6_3_2 = "6_3_2";
        private const string topic_6_3_3 = "6_3_3";
        private const string topic_6_3_4 = "6_3_4";

        private const string topic_6_4 = "6_4";
        private const string topic_6_5 = "6_5";

        /// <summary>
        /// A top-level value with three children. "7_1" is childless, while "7_2" and "7_3" hold
        /// deeper branches.
        /// </summary>
        private const string topic_7 = "7";

        private const string topic_7_1 = "7_1";

        /// <summary>
        /// "7_2" has three children: "7_2_1" with four entries, "7_2_2" with four, and "7_2_3" with
        /// seven.
        /// </summary>
        private const string topic_7_2 = "7_2";

        private const string topic_7_2_1 = "7_2_1";
        private const string topic_7_2_1_1 = "7_2_1_1";
        private const string topic_7_2_1_2 = "7_2_1_2";
        private const string topic_7_2_1_3 = "7_2_1_3";
        /// <summary>
        /// "7_2_1_4" has five fifth-level children, "7_2_1_4_1" to "7_2_1_4_5".
        /// </summary>
        private const string topic_7_2_1_4 = "7_2_1_4";
        private const string topic_7_2_1_4_1 = "7_2_1_4_1";
        private const string topic_7_2_1_4_2 = "7_2_1_4_2";
        private const string topic_7_2_1_4_3 = "7_2_1_4_3";
        private const string topic_7_2_1_4_4 = "7_2_1_4_4";
        private const string topic_7_2_1_4_5 = "7_2_1_4_5";

        /// <summary>
        /// "7_2_2" has four children, "7_2_2_1" to "7_2_2_4".
        /// </summary>
        private const string topic_7_2_2 = "7_2_2";
        private const string topic_7_2_2_1 = "7_2_2_1";
        private const string topic_7_2_2_2 = "7_2_2_2";
        private const string topic_7_2_2_3 = "7_2_2_3";
        private const string topic_7_2_2_4 = "7_2_2_4";

        /// <summary>
        /// "7_2_3" has seven children. Its second and third, "7_2_3_2" and "7_2_3_3", each have two
        /// fifth-level entries.
        /// </summary>
        private const string topic_7_2_3 = "7_2_3";
        private const string topic_7_2_3_1 = "7_2_3_1";

        private const string topic_7_2_3_2 = "7_2_3_2";
        private const string topic_7_2_3_2_1 = "7_2_3_2_1";
        private const string topic_7_2_3_2_2 = "7_2_3_2_2";

        private const string topic_7_2_3_3 = "7_2_3_3";
        private const string topic_7_2_3_3_1 = "7_2_3_3_1";
        private const string topic_7_2_3_3_2 = "7_2_3_3_2";

        private const string topic_7_2_3_4 = "7_2_3_4";
        private const string topic_7_2_3_5 = "7_2_3_5";
        private const string topic_7_2_3_6 = "7_2_3_6";
        private const string topic_7_2_3_7 = "7_2_3_7";

        /// <summary>
        /// "7_3" has fourteen children, "7_3_1" to "7_3_14". Those with their own entries are
        /// "7_3_1", "7_3_5", "7_3_6", "7_3_7", "7_3_9", "7_3_10", "7_3_11" and "7_3_12".
        /// </summary>
        private const string topic_7_3 = "7_3";
        private const string topic_7_3_1 = "7_3_1";
        private const string topic_7_3_1_1 = "7_3_1_1";
        private const string topic_7_3_1_2 = "7_3_1_2";

        /// <summary>
        /// "7_3_2", "7_3_3" and "7_3_4" are childless.
        /// </summary>
        private const string topic_7_3_2 = "7_3_2";

        private const string topic_7_3_3 = "7_3_3";

        private const string topic_7_3_4 = "7_3_4";

        private const string topic_7_3_5 = "7_3_5";
        private const string topic_7_3_5_1 = "7_3_5_1";
        private const string topic_7_3_5_2 = "7_3_5_2";

        /// <summary>
        /// "7_3_6" and "7_3_7" have three children each.
        /// </summary>
        private const string topic_7_3_6 = "7_3_6";
        private const string topic_7_3_6_1 = "7_3_6_1";
        private const string topic_7_3_6_2 = "7_3_6_2";
        private const string topic_7_3_6_3 = "7_3_6_3";

        private const string topic_7_3_7 = "7_3_7";
        private const string topic_7_3_7_1 = "7_3_7_1";
        private const string topic_7_3_7_2 = "7_3_7_2";
        private const string topic_7_3_7_3 = "7_3_7_3";

        /// <summary>
        /// "7_3_8" is childless. "7_3_9" has five children, "7_3_9_1" to "7_3_9_5".
        /// </summary>
        private const string topic_7_3_8 = "7_3_8";
        private const string topic_7_3_9 = "7_3_9";
        private const string topic_7_3_9_1 = "7_3_9_1";
        private const string topic_7_3_9_2 = "7_3_9_2";
        private const string topic_7_3_9_3 = "7_3_9_3";
        private const string topic_7_3_9_4 = "7_3_9_4";
        private const string topic_7_3_9_5 = "7_3_9_5";

        /// <summary>
        /// "7_3_10" and "7_3_11" each have a single child. Both values sort ordinally right after
        /// "7_3_1".
        /// </summary>
        private const string topic_7_3_10 = "7_3_10";
        private const string topic_7_3_10_1 = "7_3_10_1";

        private const string topic_7_3_11 = "7_3_11";
        private const string topic_7_3_11_1 = "7_3_11_1";

        /// <summary>
        /// "7_3_12" has five children.
        /// </summary>
        private const string topic_7_3_12 = "7_3_12";
        private const string topic_7_3_12_1 = "7_3_12_1";
        private const string topic_7_3_12_2 = "7_3_12_2";
        private const string topic_7_3_12_3 = "7_3_12_3";
        private const string topic_7_3_12_4 = "7_3_12_4";
        private const string topic_7_3_12_5 = "7_3_12_5";

        /// <summary>
        /// "7_3_13" and "7_3_14" are childless and close the fourteen children of "7_3".
        /// </summary>
        private const string topic_7_3_13 = "7_3_13";
        private const string topic_7_3_14 = "7_3_14";

        /// <summary>
        /// A top-level value with four children. Only "8_3" has entries beneath it.
        /// </summary>
        private const string topic_8 = "8";
        private const string topic_8_1 = "8_1";
        private const string topic_8_2 = "8_2";
        /// <summary>
        /// "8_3" has nineteen childless children, "8_3_1" to "8_3_19". "8_3_10" to "8_3_19" sort
        /// ordinally between "8_3_1" and "8_3_2".
        /// </summary>
        private const string topic_8_3 = "8_3";
        private const string topic_8_3_1 = "8_3_1";
        private const string topic_8_3_2 = "8_3_2";
        private const string topic_8_3_3 = "8_3_3";
        private const string topic_8_3_4 = "8_3_4";
        private const string topic_8_3_5 = "8_3_5";
        private const string topic_8_3_6 = "8_3_6";
        private const string topic_8_3_7 = "8_3_7";
        private const string topic_8_3_8 = "8_3_8";
        private const string topic_8_3_9 = "8_3_9";
        private const string topic_8_3_10 = "8_3_10";
        private const string topic_8_3_11 = "8_3_11";
        private const string topic_8_3_12 = "8_3_12";
        private const string topic_8_3_13 = "8_3_13";
        private const string topic_8_3_14 = "8_3_14";
        private const string topic_8_3_15 = "8_3_15";
        private const string topic_8_3_16 = "8_3_16";
        private const string topic_8_3_17 = "8_3_17";
        private const string topic_8_3_18 = "8_3_18";
        private const string topic_8_3_19 = "8_3_19";
        private const string topic_8_4 = "8_4";

        /// <summary>
        /// A top-level value with two childless children, "9_1" and "9_2".
        /// </summary>
        private const string topic_9 = "9";
        private const string topic_9_1 = "9_1";
        private const string topic_9_2 = "9_2";

        /// <summary>
        /// The last top-level value and the only two-digit root. It has no children here. As a
        /// string it sorts right after "1" and before "2", because '0' is less than '_'. Numeric
        /// root order therefore needs the segment parsed as an integer.
        /// </summary>
        private const string topic_10 = "10";


    }
}
