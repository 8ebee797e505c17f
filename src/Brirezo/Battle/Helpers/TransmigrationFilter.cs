/*
 * Tints a sprite animator by transmigration count. Counts 1 and 2 each set an additive color, a
 * lightness and a luminance of 6/255 (about 0.024). Any other count leaves the animator unchanged.
 */
using UnityEngine;
using Brirezo.Components;

namespace Brirezo.Battle.Helpers
{
	public class TransmigrationFilter
	{
		public static void SetFilter(SpriteAnimator animator, int transmigrationCount)
		{
			string colorCode = string.Empty;
			Color color = Color.white;
			switch (transmigrationCount)
			{
				case 1:
					colorCode = "#BF7DB2FF";
					ColorUtility.TryParseHtmlString(colorCode, out color);
					animator.SetAdditiveColor(color);
					animator.SetLightness(0.8f);
					animator.SetLuminance(6f / 255f);
					break;
				case 2:
					colorCode = "#0000DDFF";
					ColorUtility.TryParseHtmlString(colorCode, out color);
					animator.SetAdditiveColor(color);
					animator.SetLightness(1.02f);
					animator.SetLuminance(6f / 255f);
					break;
			}
		}
	}
}
