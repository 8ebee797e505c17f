/*
 * Runs a dungeon battle on top of BattleEngine, with each round requested from the server.
 * Initialize sets up the units, counts prize boxes from dropped_boxes and stores the encounter
 * event type. Restore or Play then starts the battle. Each StartRound reply may reload units
 * before OnStartRound builds turn commands, marks enemies that drop treasure and plays the round
 * intro. After that, Update drives the commands until EndRound asks the server for the outcome.
 * The stored event type decides which left-side leaders become bosses and which encounter effect
 * plays once. A loss calls the base Lose, and the info it passes back is fed into OnStartRound
 * after screen fades.
 */
namespace Brirezo.Battle
{
    using UnityEngine;
    using Or.Serialization;
    using Or.DI;
    using Brirezo.Net;
    using Brirezo.Core;
    using Brirezo.Sound;
    using Brirezo.Services;
    using Brirezo.Components;
    using Brirezo.Components.Battle;
    using Brirezo.Models;
    using Brirezo.Dungeon;
    using Brirezo.Commands;
    using Brirezo.Battle.Commands;
    using Brirezo.Battle.Extensions;
    using Brirezo.Battle.InnerCommands;
    using System;

    //--------------------
    // ダンジョンの戦場
    //--------------------
    public class DungeonBattleEngine : BattleEngine
    {
        // Syncに回す用
        bool m_isActiveBattle = false;
        /// <summary>
        /// Local round counter; after a restore, it is first overwritten with the server's round
        /// value and then incremented.
        /// </summary>
        int m_round = 0;
        /// <summary>
        /// Each of these two flags makes its effect run at most once per engine.
        /// </summary>
        bool m_showedTransmigrationEffect = false;
        bool m_showedDungeonRareMonsterEffect = false;
        /// <summary>
        /// Set by Restore so that the first round reply resets m_round; it is cleared once that is
        /// done.
        /// </summary>
        bool isRestoreStart = false;

        bool m_pauseRound = false;
        System.Action m_onPaused = null;

        /// <summary>
        /// Event type from the battle JSON. When it is absent, the value stays empty and matches no
        /// case in setBoss or MonsterRareEffect.
        /// </summary>
        string m_event = string.Empty;

        // クライアントのみで利用する
        public event System.Action<JsonCollection> ShowDeckSelectorEvent = null;

        //KpcFlag@s 特殊ボイス
        public JsonDictionary voices { get; set; }
        /**
         * 初期化
         */
        public void Initialize(JsonDictionary battleJson, Brirezo.Models.Dungeon dungeon, Brirezo.Dungeon.SharedData sharedData, int[] _keepBoxes)
        {

            unitManager = new UnitManager();
            battleCommandManager = new BattleCommandManager();

            // The indicator is set up with the kept boxes before the dropped boxes are counted.
            prizeBoxesIndicator.DungeonBoxInitialize(prizeBoxes, _keepBoxes);

            if (battleJson.ContainsKey("dropped_boxes"))
            {
                var setBoxes = (JsonDictionary)battleJson["dropped_boxes"];

                if (setBoxes != null)
                {
                    // Checks the slot keys "0" to "5" inclusive, six slots in all. Each present
                    // slot with a rarity passes that rarity to
                    // setDungeonTreasureBoxCount_forRarity.
                    for (var i=0; i<=5; i++)
                    {
                        if (setBoxes.ContainsKey(i.ToString()))
                        {
                            var devics = (JsonDictionary)setBoxes[i.ToString()];
                            if (devics.ContainsKey("rarity"))
                            {
                                setDungeonTreasureBoxCount_forRarity((int)devics["rarity"]);
                            }
                        }
                    }
                }
            }

            if (battleJson.ContainsKey("event"))
            {
                // Only event_type is kept from the event object.
                m_event = (string)battleJson["event"]["event_type"];
            }

            shared = new BattleSharedData(battleJson);
            unitManager.Create(shared.unitsJson);
        }

