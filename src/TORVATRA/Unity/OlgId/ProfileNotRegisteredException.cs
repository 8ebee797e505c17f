/*
 * Marks a failure tagged as profile not registered, which Client.Login handles by registering the
 * profile.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class ProfileNotRegisteredException : OlgIdException
    {
        internal ProfileNotRegisteredException(ResultMessage message) : base(message) { }
    }
}
