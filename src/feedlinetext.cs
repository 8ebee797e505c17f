/*
 * Builds one feed line: a date label plus message texts copied from a template under message_root.
 * Each AddMessage starts a ColorFlash coroutine that fades that message and the date label from
 * transparent to opaque over about one second. flashCount tracks how many of these fades are
 * running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Feedlinetext.
/// </summary>
public class feedlinetext : MonoBehaviour {
	public Text dateTime_text;
	public GameObject text_child;
	public GameObject message_root;
	public GameObject UnderLine;
	
	private bool isLFMessage;				// LFメッセージ差別化フラグ
	private int flashCount;					// 実行中のColorFlash数

	/// <summary>
	/// 日付をセットするやつ.
	/// </summary>
	/// <param name="date">Date.</param>
	public void setDatetext(string colorVal, string date, bool isLF)
	{
		if (!isLF) {
			this.dateTime_text.gameObject.SetActive (true);
			
			this.dateTime_text.text = date;
			this.dateTime_text.color = this.SetColor (colorVal);
		}
		else {
			this.dateTime_text.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 日付（テキスト）の表示/非表示
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void DatetextEnable(bool isEnable)
	{
		this.dateTime_text.gameObject.SetActive (isEnable);
	}

	/// <summary>
	/// 色設定をしております、なにか問題ありますか.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="colorVal">Color value.</param>
	public Color SetColor(string colorVal)
	{
		// colorVal is expected as six hex digits without the leading #, and FF is added as alpha.
		// For example, "ff0000" becomes "#FF0000FF", which is opaque red.
		var _colorStr = "#" + colorVal.ToUpper () + "FF";
		Color resultColor;
		ColorUtility.TryParseHtmlString(_colorStr, out resultColor);
		return resultColor;
	}
	
	/// <summary>
	/// Messageの子テキストをアサインしたら色変える機能付きも油圧.
	/// </summary>
	/// <param name="colorVal">Color value.</param>
	/// <param name="message">Message.</param>
	public void AddMessage(string colorVal, string message = "")
	{
		GameObject _text = Instantiate (text_child) as GameObject;
		_text.transform.SetParent (message_root.transform);
        
		Text _t = _text.GetComponent<Text>();
		_t.text = message;
		_t.color = this.SetColor (colorVal);
		
		flashCount++;
		// The Text is passed as the coroutine argument. Starting the coroutine by name lets
		// ColorFlashFinalize stop ColorFlash by name.
		StartCoroutine ("ColorFlash", _t);
	}

	/// <summary>
	/// アンダーライン.
	/// </summary>
	public void setUnderLine()
	{
		UnderLine.SetActive (true);
	}

	/// <summary>
	/// LFメッセージフラグを設定する.
	/// </summary>
	/// <param name="islf">If set to <c>true</c> islf.</param>
	public void setIsLFMessage(bool islf)
	{
		isLFMessage = islf;
	}
	
	public bool getIsLFMessage()
	{
		return isLFMessage;
	}

	/// <summary>
	/// ColorFlash .
	/// </summary>
	/// <returns>The flash.</returns>
	/// <param name="ct">Ct.</param>
	private IEnumerator ColorFlash(Text ct)
	{
		bool isFlash = true;
		float alpha = 0.0f;
		
		Color dClor = ct.color;
		ct.color = new Color (dClor.r, dClor.g, dClor.b, alpha);
		
		// Every flash also sets the shared date label back to transparent, so each added message
		// restarts the date's fade as well.
		Color dateClor = this.dateTime_text.color;
		this.dateTime_text.color = new Color(dateClor.r, dateClor.g, dateClor.b, alpha);
		
		while (isFlash) {
			// alpha grows by the frame time, so the fade takes about one second. On the last frame
			// alpha can land slightly above 1.
			alpha += Time.deltaTime;
			
			if (alpha >= 1f) {
				isFlash = false;
			}

			ct.color = new Color (dClor.r, dClor.g, dClor.b, alpha);
			this.dateTime_text.color = new Color(dateClor.r, dateClor.g, dateClor.b, alpha);
			
			yield return null;
		}
		
		ColorFlashFinalize ();
	}

	private void ColorFlashFinalize()
	{
		// When the last running flash finishes, stopping by name stops every ColorFlash on this
		// component.
		flashCount--;
		if (flashCount <= 0) {
			flashCount = 0;
			StopCoroutine ("ColorFlash");
		}
	}
}
