/*
 * Two color matrix presets, normal or grayscale, for UI components.
 */
namespace Brirezo.Components.UI
{
	public enum ColorMatrixPreset
	{
		Normal,
		Grayscale
	}
}
