namespace Brirezo.Types
{
	/// <summary>
	/// Starts at 1, unlike ServicePlatform where TORVATRA is 0. Never cast between them.
	/// </summary>
	public enum SavedataType
	{
		TORVATRA = 1,
		GUEST
	}
}
