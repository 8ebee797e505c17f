/*
 * Carries one native reply: the subject id that routes it, whether it succeeded, and the error
 * details that ExceptionFactory uses.
 */
namespace TORVATRA.Unity.OlgId
{
    internal class ResultMessage
    {
        public string subjectId;

        public ResultKind resultKind;

        public string errorCode;

        public string errorMessage;

        public ErrorTag internalErrorTag;
    }
}
