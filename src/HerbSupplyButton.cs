/*
 * Times how long the button is held. The down delegate is called when a press starts, and the up
 * delegate gets the held seconds on release, pointer exit or after 5 s. setImage swaps between the
 * active and inactive sprites.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class HerbSupplyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    //ActivateDelegate
    public delegate void OnPointerDownAddFuelDelegate();
    /// <summary>
    /// Both delegates are invoked without a null check, so they must be assigned before the first
    /// press.
    /// </summary>
    public OnPointerDownAddFuelDelegate onPointerDownAddFuelDelegate;
    public delegate void OnPointerUpAddFuelDelegate(float time);
    public OnPointerUpAddFuelDelegate onPointerUpAddFuelDelegate;

    private float m_PressTime = 0.0f;

    private bool m_isPressTime = false;
    private bool m_isPressButton = false;

    public Sprite activeImage;
    public Sprite inactiveImage;
    public Image myImage;

    public event System.Action<HerbSupplyButton> PointerDownEvent = (_) => { return; };
    public event System.Action<HerbSupplyButton> PointerUpEvent = (_) => { return; };
    public event System.Action<HerbSupplyButton> PointerExitEvent = (_) => { return; };

    public void setImage(bool _isActive)
    {
        if (_isActive)
        {
            myImage.sprite = activeImage;
        }
        else
        {
            myImage.sprite = inactiveImage;
        }
    }

    #region buttonevents
    public void OnPointerDown(PointerEventData eventData)
    {
        TimerInit();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        TimerFinish();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        TimerFinish();
    }
    #endregion
    private void TimerInit()
    {
        // A second pointer-down is ignored until the press ends, so one press starts only one
        // timer.
        if (!m_isPressButton)
        {
            m_PressTime = 0.0f;
            m_isPressTime = true;
            m_isPressButton = true;

            onPointerDownAddFuelDelegate();
            StopCoroutine("PressTimer");
            StartCoroutine("PressTimer");
        }
    }

    private void TimerFinish()
    {
        // The press is reported only once, even if pointer-up follows an exit or the 5 s cutoff.
        if (m_isPressButton)
        {
            m_isPressTime = false;
            m_isPressButton = false;
            StopCoroutine("PressTimer");

            onPointerUpAddFuelDelegate(m_PressTime);
        }
    }

    IEnumerator PressTimer()
    {
        while (m_isPressTime && m_isPressButton)
        {
            m_PressTime += Time.deltaTime;
            // Calling TimerFinish here clears both flags, so the loop ends; the reported time is
            // at least 5 s and can overshoot by up to one frame.
            if (m_PressTime >= 5.0f)
            {
                TimerFinish();
            }
            yield return null;
        }
    }
}
