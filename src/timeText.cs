/*
 * Draws a number from 0 to 99 with two digit images taken from numberSprite, which must hold the
 * sprites for 0 to 9 in order. setVal accepts only values lower than the last stored nonzero
 * value, while setDirectVal has no such rule. Both store the value they are given.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TimeText.
/// </summary>
public class timeText : MonoBehaviour {
	public Sprite[] numberSprite;		// ナンバー画像
	public Image[] numberImages;		// 数字画像

	private int m_dump_val;		// 保持用（高速のみなのでネガるのは阻止）

	/// <summary>
	/// ここで数値をSetするんだ mk-2.
	/// </summary>
	/// <param name="_val">Value.</param>
	public void setVal(int _val)
	{
		//高速ロジックなので、ネガっていたら無視（最速1000ms=1sが最速）
		if(m_dump_val!=0 && _val >= m_dump_val){
			return;
		}

		// 0 を含む一桁目
		if (_val < 1) {
			// Zero and negative values both show the 0 sprite and hide the tens image.
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (false);
			this.numberImages [0].sprite = this.numberSprite [0];
		}
		// 1~9 の一桁台
		else if (_val >= 1 && _val < 10) {
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (false);
			this.numberImages [0].sprite = this.numberSprite [_val];
		}
		// 10~99 の二桁台
		else if (_val >= 10 && _val < 100) {
			// 一桁目
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (true);
			
			// numberImages[0] holds the ones digit and [1] the tens digit, so 47 shows sprite 7 in
			// [0] and sprite 4 in [1]. Values of 100 or more change no images but are still
			// stored.
			this.numberImages [0].sprite = this.numberSprite [Mathf.FloorToInt (_val / 1) % 10];
			this.numberImages [1].sprite = this.numberSprite [Mathf.FloorToInt (_val / 10) % 10];
		}
		
		// 次回のために保持
		m_dump_val = _val;
	}
	
	/// <summary>
	/// ここで数値をSetするんだ mk-2(ポコってやる即値バージョン).
	/// </summary>
	/// <param name="_val">Value.</param>
	public void setDirectVal(int _val)
	{
		// 0 を含む一桁目
		if (_val < 1) {
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (false);
			this.numberImages [0].sprite = this.numberSprite [0];
		}
		// 1~9 の一桁台
		else if (_val >= 1 && _val < 10) {
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (false);
			this.numberImages [0].sprite = this.numberSprite [_val];
		}
		// 10~99 の二桁台
		else if (_val >= 10 && _val < 100) {
			// 一桁目
			this.numberImages [0].gameObject.SetActive (true);
			this.numberImages [1].gameObject.SetActive (true);
			
			this.numberImages [0].sprite = this.numberSprite [Mathf.FloorToInt (_val / 1) % 10];
			this.numberImages [1].sprite = this.numberSprite [Mathf.FloorToInt (_val / 10) % 10];
		}
		
		// 次回のために保持
		m_dump_val = _val;
	}
}
