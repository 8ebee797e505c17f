/*
 * Drives the anniversary event top screen and its detail popup. On load it fetches the lineup. It
 * sends one level-up call when event_level is 0 and returns to my page when the reply holds an
 * error key; otherwise it fills the item slots in order. When the view is added, it wires the
 * buttons, and each slot's order button opens the confirm popup with that slot's lineup entry. A
 * user at level 0 also gets the detail popup. OnViewAdd reads m_lineup, so it depends on the value
 * that OnViewLoad stored.
 */
using System.Collections;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
  public class FirstAnniversaryAction : Brirezo.Core.Action<FirstAnniversaryView>
  {
    /// <summary>
    /// Lineup reply kept from OnViewLoad; OnViewAdd reads event_level from it again.
    /// </summary>
    Or.Serialization.JsonDictionary m_lineup;

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Event15090101.GetLineup(), response);
      m_lineup = (Or.Serialization.JsonDictionary)response.result;

      if (!m_lineup.ContainsKey("error") && (int)m_lineup["event_level"] == 0) //eventイベント説明未読
      {
        // The level-up result is never read and m_lineup is not reassigned, so OnViewAdd's
        // event_level check uses the lineup read before this call.
        yield return engine.rpc.CallWait(Event15090101.Levelup(), response);
      }

      // The error check runs after the level-up call, which is skipped when the lineup returned an
      // error.
      if (m_lineup.ContainsKey("error"))
      {
        dispatcher.MoveAction<MypageAction>();
        yield break;
      }

      // Each entry is a dictionary, and entry i fills view.items[i], so the server's order decides
      // which slot shows which item.
      var lineupItems = (Or.Serialization.JsonCollection)m_lineup["lineup"];
      yield return StartCoroutine(SetLineupItems(lineupItems));
    }

    /// <summary>
    /// Never yields before finishing, so every slot is filled within the same step.
    /// </summary>
    IEnumerator SetLineupItems(Or.Serialization.JsonCollection lineupItems)
    {
      for (int i = 0; i < lineupItems.Count; i++)
      {
        int itemIndex = i;
        view.items[i].Initialize((Or.Serialization.JsonDictionary)lineupItems[itemIndex]);
      }
      yield break;
    }

    /// <summary>
    /// Wires every listener first, then opens the same detail popup that the detail button opens,
    /// but only for a user at event level 0.
    /// </summary>
    void OnViewAdd()
    {
      SetListener();
      if ((int)m_lineup["event_level"] == 0) //eventイベント説明未読
      {
        dispatcher.AddPopupAction<FirstAnniversaryDetailAction>();
      }
    }

    void SetListener()
    {
      view.header.homeButton.onClick.AddListener(() =>
      {
        dispatcher.MoveAction<MypageAction>();
      });

      view.popularityButton.onClick.AddListener(() =>
      {
        OnClickPopularityButton();
      });

      view.detailButton.onClick.AddListener(() =>
      {
        dispatcher.AddPopupAction<FirstAnniversaryDetailAction>();
      });

      view.questButton.onClick.AddListener(() =>
      {
        this.engine.userSettings.lastQuestMode = "quest";
        this.engine.userSettings.currentQuestTab = "special";
        this.dispatcher.MoveAction<QuestAction>();
      });

      view.territoryButton.onClick.AddListener(() =>
      {
        this.dispatcher.MoveAction<TerritoryAction>();
      });

      // The local copy gives each lambda its own slot, so each order button opens the confirm
      // popup for the item it belongs to.
      foreach (var it in view.items)
      {
        var eventItem = it;
        it.orderButton.onClick.AddListener(() =>
        {
          OnClickOrderButton(eventItem);
        });
      }
    }

    void OnClickPopularityButton()
    {
      // For example, user 12 with session abc gives /vote/?user_id=12&session_id=abc, which is
      // appended after the configured paths and opened in the web view.
      Container.Get<WebViewService>().Open(GetWebViewUrl(string.Format("/vote/?user_id={0}&session_id={1}", engine.user.userId, engine.user.sessionId)));
    }

    /// <summary>
    /// Passes the slot's itemInfo, the lineup entry given to Initialize, as the confirm popup's
    /// args.
    /// </summary>
    void OnClickOrderButton(Brirezo.Views.FirstAnniversary.FirstAnniversaryItem item)
    {
      item.orderButton.interactable = false;
      var args = new FirstAnniversaryOrderMagicConfirmAction.Args(item.itemInfo);
      dispatcher.AddPopupAction<FirstAnniversaryOrderMagicConfirmAction>(args);
      item.orderButton.interactable = true;
    }

    /// <summary>
    /// Joins the configured parts in this order: APP_URI, SERVICE_PLATFORM_PATH, WEBVIEW_PATH, then
    /// the endpoint.
    /// </summary>
    string GetWebViewUrl(string endpoint)
    {
      return Brirezo.Helpers.PathHelper.Combine(
        engine.config.general.APP_URI,
        engine.config.general.SERVICE_PLATFORM_PATH,
        engine.config.general.WEBVIEW_PATH,
        endpoint
      );
    }
  }

  /// <summary>
  /// Detail popup with nothing to load; both header buttons only remove it.
  /// </summary>
  public class FirstAnniversaryDetailAction : Brirezo.Core.Action<FirstAnniversaryDetailView>
  {
    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {
      yield break;
    }

    void OnViewAdd()
    {
      view.header.backButton.onClick.AddListener(RemoveSelf);
      view.header.closeButton.onClick.AddListener(RemoveSelf);
    }
  }
}
