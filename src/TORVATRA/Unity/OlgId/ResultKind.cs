/*
 * Result kinds numbered from 1: succeeded, cancelled, error.
 */
namespace TORVATRA.Unity.OlgId
{
	internal enum ResultKind
	{
		Succeeded = 1,
		Cancelled,
		Error
	}
}
