/*
 * Plays a quest scenario frame by frame. Initialize builds BattleSharedData, the units and one
 * entry command, either from fresh quest JSON or from restore data kept under "base". Update then
 * steps the command manager, but only after Activate and while playing. Asset loading gates every
 * step: pending async loads are started first, and m_isResourceLoading holds commands back until
 * they finish. Next and OnSelectedChoice rebuild the command list during play. Next first asks the
 * server for the new scene, then reloads its units and BGMs before rebuilding. Choices and quest
 * clear are handed to subscribers of the two events, which must be attached before ShowChoices or
 * QuestClear runs, since both raise them without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Battle;
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Components.Battle;
using Brirezo.Components.Scenario;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Scenario.Commands;

namespace Brirezo.Scenario
{
    /// <summary>
    /// シナリオ再生エンジン: クエストのシナリオJSONからユニットとコマンドを組み立て、毎フレームコマンドを進める.
    /// </summary>
    [RequireComponent(typeof(ScenarioResourceLoader))]
    public class ScenarioEngine : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Filled on the first read of resources. RequireComponent keeps a ScenarioResourceLoader
        /// on the same object, so the GetComponent there finds one.
        /// </summary>
        private ScenarioResourceLoader m_resources;
        [SerializeField] private Fairy m_fairy;

        #endregion

        #region Delegate

        /// <summary>
        /// Receives the choice list and OnSelectedChoice; the subscriber must call that callback
        /// with the chosen label name.
        /// </summary>
        public event System.Action<JsonCollection, System.Action<string>> ShowChoicesEvent;
        public event System.Action<System.Action> QuestClearEvent;

        #endregion

        #region Constants

        /// <summary>
        /// Indexed by the unit's transmigration count in CreateTransmigrationEffect; counts 0 and 1
        /// both pick the first name.
        /// </summary>
        private string[] positionNames = {
            "syunin",
            "syunin",
            "kachou",
            "jichou",
        };

        #endregion

        #region Properties

        public ScenarioResourceLoader resources
        {
            // Caches the component in m_resources. Unity's overloaded != also treats a destroyed
            // component as null, so it is fetched again in that case.
            get { return (m_resources != null) ? m_resources : m_resources = GetComponent<ScenarioResourceLoader>(); }
        }
        public ScenarioUnitManager unitManager { get; protected set; }
        public ScenarioCommandManager scenarioCommandManager { get; protected set; }
        public Fairy fairy { get { return m_fairy; } }
        /// <summary>
        /// Replaced whole in Initialize and in Next's RPC callback. LoadAsyncResourceReloadUnit and
        /// OnSelectedChoice read whichever instance is current at that moment.
        /// </summary>
        public BattleSharedData shared { get; protected set; }

        /// <summary>
        /// ターン（戦闘演出）のコマンドが再生中かどうか.
        /// </summary>
        public bool isBattleStarted
        {
            // False before Initialize, while the manager is still null. After that it is true
            // while any CommandTurn is in the manager, triggered or not.
            get { return scenarioCommandManager != null && scenarioCommandManager.Find(i => i is CommandTurn) != null; }
        }

        #endregion

        #region Rebinds

        public GameObject battleCanvas;
        public Brirezo.AS.Sprite background;
        public ImageFader battleOverlay;
        public ImageFader screenOverlay;
        public ScenarioChatUIGroup chat;

        #endregion

        #region Internal

        /// <summary>
        /// Gates Update as a whole: nothing, not even asset loading, happens before Activate.
        /// m_isPlay only stops command stepping, and the load coroutines hold m_isResourceLoading
        /// true.
        /// </summary>
        protected bool m_isActivate;
        protected bool m_isPlay;
        protected bool m_isResourceLoading;
        private int m_questId;
        private JsonDictionary m_finishJson;
        /// <summary>
        /// A single slot: calling LazyPause again before the first one fires replaces the earlier
        /// callback, which then never runs.
        /// </summary>
        private System.Action m_lazyPauseCallback;

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// questJson は QuestBook.Enter の結果. "base" を持つときは中断からの復帰データ.
        /// </summary>
        public void Initialize(int questId, JsonDictionary raw)
        {
            // Kept so that Next can send it back through QuestBook.Next.
            m_questId = questId;

            unitManager = new ScenarioUnitManager();
            scenarioCommandManager = new ScenarioCommandManager();

            // With restore data, shared comes from raw["base"], while RestoreCommands below still
            // gets the whole raw dictionary.
            var restore = raw.ContainsKey("base");
            shared = new BattleSharedData(restore ? (JsonDictionary)raw["base"] : raw);

            // unit
            unitManager.Create(shared.unitsJson);
            // The president is added after the listed units. SetFairy binds to it, so that call
            // has to follow this one.
            unitManager.CreatePresident();
            unitManager.president.visible = shared.hasPresident;

            SetFairy();

            // command: units and shared data must exist first, the builder reads them.
            var builder = new ScenarioCommandBuilder();
            var entryCommand = restore ? builder.RestoreCommands(raw) : builder.BuildCommands((JsonCollection)shared.raw["commands"], 0);
            scenarioCommandManager.Entry(entryCommand);
        }

        protected virtual void Update()
        {
            if (!m_isActivate) return;

            // Commands queue their assets while being built; they are loaded before any command runs.
            if (resources.existsAsyncLoadInfo)
            {
                // The frame ends after starting the load. From then on m_isResourceLoading keeps
                // commands from running until LoadWait finishes.
                StartCoroutine(LoadAsyncResource());
                return;
            }

            if (m_isPlay && !m_isResourceLoading)
            {
                scenarioCommandManager.Update();

                // A lazy pause waits until no playing turn is still short of its trigger.
                if (m_lazyPauseCallback != null && scenarioCommandManager.Find(i => i is CommandTurn && !i.isTriggered) == null)
                {
                    // The field is cleared before the call, so a callback that registers a new
                    // LazyPause keeps it. Pause runs first, so the callback sees the engine paused
                    // and may Resume.
                    var callback = m_lazyPauseCallback;
                    m_lazyPauseCallback = null;
                    Pause();
                    callback();
                }
            }
        }

        #endregion

        #region Public Method

        public void Activate()
        {
            m_isActivate = true;
            // Every unit starts its idle motion at activation, before Play is called.
            Array.ForEach(unitManager.GetAll(), i => i.PlayMotion("idle", 0));
        }

        public void Play()
        {
            m_isPlay = true;
        }

        public void Pause()
        {
            m_isPlay = false;
        }

        /// <summary>
        /// Does not stop play at once. The check runs only in Update while playing, and pauses on
        /// the first frame with no untriggered CommandTurn.
        /// </summary>
        public void LazyPause(System.Action callback)
        {
            m_lazyPauseCallback = callback;
        }

        public void Resume()
        {
            m_isPlay = true;
        }

        public IEnumerator LoadAsyncResource()
        {
            m_isResourceLoading = true;
            yield return resources.LoadWait();
            m_isResourceLoading = false;
        }

        /// <summary>
        /// 次のシーンのデータを取得して、ユニットとコマンドを作り直す.
        /// </summary>
        public void Next(int next)
        {
            chat.Hide();
            // The reply arrives later. Until then the current commands keep running, although the
            // chat window is already hidden.
            Container.Get<RpcService>().Call(QuestBook.Next(m_questId, next), delegate(JsonObject result) {
                shared = new BattleSharedData((JsonDictionary)result);
                unitManager.president.visible = shared.hasPresident;
                shared.unitsJson.ForEach((unitJson) => {
                    // Each unit of the new scene is parsed only to queue its idle assets, which
                    // the reload coroutine then waits for.
                    var unit = new Brirezo.Models.Unit((JsonDictionary)unitJson);
                    resources.AddLoadUri(unit, unit.side, new string[]{"idle"});
                });
                StartCoroutine(LoadAsyncResourceReloadUnit());
            });
        }

        public IEnumerator LoadAsyncResourceReloadUnit()
        {
            m_isResourceLoading = true;
            yield return resources.LoadWait();
            yield return LoadBgms(shared.raw);

            // Units are reloaded only once their assets and the BGMs are in. SetFairy then binds
            // the fairy to the president again.
            unitManager.Reload(shared.unitsJson);
            SetFairy();

            // The old commands are cleared first so none of the previous scene runs after the reload.
            scenarioCommandManager.Clear();
            scenarioCommandManager.Build((JsonCollection)shared.raw["commands"]);

            // Cleared last, so Update resumes stepping only after the new commands are built.
            m_isResourceLoading = false;
        }

        public void ChangeBackground(string backgroundName)
        {
            var loader = Container.Get<AssetLoadService>();
            // For example, "forest" gives "BattleBg/forest/forest.png".
            background.sprite = loader.LoadBundleAsset<UnityEngine.Sprite>(string.Format("BattleBg/{0}/{0}.png", backgroundName));
        }

        public void ShowChoices(JsonCollection choicesJson)
        {
            chat.Hide();
            ShowChoicesEvent(choicesJson, OnSelectedChoice);
        }

        /// <summary>
        /// 選択肢のラベルの次のコマンドから組み立て直す.
        /// </summary>
        private void OnSelectedChoice(string labelName)
        {
            // Searches the scene's full command list, so a label before or after the current
            // position can be reached.
            var list = (JsonCollection)shared.raw["commands"];
            // Takes the first "label" command with that name. For example, a label at index 3
            // gives Splice(5), which is index 4 in the one-based reading.
            var index = list.FindIndex(command => (string)command["command_type"] == "label" && (string)command["label_name"] == labelName);

            // Splice is one-based, so index + 2 starts right after the label.
            var commands = new JsonCollection(list.Splice(index + 2));

            scenarioCommandManager.Clear();
            scenarioCommandManager.Build(commands);
        }

        public void QuestClear(System.Action onComplete)
        {
            // Loader caches, skill domains and battle sounds are freed before unused assets are
            // unloaded. Only then does the subscriber get onComplete.
            resources.Cleanup();
            resources.domains.ClearSkillDomain();
            resources.UnloadAllBattleSounds();
            Container.Get<AssetLoadService>().UnloadUnusedAssets();
            QuestClearEvent(onComplete);
        }

        /// <summary>
        /// 終了したコマンドのうち、コマンド位置を持つ最後のものを残す.
        /// </summary>
        public void SetFinishJson(JsonDictionary json)
        {
            // A null json, or one without command_index, leaves the value kept earlier in place.
            if (json != null && json.ContainsKey("command_index"))
            {
                m_finishJson = json;
            }
        }

        public void SetFairy()
        {
            // The fairy is an optional serialized reference; without one this does nothing.
            if (fairy == null) return;
            fairy.transform.SetParent(battleCanvas.transform);
            fairy.SetFairy(unitManager.president);
        }

        #endregion

        #region Effect

        public Effect CreateTransmigrationEffect(BattleUnit unit, string effectName)
        {
            // positionNames holds four entries, so transmigration counts 0 to 3 are valid.
            var effect = EffectFactory.CreateEffect(this, effectName, "career_up_" + positionNames[unit.model.transmigrationCount] + "_normal_MC", false, "BattleEffect", "normal");
            // Parented to the unit and placed at its center, so the effect moves with the unit.
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = unit.model.center;
            return effect;
        }

        public Effect CreateWeaponEffect(BattleUnit unit, string effectName, string mcName, string lwfType)
        {
            var effect = EffectFactory.CreateVisualEffect(this, effectName, mcName, false, "BattleEffect", lwfType);
            effect.m_mc.transform.SetParent(unit.transform);
            effect.m_mc.localPosition2 = new Vector2(unit.model.center.x, unit.model.center.y);
            return effect;
        }

        #endregion

        #region Bgm

        public IEnumerator LoadBgms(JsonDictionary questJson)
        {
            var ss = Container.Get<SoundService>();
            var bgms = new List<string>();

            // Restore data keeps the scenario under "base".
            var baseJson = questJson.ContainsKey("base") ? (JsonDictionary)questJson["base"] : questJson;
            if (baseJson != null && baseJson.ContainsKey("commands"))
            {
                // Every entry is cast to JsonDictionary. Only "bgm" commands that have a bgm_name
                // count, and repeated names are not removed.
                foreach (JsonDictionary command in (JsonCollection)baseJson["commands"])
                {
                    if (command.ContainsKey("command_type") && (string)command["command_type"] == "bgm" && command.ContainsKey("bgm_name"))
                    {
                        bgms.Add(command["bgm_name"].ToString());
                    }
                }
            }

            // With no bgm command the SoundService is never touched. Otherwise loading finishes
            // before the list is initialized.
            if (bgms.Count > 0)
            {
                yield return StartCoroutine(ss.loadBGMs(bgms.ToArray()));
                yield return StartCoroutine(ss.InitializeBGMList(bgms.ToArray()));
            }
        }

        #endregion
    }
}
