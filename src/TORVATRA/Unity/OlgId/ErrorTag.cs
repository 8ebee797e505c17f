/*
 * Error tags: None is -1, followed by values 1, 2 and 3 in order.
 */
namespace TORVATRA.Unity.OlgId
{
	internal enum ErrorTag
	{
		None = -1,
		AlreadyLoggedIn = 1,
		ProfileNotRegistered,
		RefreshTokenExpired
	}
}
