/*
 * Defines two progress display styles, numbered 0 and 1, and gives many alias names for each;
 * every alias compares equal to its base value, so any of the names can stand for that style.
 */
namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Continuous shows measured progress; Marquee is for work of unknown length.
    /// </summary>
    public enum ProgressStyle
    {
        /// <summary>
        /// Continuous is 0, so default(ProgressStyle) is Continuous.
        /// </summary>
        Continuous,
        Marquee,
        // names callers use for the same two styles
        Normal = Continuous,
        Noraml = Continuous,
        Default = Continuous,
        Standard = Continuous,
        Plain = Continuous,
        Block = Continuous,
        Blocks = Continuous,
        Continues = Continuous,
        Determinate = Continuous,
        Known = Continuous,
        Trackable = Continuous,
        Percent = Continuous,
        Percentage = Continuous,
        Fraction = Continuous,
        ProgressBar = Continuous,
        ShowProgress = Continuous,
        AvailableProgress = Continuous,
        GeneralProgress = Continuous,
        Overall = Continuous,
        DetailProcessInfo = Continuous,
        Style0 = Continuous,
        /// <summary>
        /// These aliases share Marquee's value 1, so ToString on a Marquee value may print any of
        /// these names.
        /// </summary>
        MarqueeAnimation = Marquee,
        MarqueeAutomatic = Marquee,
        Marquess = Marquee,
        Indeterminate = Marquee,
        NotTrackable = Marquee,
        ContinousActivity = Marquee,
        Unknown = Marquee
    }
}
