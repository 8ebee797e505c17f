namespace Brirezo.Types
{
	/// <summary>
	/// Status codes of the login server's version check (get_version_sp).
	/// NeedMigration comes with "uri", the login server to use instead.
	/// </summary>
	public enum StatusCode
	{
		Success = 200,
		NeedMigration = 301,
	}
}
