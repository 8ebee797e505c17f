/*
 * Runs one battlefield battle screen from load to exit. OnViewLoad reads the Args, waits for the
 * effect bundle, queues unit, skill and background resources, fetches the current deck to show the
 * leader's policy, initializes the engine, wires UI and engine events, then waits for the queued
 * loads. OnViewAdd picks the BGM by cell type and activates the engine; OnViewMoved either
 * finishes at once on a finish cell with no battle or starts play. Battle results lead to Escape
 * (give up, then result screen), Finish (result screen) or back to the map, and fast-forward
 * speeds up Time.timeScale until OnViewRemove resets it.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Battle;
using Brirezo.Battlefield;
using Brirezo.Helpers;
using Brirezo.Commands;
using Brirezo.Net;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Or.DI;
using System;
using UniLinq;

namespace Brirezo.Views
{
public class BattlefieldBattleAction : Brirezo.Core.Action<BattlefieldBattleView>
{
  /// <summary>
  /// Read once in OnViewLoad; battleJson must hold a "units" collection of unit dictionaries.
  /// </summary>
  public class Args : ActionArgs
  {
    public readonly JsonDictionary       battleJson;
    public readonly Models.Battlefield   battlefield;
    public readonly SharedData           sharedData;
    /// <summary>
    /// When false, reaching a "finish" cell makes OnViewMoved call Finish directly instead of
    /// playing a battle.
    /// </summary>
    public readonly bool                 isBattle;

    public Args(JsonDictionary battleJson, Models.Battlefield battlefield, SharedData sharedData, bool isBattle)
    {
      this.battleJson = battleJson;
      this.battlefield = battlefield;
      this.sharedData = sharedData;
      this.isBattle = isBattle;
    }
  }

  private BattlefieldBattleEngine m_battleEngine;
  /// <summary>
  /// Looks up the engine in the scene on first use and caches it; if none is found the field stays
  /// null and the search repeats on the next access.
  /// </summary>
  public BattlefieldBattleEngine battleEngine
  {
    get {
      return
          m_battleEngine != null ? m_battleEngine :
          m_battleEngine = UnityEngine.Object.FindObjectOfType<BattlefieldBattleEngine>();
    }
  }

  private BattleResourceLoader m_resources;
  public BattleResourceLoader resources
  {
    get {
      return
          m_resources != null ? m_resources :
          m_resources = UnityEngine.Object.FindObjectOfType<BattleResourceLoader>();
    }
  }

  private Models.Battlefield m_battlefield;
  private SharedData m_sharedData;
  /// <summary>
  /// Stays true only until OnViewLoad copies the value from the Args.
  /// </summary>
  private bool m_isBattle = true;
  protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
  {
    // The 'as' cast gives null for args of another type, and the following field reads would then
    // throw.
    var arg = eventData.args as Args;

    m_battlefield   = arg.battlefield;
    m_sharedData    = arg.sharedData;
    m_isBattle      = arg.isBattle;

    yield return StartCoroutine(loadVisualEffectAsset());

    JsonCollection units = (JsonCollection)arg.battleJson["units"];
    // Each unit's idle resources are queued for its side; nothing is loaded until LoadWait at the
    // end of this method.
    foreach (JsonDictionary unitJson in units)
    {
      var unit = new Models.Unit(unitJson);
      resources.AddLoadUri(unit, unit.side, "idle");
    }
    resources.AddLoadUri("Shared/Skills/", false);
    resources.AddSkillDomain("skill_all_43", false);
    resources.AddSkillDomain("skill_all_other", false);

    var response = engine.rpc.ObtainResponse();
    // The deck reply is awaited because its cards feed both the tactics text and the voice request
    // below.
    yield return engine.rpc.CallWait(Commands.Deck.Get(m_battlefield.deckIndex), response);

    var cards = (JsonCollection)response.result["cards"];
    // Find returns the first card flagged as leader, or null if no card is.
    var leaderJson = (JsonDictionary)cards.Find(i => (bool)i["leader"]);
    view.tacticsText.text = CardHelper.GetPolicy(leaderJson);

    battleEngine.Initialize(arg.battleJson, arg.battlefield, arg.sharedData);
    resources.AddLoadUri("BattleBg/" + m_battlefield.battleBackground + "/" + m_battlefield.battleBackground + ".png", true);
    view.changeDeckButton.OnClickAsObservable().Subscribe(_ => OnClickChangeDeckButton());
    view.escapeButton.ClickEvent += OnClickEscapeButton;
    view.fastforwardButton.ChangeValueEvent += OnChangeFastforwardButton;
    view.deckSelector.ChangeEvent += OnDeckSelectorChange;
    battleEngine.FinishEvent += OnBattleFinish;
    battleEngine.ShowDeckSelectorEvent += ShowDeckSelector;

    // Cards without "card_id" are skipped. The voice reply is handled asynchronously, so
    // battleEngine.voices may be set only after the view has finished loading.
    var cardIds = new List<int>();
    var cardsJsonDref = cards.Select(i => (JsonDictionary)i).ToList();
    foreach (var card in cardsJsonDref)
    {
      if (!card.ContainsKey("card_id"))               { continue; }
      cardIds.Add((int)card["card_id"]);
    }
    Container.Get<RpcService>().Call(CardBook.GetCardsVoices(cardIds.ToArray()), result =>
      battleEngine.voices = result.dictionary
      // 保持されてるのは、サーバーから取ったカードの音声IDたちだけ
    );

    // GetInt returns 0 for a missing key, so the first visit starts at normal speed; any nonzero
    // stored value turns fast-forward on.
    var isFastMode = PlayerPrefs.GetInt("isBattleFieldFastMode");
    if (isFastMode == 0)
    {
      view.fastforwardButton.on = false;
    }
    else
    {
      view.fastforwardButton.on = true;
    }

    view.deckSelectorGroup.gameObject.SetActive(false);

    battleEngine.roundIndicator.round = m_battlefield.roundRemain;

    // Do wait for background loading

    yield return resources.LoadWait();
  }

  public IEnumerator loadVisualEffectAsset()
  {
    var req = new ParallelRequest();
    req.LoadIndex(null);
    req.LoadBundleAsync("LwfdatasVisualEffect/VisualEffects/", null, false);
    req.Request(null);
    while (!req.isDone)
    {
      yield return null;
    }
  }

  private void OnViewAdd()
  {
    // "next" and "finish" cells play battle2; every other cell type plays battle3.
    var cellType = m_battlefield.cells[m_battlefield.currentCellId].cellType;
    string bgm = "";
    switch (cellType)
    {
      case "next" :
        bgm = "battle2";
        break;
      case "finish" :
        bgm = "battle2";
        break;
      default:
        bgm = "battle3";
        break;
    }
    engine.sound.Bgm.Play(bgm, false, 0f, 0f);
    battleEngine.Activate();
    battleEngine.ChangeBackground(m_battlefield.battleBackground);
  }

  private void OnViewMoved()
  {
    // A finish cell reached without a battle skips play and goes straight to the Finish RPC.
    if (m_battlefield.cells[m_battlefield.currentCellId].cellType == "finish" && !m_isBattle)
    {
      Finish();
      return;
    }
    // Clears the special-voice flag for these two sticker ids and saves the settings before the
    // battle starts.
    var specialStickerIdsList = new List<string> { "10239001", "10749001" };
    foreach (string stickerId in specialStickerIdsList)
    {
      engine.userSettings.setIsPlaySpecialVoice(stickerId, false);
    }
    engine.userSettings.Save();

    battleEngine.Play();
  }

  private void OnViewRemove()
  {
    // 絶対に早送りの状態を解除しましょう
    // そうしないと、戦場を抜けたあとに 1.5 倍の状態で動いてしまいます
    Time.timeScale = 1f;

    // Battle sounds and cached sprites are also released here, so they are reloaded on the next
    // visit.
    resources.UnloadAllBattleSounds();
    engine.spriteCache.RemoveAll();
  }

  /// <summary>
  /// Checks run in order: null result escapes; round_remain 0 plays the lose effect, then escapes;
  /// an explicit win of false escapes; otherwise a finish cell calls Finish, and any other cell
  /// stores round_remain and returns to the map. Example: round_remain 3, win true, cell "next"
  /// gives roundRemain = 3 and a move to BattlefieldMapAction. A missing "win" counts as not lost.
  /// </summary>
  void OnBattleFinish(JsonDictionary resultJson, System.Action onComplete = null)
  {
    battleEngine.Pause();
    if (resultJson == null)
    {
      Escape();
      return;
    }
    else if ((int)resultJson["round_remain"] == 0)
    {
      engine.sound.Bgm.Stop();
      resources.LoadAndPlaySound("_30730100");
      var effect = EffectFactory.CreateScenarioEffect(battleEngine, "result_lose");
      effect.PlayOnce(() => Escape());
      return;
    }
    else if (resultJson["win"] != null && !(bool)resultJson["win"])
    {
      Escape();
      return;
    }

    var cellType = m_battlefield.cells[m_battlefield.currentCellId].cellType;
    if (cellType == "finish")
    {
      Finish();
    }
    else
    {
      m_battlefield.roundRemain = (int)resultJson["round_remain"];
      dispatcher.MoveAction<BattlefieldMapAction>(new BattlefieldMapAction.Args(m_battlefield, m_sharedData));
    }
  }

  /// <summary>
  /// Sound and the modal effect run only in the GiveUp callback; the raw reply is passed unchanged
  /// to the result screen.
  /// </summary>
  void Escape()
  {
    engine.rpc.Call(Commands.Battlefield.GiveUp(), result =>
    {
      engine.sound.Bgm.Stop();
      resources.LoadAndPlaySound("_30730200");

      view.escapeEffect.PlayModal(() => {
        dispatcher.MoveAction<BattlefieldResultAction>(
          new BattlefieldResultAction.Args((JsonDictionary)result)
        );
      });
    });
  }

  void Finish()
  {
    engine.rpc.Call(Commands.Battlefield.Finish(), result =>
    {
      // Plays voice "v011" for the card of the leader on the "right" side before the finish
      // effect.
      resources.LoadAndPlayVoice(battleEngine.unitManager.GetLeader("right").cardId, "v011");
      engine.sound.Bgm.Play("quest_result", true, 0, 100);
      resources.LoadAndPlaySound("_30890100");
      view.finishEffect.PlayModal(() => {
        dispatcher.MoveAction<BattlefieldResultAction>(
          new BattlefieldResultAction.Args((JsonDictionary)result)
        );
      });
    });
  }

  void OnClickEscapeButton()
  {
    // The popup opens only once the command manager has paused. Give up removes the popup and
    // escapes; cancel removes it, resets the escape button and resumes the battle.
    battleEngine.battleCommandManager.LazyPause(() => {
      dispatcher.AddPopupAction<BattlefieldEscapePopupAction>(new BattlefieldEscapePopupAction.Args(battleEngine.prizeBoxes),
      onAddedAction: (action) =>
      {
        // Handlers are attached in onAddedAction because the popup action only exists once it has been
        // added.
        var escapePopupAction = dispatcher.GetAction<BattlefieldEscapePopupAction>();
        escapePopupAction.GiveUpEvent += () => {
          dispatcher.RemoveAction<BattlefieldEscapePopupAction>();
          Escape();
        };
        escapePopupAction.CancelEvent += () => {
          dispatcher.RemoveAction<BattlefieldEscapePopupAction>();
          view.escapeButton.Reset();
          battleEngine.battleCommandManager.Resume();
        };
      }, onRemovedAction: null, showLoading: true);
    });
  }

  void OnChangeFastforwardButton(bool on)
  {
    m_sharedData.battleFastforward = on;
    // 1.5x speed affects every Time-scaled system, which is why OnViewRemove restores 1. The
    // stored 1 or 0 is read back by OnViewLoad.
    Time.timeScale = on ? 1.5f : 1f;
    if (on)
    {
       PlayerPrefs.SetInt("isBattleFieldFastMode", 1);
    }
    else
    {
       PlayerPrefs.SetInt("isBattleFieldFastMode", 0);
    }
  }

  void OnClickChangeDeckButton()
  {
    // Acts as a toggle. While the selector is hidden, the button is disabled, the round is paused,
    // decks are fetched and the selector is shown. While it is shown, the chosen deck number is
    // saved as deckIndex, the selector is hidden and the round resumes with that deck.
    if (!view.deckSelectorGroup.gameObject.activeInHierarchy)
    {
      view.changeDeckButton.interactable = false;
      battleEngine.PauseRound(() => {
        engine.rpc.Call(Commands.Battlefield.GetDecks(), result => {
          ShowDeckSelector((JsonCollection)result);
        });
      });
    }
    else
    {
      int currentDeckNumber = view.deckSelector.currentDeckNumber;
      m_battlefield.deckIndex = currentDeckNumber;
      view.deckSelectorGroup.gameObject.SetActive(false);
      battleEngine.ResumeRound(currentDeckNumber);
    }
  }

  /// <summary>
  /// Also raised by the engine's ShowDeckSelectorEvent; it preselects the battlefield's current
  /// deck index.
  /// </summary>
  private void ShowDeckSelector(JsonCollection decks)
  {
    view.deckSelectorGroup.gameObject.SetActive(true);
    view.deckSelector.SetData(decks, false);
    view.deckSelector.Select(m_battlefield.deckIndex);
  }

  private void OnDeckSelectorChange(int deckNumber)
  {
    var deckJson = (JsonCollection)view.deckSelector.GetDeckJson(deckNumber);
    // Enables deck change only if the chosen deck has a unit with now_life above 0. Example: every
    // unit at now_life 0 makes Find return null, so the button is disabled.
    view.changeDeckButton.interactable = deckJson.Find(unit => (int)unit["now_life"] > 0) != null;
  }
}
}
