/*
 * Plays an LWF effect in a popup after a delay and removes the popup when the effect is done.
 * OnViewLoad waits waitTime, then starts effectLWF with the given movie clip. It starts effectLWF2
 * with MCName2 only for a first bath, and it plays a voice line when cardID is non-zero. Update
 * polls the current frame until it reaches the total frame count. After that the popup removes
 * itself if auto-delete is set, or otherwise waits for a tap.
 */
using Brirezo.Core;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using Brirezo.Services;

namespace Brirezo.Views
{
  public class Event16102801_EF1_PopupAction : Brirezo.Core.Action<Event16102801_EF1_PopupView>
  {
    public class Args : ActionArgs
    {
      public readonly string LWFfileName;
      public readonly string MCName;
      public readonly string MCName2;
      public readonly bool isAutoDelete;
      public readonly float waitTime;
      public readonly bool isFirstBath;
      public readonly int cardID;

      public Args(string LWFfileName, string MCName,string MCName2, bool isAutoDelete, float waitTime, bool isFirstBath,int cardID = 0)
      {
        this.LWFfileName = LWFfileName;
        this.MCName = MCName;
        this.MCName2 = MCName2;
        this.isAutoDelete = isAutoDelete;
        this.waitTime = waitTime;
        this.isFirstBath = isFirstBath;
        this.cardID = cardID;
      }
    }

    private Args m_args;
    /// <summary>
    /// Frame count taken once the effect has started; Update compares the current frame against it.
    /// </summary>
    private int m_totalFrame = 0;
    private int m_frameCount = 0;
    /// <summary>
    /// Set at the end of OnViewLoad, so Update does not poll the effect before Init has run.
    /// </summary>
    private bool m_isViewLoad = false;
    private bool m_isAutoDelete = false;
    private bool m_isFrameOver = false;
    private bool m_isFirstBath = false;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;
      m_isFirstBath = m_args.isFirstBath;
      if (!m_isAutoDelete)
      {
        view.effectLWF.setIsAutoDelete(false);
      }
      else
      {
        view.effectLWF.setIsAutoDelete(true);
      }

      if (m_isAutoDelete == false)
      {
        view.tapArea.onClick.AddListener(() => OnClickTapArea());
      }

      yield return new WaitForSeconds(m_args.waitTime);
      view.effectLWF.setLWFfileName(m_args.LWFfileName);
      view.effectLWF.setMovieClipName(m_args.MCName);
      view.effectLWF.Init();

      if (m_isFirstBath == true)
      {
        view.effectLWF2.setLWFfileName(m_args.LWFfileName);
        view.effectLWF2.setMovieClipName(m_args.MCName2);
        view.effectLWF2.Init();
      }

      if(m_args.cardID != 0)
      {
        Container.Get<SoundService>(null).Voice.Play(m_args.cardID, "v014", true);
      }

      // Read only after Init, once the clip is loaded.
      m_totalFrame = view.effectLWF.getTotalFrame();
      m_isAutoDelete = m_args.isAutoDelete;

      m_isViewLoad = true;
    }

    void Update()
    {
      if (m_isViewLoad == true && m_isFrameOver == false)
      {
        m_frameCount = view.effectLWF.getCurrentFrame();
        if (m_frameCount >= m_totalFrame)
        {
          m_isFrameOver = true;
        }
      }

      // Clearing the flag first makes AutoDelete run only once, even though Update keeps being
      // called.
      if (m_isFrameOver && m_isAutoDelete)
      {
        m_isAutoDelete = false;
        AutoDelete();
      }
    }

    void AutoDelete()
    {
      RemoveSelf(null);
    }

    /// <summary>
    /// Taps before the last frame are ignored, so the effect cannot be cut short.
    /// </summary>
    void OnClickTapArea()
    {
      if(m_isFrameOver == true)
      {
        RemoveSelf(null);
      }
    }
  }
}
