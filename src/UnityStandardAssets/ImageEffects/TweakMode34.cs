/*
 * Tweak mode choice: basic at 0 or complex at 1.
 */
namespace UnityStandardAssets.ImageEffects
{
	public enum TweakMode34
	{
		Basic,
		Complex
	}
}
