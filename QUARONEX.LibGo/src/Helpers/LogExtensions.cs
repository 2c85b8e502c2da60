/*
 * Bit-flag tests on LogLevel and LogType.
 */
namespace QUARONEX.LibGo.Helpers
{
    public static class LogExtensions
    {
        /// <summary>
        /// True when oldLevel has a flag that newLevel lacks. For example, an old level with bits 1
        /// and 2 and a new level with only bit 1 gives true. A new level that includes every old
        /// bit gives false.
        /// </summary>
        public static bool IsStrongerThan(this LogLevel newLevel, LogLevel oldLevel)
        {
            return (newLevel & oldLevel) != oldLevel;
        }

        /// <summary>
        /// Compares the numeric flag values of the two enum types, so the two enums' bits must line
        /// up.
        /// </summary>
        public static bool Includes(this LogLevel level, LogType type)
        {
            return ((int)level & (int)type) != 0;
        }

        public static bool HasWarning(this LogType type)
        {
            return (type & LogType.Warning) != 0;
        }

        public static bool HasError(this LogType type)
        {
            return (type & LogType.Error) != 0;
        }

        public static bool HasWarningOrError(this LogType type)
        {
            return (type & (LogType.Warning | LogType.Error)) != 0;
        }
    }
}
