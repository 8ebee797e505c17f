/*
 * Fades a UI group in or out while pushing four edge panels outward and enlarging the group as it
 * fades, and separately fades a white overlay. FadeInInit and FadeOutInit each set their own flag
 * and clear the other. Each coroutine loops while its flag is set, so starting one direction ends
 * the other's loop on its next frame. Both share m_alpha, step it by the clamped frame time, and
 * raise FadeInEvent or FadeOutEvent when they reach the end. Interaction is turned off when a
 * fade-out starts and turned back on only after a fade-in completes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BathUIFader : MonoBehaviour {
	/// <summary>
	/// Starts at 1, fully shown. Both fades share this value, so a fade reversed midway carries on
	/// from where the alpha already is.
	/// </summary>
	private float m_alpha = 1.0f;
	private const float MoveRange = 64.0f;

	public RectTransform TopUI;
	public RectTransform BottomUI;
	public RectTransform LeftUI;
	public RectTransform RightUI;
	public CanvasGroup UIgroup;
	public RectTransform UIGroupRectT;
	bool isFadeOut;
	bool isFadeIn;
	/// <summary>
	/// Panel offset and group scale derived from m_alpha. For example, m_alpha 0.5 gives a 32-unit
	/// offset and a scale of 1.075.
	/// </summary>
	float FadeMoveVal;
	float FadeScaleMoveVal;

	public Image WhiteBoardImage;
	bool isWhiteFade;

	public event System.Action<bool> FadeOutEvent;
	public event System.Action<bool> FadeInEvent;

	public void setFadeMove()
	{
		TopUI.anchoredPosition3D = new Vector3(0, FadeMoveVal, 0);
		BottomUI.anchoredPosition3D = new Vector3(0, -FadeMoveVal, 0);
		LeftUI.anchoredPosition3D = new Vector3(-FadeMoveVal, 0, 0);
		RightUI.anchoredPosition3D = new Vector3(FadeMoveVal, 0, 0);
		// Top and bottom move apart vertically and left and right move apart horizontally; the
		// scale touches only x and y.
		UIGroupRectT.localScale = new Vector3(FadeScaleMoveVal,FadeScaleMoveVal,1.0f);
	}

	public void FadeInInit()
	{
		isFadeIn = true;
		isFadeOut = false;
		StopCoroutine(FadeOut());
		StartCoroutine(FadeIn());
	}

	IEnumerator FadeIn()
	{
		// If FadeOutInit clears the flag midway, the loop ends with m_alpha below 1, and the
		// finalize step below is skipped.
		while(isFadeIn)
		{
			m_alpha = m_alpha + getAlphaVal();
			FadeMoveVal = MoveRange-MoveRange*m_alpha;
			FadeScaleMoveVal = 1.0f + (1.0f - m_alpha)*0.15f;

			// m_alpha is not clamped here, so it can finish slightly above 1, and the next
			// fade-out starts from that value.
			if(m_alpha >= 1.0f)
			{
				FadeMoveVal = 0.0f;
				FadeScaleMoveVal = 1.0f;
				isFadeIn = false;
			}
			
			setFadeMove();
			UIgroup.alpha = m_alpha;

			yield return null;
		}

		if(m_alpha >= 1.0f)
		{
			FadeInFinalize();
		}
	}

	void FadeInFinalize()
	{
		isFadeIn = false;
		UIgroup.interactable = true;
		UIgroup.blocksRaycasts = true;

		if(FadeInEvent != null)
		{
			FadeInEvent (true);
		}
	}


	public void FadeOutInit()
	{
		UIgroup.interactable = false;
		UIgroup.blocksRaycasts = false;
		isFadeOut = true;
		isFadeIn = false;
		StopCoroutine(FadeIn());
		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut()
	{
		while(isFadeOut)
		{
			m_alpha = m_alpha - getAlphaVal();
			FadeMoveVal = MoveRange-MoveRange*m_alpha;
			FadeScaleMoveVal = 1.0f + (1.0f - m_alpha)*0.15f;
			
			// At zero the panels are pushed out to 128 and the scale drops to 0, so the group
			// collapses completely.
			if(m_alpha <= 0.0f)
			{
				FadeMoveVal = 128.0f;
				FadeScaleMoveVal = 0.0f;
				isFadeOut = false;
			}
			
			setFadeMove();
			UIgroup.alpha = m_alpha;

			yield return null;
		}

		if(m_alpha <= 0.0f)
		{
			FadeOutFinalize ();
		}
	}

	void FadeOutFinalize()
	{
		isFadeOut = false;

		if(FadeOutEvent != null)
		{
			FadeOutEvent (true);
		}
	}

	/// <summary>
	/// The per-frame step is deltaTime clamped to between 0.02 and 0.1, so a full fade takes 10 to
	/// 50 frames. At 60 fps (about 0.0167 s) the step is raised to 0.02, which takes 50 frames.
	/// </summary>
	float getAlphaVal()
	{
		float timeVal = 0.0f;
		timeVal = Time.deltaTime;
		
		if(timeVal >= 0.1f)
		{
			timeVal = 0.1f;
		}
		
		if(timeVal <= 0.02f)
		{
			timeVal = 0.02f;
		}

		return timeVal;
	}

	public void WhiteFadeOutInit()
	{
		// Both white fades share isWhiteFade, and neither stops the other coroutine.
		isWhiteFade = true;
		StartCoroutine(WhiteFadeOut());
	}

	IEnumerator WhiteFadeOut()
	{
		// The overlay rises from clear to an alpha of 0.2 in roughly 0.2 seconds of frame time.
		float alpha = 0.0f;

		while(isWhiteFade)
		{
			alpha += Time.deltaTime;

			if(alpha >= 0.2f)
			{
				alpha = 0.2f;
				isWhiteFade = false;
			}


			WhiteBoardImage.color = new Color(1,1,1,alpha);

			yield return null;
		}
	}

	public void WhiteFadeInInit()
	{
		isWhiteFade = true;
		StartCoroutine(WhiteFadeIn());
	}
	
	IEnumerator WhiteFadeIn()
	{
		// Starting from 0 and subtracting, the first frame clamps to 0, sets the overlay clear and
		// ends the loop.
		float alpha = 0.0f;
		
		while(isWhiteFade)
		{
			alpha -= Time.deltaTime;
			
			if(alpha <= 0.0f)
			{
				alpha = 0.0f;
				isWhiteFade = false;
			}
			
			
			WhiteBoardImage.color = new Color(1,1,1,alpha);
			
			yield return null;
		}
	}
}
