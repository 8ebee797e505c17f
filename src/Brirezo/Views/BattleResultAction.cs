/*
 * Runs the battle result sequence as a chain of sub-actions added to the dispatcher one after
 * another. OnViewLoad picks the first screen from first-clear prizes, treasure prizes or normal
 * prizes. It then fetches the battle deck into m_deckJson, which the deck screen reads later. Each
 * screen's next-button handler removes that screen and adds the next one: first prize or treasure
 * leads to prizes, prizes lead to the deck screen, and with questInfo set the deck screen leads to
 * a gacha screen when a new card was gained. Finish goes to my page when questInfo is set and
 * removes this action otherwise.
 */
namespace Brirezo.Views
{
    using DG.Tweening;
    using Brirezo.Battle.Extensions;
    using Brirezo.Commands;
    using Brirezo.Core;
    using Brirezo.Helpers;
    using Brirezo.Models;
    using Brirezo.Net;
    using Brirezo.Services;
    using Brirezo.Types;
    using Or.DI;
    using Or.Serialization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UniRx;


  public class BattleResultAction : Brirezo.Core.Action<BattleResultView>
  {
    /// <summary>
    /// Kept so Finish, which takes no arguments, can still read questInfo and resultJson.
    /// </summary>
    private Args m_args;
    /// <summary>
    /// Filled by the deck request in OnViewLoad and read in ShowDeckView, which only runs after the
    /// player presses next on the prize screen.
    /// </summary>
    private JsonDictionary m_deckJson;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      // 画面遷移のデータを取得
      m_args = (Args)eventData.args;

      // 初回報酬演出（first_prizeがあれば
      if (m_args.resultJson.ContainsKey("first_prize") && m_args.resultJson["first_prize"] != null)
      {
        ShowFirstPrizeView(m_args);
      }
      else
      if (m_args.questInfo != null)
      {
        ShowPrizeView(m_args);
      }
      else {
        // Without questInfo, the treasure screen is chosen if any entry of "boxes" has a
        // "treasure" key. For example, boxes [{...}, {treasure: ...}] selects
        // ShowTreasurePrizeView.
        bool isTreasure = false;
        if (m_args.resultJson.ContainsKey("boxes"))
        {
          var itemsJson = (JsonCollection)m_args.resultJson["boxes"];
          foreach (JsonDictionary d in itemsJson)
          {
            if (d.ContainsKey("treasure"))
            {
              isTreasure = true;
            }
          }
        }
        if (isTreasure)
        {
          ShowTreasurePrizeView(m_args);
        } else {
          ShowPrizeView(m_args);
        }
      }

      // With questInfo, the result BGM plays and the deck is fetched by the quest's deckIndex.
      // Otherwise Args.deck_index is used, which defaults to 0.
      if (m_args.questInfo != null) {
        Container.Get<SoundService>().Bgm.Play("quest_result", true, 0, 100);

        var response1 = engine.rpc.ObtainResponse();
        yield return engine.rpc.CallWait(Commands.Deck.Get(m_args.questInfo.deckIndex), response1);
        m_deckJson = (JsonDictionary)response1.result;
      } else {
        var response1 = engine.rpc.ObtainResponse();
        yield return engine.rpc.CallWait(Commands.Deck.Get(m_args.deck_index), response1);
        m_deckJson = (JsonDictionary)response1.result;
      }
    }

    void ShowFirstPrizeView(Args args)
    {
      // The callback subscribes to the added action's next button, which then removes that action
      // and continues to the normal prize screen with the same args.
      dispatcher.AddAction<BattleResultFirstPrizeAction>(args, _ =>
      {
        var action = dispatcher.GetAction<BattleResultFirstPrizeAction>();
        action.ClickNextButtonEvent += () =>
        {
          dispatcher.RemoveAction<BattleResultFirstPrizeAction>();
          ShowPrizeView(args);
        };
      });
    }

    void ShowTreasurePrizeView(Args args)
    {
      dispatcher.AddAction<BattleResultTreasurePrizeAction>(args, _ =>
      {
        var action = dispatcher.GetAction<BattleResultTreasurePrizeAction>();
        action.ClickNextButtonEvent += () =>
        {
          dispatcher.RemoveAction<BattleResultTreasurePrizeAction>();
          ShowPrizeView(args);
        };
      });
    }

    void ShowPrizeView(Args args)
    {
      dispatcher.AddAction<BattleResultPrizeAction>(args, _ =>
      {
        var action = dispatcher.GetAction<BattleResultPrizeAction>();
        action.ClickNextButtonEvent += () =>
        {
          dispatcher.RemoveAction<BattleResultPrizeAction>();
          ShowDeckView(args, 0);
        };
      });
    }

