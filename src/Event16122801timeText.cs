/*
 * Draws a number from 0 to 99 using two digit images, taking each sprite from numberSprite with
 * the digit as index; numberImages[0] holds the ones digit and [1] the tens. setVal only draws
 * values lower than the last nonzero value, so a countdown never steps back up, while setDirectVal
 * always draws.
 */
using UnityEngine;
using UnityEngine.UI;

public class Event16122801timeText : MonoBehaviour {

	public Sprite[] numberSprite;
	public Image[] numberImages;

	private int m_dump_val;

	public void setVal(int _val)
	{
	
		// m_dump_val 0 means nothing is shown yet (or zero), so any value is drawn; with 12 shown,
		// 13 is ignored and 11 is drawn.
		if (m_dump_val != 0 && _val >= m_dump_val) {
			return;
		}
		if (_val < 1) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (false);

			numberImages [0].sprite = numberSprite [0];
		} else if (_val >= 1 && _val < 10) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (false);

			numberImages [0].sprite = numberSprite [_val];
		} else if (_val >= 10 && _val < 100) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (true);

			// For 47, image 0 gets sprite 7 and image 1 gets sprite 4; values of 100 or more
			// change no image but are still stored.
			numberImages [0].sprite = numberSprite [Mathf.FloorToInt ((_val / 1)) % 10];
			numberImages [1].sprite = numberSprite[ Mathf.FloorToInt((_val / 10)) % 10 ];
		}

		m_dump_val = _val;
	}

	public void setDirectVal(int _val)
	{

		if (_val < 1) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (false);

			numberImages [0].sprite = numberSprite [0];
		} else if (_val >= 1 && _val < 10) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (false);

			numberImages [0].sprite = numberSprite [_val];
		} else if (_val >= 10 && _val < 100) {
			numberImages [0].gameObject.SetActive (true);
			numberImages [1].gameObject.SetActive (true);

			numberImages [0].sprite = numberSprite [Mathf.FloorToInt ((_val / 1)) % 10];
			numberImages [1].sprite = numberSprite[ Mathf.FloorToInt((_val / 10)) % 10 ];
		}

		m_dump_val = _val;
	}

}
