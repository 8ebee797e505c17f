/*
 * Shows a message in a balloon that fades in, holds, then fades out. Init sets the text and
 * restarts the Animation coroutine. The coroutine raises FinalizeEvent with false once the alpha
 * returns to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MessageBaloon : MonoBehaviour {

    public Text MessageText;
    public CanvasGroup BaloonGroup;

    /// <summary>
    /// Persists between Init calls, so a re-Init restarts the fade from whatever alpha was last
    /// reached.
    /// </summary>
    private float alphaVal = 0f;

    private Action<bool> m_ActEvent;
    public event Action<bool> FinalizeEvent
    {
        add { m_ActEvent += value; }
        remove { m_ActEvent -= value; }
    }

    void Finish()
    {
        StopCoroutine("Animation");
        if (m_ActEvent != null)
        {
            m_ActEvent(false);
        }
    }

    public void Init(string _msg)
    {
        BaloonGroup.alpha = alphaVal;

        MessageText.text = _msg;
        StopCoroutine("Animation");
        StartCoroutine("Animation");
    }

    IEnumerator Animation () {
        bool isAnim = true;
        bool isFadeIn = true;
        float wait = 0f;
        while (isAnim)
        {
            if (isFadeIn)
            {
                // Alpha rises by a fixed step per frame, not per second, so reaching full from
                // zero takes about 20 frames.
                alphaVal += 0.05f;

                if (alphaVal >= 1f)
                {
                    alphaVal = 1f;
                    wait += Time.deltaTime;

                    // The hold timer only counts real time once the balloon is fully opaque, which
                    // gives about one second at full alpha.
                    if (wait >= 1f)
                    {
                        isFadeIn = false;
                    }
                }
            }
            else
            {
                // Fade-out steps by 0.08 per frame, so going from 1 to 0 takes about 13 frames.
                alphaVal -= 0.08f;

                if (alphaVal <= 0f)
                {
                    alphaVal = 0f;

                    isAnim = false;
                }
            }

            BaloonGroup.alpha = alphaVal;

            yield return null;
        }
        Finish();
    }
}
