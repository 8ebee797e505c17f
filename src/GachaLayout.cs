/*
 * Holds the gacha top screen's message and banner objects and toggles them: per-type messages in a
 * normal and a special array, two special texts, and a banner shown only for special fades.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;

/// <summary>
/// ガチャトップビュー
/// </summary>
public class GachaLayout : MonoBehaviour
{
	/// <summary>特別ガチャポスター</summary>
	public GameObject SpecialBanner;

	/// <summary>特別ガチャポスター</summary>
	public Image SpecialBannerImage;

	/// <summary>告知窓</summary>
	public GameObject messageWindow;

	/// <summary>ガチャの種類ごとの告知者</summary>
	public GameObject[] messages;

	/// <summary>ガチャの種類ごとの特別告知者</summary>
	public GameObject[] messages_special;

	/// <summary>特別告知テキスト_無料</summary>
	public Text specialText_free;

	/// <summary>特別告知テキスト_通常</summary>
	public Text specialText_normal;

	/// <summary>
	/// 指定されたガチャのメッセージを表示する　特別かどうかも指定
	/// </summary>
	public void messageSetActive(bool _isSpecial, bool _isSetActive, int _gacha_type)
	{
		if (_isSpecial)
		{
			// _gacha_type indexes the chosen array directly, so each array needs one entry per
			// gacha type in the same order.
			messages_special[_gacha_type].SetActive(_isSetActive);
		}
		else
		{
			messages[_gacha_type].SetActive(_isSetActive);
		}
	}

	public void messageSet(string _normal, string _free)
	{
		specialText_normal.text = _normal;
		specialText_free.text = _free;
		specialText_normal.gameObject.SetActive(true);
		specialText_free.gameObject.SetActive(true);
	}

	public void messageAllDesable()
	{
		foreach (GameObject i in messages)
		{
			i.SetActive(false);
		}

		foreach (GameObject i in messages_special)
		{
			i.SetActive(false);
		}
	}

	public void MessageFadeIn(bool _isSpecial)
	{
		// The window fades in from alpha 0 over 0.3 seconds after a 0.3-second delay.
		iTween.FadeFrom(messageWindow, iTween.Hash("alpha", 0, "time", 0.3, "delay", 0.3));
		// Hidden first so a non-special call also clears a banner left on by an earlier special
		// one.
		SpecialBanner.SetActive(false);
		if (_isSpecial)
		{
			SpecialBanner.SetActive(true);
		}
	}


	public void setSpecialBannerSprite(Sprite _spr)
	{
		SpecialBannerImage.sprite = _spr;
	}
}
