/*
 * Lens flare styles ghosting, anamorphic and combined, numbered 0 to 2.
 */
namespace UnityStandardAssets.ImageEffects
{
	public enum LensflareStyle34
	{
		Ghosting,
		Anamorphic,
		Combined
	}
}