        public void Restore(JsonDictionary raw)
        {
            // Makes the next round setup take m_round from the server reply.
            isRestoreStart = true;

            m_isPlay = true;

            //リストアの前処理でwinExecがぬけちゃってるケースあり
            //リストアしたら負けましたの処理をする
            if (raw.ContainsKey("lose") && (bool)raw["lose"])
            {
                // Saved lose state: fade in, run Lose, then fade out, reset the units and fade in
                // again before OnLose hands the retry info to round setup.
                screenOverlay.FadeTo(0.0f, 0.3f, Color.black, () =>
                {
                    Lose((retryBattleInfo) =>
                    {
                        screenOverlay.FadeTo(1.0f, 0.3f, Color.black, () =>
                        {
                            unitManager.Reset();
                            screenOverlay.FadeTo(0.0f, 0.3f, Color.black, () => OnLose((JsonDictionary)retryBattleInfo));
                        });
                    });
                });
            }
            //ボス戦で次の戦場が無かったけど勝利したケース
            else if (raw.ContainsKey("is_battle") && (bool)raw["is_battle"] == false &&
                     raw.ContainsKey("lose") &&(bool)raw["lose"] == false)
            {
                // Not a battle and not lost means the battle was won, so the win flow plays.
                screenOverlay.FadeTo(0.0f, 0.3f, Color.black, () =>
                {
                    OnWin(raw);
                });
            }
            else
            {
                // Any other saved state resumes normally through Play.
                Play();
            }
        }

        protected virtual void Update()
        {
            if (!m_isActivate)
            {
                return;
            }

            // A frame that starts pending async loads returns early, so commands do not advance in
            // that frame.
            if (resources.existsAsyncLoadInfo)
            {
                StartCoroutine(LoadAsyncResource());
                return;
            }

            if (m_isPlay)
            {
                // Commands advance only when no unit reload is in progress and the round intro has
                // set m_isActiveBattle.
                if (!m_isResourceLoading && m_isActiveBattle)
                {
                    battleCommandManager.Update();
                    if (battleCommandManager.isFinish)
                    {
                        EndRound();
                    }
                }
            }
        }

        public override void Activate()
        {
            m_isActivate = true;
            System.Array.ForEach(
                unitManager.GetAll(),
                i => { i.PlayMotion("idle"); }
            );
        }

        public override void Play()
        {
            m_isPlay = true;

            var rightUnits = unitManager.GetAll("right");

            var alive = System.Array.Find(rightUnits, i => { return i.model.nowLife > 0; });
            // When no right-side unit is alive, Play starts no round and does nothing further.
            if (alive != null)
            {
                StartRound();
            }
        }


        void setBoss()
        {
            // Marks every left-side leader as an area boss for "boss" or as a floor boss for
            // "door"; other events leave the flags unchanged.
            switch (m_event)
            {
                case "boss":
                    foreach (var u in unitManager.GetAll("left"))
                    {
                        if (u.isLeader)
                        {
                            u.isAreaBoss = true;
                        }
                    }
                    break;

                case "door":
                    foreach (var u in unitManager.GetAll("left"))
                    {
                        if (u.isLeader)
                        {
                            u.isFloorBoss = true;
                        }
                    }
                    break;
            }
        }

        void MonsterRareEffect()
        {
            // Plays an encounter effect on each left unit that is neither dead nor escaped and
            // fits the event: rare units for "rare", and leaders for "boss" and "door".
            switch (m_event)
            {
                case "rare":
                    foreach (var u in unitManager.GetAll("left"))
                    {
                        if (u.isRare && !u.isDeath && !u.isEscaped)
                        {
                            var uf = new UnitFactory(this);
                            uf.DungeonEffect(u, "dungeon_rare");
                        }
                    }
                    break;

                case "boss":
                    foreach (var u in unitManager.GetAll("left"))
                    {
                        if (u.isLeader && !u.isDeath && !u.isEscaped)
                        {
                            var uf = new UnitFactory(this);
                            uf.DungeonEffect(u, "dungeon_areaboss");
                        }
                    }
                    break;

                case "door":
                    foreach (var u in unitManager.GetAll("left"))
                    {
                        if (u.isLeader && !u.isDeath && !u.isEscaped)
                        {
                            var uf = new UnitFactory(this);
                            uf.DungeonEffect(u, "dungeon_gatekeeper");
                        }
                    }
                    break;
            }
        }

