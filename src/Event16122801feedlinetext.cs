/*
 * Displays a feed line made of a date label and message children. AddMessage instantiates
 * text_child under message_root, colours it from a hex string and starts ColorFlash, which fades
 * both the message and the date label in over about one second. flashCount counts running fades,
 * so the last one to finish stops the coroutine by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event16122801feedlinetext : MonoBehaviour {
	
	// テキスト系の参照
	public Text	dateTime_text;
	public GameObject text_child;
	public GameObject message_root;
	public GameObject UnderLine;

	private bool isLFMessage = false;
	private int flashCount = 0;	// 実行中のColorFlash数

	// 日付テキストの決定
	public void setDatetext (string colorVal, string date, bool isLF) {

		// A line flagged as LF hides its date label instead of setting it.
		if (isLF == false) {

			// 日付のテキストセッティング
			dateTime_text.gameObject.SetActive (true);

			dateTime_text.text = date;
			dateTime_text.color = SetColor (colorVal);

		} else {

			dateTime_text.gameObject.SetActive (false);
		}
	}

	public void DatetextEnable( bool isEnable ) {
		dateTime_text.gameObject.SetActive (isEnable);
	}

	// 色設定
	public Color SetColor (string colorVal) {
		// hex値でカラー設定
		string colorHtml;
		Color color;
		// colorVal is hex without '#', with opaque alpha appended: "ff8800" becomes "#FF8800FF".
		colorHtml = "#" + colorVal.ToUpper () + "FF";
		ColorUtility.TryParseHtmlString (colorHtml, out color);

		return color;
	}

	public void AddMessage (string colorVal, string message = "")
	{
		GameObject childObj = GameObject.Instantiate (text_child);

		childObj.transform.SetParent (message_root.transform);

		Text childText = childObj.GetComponent<Text> ();

		childText.text = message;
		childText.color = SetColor(colorVal);

		// Started by name so ColorFlashFinalize can stop it by name once no other ColorFlash runs.
		flashCount++;
		StartCoroutine ("ColorFlash", childText);
	}

	public void setUnderLine() {
		UnderLine.SetActive (true);
	}

	// LF管理
	public void setIsLFMessage( bool islf ) {
		isLFMessage = islf;
	}

	// LF管理
	public bool getIsLFMessage() {
		return isLFMessage;
	}

	// メッセージ表示
	private IEnumerator ColorFlash (Text ct)
	{
		bool isFlash = true;
		float alpha = 0f;
		Color dClor = ct.color;

		// The date label fades along with every new message and ends fully opaque, whatever alpha
		// it had before.
		Color dateClor = dateTime_text.color;

		ct.color = new Color (dClor.r, dClor.g, dClor.b, alpha);

		dateTime_text.color = new Color (dateClor.r, dateClor.g, dateClor.b, alpha);

		while (isFlash) {

			// Alpha rises by the frame time, so each fade lasts about one second at any frame
			// rate.
			alpha += Time.deltaTime;

			if (alpha >= 1f) {
				isFlash = false;
			}

			ct.color = new Color (dClor.r, dClor.g, dClor.b, alpha);
			dateTime_text.color = new Color (dateClor.r, dateClor.g, dateClor.b, alpha);

			yield return null;
		}

		ColorFlashFinalize();

		yield break;
	}

	private void ColorFlashFinalize() {

		flashCount--;
		// Clamped at 0, so a surplus call cannot leave the count negative.
		if (flashCount <= 0) {
			flashCount = 0;
			StopCoroutine ("ColorFlash");
		}
	}
}
