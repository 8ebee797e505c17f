/*
 * Marks a failure tagged as refresh token expired, which Client.Login handles by logging out and
 * in again.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class RefreshTokenExpiredException : OlgIdException
    {
        internal RefreshTokenExpiredException(ResultMessage message) : base(message) { }
    }
}
