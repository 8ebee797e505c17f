/*
 * Extends the native result with the id, plus the callback's status code and body read at login.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class GetOlgIdResultMessage : ResultMessage
    {
        public string olgId;

        public int callbackStatusCode;

        public string callbackResponseBody;
    }
}
