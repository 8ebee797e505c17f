/*
 * Fades a CanvasGroup frame by frame. Init(false) darkens by 0.01 per frame and Init(true) clears
 * by 0.02 per frame, both starting from the current alpha, which ResetAlpha can preset to 0 or 1.
 * From 0, darkening takes about 100 frames; from 1, clearing takes about 50. When the target is
 * reached, FinalizeEvent receives the direction flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class ViewFader : MonoBehaviour {

    public CanvasGroup FaderImg;

    float alphaVal = 0f;

    bool m_isFadeIn = false;

    private Action<bool> m_ActEvent;
    public event Action<bool> FinalizeEvent
    {
        add { m_ActEvent += value; }
        remove { m_ActEvent -= value; }
    }


    //フェード中もUIを触れるかどうか
    public void setRaycast(bool _isActive)
    {
        // When true, the group stops clicks from reaching UI behind it during the fade.
        FaderImg.blocksRaycasts = _isActive;
    }

    public void ResetAlpha(bool _isBlack)
    {
        if (_isBlack)
        {
            alphaVal = 1f;
        }
        else
        {
            alphaVal = 0f;
        }
        FaderImg.alpha = alphaVal;
    }

    public void Init(bool _isFadeIn)
    {
        m_isFadeIn = _isFadeIn;
        // Applies the stored alpha first, so the fade continues from the last value rather than
        // snapping.
        FaderImg.alpha = alphaVal;

        StopCoroutine("Fade");
        StartCoroutine("Fade");
    }
    
    IEnumerator Fade()
    {
        bool isFade = true;

        while (isFade)
        {
            if (!m_isFadeIn)
            {
                alphaVal += 0.01f;
                if (alphaVal >= 1f)
                {
                    alphaVal = 1f;
                    isFade = false;
                }
            }
            else
            {
                alphaVal -= 0.02f;
                if (alphaVal <= 0f)
                {
                    alphaVal = 0f;

                    isFade = false;
                }
            }
            FaderImg.alpha = alphaVal;

            yield return null;
        }

        Finish();
    }

    void Finish()
    {
        StopCoroutine("Animation");
        if (m_ActEvent != null)
        {
            // Passes back the direction, so a listener can tell a fade-in completion from a
            // fade-out.
            m_ActEvent(m_isFadeIn);
        }
    }
}
