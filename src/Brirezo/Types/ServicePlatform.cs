namespace Brirezo.Types
{
	/// <summary>
	/// TORVATRA is 0 here but 1 in SavedataType.
	/// </summary>
	public enum ServicePlatform
	{
		TORVATRA,
		APPSTORE,
		GOOGLEPLAY,
		NONE
	}
}
