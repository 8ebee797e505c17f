/*
 * Counts down a number of seconds and shows the remaining whole minutes in a text field, showing
 * "00" and stopping when it reaches zero. Init restarts the countdown and Quit stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class maintenanceTimer : MonoBehaviour {

	[SerializeField]
	private Text timeText;

	private bool m_isTimerStart;
	private int m_sec;
	private Coroutine m_timer;

	public void Init(int time)
	{
		if (m_timer != null) {
			StopCoroutine (m_timer);
		}
		setTimer (time);
		m_timer = StartCoroutine (timerAction ());
	}

	public void Quit()
	{
		if (m_timer != null) {
			StopCoroutine (m_timer);
			m_timer = null;
		}
	}

	private void setTimer(int time)
	{
		m_sec = time;
		if (m_sec > 0) {
			// Integer division drops partial minutes, so 125 seconds shows "2".
			int min = m_sec / 60;
			timeText.text = min.ToString ();
		} else {
			timeText.text = "00";
		}
	}

	IEnumerator timerAction()
	{
		m_isTimerStart = true;
		float time = m_sec;
		float timerTime = 0f;
		while (m_isTimerStart)
		{
			timerTime += Time.deltaTime;

			// The count decreases once for each accumulated second; six ticks after starting from
			// 125, 119 remains and the text shows "1".
			if (timerTime >= 1f) {
				timerTime = 0f;
				time -= 1;
				if (time > 0) {
					int min = (int)time / 60;
					timeText.text = min.ToString ();
				} else {
					timeText.text = "00";
					m_isTimerStart = false;
				}
			}
			
			yield return null;
		}
	}
	
}
