/*
 * Register results numbered 261, 262 and 263 in declared order.
 */
namespace TORVATRA.Unity.Api
{
	public enum TORVATRARegisterResultType
	{
		AlreadyMember = 261,
		ReceivedWebViewClientError,
		OnLoginScreen
	}
}
