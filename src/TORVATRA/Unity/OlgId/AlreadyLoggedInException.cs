/*
 * Marks a native failure tagged as already logged in, which Client.Login recovers from.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class AlreadyLoggedInException : OlgIdException
    {
        internal AlreadyLoggedInException(ResultMessage message) : base(message) { }
    }
}
