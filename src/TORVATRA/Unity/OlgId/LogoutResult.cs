namespace TORVATRA.Unity.OlgId
{
	/// <summary>
	/// Result of a logout; it carries nothing beyond the fact that the logout succeeded.
	/// </summary>
	public struct LogoutResult
	{
	}
}
