/*
 * Method codes run 257 through 265 in declared order, then OlgId is set explicitly to 272.
 */
namespace TORVATRA.Unity
{
	public enum TaskEventMethodType
	{
		AccessToken = 257,
		ClearCookie,
		CheckCookie,
		Login,
		RefreshToken,
		SessionId,
		MemberPage,
		Register,
		Logout,
		OlgId = 272
	}
}