    /// <summary>
    /// With questInfo the deck screen is always shown. Without it, resultJson must hold "prize",
    /// and the deck screen appears only when its exp is above 0. For example, exp 0 or a missing
    /// exp key goes straight to Finish.
    /// </summary>
    void ShowDeckView(Args args, int deckIndex)
    {
      if (args.questInfo != null) {
        var deckArgs = new BattleResultDeckAction.Args(args.questInfo, args.resultJson, m_deckJson);

        dispatcher.AddAction<BattleResultDeckAction>(deckArgs, _ =>
        {
          var action = dispatcher.GetAction<BattleResultDeckAction>();
          action.ClickNextButtonEvent += () =>
          {
            dispatcher.RemoveAction<BattleResultDeckAction>();
            // A "new_card" key in the result inserts the gacha screen before Finish.
            if (args.resultJson.ContainsKey("new_card"))
            {
              ShowGachaView(args);
            }
            else
            {
              Finish();
            }
          };
        });
      } else {
        var currentPrize = (JsonDictionary)args.resultJson["prize"];
        int exp = 0;
        if (currentPrize.ContainsKey("exp")) {
          exp = (int)currentPrize["exp"];
        }
        if (exp > 0)
        {
          // Without questInfo, the caption is passed on so the deck screen can title itself.
          var deckArgs = new BattleResultDeckAction.Args(null, args.resultJson, m_deckJson, args.quest_caption);

          dispatcher.AddAction<BattleResultDeckAction>(deckArgs, _ =>
          {
            var action = dispatcher.GetAction<BattleResultDeckAction>();
            action.ClickNextButtonEvent += () =>
            {
              dispatcher.RemoveAction<BattleResultDeckAction>();
              Finish();
            };
          });
        }
        else
        {
          Finish();
        }
      }
    }

    void ShowGachaView(Args args)
    {
      dispatcher.AddAction<BattleResultGachaAction>(args, _ =>
      {
        var action = dispatcher.GetAction<BattleResultGachaAction>();
        // The gacha screen is only reached with questInfo set, so Finish here always moves to
        // MypageAction.
        action.ClickNextButtonEvent += Finish;
      });
    }

    void Finish()
    {
      if (m_args.questInfo != null) {
        // Chapter 10, stage 7 cleared for the first time while userSettings.evaluated is false
        // sets the evaluation flags on engine.user before moving on.
        if (m_args.questInfo.chapterId == 10 && m_args.questInfo.stageId == 7 && m_args.resultJson.ContainsKey("first_prize") && !engine.userSettings.evaluated)
        {
          engine.user.evaluationOpen = true;
          engine.user.evaluationType = Evaluation.QUEST;
        }
        dispatcher.MoveAction<MypageAction>(new MypageAction.Args("battle"));
      } else {
        // Without questInfo, the result sequence closes itself instead of changing scene.
        RemoveSelf();
      }
    }

    /// <summary>
    /// Returns the card list of the first usable deck entry. An entry that is neither a collection
    /// nor a dictionary with "cards" is removed from the caller's collection before it recurses.
    /// For example, [{name}, {cards: [a, b]}] drops the first entry and returns [a, b]. An empty
    /// collection returns null.
    /// </summary>
    JsonCollection GetCardsByDeck(JsonCollection decksJson)
    {
      // 返却するカードデータ
      JsonCollection cardsJson = null;
      if (decksJson.Count > 0)
      {
        var deckJson = decksJson[0];
        // デッキ内にカードデータが存在しているケースでは、処理終了
        if (deckJson.IsCollection)
        {
          cardsJson = (JsonCollection)deckJson;
        }
        else
        {
          if (((JsonDictionary)deckJson).ContainsKey("cards"))
          {
            cardsJson = (JsonCollection)deckJson["cards"];
          }
          else
          {
            // NOTE:deckJson[0]が想定と違う形だった場合は、配列から削除して再帰処理する
            decksJson.RemoveAt(0);
            return GetCardsByDeck(decksJson);
          }
        }
      }
      return cardsJson;
    }

    /// <summary>
    /// A null questInfo marks a non-quest result, and only that case uses quest_caption and
    /// deck_index.
    /// </summary>
    public class Args : ActionArgs
    {
      public readonly QuestInfo questInfo;
      public readonly JsonDictionary resultJson;
      public readonly string quest_caption;
      public readonly int deck_index;

      public Args(QuestInfo _questInfo, JsonDictionary resultJson, string _quest_caption = "", int _deck_index = 0)
      {
        questInfo = _questInfo;
        this.resultJson = resultJson;
        quest_caption = _quest_caption;
        deck_index = _deck_index;
      }
    }
  }
}
