/*
 * Switches the background image to the sprite for a BGs value.
 */
using Or.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャトップビュー
/// </summary>
public class GachaBG : MonoBehaviour
{
	/// <summary>ガチャ外装に使う列挙型</summary>
	public enum BGs
	{
		GACHA_BASIC,
		GACHA_REDRAW,
	}


	/// <summary>ガチャ画像</summary>
	public Image BGImage;

	/// <summary>ガチャ画像用のスプライト</summary>
	public Sprite[] BGsprites;

	public void setBGImage(BGs _index)
	{
		// BGsprites is indexed by the enum's value, GACHA_BASIC 0 and GACHA_REDRAW 1, so its order
		// must match.
		BGImage.sprite = BGsprites[(int)_index];
	}
}
