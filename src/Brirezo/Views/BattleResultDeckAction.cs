/*
 * Shows how each deck card grew after a battle and plays one level-up voice. OnViewLoad stores the
 * quest, result and deck JSON, sets the title and hands the deck and "growth_cards" to the unit
 * panels, whose animation OnViewAdd starts. The first press of the next button skips the
 * animation, and a later press raises ClickNextButtonEvent, which the listener uses to move on.
 * When the panels report completion, OnComplete picks a random deck card that gained a level and
 * plays its voice.
 */
namespace Brirezo.Views
{
  using Brirezo.Battle.Extensions;
  using Components.BattleResult;
  using Commands;
  using Brirezo.Core;
  using Brirezo.Helpers;
  using Brirezo.Models;
  using Brirezo.Net;
  using Or.Serialization;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using Views.BattleResult;
  using UniRx;


  public class BattleResultDeckAction : Brirezo.Core.Action<BattleResultDeckView>
  {
    private QuestInfo m_questInfo;
    private JsonDictionary m_resultJson;
    private JsonDictionary m_deckJson;
    /// <summary>
    /// False while the panels animate. It is set by a skip or by completion, and it decides whether
    /// a next-button press leaves the screen.
    /// </summary>
    private bool m_animated;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      var args = eventData.args as Args;
      m_questInfo = args.questInfo;
      m_resultJson = args.resultJson;
      m_deckJson = args.deckJson;
      
      if (m_questInfo != null) {
        view.resultTitle.Initialize(m_questInfo.stageId, m_questInfo.questName);
      } else {
        // Without questInfo, the caption is shown with the dungeon title image.
        view.resultTitle.Initialize2(args.quest_caption, ResultQuestTitle.titleImageParams.DUNGEON);
      }

      view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());

      // resultJson must contain "growth_cards" as a collection, and the same list is read again in
      // OnComplete.
      view.unitPanels.Initialize(m_deckJson, (JsonCollection)m_resultJson["growth_cards"]);
      view.unitPanels.CompleteEvent += OnComplete;

      yield break;
    }

    void OnViewAdd()
    {
      view.unitPanels.Play();
    }

    public event System.Action ClickNextButtonEvent;

    void OnClickNextButton()
    {
      if (m_animated)
      {
        // The event has no default handler, so a subscriber must be attached before this runs, as
        // BattleResultAction does in its AddAction callback.
        ClickNextButtonEvent();
      } else {
        // Skipping marks the screen as animated at once, so the next press leaves the screen even
        // before CompleteEvent fires.
        view.unitPanels.Skip();
        m_animated = true;
      }
    }

    // 表示完了
    void OnComplete()
    {
      // Unsubscribing keeps the voice from playing more than once if the panels complete again.
      view.unitPanels.CompleteEvent -= OnComplete;
      m_animated = true;

      // 成長カードのうちレベルが上がっていたらボイス
      var growthCards = (JsonCollection)m_resultJson["growth_cards"];
      var levelupCards = growthCards.FindAll(growthCard => ((JsonDictionary)growthCard).ContainsKey("level") && (int)growthCard["level"] > 0);
      if (levelupCards.Count == 0)
      {
        return;
      }
      var cardsJson = (JsonCollection)m_deckJson["cards"];
      // Growth entries and deck cards are matched by card_seq_id. For example, a growth entry
      // {card_seq_id: 5, level: 1} with deck cards 3 and 5 leaves only card 5 as a candidate.
      var deckedLevelupCards = cardsJson.FindAll(cardJson => { var cardSeqId = (long)cardJson["card_seq_id"]; return levelupCards.Find(i => (long)i["card_seq_id"] == cardSeqId) != null;});
      if (deckedLevelupCards.Count == 0) {
        return;
      }
      // The int Range excludes its upper bound, so rnd always indexes an existing card.
      var rnd = UnityEngine.Random.Range(0, deckedLevelupCards.Count);
      var card = new Card((JsonDictionary)deckedLevelupCards[rnd]);
      var charaVoicePath = Brirezo.Helpers.SoundHelper.GetCharaVoicePath((int)card.cardId, "v012");
      engine.sound.Voice.LoadAtPath(charaVoicePath, () =>
      {
        engine.sound.Voice.Play((int)card.cardId, "v012", true);
      });
    }

    public class Args : ActionArgs
    {
      public readonly QuestInfo questInfo;
      public readonly JsonDictionary resultJson;
      public readonly JsonDictionary deckJson;
      public readonly string quest_caption;

      public Args(QuestInfo questInfo, JsonDictionary resultJson, JsonDictionary deckJson, string _quest_caption = "")
      {
        this.questInfo = questInfo;
        this.resultJson = resultJson;
        this.deckJson = deckJson;
        quest_caption = _quest_caption;
      }
    }
  }
}