        public void PlayRestore()
        {
            // Sets m_isPlay only; no round is requested.
            m_isPlay = true;
        }

        void StartRound()
        {
            var rpc = Or.DI.Container.Get<RpcService>();
            rpc.Call(Brirezo.Commands.Dungeon.StartRound(), (JsonObject result) =>
            {
                var json = (JsonDictionary)result;

                // On restore, m_round is taken from this reply, so the increment in OnStartRound
                // continues from the server's round.
                if (isRestoreStart)
                {
                    setRound(json);
                    isRestoreStart = false;
                }

                // A reply without units keeps the current units and goes straight to round setup.
                if (!json.ContainsKey("units"))
                {
                    OnStartRound(json);
                    return;
                }

                shared = new BattleSharedData(json);

                shared.unitsJson.ForEach(unitJson =>
                {
                    var unitModel = new Brirezo.Models.Unit((JsonDictionary)unitJson);
                    resources.AddLoadUri(unitModel, unitModel.side, "idle");
                });

                // Enemy names are shown before the new resources finish loading.
                unitManager.ShowEnemyNames();

                StartCoroutine(LoadAsyncResourceReloadUnit(json));
            });
        }

        void setRound(JsonDictionary raw)
        {
            // A missing round key resets the counter to 0, so the next round shown is 1.
            if (raw.ContainsKey("round"))
            {
                m_round = (int)raw["round"];
            }
            else
            {
                m_round = 0;
            }
        }

        public System.Collections.IEnumerator LoadAsyncResourceReloadUnit(JsonDictionary raw)
        {
            // m_isResourceLoading holds Update off while units are swapped.
            m_isResourceLoading = true;

            // 新しいユニットのロード
            yield return resources.LoadWait();

            // 新しいユニットを作成
            unitManager.Reload(shared.unitsJson);

            m_isResourceLoading = false;

            OnStartRound(raw);

            yield break;
        }

        void OnStartRound(JsonDictionary raw)
        {
            // Checked here as well, for calls that reach this method without going through
            // StartRound, such as the restored lose path through OnLose.
            if (isRestoreStart)
            {
                setRound(raw);
                isRestoreStart = false;
            }

            // A reply with no turns that is both won and finished skips round setup and goes
            // straight to EndRound for the outcome.
            if(raw["turns"] == null && (bool)raw["win"] == true && (bool)raw["finished"] == true)
            {
                EndRound();
                return;
            }

            // For example, when restored with round 3, m_round becomes 3 and then 4 here for the
            // intro.
            ++m_round;

            BuildBattleCommands((JsonDictionary)raw["turns"], null);

            // 編成変わったら変身エフェクトだけ出しとく
            if (!m_showedTransmigrationEffect)
            {
                // 変身候補があるどうか
                m_showedTransmigrationEffect = true;
                var transmigrated = GetTransmigratedUnits(unitManager.GetAll());
                if (transmigrated.Length > 0)
                {
                    // 変身候補があったらだけ変身エフェクトを流す
                    ShowTransmigrationEffects(transmigrated);
                }
            }

            // Runs on the units that are present after any reload.
            setTreasureDropUnits(raw);

            // Player skills are enabled only once the round is set up.
            enablePlayerSkillButton = true;
            isBattleStarted = true;

            roundEffect.PlayRound(m_round, () =>
            {
                m_isActiveBattle = true;
                // Boss flags and the once-only encounter effect are applied after the intro, at
                // the same moment command updates are enabled.
                setBoss();
                if(!m_showedDungeonRareMonsterEffect)
                {
                    m_showedDungeonRareMonsterEffect = true;
                    MonsterRareEffect();
                }
            });
        }

