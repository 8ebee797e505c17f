/*
 * Runs the summer event top screen. On load it fetches the event state. When EventErrorChecker
 * reports a problem, it stops with an alert and the error flag set. Otherwise it keeps the item
 * list, bow data and quantity for the shooting screen, starts the main BGM, sets the header to
 * home and menu, and wires the home and quest buttons. A user at event level 0 gets one level-up
 * call and, once the view is added, the how-to popup. OnViewAdd wires the remaining buttons only
 * when no error was flagged.
 */
using System.Collections;
using Or.DI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Components.UI;
using UnityEngine.UI;
using UnityEngine;
using Brirezo.Models;
using Brirezo.Helpers;
using UniRx;

namespace Brirezo.Views
{
  public class SummerFes2015Action : Brirezo.Core.Action<SummerFes2015View>
  {

    /// <summary>
    /// Kept from the Get reply and handed unchanged to the shooting screen's Args.
    /// </summary>
    private JsonObject m_itemList;
    private JsonObject m_bow;
    private int m_quantity;

    /// <summary>
    /// Stays -1 until the Get reply sets it; only a value of 0 triggers the level-up call and the
    /// how-to popup.
    /// </summary>
    private int m_eventLevel = -1;
    /// <summary>
    /// Set by either failed check; OnViewAdd then wires no further buttons.
    /// </summary>
    private bool m_isError;

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Event15073101.Get(), response);

      // lineUp and json refer to the same result: the dictionary cast goes to the checker, and
      // lineUp is indexed for the fields.
      var lineUp = response.result;
      var json = (JsonDictionary)response.result;

      // 期間外のアクセスだと、 event_idが存在しないエラーがでてくる
      if (EventErrorChecker.CheckErrorIfOpenAlert(json, this.OnErrorHandler))
      {
        this.m_isError = true;
        yield break;
      }

      this.m_eventLevel = (int)lineUp["event_level"];
      this.m_itemList = lineUp["item_list"];
      this.m_bow = lineUp["bow"];
      this.m_quantity = (int)lineUp["quantity"];

      var sound = Container.Get<SoundService>();
      sound.Bgm.Play("maintheme", false);

      this.view.header.leftButton.interactable = true;
      this.view.header.rightButton.interactable = true;
      this.view.header.ChangeButtons(PopupHeader.LeftButton.HOME, PopupHeader.RightButton.MENU);

      this.view.homeButton.onClick.AddListener(OnClickHomeButton);
      this.view.questButton.onClick.AddListener(OnClickQuestButton);

      if (this.m_eventLevel == 0)
      {
        var eventLevelUprResponse = this.engine.rpc.ObtainResponse();
        yield return this.engine.rpc.CallWait(Event15073101.Levelup(), eventLevelUprResponse);
        var levelUpResult = (JsonDictionary) eventLevelUprResponse.result;

        // A failure here comes after the header, home and quest listeners are set, so only
        // OnViewAdd's wiring and the how-to popup are skipped.
        if (EventErrorChecker.CheckErrorIfOpenAlert(levelUpResult, this.OnErrorHandler))
        {
          this.m_isError = true;
        }
      }
    }

    /// <summary>
    /// エラー時の遷移先指定
    /// </summary>
    void OnErrorHandler()
    {
      // Moves to my page, then closes the alert that EventErrorChecker opened with this callback.
      dispatcher.MoveAction<MypageAction>();
      Container.Get<ModalService>().CloseAlert();
    }

    void OnViewAdd()
    {
      if (this.m_isError)
      {
        return;
      }

      this.view.shootingButton.OnClickAsObservable().Subscribe(_ => this.OnShootingButton());
      this.view.tradeButton.OnClickAsObservable().Subscribe(_ => this.OnTradeButton());
      this.view.eventInfoButton.OnClickAsObservable().Subscribe(_ => this.OnEventInfoButton());
      // The banner buttons subscribe to the same handlers as the main shooting and trade buttons.
      this.view.shootingBannerButton.OnClickAsObservable().Subscribe(_ => this.OnShootingButton());
      this.view.tradeBannerButton.OnClickAsObservable().Subscribe(_ => this.OnTradeButton());

      if (this.m_eventLevel == 0)
      {
        dispatcher.AddPopupAction<SummerFes2015HowtoAction>();
      }
    }

    void OnShootingButton()
    {
      // The shooting screen gets the item list, bow and quantity from the Get on load, not fresh
      // values.
      dispatcher.MoveAction<SummerFes2015ShootingActioin>(new SummerFes2015ShootingActioin.Args(this.m_itemList, this.m_bow, this.m_quantity));
    }

    void OnTradeButton()
    {
      dispatcher.MoveAction<SummerFes2015TradeAction>();
    }

    void OnEventInfoButton()
    {
      dispatcher.AddPopupAction<SummerFes2015HowtoAction>();
    }

    void OnClickHomeButton()
    {
      this.dispatcher.MoveAction<MypageAction>();
    }

    void OnClickQuestButton()
    {
      // Writes the same quest mode and tab values as the anniversary screen's quest button before
      // moving.
      this.engine.userSettings.lastQuestMode = "quest";
      this.engine.userSettings.currentQuestTab = "special";
      this.dispatcher.MoveAction<QuestAction>();
    }
  }
}
