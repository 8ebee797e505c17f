/*
 * OlgIdException raised for a result whose kind is Cancelled.
 */
namespace TORVATRA.Unity.OlgId
{
    public class OlgIdCancelledException : OlgIdException
    {
        internal OlgIdCancelledException(ResultMessage message) : base(message) { }
    }
}