        void setTreasureDropUnits(JsonDictionary raw)
        {
            if (raw.ContainsKey("boxes"))
            {
                var droplist = (JsonDictionary)raw["boxes"];
                var units = unitManager.GetAll();
                // Does nothing when either list is missing.
                if (units == null || droplist == null) return;
                foreach (var u in units)
                {
                    if(droplist.ContainsKey(u.slot.ToString()))
                    {
                        // Keys are unit slot numbers as strings, and only units not on the right
                        // side are flagged. For example, a boxes key "2" marks the left unit in
                        // slot 2 with that entry's rarity.
                        if (u.side != "right")
                        {
                            u.setDungeonTreasureDrop(true);
                            u.setDungeonTreasureDropRarity((int)droplist[u.slot.ToString()]["rarity"]);
                        }
                    }
                }
            }
        }

        void EndRound()
        {
            // Blocks Update from calling EndRound again while the server reply is pending.
            m_isActiveBattle = false;

            var rpc = Or.DI.Container.Get<RpcService>();
            rpc.Call(Brirezo.Commands.Dungeon.EndRound(), (JsonObject result) =>
            {
                // A win key decides: true plays the win flow and false runs the game-over
                // sequence. Without one, the pause callback runs if requested, and otherwise the
                // next round starts.
                if (result["win"] != null)
                {
                    if ((bool)result["win"])
                    {
                        OnWin((JsonDictionary)result);
                    }
                    else
                    {
                        //ゲームオーバー
                        Lose((retryBattleInfo) =>
                        {
                            screenOverlay.FadeTo(1.0f, 0.3f, Color.black, () =>
                            {
                                unitManager.Reset();
                                screenOverlay.FadeTo(0.0f, 0.3f, Color.black, () => OnLose((JsonDictionary)retryBattleInfo));
                            });
                        });
                    }
                }
                else
                {
                    if (m_pauseRound)
                    {
                        m_onPaused();
                    }
                    else
                    {
                        StartRound();
                    }
                }
            });
        }

        /// <summary>
        /// The lose path re-enters round setup with the data that Lose passed back.
        /// </summary>
        void OnLose(JsonDictionary resultJson = null)
        {
            OnStartRound(resultJson);
        }

        void OnWin(JsonDictionary resultJson)
        {
            // Give-up is disabled before the win effect plays.
            giveupButton.Disable();

            resources.LoadAndPlaySound("_30890100");

            var ef = EffectFactory.CreateScenarioEffect(this, "result_win");
            ef.PlayOnce(() =>
            {
                // Finish runs right after the effect, with no box drop effect.
                prizeBoxesIndicator.fader.Show();

                Finish(resultJson);
            });

        }

        public void PauseRound(System.Action onPaused)
        {
            // Takes effect at the next EndRound that would start a round, and the callback
            // replaces any earlier one.
            m_pauseRound = true;
            m_onPaused = onPaused;
        }

        public void ResumeRound(int deckNumber)
        {
            m_pauseRound = false;
            // Clears the pause and requests the next round from the server.
            StartRound();
        }

        //KpcFlag@s 特殊ボイス
        void OnLoadSpecialVoice()
        {
            // Passes the current local round count.
            Brirezo.Helpers.SpecialVoiceHelper.LoadSpecialVoiceBattle(this, null, voices, m_round);
        }
        //KpcFlag@e 特殊ボイス

        public void InvokeDungeonPlayerSkill(Brirezo.Models.PlayerSkill playerSkill)
        {
            // Input stays blocked until the player skill command's callback turns it back on.
            Or.DI.Container.Get<Engine>().interactable = false;

            // Chains the skill effect and then the skill command, with the chain built from an
            // empty JSON object.
            var effectCommand = new CommandChain((JsonDictionary)Json.Deserialize(@"{}"));
            effectCommand.Entry( new CommandEffect(new System.Collections.Hashtable
            {
                {"command_type", "effect"},
                {"effect_name", "MC_playerSkill"},
                {"effect_type", "playerSkill"},
                {"sound_name", "_26010201"},
            }.ToJson()));

            // The skill runs at the current turn index.
            effectCommand.Entry(new CommandPlayerSkill(playerSkill.playerSkillId, battleCommandManager.currentTurnIndex, () => {
                Or.DI.Container.Get<Engine>().interactable = true;
            }, true));

            // Pending commands are cleared, so this chain replaces whatever was queued.
            battleCommandManager.Clear();
            battleCommandManager.Entry(effectCommand);
        }
    }
}
