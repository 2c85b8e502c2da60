/*
 * Exception that carries a stack trace given as text, which its StackTrace property returns. The
 * trace is written to and read from serialization data under the same key.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace QUARONEX.LibGo.Helpers
{
    [Serializable]
    public class UnthrownException : Exception
    {
        readonly string stackTrace;

        public UnthrownException(string message, string stackTrace) : base(message)
        {
            this.stackTrace = stackTrace;
        }

        /// <summary>
        /// Returns the stored text in place of the runtime stack trace.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                return stackTrace;
            }
        }

        protected UnthrownException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            stackTrace = info.GetString("StackTrace");
        }

        /// <summary>
        /// Must use the same "StackTrace" key that the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("StackTrace", stackTrace);
        }
    }
}
