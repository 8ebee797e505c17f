/*
 * Battle screen animations. RoundEffect plays a modal round-number movie built on ScreenEffect,
 * which blocks engine input while the movie plays and restores it before the caller's callback
 * runs. SkillTicker slides a skill-name image in from one side and then fades it out.
 * UnitNameShower fills in a unit name and attribute icon, fades out and destroys itself. The
 * tweens use iTween, which calls the update and complete handlers by method name, so those names
 * must stay as they are.
 */
using System;
using Brirezo.Components.UI;
using Brirezo.Models;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Helpers;

namespace Brirezo.Components.Battle
{
  public class RoundEffect : ScreenEffect
  {
    public void PlayRound(int round, Action onComplete)
    {
      var ui = this.PlayModal(onComplete);
      // The handler removes itself on its first run, so the frames are set once per play.
      ui.AddEventHandler("render", (m) =>
      {
        ui.ClearEventHandler("render");

        var roundNoUI = m.lwf["round_number"];
        var roundNoRankUI = m.lwf["round_number_rank"];
        // Rounds of 100 or more show frame 11 with the ones digit hidden. Rounds 10 to 99 split
        // into tens and ones, and a ones digit of 0 uses frame 10: round 25 shows frames 2 and 5,
        // round 30 shows 3 and 10. Below 10 the round number is the frame.
        if (round >= 100)
        {
          roundNoUI.GotoAndStop(11);
          roundNoRankUI.SetVisible(false);
        }
        else if (round >= 10)
        {
          roundNoUI.GotoAndStop(round / 10);
          var rank = round % 10;
          roundNoRankUI.GotoAndStop((rank == 0) ? 10 : rank);
        }
        else
        {
          roundNoUI.GotoAndStop(round);
          roundNoRankUI.SetVisible(false);
        }
      });
    }
  }

  public class ScreenEffect : UILWFObject
  {
    public bool modal = true;
    public LWF.Movie PlayModal(Action onComplete = null)
    {
      if (modal)
      {
        // Input is re-enabled in finalize before onComplete runs.
        Container.Get<Core.Engine>().interactable = false;
      }
      Action finalize = () =>
      {
        if (modal)
        {
          Container.Get<Core.Engine>().interactable = true;
        }
        if (onComplete != null) onComplete();
      };
      return PlayOnce(onComplete: finalize);
    }
  }

  /// <summary>
  /// SKILL TICKERのアニメ
  /// </summary>
  [RequireComponent(typeof(UnityEngine.UI.Image))]
  public class SkillTicker : MonoBehaviour
  {
    public UnityEngine.UI.Image image;
    public string direction;
    float m_fromX;
    float m_toX;

    void Start()
    {
      m_toX = transform.position.x;
      // The start point is one width to the right for "ally" and one width to the left for any
      // other direction; the laid-out position becomes the end point.
      m_fromX = m_toX + GetComponent<RectTransform>().sizeDelta.x * ((direction == "ally") ? 1 : -1);
      transform.position = new Vector2(m_fromX, transform.position.y);
    }

    public void Show(long skillId)
    {
      // Stopping running tweens lets a new Show restart the slide and cancel a pending fade.
      iTween.Stop(gameObject);

      var asset = Container.Get<AssetLoadService>();
      image.sprite = asset.LoadBundleAsset<Sprite>(ImageHelper.GetSkillNameImagePath(direction, skillId));

      iTween.ValueTo(gameObject, iTween.Hash(
        "from", 0D,
        "to", 1D,
        "time", 0.3f,
        "easetype", iTween.EaseType.easeOutQuint,
        "onupdate", "OnShowUpdate",
        "oncomplete", "OnShowed"
      ));
    }

    void OnShowUpdate(double value)
    {
      var r = float.Parse(value.ToString());
      // r goes from 0 to 1, moving the ticker from the start point to the laid-out point while
      // alpha follows the same value.
      float x = Mathf.Lerp(m_fromX, m_toX, r);
      transform.position = new Vector2(x, transform.position.y);

      image.color = new Color(1, 1, 1, r);
    }

    void OnShowed()
    {
      // Holds for 1.5 seconds, then fades alpha to 0 over 0.2 seconds.
      iTween.FadeTo(gameObject, iTween.Hash(
        "a", 0,
        "delay", 1.5f,
        "time", 0.2f,
        "easetype", iTween.EaseType.easeOutQuint
      ));
    }
  }

  /// <summary>
  /// UNIT NAMT TICKERのアニメ
  /// </summary>
  public class UnitNameShower : MonoBehaviour
  {
    public void Initialize(string unitName, int attributeCode)
    {
      var img = GetComponentInChildren<Brirezo.Components.UI.IconShower>();
      // Codes of 0 or less hide the attribute icon.
      if (attributeCode > 0)
      {
        img.Refresh(attributeCode.ToString());
      }
      else
      {
        img.gameObject.SetActive(false);
      }
      GetComponentInChildren<Text>().text = unitName;
    }

    public void Play(float delay = 1.5f, float time = 0.1f)
    {
      // Fades alpha to 0 after the delay; completion destroys the object, so Play works once per
      // instance.
      iTween.ColorTo(gameObject, iTween.Hash(
        "a", 0F,
        "delay", delay,
        "time", time,
        "oncomplete", "OnComplete"
      ));
    }

    void OnComplete()
    {
      Destroy(gameObject);
    }
  }
}
