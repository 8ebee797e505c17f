/*
 * Measures how long this button is held and reports the time through two delegates. A pointer-down
 * starts the PressTimer coroutine, which adds Time.deltaTime every frame. Pointer-up, leaving the
 * button, or reaching 3.2 seconds all go through TimerFinish, which stops the timer and passes the
 * elapsed seconds to onPointerUpAddFuelDelegate. m_isPressButton makes each hold fire the down
 * delegate once and the up delegate once. setImage swaps the sprite on its own, apart from the
 * timing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class AddFuelButton : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public event System.Action<AddFuelButton> PointerDownEvent = _ => { };
	public event System.Action<AddFuelButton> PointerUpEvent = _ => { };
	public event System.Action<AddFuelButton> PointerExitEvent = _ => { };

    public delegate void OnPointerDownAddFuelDelegate();
    public OnPointerDownAddFuelDelegate onPointerDownAddFuelDelegate;

    public delegate void OnPointerUpAddFuelDelegate(float time);
    public OnPointerUpAddFuelDelegate onPointerUpAddFuelDelegate;


    private float m_PressTime = 0.0f;
    private bool m_isPressTime = false;
    private bool m_isPressButton = false;


    public Sprite activeImage;
    public Sprite inactiveImage;
    public Image myImage;

    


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

    #region Hold_PointerHandlerMethod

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

    #region PressTimerMethod

    private void TimerInit()
    {
        // A second pointer-down during an active hold is ignored, so the elapsed time is not reset
        // partway through.
        if (!m_isPressButton)
        {
            m_PressTime = 0.0f;
            m_isPressTime = true;
            m_isPressButton = true;
            // Both delegate fields are invoked directly, so they must be assigned before the first
            // press.
            onPointerDownAddFuelDelegate();
            // Stopping by name before starting keeps only one timer running. The string form is
            // needed so that StopCoroutine(string) can match it.
            StopCoroutine("PressTimer");
            StartCoroutine("PressTimer");
        }
    }
    private void TimerFinish()
    {
        // Pointer-up and pointer-exit can both arrive for one hold, and this guard lets only the
        // first report.
        if (m_isPressButton)
        {
            m_isPressTime = false;
            m_isPressButton = false;
            StopCoroutine("PressTimer");
            // For example, a 1.5 s hold reports 1.5. A hold cut off by the cap reports the first
            // total at or above 3.2, such as 3.21.
            onPointerUpAddFuelDelegate(m_PressTime);
        }
    }

    private IEnumerator PressTimer()
    {
        while (m_isPressTime && m_isPressButton)
        {
            m_PressTime = m_PressTime + Time.deltaTime;
            if (m_PressTime >= 3.2f)
            {
                // TimerFinish clears both flags and stops this coroutine, so the hold ends on this
                // frame.
                TimerFinish();
            }

            yield return null;
        }
        yield break;
    }

    #endregion
}
