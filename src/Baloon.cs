/*
 * Plays a shrink-then-grow animation on a rectangular balloon before showing a new message.
 * BaloonScalingInit stores the text, hides the label, triggers sp_Ruka's scaling and starts the
 * shrink coroutine. The shrink takes sizeDelta down to 1x1 and hides the image, waits 0.3 s, then
 * grows it back to BaloonSize. The finalize step then shows the stored text and raises
 * CompleteEvent. CompleteEvent is invoked without a null check, so a subscriber must be attached
 * before the first run.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Baloon : MonoBehaviour {

	private string next_message = string.Empty;
	public RectTransform BaloonRectT; // メカバックヘッド表示用バルーン(四角).
    /// <summary>
    /// This is both the starting size of the shrink and the target of the grow.
    /// </summary>
    private Vector2 BaloonSize = new Vector2(337,134);
	public Image my_image;
	public Text messageText;
	public SpliteScaling sp_Ruka;
	
	public event Action<Action> CompleteEvent;

	public void BaloonScalingInit(string message ){
	
		// The text is held back here and only written to the label once the grow finishes.
		next_message = message;
		messageText.text = string.Empty;
		messageText.gameObject.SetActive(false);

		sp_Ruka.ButtonScalingInit ();

		StopCoroutine ("BaloonScalingDown");
		StartCoroutine ("BaloonScalingDown");
	}


    /// <summary>
    /// 縮小エフェクト開始.
    /// </summary>
    /// <returns></returns>
    private IEnumerator BaloonScalingDown()
    {
        float baloonX = BaloonSize.x;
        float baloonY = BaloonSize.y;
        BaloonRectT.sizeDelta = new Vector2(baloonX, baloonY);

        /* 加算数 */
        float AddValueX = BaloonSize.x / 3;
        float AddValueY = BaloonSize.y / 3;


		bool isResize = true;
		while (isResize)
		{
            // Each frame removes a third of the full size. X goes 337 → 224.7 → 112.3 → about 0,
            // clamped to 1. Y goes 134 → 89.3 → 44.7 → 1. Both are done after three frames.
            baloonX = baloonX - AddValueX;
			if (baloonX <= 1.0f)
			{
                baloonX = 1.0f;
			}
            baloonY = baloonY - AddValueY;
			if (baloonY <= 1.0f)
			{
                baloonY = 1.0f;
			}

            BaloonRectT.sizeDelta = new Vector2(baloonX, baloonY);
            if (baloonY <= 1.0f && baloonX <= 1.0f)
			{
				my_image.enabled = false;
				isResize = false;
			}
			yield return null;
		}

		/* 時間調整 */
		yield return new WaitForSeconds(0.3f);
		UpScaling ();
		yield break;

	}

	/// <summary>
	/// 拡大開始.
	/// </summary>
	private void UpScaling()
	{
		// Both coroutines are stopped by name so that a grow never runs alongside a leftover
		// shrink.
		StopCoroutine("BaloonScalingDown");
		StopCoroutine("BaloonScalingUp");
		StartCoroutine("BaloonScalingUp");

	}
	/// <summary>
	/// 拡大.
	/// </summary>
	/// <returns></returns>
	private IEnumerator BaloonScalingUp()
    {
        float baloonX = 1.0f;
        float baloonY = 1.0f;
        BaloonRectT.sizeDelta = new Vector2(baloonX, baloonY);
		my_image.enabled = true;

		/* 加算数 */
        float AddValueX = BaloonSize.x / 3;
        // Y grows by a fifth while X grows by a third. X reaches 337 after three frames (1 + 3 ×
        // 112.3, clamped), but Y needs five (1 + 5 × 26.8, clamped to 134). The balloon therefore
        // widens first and finishes its height two frames later.
        float AddValueY = BaloonSize.y / 5;


		bool isResize = true;
		while (isResize)
		{
            baloonX = baloonX + AddValueX;
            if (baloonX >= BaloonSize.x)
			{
                baloonX = BaloonSize.x;
			}
            baloonY = baloonY + AddValueY;
            if (baloonY >= BaloonSize.y)
			{
                baloonY = BaloonSize.y;
			}
            BaloonRectT.sizeDelta = new Vector2(baloonX, baloonY);
            if (baloonY >= BaloonSize.y && baloonX >= BaloonSize.x)
			{
				isResize = false;
			}
			yield return null;
		}

		BaloonScalingFinalize ();
		yield break;
	
	}


	private void BaloonScalingFinalize()
	{
		StopCoroutine("BaloonScalingDown");
		StopCoroutine("BaloonScalingUp");

        messageText.text = next_message;
		messageText.gameObject.SetActive (true);
	
		// Passing null raises CompleteEvent. BaloonHintMessage listens to it to accept taps again.
		effectComplete (null);

	}


	public void effectComplete(Action onComplete) {
		this.CompleteEvent(onComplete);
	}
}
