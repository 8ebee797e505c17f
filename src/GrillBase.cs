/*
 * Picks the base sprite from the fire level, clamping fireLv - 1 into 0..4.
 */
using UnityEngine;

public class GrillBase : MonoBehaviour
{

	public SpriteRenderer BaseImage;
	public Sprite[] BaseImages;

	public void setBaseImages (int _fireLv)
	{
		// E.g. fire level 3 uses index 2, while 0 or below uses 0 and 9 uses 4, so BaseImages
		// needs five sprites.
		int _i = _fireLv - 1;
		if (_i <= 0) {
			_i = 0;
		}
		if (_i >= 4) {
			_i = 4;
		}

		BaseImage.sprite = BaseImages [_i];
	}
}
