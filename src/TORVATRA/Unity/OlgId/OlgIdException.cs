/*
 * Exceptions built from a ResultMessage carry its error code, internal tag and a cancelled flag.
 */
namespace TORVATRA.Unity.OlgId
{
    using System;

    public class OlgIdException : Exception
    {
        /// <summary>
        /// The message is errorMessage when present, otherwise the result kind's enum name.
        /// </summary>
        internal OlgIdException(ResultMessage message) : base(!string.IsNullOrEmpty(message.errorMessage) ? message.errorMessage : message.resultKind.ToString())
        {
            // Cancelled is true only when the result kind is Cancelled, whichever of the two
            // exception classes was created.
            Cancelled = message.resultKind == ResultKind.Cancelled;
            ErrorCode = message.errorCode;
            InternalErrorTag = message.internalErrorTag;
        }

        public bool Cancelled { get; private set; }
        public string ErrorCode { get; private set; }
        internal ErrorTag InternalErrorTag { get; private set; }
    }
}
