/*
 * Runs the popup that lets one card end its rest early. On load it asks the server about the
 * card's rest, then shows the remaining time and the cost. The cost is shown in skip items, or, if
 * no items are needed, in stones with a platform-specific name. The return button opens
 * Event16102801WomenReturnConfirmAction, and only a confirmed result closes this popup with the
 * card's sequence id. Update refreshes the remaining time while m_startTime is positive.
 */
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnAction : Brirezo.Core.Action<Event16102801WomenReturnView>
  {
    public class Result : ActionResult
    {
      public int cardSeqId;

      public Result(int cardSeqId)
      {
        this.cardSeqId = cardSeqId;
      }
    }

    public class Args : ActionArgs
    {
      public readonly JsonDictionary card;

      public Args(JsonDictionary card)
      {
        this.card = card;
      }
    }

    private Args m_args;
    private Or.Serialization.JsonDictionary m_info;
    /// <summary>
    /// Positive while the countdown runs; GetTime sets it to 0 once the time left reaches zero, and
    /// Update then stops.
    /// </summary>
    private float m_startTime = 0;
    /// <summary>
    /// Seconds since the countdown began; Update subtracts it from rest_break_time_sec to get the
    /// time left.
    /// </summary>
    private float m_timer = 0;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;

      var response = engine.rpc.ObtainResponse();
      // Waits for the server's check of this card's rest before touching the view; m_info keeps
      // the reply for the rest of the popup's life.
      yield return engine.rpc.CallWait(Brirezo.Commands.Event16102801.SkipBreakTimeCheck((int)m_args.card["card_seq_id"]), response);

      Or.Serialization.JsonDictionary jsonInfo = response.result.dictionary;
      m_info = jsonInfo;

      // A non-empty error opens an alert whose callback closes this popup, and loading stops
      // before any button is wired.
      if (m_info.ContainsKey("error") && !string.IsNullOrEmpty((string)m_info["error"]))
      {
        Container.Get<ModalService>(null).OpenAlert("休憩完了", (string)m_info["error"], () => OnClickConfirmButton(), true, 0.8f);
        yield break;
      }

      // The return button is enabled only while the server reports the card as resting.
      view.button.interactable = (bool)m_info["is_rest"];

      view.icon.Initialize(m_info["card_data"].dictionary);
      view.status.Initialize(m_info["card_data"].dictionary);

      view.time.text = GetTime((float)m_info["rest_break_time_sec"]);
      // Sets m_startTime to this frame's delta time; Update treats any positive value as a running
      // countdown.
      m_startTime = Time.deltaTime;

      if ((int)m_info["need_item_count"] > 0)
      {
        view.item.SetActive(true);
        view.ss.SetActive(false);

        view.itemIcon.Load(Helpers.ImageHelper.GetItemIconPath((int)m_info["skip_item_data"].dictionary["image_id"]));
        view.itemName.text = (string)m_info["skip_item_data"].dictionary["item_name"];
        view.itemNeedCount.text = m_info["need_item_count"].ToString();
        view.itemCarryCount.text = m_info["skip_item_data"].dictionary["quantity"].ToString();
      }
      else
      {
        view.item.SetActive(false);
        view.ss.SetActive(true);

        view.stoneCarryCount.text = engine.user.resource.magic.ToString();
        view.stoneNeedCount.text = m_info["need_magic_stone"].ToString();

        if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.TORVATRA)
        {
          view.androidIcon.SetActive(true);
          view.iosIcon.SetActive(false);
          view.stoneName.text = "シャインストーン";
        }
        else
        {
          view.androidIcon.SetActive(false);
          view.iosIcon.SetActive(true);
          view.stoneName.text = "ストーン";
        }

        // The stone need count turns red when the player holds fewer stones than required.
        if (engine.user.resource.magic == 0 || engine.user.resource.magic < (int)m_info["need_magic_stone"])
        {
          view.stoneNeedCount.color = Color.red;
        }
      }

      // Actions
      view.button.OnClickAsObservable().Subscribe(_ => OnClickReturnButton());
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf(null));
    }

    void OnClickConfirmButton()
    {
      RemoveSelf(null);
    }

    string GetTime(float sec)
    {
      // Zero or negative time disables the return button and stops the countdown.
      if (sec <= 0)
      {
        view.button.interactable = false;
        m_startTime = 0;
        return "00時間00分";
      }

      // Hours round down and minutes round up, so 90 seconds shows as 2分 and 3700 seconds as
      // 1時間02分.
      int hour = Mathf.FloorToInt(sec / 60 / 60);
      int minute = Mathf.CeilToInt(sec / 60 % 60);

      // Rounding up can give 60 minutes, which carries into the hour: 3599 seconds becomes 1時間00分.
      if (minute == 60)
      {
        hour++;
        minute = 0;
      }

      if (hour == 0) return minute + "分";
      else if (minute < 10) return hour + "時間0" + minute + "分";
      else return hour + "時間" + minute + "分";
    }

    /// <summary>
    /// Passes the item and stone requirements to the confirmation popup. A null result from cancel
    /// or close, or confirmed false, leaves this popup open.
    /// </summary>
    void OnClickReturnButton()
    {
      dispatcher.AddPopupAction<Event16102801WomenReturnConfirmAction>(
        new Event16102801WomenReturnConfirmAction.Args((int)m_info["need_item_count"], (int)m_info["need_magic_stone"], m_info["skip_item_data"].dictionary),
        null,
        r =>
        {
          if (r != null)
          {
            var result = r as Event16102801WomenReturnConfirmAction.Result;
            if (result.confirmed)
            {
              RemoveSelf(new Result((int)m_info["card_data"].dictionary["card_seq_id"]));
            }
          }
        },
        true,
        null);
    }

    void OnViewAdd()
    {
    }

    void Update()
    {
      if (m_startTime <= 0) return;

      m_timer += Time.deltaTime;

      // Refreshes the text only when the elapsed time falls within 0.04 s past a multiple of 60,
      // so roughly once a minute rather than every frame.
      if (m_timer % 60 <= 0.04f)
      {
        view.time.text = GetTime((float)m_info["rest_break_time_sec"] - m_timer);

        if ((int)m_info["rest_break_time_sec"] <= 0)
        {
          view.button.interactable = false;
          m_startTime = 0;
        }
      }
    }
  }
}
