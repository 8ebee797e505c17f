/*
 * Bloom blend choice: screen at 0 or add at 1.
 */
namespace UnityStandardAssets.ImageEffects
{
	public enum BloomScreenBlendMode
	{
		Screen,
		Add
	}
}
