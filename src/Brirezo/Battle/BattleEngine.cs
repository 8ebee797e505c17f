/*
 * Runs a quest's battle scene on a Unity object. Initialize builds the unit, quest-command and
 * battle-command managers from quest JSON, or from a restore payload that wraps the quest under
 * "base". Update then advances quest commands every frame, and battle commands only once a round
 * has started, but only after Activate and Play and while no resources are loading. Next, choices
 * and scenario skip reload the JSON and rebuild the command queues. Outcomes and choices are
 * handed to subscribers through the events, and effect helpers pause the battle queue until their
 * animations end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Or;
using Or.Serialization;
using Or.DI;

using Brirezo;
using Brirezo.AS;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Views.Battle;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Net;
using Brirezo.Commands;

using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.Commands;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Components.Battle;

namespace Brirezo.Battle
{
    /// <summary>
    /// The resources getter fetches this loader with GetComponent, so the attribute guarantees that
    /// call finds one.
    /// </summary>
    [RequireComponent(typeof(BattleResourceLoader))]
    public class BattleEngine : MonoBehaviour
    {
        /// <summary>
        /// FinishBattle compares its counter with this value using "greater than", so resources are
        /// first cleared on the fourth finished battle.
        /// </summary>
        private const int ResourcesClearCount = 3;

        #region Variables

        private BattleResourceLoader m_resources;
        [SerializeField] private Fairy m_fairy;

        #endregion

        #region Delegate

        /// <summary>
        /// Subscribers must be attached before Win, Lose, QuestClear, Finish or ShowChoices run,
        /// because those invoke their events without a null check; only GiveUpEvent is guarded.
        /// </summary>
        public event System.Action<System.Action> WinEvent;
        public event System.Action<System.Action<JsonObject>> LoseEvent;
        public event System.Action<JsonDictionary, System.Action> FinishEvent;
        public event System.Action<JsonCollection, System.Action<string>> ShowChoicesEvent;
        public event System.Action<System.Action> QuestClearEvent;
        public event System.Action GiveUpEvent;

        #endregion

        #region Constants

        /// <summary>
        /// Indexed by a unit's transmigrationCount in CreateTransmigrationEffect, so counts from 0
        /// to 3 are valid; indexes 0 and 1 share the same name.
        /// </summary>
        private string[] positionNames = {
            "syunin",
            "syunin",
            "kachou",
            "jichou",
        };

        #endregion

        #region Inspector

        /// <summary>
        /// Starts empty and is replaced from the "boxes" entry when Initialize restores a quest.
        /// </summary>
        public PrizeBoxes prizeBoxes = new PrizeBoxes();

        #endregion

        #region Properties

        public BattleResourceLoader resources
        {
            get
            {
                // Looks the loader up once, then caches it in m_resources.
                return (m_resources != null) ? m_resources : m_resources = GetComponent<BattleResourceLoader>();
            }
        }
        public UnitManager unitManager { get; protected set; }
        public QuestCommandManager questCommandManager { get; protected set; }
        public BattleCommandManager battleCommandManager { get; protected set; }
        public Fairy fairy { get { return m_fairy; } }
        public BattleSharedData shared { get; protected set; }
        public JsonDictionary restoreJson { get; private set; }
        public bool isBattleStarted { get; protected set; }

        /// <summary>
        /// Reads through battleCommandManager, so it is valid only after Initialize.
        /// </summary>
        public int currentTurnIndex { get { return battleCommandManager.currentTurnIndex; } }
        /// <summary>
        /// Write-only; it forwards to the player-skill button group.
        /// </summary>
        public bool enablePlayerSkillButton { set { buttons.intaractable = value; } }

        public JsonDictionary voices { get; set; }
        public QuestInfo questInfo { get; protected set;}
        #endregion
        #region Rebinds
        public GameObject battleCanvas;
        public Brirezo.AS.Sprite background;
        public ImageFader battleOverlay;
        public ImageFader screenOverlay;
        public IndicatorUIGroup indicator;
        public PlayerSkillUIGroup buttons;
        public ChatUIGroup chat;
        public SkillTicker tickerAlly, tickerEnemy;
        public PrizeBoxesIndicator prizeBoxesIndicator;
        public RoundEffect roundEffect;
        public GiveupButton giveupButton;
        #endregion

        #region Internal

        /// <summary>
        /// Set by Activate; until then Update does nothing at all.
        /// </summary>
        protected bool m_isActivate;
        /// <summary>
        /// Toggled by Play and Pause; it gates command updates in Update.
        /// </summary>
        protected bool m_isPlay;
        /// <summary>
        /// True while a LoadWait coroutine runs, so Update doesn't advance commands against
        /// half-loaded resources.
        /// </summary>
        protected bool m_isResourceLoading;
        private System.Action<float> m_currentState;
        /// <summary>
        /// Set by OnScenarioSkip and not cleared here; afterwards ReloadJson marks every reloaded
        /// quest JSON with "skip", and Next sends it with the RPC.
        /// </summary>
        private bool m_isForceSkip;
        private JsonDictionary m_questJson;
        /// <summary>
        /// Kept only when it carries "command_index"; OnScenarioSkip reads that index to rebuild
        /// commands from the quest's end.
        /// </summary>
        private JsonDictionary m_finishJson;

        /// <summary>
        /// Increments once per FinishBattle and is compared with ResourcesClearCount.
        /// </summary>
        private int ResourcesClearCounter;
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Must run before Activate, Play or Update, because the managers and shared data are
        /// created here.
        /// </summary>
        public void Initialize(JsonDictionary raw,QuestInfo quest_info_raw)
        {

            unitManager = new UnitManager();
            questCommandManager = new QuestCommandManager();
            battleCommandManager = new BattleCommandManager();

            // A payload holding "base" counts as a restore: the whole payload is kept in
            // restoreJson and the inner "base" object becomes the quest JSON.
            var restore = raw.ContainsKey("base");

            restoreJson = restore ? raw : null;
            m_questJson = restore ? (JsonDictionary)raw["base"] : raw;
            this.questInfo = quest_info_raw;
            shared = new BattleSharedData(m_questJson);

            if (restore) {
                prizeBoxes = new PrizeBoxes((JsonDictionary)restoreJson["boxes"]); // 宝箱情報を復元します。
            }
            // Runs on both fresh and restored starts, so the indicator always reflects the current
            // prizeBoxes.
            prizeBoxesIndicator.Initialize(prizeBoxes); // クエスト開始時、リザルト結果として前回クエストの残骸が残ってしまうのを防ぐ。


            // unit
            unitManager.Create(shared.unitsJson);
            // The president is always created, and hasPresident only switches its visibility.
            unitManager.CreatePresident();
            unitManager.president.visible = shared.hasPresident;

            SetFairy();

            //command
            var builder = new QuestCommandBuilder();
            // A restore rebuilds commands from the whole payload; a fresh start builds from
            // shared.raw's "commands" beginning at index 0.
            var entryCommand = restore ? builder.RestoreCommands(raw) : builder.BuildCommands((JsonCollection)shared.raw["commands"], 0);
            questCommandManager.Entry(entryCommand);
        }

        // 子からコールされます。
        protected virtual void Update()
        {
            if (m_isActivate == false) {
                return;
            }

            // StartCoroutine runs LoadAsyncResource up to its first yield at once, so
            // m_isResourceLoading is already true when this frame returns.
            if (resources.existsAsyncLoadInfo) {
                StartCoroutine(LoadAsyncResource());
                return;
            }

            // Battle commands advance only after PlayRound's completion sets isBattleStarted,
            // while quest commands advance whenever play is on.
            if (m_isPlay && !m_isResourceLoading) {
                questCommandManager.Update();
                if (isBattleStarted) {
                    battleCommandManager.Update();
                }
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Replaces the quest JSON and shared data in place and keeps the existing unit and command
        /// managers.
        /// </summary>
        public void ReloadJson(JsonDictionary questJson)
        {
            if (m_isForceSkip) {
                // Any existing "skip" entry is removed first, so the added true value replaces it.
                if (questJson.ContainsKey("skip")) {
                    questJson.Remove("skip");
                }
                questJson.AddObject("skip", true);
            }
            m_questJson = questJson;
            shared = new BattleSharedData(questJson);
            // Cleared so later code no longer treats the quest as restored.
            restoreJson = null;

            unitManager.president.visible = shared.hasPresident;
        }

        public virtual void Activate()
        {
            m_isActivate = true;
            // Every unit starts its idle motion at once when the engine is activated.
            Array.ForEach(unitManager.GetAll(), i => i.PlayMotion("idle", 0));
        }
        public virtual void Play()
        {
            m_isPlay = true;
        }
        public void Pause()
        {
            m_isPlay = false;
        }
        public void LazyPause(System.Action callback)
        {
            battleCommandManager.LazyPause(() => { callback(); });
        }
        public void Resume()
        {
            if (isBattleStarted) {
                battleCommandManager.Resume();
            }
        }
        /// <summary>
        /// Before a battle starts, this resumes the first QuestCommandSystem in the quest queue;
        /// the cast expects one to be queued.
        /// </summary>
        public void ResumeTutorial()
        {
            if(isBattleStarted)
            {
                battleCommandManager.Resume();
            }
            else
            {
                var command = questCommandManager.Find(i => i is QuestCommandSystem);
                ((QuestCommandSystem)command).Resume();
            }
        }

        public IEnumerator LoadAsyncResource()
        {
            m_isResourceLoading = true;
            yield return resources.LoadWait();
            m_isResourceLoading = false;
        }

        // UnitJsonを更新します。
        public IEnumerator LoadAsyncResourceReloadUnit()
        {
            // The loading flag stays true for the whole sequence, so Update advances no commands
            // until units, fairy and commands are rebuilt.
            m_isResourceLoading = true;
            yield return resources.LoadWait();

            // BGMs are read from the new shared.raw, which ReloadJson has already replaced.
            yield return LoadBgms(shared.raw);
            // ユニット情報を更新します。
            unitManager.Reload(shared.unitsJson);
            SetFairy();
            // コマンドビルダー
            questCommandManager.Clear();
            questCommandManager.Build((JsonCollection)shared.raw["commands"]);

            m_isResourceLoading = false;
        }
        #endregion

        #region リスナー(押される)
        /// <summary>
        /// The RPC callback reloads the JSON, queues idle-motion loads for each returned unit, and
        /// then rebuilds units and commands in the coroutine.
        /// </summary>
        public void Next(int next)
        {
            chat.Hide();
            Container.Get<RpcService>().Call(Quest.Next(next, m_isForceSkip), delegate(JsonObject result) {
                // データの再構築
                ReloadJson((JsonDictionary)result);
                shared.unitsJson.ForEach((unitJson) => {
                    var unit = new Unit((JsonDictionary)unitJson);
                    resources.AddLoadUri(unit, unit.side, new string[]{"idle"});
                });
                StartCoroutine(LoadAsyncResourceReloadUnit());
            });
        }

        /// <summary>
        /// Requires SetFinishJson to have stored a finish JSON with "command_index", because the
        /// rebuilt queue starts at that index.
        /// </summary>
        public void OnScenarioSkip()
        {
            chat.Hide();
            m_isForceSkip = true;
            // Reloading the current JSON with m_isForceSkip set adds the "skip" flag before
            // commands are rebuilt.
            ReloadJson(m_questJson);
            SetFairy();

            // クエスト終了時インデックス値。
            int commandIdx = (int)m_finishJson["command_index"];
            questCommandManager.Clear();

            // 現状、クリアボタンが押された際のみ、QuestClear 想定していなかった場合はバグになるかも。
            var builder = new QuestCommandBuilder();
            var entryCommand = builder.BuildCommands((JsonCollection)shared.raw["commands"], commandIdx);
            questCommandManager.Entry(entryCommand);
        }

        // 選択肢で進むパターンで使用します。
        public void JumpQuestCommands(string labelName)
        {
            var list = (JsonCollection)shared.raw["commands"];
            // Finds the "label" command whose "label_name" matches the chosen label; the rebuilt
            // queue is taken from the list using index + 2.
            var index = list.FindIndex(command => (string)command["command_type"] == "label" && (string)command["label_name"] == labelName);

            var newObject = new JsonCollection(list.Splice(index + 2));

            questCommandManager.Clear();
            questCommandManager.Build(newObject);
        }

        public void ChangeBackground(string backgroundName)
        {
            var loader = Container.Get<AssetLoadService>();
            // The name fills both placeholders, so "forest" loads "BattleBg/forest/forest.png"
            // from the asset bundle.
            background.sprite = loader.LoadBundleAsset<UnityEngine.Sprite>(string.Format("BattleBg/{0}/{0}.png", backgroundName));
        }

        public void ShowIndicator()
        {
            indicator.Show(false);
            buttons.fader.Show(0.5f);
        }
        public void HideIndicator()
        {
            indicator.Hide();
            buttons.fader.Hide(0.5f);
        }

        public void ShowChoices(JsonCollection choicesJson)
        {
            chat.Hide();
            // OnSelectedChoice is the callback the subscriber calls with the chosen label name.
            ShowChoicesEvent(choicesJson, OnSelectedChoice);
        }

        private void OnSelectedChoice(string labelName)
        {
            // Chat was hidden when the choices were shown, and the skip button is enabled again
            // before jumping to the label.
            chat.scenarioSkipButton.interactable = true;
            JumpQuestCommands(labelName);
        }

        #endregion

        #region Battle Method

        public void InvokePlayerSkill(Brirezo.Models.PlayerSkill playerSkill)
        {
            // Engine input stays disabled until the CommandPlayerSkill callback sets it back to
            // true.
            Container.Get<Engine>().interactable = false;

            // The chain is created from an empty JSON object, and the cut-in effect is entered
            // before the skill so it plays first.
            var chain = new CommandChain((JsonDictionary)Json.Deserialize("{}"));
            chain.Entry(new CommandEffect(new Hashtable{
                {"command_type", "effect"},
                {"effect_name", "MC_playerSkill"},
                {"effect_type", "playerSkill"},
                {"sound_name", "_26010201"}
            }.ToJson()));
            chain.Entry(new CommandPlayerSkill(playerSkill.playerSkillId, battleCommandManager.currentTurnIndex, delegate {
                Container.Get<Engine>().interactable = true;
            }));
            // Any queued battle commands are dropped, so the skill chain runs next.
            battleCommandManager.Clear();
            battleCommandManager.Entry(chain);
        }

        public void Win(System.Action onComplete){
            WinEvent(onComplete);
        }
        public void Lose(System.Action<JsonObject> onRetry){
            LoseEvent(onRetry);
        }
        public void QuestClear(System.Action onComplete){
            ClearAllResources();
            QuestClearEvent(onComplete);
        }
        public void Finish(JsonDictionary result, System.Action onComplete = null){
            // A missing callback becomes a no-op, so subscribers can always call it.
            onComplete = (onComplete == null) ? () => {} : onComplete;
            FinishEvent(result, onComplete);
        }
        public void OnGiveup(){
            if (GiveUpEvent != null) {
                GiveUpEvent();
            }
        }

        public void BuildBattleCommands(JsonDictionary raw, JsonCollection stopTurns = null)
        {
            // The battle counts as not started until PlayRound's effect completes.
            isBattleStarted = false;
            battleCommandManager.Build(raw, stopTurns);
        }

        public void PlayRound(int round, System.Action onComplete)
        {
            // isBattleStarted is set before onComplete runs, so the callback already sees the
            // battle as running.
            roundEffect.PlayRound(round, () => { isBattleStarted = true; onComplete(); });
        }

        public void FinishBattle()
        {
            //以下の条件でバトルリソースを開放
            //同一の会話回数が3を超えた場合に開放

            ResourcesClearCounter++;

            // Example: the calls raise the counter to 1, 2 and 3 with no clear, and the fourth
            // call reaches 4, which exceeds 3 and clears everything.
            if(ResourcesClearCounter > ResourcesClearCount)
            {
                ClearAllResources();
            }


            HideIndicator();
            isBattleStarted = false;
        }

        /// <summary>
        /// Resource cleanup runs before the asset service unloads unused assets, which frees what
        /// the loader released.
        /// </summary>
        public void ClearAllResources()
        {
            resources.Cleanup();
            resources.domains.ClearSkillDomain();
            resources.UnloadAllBattleSounds();
            Container.Get<AssetLoadService>().UnloadUnusedAssets();
        }

        public void SetFairy()
        {
            // Moves the fairy under the battle canvas and binds it to the president each time
            // units are rebuilt.
            fairy.transform.SetParent(battleCanvas.transform);
            fairy.SetFairy(unitManager.president);
        }

        public void ShowPresident()
        {
            // The president fades only when the quest has one, while the fairy always fades.
            if (shared.hasPresident) {
                unitManager.president.FadeIn(0.3f);
            }
            fairy.FadeIn(0.3f);
        }

        public void HidePresident()
        {
            if (shared.hasPresident) {
                unitManager.president.FadeOut(0.3f);
            }
            fairy.FadeOut(0.3f);
        }
        #endregion

        #region Transmigrate
        /// <summary>
        /// Keeps living units whose transmigrationCount is above zero, so positionNames is indexed
        /// from 1.
        /// </summary>
        public BattleUnit[] GetTransmigratedUnits(BattleUnit[] units)
        {
            return Array.FindAll(units, (i) => {
                return i.model.transmigrationCount > 0 && !i.model.isDeath;
            });
        }

        /// <summary>
        /// Keeps living units that have a rule effect name set.
        /// </summary>
        public BattleUnit[] GetRuleUnits(BattleUnit[] units)
        {
            return Array.FindAll(units, (i) => {
                return i.model.ruleEffect != null && !i.model.isDeath;
            });
        }

        /// <summary>
        /// The battle queue resumes only from the last effect's completion callback, so the targets
        /// array is expected to be non-empty.
        /// </summary>
        public void ShowTransmigrationEffects(BattleUnit[] targets)
        {
            var effects = new List<Effect>();
            Array.ForEach(targets, (i) => {
                // The "add" types and the "BattleShadow" layer override
                // CreateTransmigrationEffect's defaults.
                var effect = CreateTransmigrationEffect(i, "career_up_effect_n2", "add", "add", "BattleShadow");
                effects.Add(effect);
            });
            battleCommandManager.Pause(() => {
                var se = Container.Get<SoundService>().Se;
                se.Load("_31002400", () => {
                    se.Play("_31002400", true);
                });
                // Each effect removes itself when it finishes, and the battle resumes once the
                // list is empty.
                effects.ForEach(i => i.PlayOnce(30, () => {
                    effects.Remove(i);
                    if (effects.Count == 0) {
                        battleCommandManager.Resume();
                    }
                }));
            });
        }

        public Effect CreateTransmigrationEffect(BattleUnit unit, string _EffectName = "career_up_effect_n2", string _lwfType = "normal", string _MCType = "normal", string _Layer = "BattleEffect")
        {
            Effect effect;
            string _layer = _Layer;
            // Example: count 2 with MCType "add" gives the clip name "career_up_kachou_add_MC".
            effect = EffectFactory.CreateEffect(this, _EffectName, "career_up_" + positionNames[unit.model.transmigrationCount] + "_" + _MCType + "_MC", false, _layer, _lwfType);
            // Parenting to the unit and placing the clip at the unit's center keeps the effect on
            // that unit.
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = unit.model.center;
            return effect;
        }

        public Effect CreateWeaponEffect(BattleUnit unit, string _EffectName = "", string _MCName = "", string _lwfType = "normal")
        {
            // This uses CreateVisualEffect, not the CreateEffect used by the other helpers.
            var effect = EffectFactory.CreateVisualEffect(this, _EffectName, _MCName, false, "BattleEffect", _lwfType);
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = new Vector2(unit.model.center.x, unit.model.center.y);
            return effect;
        }

        // 武器 天候 エフェクト以外のときにeffectnameとmcnameをださせるようにした。
        public Effect CreateDungeonEffect(BattleUnit unit, string _mcname, string _EffectName = "dungeon",string _lwfType = "normal", string _MCType = "normal", string _Layer = "BattleEffect")
        {
            Effect effect;
            string _layer = _Layer;
            // The caller supplies the clip name directly, and the effect name defaults to
            // "dungeon".
            effect = EffectFactory.CreateEffect(this, _EffectName, _mcname, false, _layer, _lwfType);
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = unit.model.center;
            return effect;
        }
        #endregion

        #region Bgm

        /// <summary>
        /// Accepts either a restore payload or plain quest JSON, unwrapping "base" when present.
        /// </summary>
        public IEnumerator LoadBgms(JsonDictionary _questJson)
        {
            var ss = Container.Get<SoundService>();
            var bgms = new List<string>();
            {   // 使用するBGMを取得

                // シナリオBGM
                var base_json = _questJson.ContainsKey("base") ? (JsonDictionary)_questJson["base"] : _questJson;
                if (base_json != null) {

                    if (base_json.ContainsKey("commands") ) {
                        var commands = (JsonCollection)base_json["commands"];
                        if (commands != null) {
                            var array = new List<JsonDictionary>();
                            array = commands.Select(a => (JsonDictionary)a).ToList();
                            foreach (var _array in array) {
                                JsonDictionary command = null;
                                command = _array;
                                // Only commands whose "command_type" is "bgm" and that carry
                                // "bgm_name" add a name, so duplicates stay in the list.
                                if (command.ContainsKey("command_type") && (string)command["command_type"] == "bgm" && command.ContainsKey("bgm_name")) {
                                    bgms.Add(command["bgm_name"].ToString());
                                }
                            }
                        }
                    }
                }

                // With no BGM commands, nothing is loaded and the coroutine ends at once.
                if (bgms.Count > 0) {
                    // Loading finishes before the BGM list is initialized with the same names.
                    yield return StartCoroutine(ss.loadBGMs(bgms.ToArray()));
                    yield return StartCoroutine(ss.InitializeBGMList(bgms.ToArray()));
                }
            }
        }
        #endregion

        #region Other
        // treasuredropが設定されている場合のみ、再生してください。格納された値で、宝箱の絵をだします。
        public void setDungeonTreasureBoxCount(BattleUnit _unit){
            // Adds one box drawn with the unit's TreasureDropRarity.
            prizeBoxesIndicator.DungeonBoxAdd (prizeBoxes, _unit.TreasureDropRarity);
        }

        public void setDungeonTreasureBoxCount_forRarity(int _rarity){
            // Same as the unit version, but the rarity is passed in directly.
            prizeBoxesIndicator.DungeonBoxAdd (prizeBoxes, _rarity);
        }

        public void SetFinishJson(JsonDictionary json){
            // Null input or JSON without "command_index" leaves the previous finish JSON in place.
            if (json != null && json.ContainsKey("command_index")) {
                m_finishJson = json;
            }
        }


        /// <summary>
        /// Works like ShowTransmigrationEffects but plays no sound effect and gives each clip 40 to
        /// its PlayOnce call.
        /// </summary>
        public void ShowRuleEffects(BattleUnit[] targets)
        {
            var effects = new List<Effect>();
            Array.ForEach(targets, (i) => {
                var effect = CreateRuleEffect(i);
                effects.Add(effect);

            });

            battleCommandManager.Pause(() => {
                effects.ForEach(i => i.PlayOnce(40, () => {
                    effects.Remove(i);
                    if (effects.Count == 0) {
                        battleCommandManager.Resume();
                    }
                }));
            });
        }

        public Effect CreateRuleEffect(BattleUnit unit, string _EffectName = "scenario", string _lwfType = "normal", string _MCType = "normal", string _Layer = "BattleEffect")
        {
            Effect effect;
            string _layer = _Layer;
            var helperString = "";
            helperString = unit.model.ruleEffect;
            string _mcName = "";
            // The clip name is the unit's ruleEffect value with the "helper_unit_" prefix.
            _mcName = "helper_unit_" + helperString;
            effect = EffectFactory.CreateEffect(this, _EffectName, _mcName, false, _layer, _lwfType);
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = unit.model.center;
            return effect;
        }
        #endregion
    }
}
