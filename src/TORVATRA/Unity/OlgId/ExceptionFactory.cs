/*
 * Maps a failed native result to a typed exception so callers can catch specific cases.
 */
using System;

namespace TORVATRA.Unity.OlgId
{
    internal static class ExceptionFactory
    {
        public static OlgIdException Create(ResultMessage message)
        {
            // Only failed results may be passed; a Succeeded result throws.
            if (message.resultKind == ResultKind.Succeeded)
            {
                throw new InvalidOperationException("message.resultKind must not be Succeeded");
            }
            // Cancelled is checked before the tag, so a cancelled result never becomes a
            // tag-specific exception. Unknown tags fall back to OlgIdException.
            if (message.resultKind == ResultKind.Cancelled)
            {
                return new OlgIdCancelledException(message);
            }

            switch (message.internalErrorTag)
            {
                case ErrorTag.AlreadyLoggedIn: return new AlreadyLoggedInException(message);
                case ErrorTag.ProfileNotRegistered: return new ProfileNotRegisteredException(message);
                case ErrorTag.RefreshTokenExpired: return new RefreshTokenExpiredException(message);
                default: return new OlgIdException(message);
            }
        }
    }
}
