/*
 * A button gate that raises ClickEvent with the stored room ID and ignores further clicks for
 * about 0.3 seconds.
 */
using System;
using UnityEngine;
using System.Collections;

public class GrillItem_buttonSet : MonoBehaviour
{
	public UnityEngine.UI.Button[] bts;
	private bool isClickBT = false;
	private int m_roomId = 0;

	public event Action<int> ClickEvent;


	/**
	 * クリック時呼出し
	 * */
	public void OnClick ()
	{
		// A click is handled only if no earlier click is still within its lockout.
		if (this.BTResetInit ()) {
			this.onClick ();
			Debug.Log ("OnClick : " + this.gameObject.name);
		}
	}

	public void onClick ()
	{
		if (ClickEvent != null) {
			// Sends the room ID set by Init, which is 0 if Init was never called.
			ClickEvent (m_roomId);
		}
	}

	/**
	 * ダブルクリック防止のためのリセットフーラグ
	 * */
	private bool BTResetInit ()
	{
		// Sets the flag and restarts the timer; BTReset clears the flag after 0.3 seconds.
		if (!isClickBT) {
			isClickBT = true;
			StopCoroutine ("BTReset");
			StartCoroutine ("BTReset");
			return true;
		} else {
			return false;
		}
	}

	private IEnumerator BTReset ()
	{
		float timer = 0;
		bool isTimer = true;
		while (isTimer) {
			timer += Time.deltaTime;

			if (timer >= 0.3f) {
				timer = 0.0f;
				isTimer = false;
			}
			yield return null;
		}
		BTResetFinalize ();
	}

	private void BTResetFinalize ()
	{
		StopCoroutine ("BTReset");
		isClickBT = false;
	}

	public void Init (int _roomId)
	{
		setRoomID (_roomId);
	}

	private void setRoomID (int _id)
	{
		m_roomId = _id;
	}
}
