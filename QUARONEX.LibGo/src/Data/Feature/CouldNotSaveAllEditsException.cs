/*
 * Exception for a failed save of edits, with one fixed default message used when no message is
 * given or when only an inner exception is wrapped.
 */
using System;

namespace QUARONEX.LibGo.Data.Feature
{
    public class CouldNotSaveAllEditsException : Exception
    {
        private const string defaultMessage = "Could not save all edits";

        /// <summary>
        /// Only omitting the argument applies the default; an explicit null still reaches the base
        /// constructor.
        /// </summary>
        public CouldNotSaveAllEditsException(string message = defaultMessage)
            : base(message)
        {
        }

        public CouldNotSaveAllEditsException(Exception inner)
            : base(defaultMessage, inner)
        { }

        public CouldNotSaveAllEditsException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
