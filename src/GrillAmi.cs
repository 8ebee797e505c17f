/*
 * Shows the normal sprite, or the MAX sprite when the level is maxed; Lvs values index BaseImages.
 */
using UnityEngine;

public class GrillAmi : MonoBehaviour {
	public SpriteRenderer BaseImage;
	public Sprite[] BaseImages;

	private enum Lvs{
		NORMAL,
		MAX
	}

	public void setBaseImages(bool _isMaxLv){
		if(_isMaxLv){
			BaseImage.sprite = BaseImages[(int)Lvs.MAX];
		}else{
			BaseImage.sprite = BaseImages[(int)Lvs.NORMAL];
		}
	}
}
