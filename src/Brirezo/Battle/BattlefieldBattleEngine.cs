/*
 * Runs a battlefield battle on top of BattleEngine as a series of rounds, each started and ended
 * by server calls. Initialize builds the unit and command managers and fills the name labels and
 * prize boxes from the battle JSON. Play then either starts a round with the current deck, takes
 * the lose path when no rounds remain, or asks the server for decks when no right-side unit is
 * alive. Each round reloads units if the reply carries new ones, builds turn commands and plays an
 * intro, after which Update drives the commands. When they finish, EndRound reports back and
 * chooses among win, lose, finish, deck selection, a pause callback or the next round, while
 * m_isActiveBattle keeps Update idle between these asynchronous steps.
 */
namespace Brirezo.Battle
{
    using UnityEngine;
    using UnityEngine.UI;
    using Or.Serialization;
    using Or.DI;
    using Brirezo.Core;
    using Brirezo.Services;
    using Brirezo.Net;
    using Brirezo.Models;
    using Brirezo.Components;
    using Brirezo.Components.Battle;
    using Brirezo.Battlefield;
    using Brirezo.Commands;

    //--------------------
    // バトルフィールドの戦場
    //--------------------
    public class BattlefieldBattleEngine : BattleEngine
    {
        // Syncに回す用
        bool m_isActiveBattle = false;
        /// <summary>
        /// Deck index sent to StartRound. It starts from the saved battlefield and is replaced by
        /// every StartRound or ResumeRound call, so later automatic rounds reuse the last chosen
        /// deck.
        /// </summary>
        int m_currentDeckNumber = 0;
        /// <summary>
        /// Read only in Play: zero at play time means no rounds are left, so the lose effect plays
        /// without any server call.
        /// </summary>
        int m_roundRemain = 0;
        /// <summary>
        /// Local round counter, incremented in OnStartRound before the intro effect, so the first
        /// round played is 1.
        /// </summary>
        int m_round = 0;
        /// <summary>
        /// Set on the first OnStartRound, so the transmigration check runs at most once per engine
        /// even when later rounds swap units.
        /// </summary>
        bool m_showedTransmigrationEffect = false;
        /// <summary>
        /// Set by PauseRound. EndRound checks it instead of starting the next round and calls
        /// m_onPaused, which leaves the battle idle until ResumeRound.
        /// </summary>
        bool m_pauseRound = false;
        System.Action m_onPaused = null;

        public Brirezo.Components.Battle.BattlefieldRoundIndicator roundIndicator = null;
        public Text playerDeckName = null;
        public Text enemyDeckName = null;

        /// <summary>
        /// Raised with the server's full deck collection when the current deck is beaten but some
        /// deck still has a living unit. ResumeRound takes a deck number and starts a round with
        /// it.
        /// </summary>
        public event System.Action<JsonCollection> ShowDeckSelectorEvent = null;

        //KpcFlag@e 特殊ボイス
        public JsonDictionary voices { get; set; }
        /**
         * 初期化
         */
        public void Initialize(JsonDictionary battleJson, Brirezo.Models.Battlefield battlefield, SharedData sharedData)
        {
            // Both managers are created here, so Initialize has to run before Activate, Play or
            // Update, which all use them.
            unitManager = new UnitManager();
            battleCommandManager = new BattleCommandManager();

            // Continues from the deck and the remaining rounds stored in the battlefield model.
            m_currentDeckNumber = battlefield.deckIndex;
            m_roundRemain = battlefield.roundRemain;

            var userService = Or.DI.Container.Get<UserService>();
            // The player label shows the company name once it has been renamed, and otherwise the
            // nickname formatted into a default company label.
            playerDeckName.text = userService.status.isRenamed
                ? userService.status.companyName
                : string.Format("{0}さんの会社", userService.status.nickName);

            string vsNickName = (string)battleJson["vs_nickname"];
            // A null or empty opponent nickname shows the literal "Enemy".
            enemyDeckName.text = string.IsNullOrEmpty(vsNickName) ? "Enemy" : vsNickName;

            prizeBoxes = sharedData.prizeBoxes;
            prizeBoxesIndicator.Initialize(prizeBoxes);
            // The indicator starts hidden. OnWin fades it in after the win effect.
            prizeBoxesIndicator.fader.HideImmediate();

            // The initial units come from the battle JSON; a later round may replace them through
            // UnitManager.Reload.
            shared = new BattleSharedData(battleJson);
            unitManager.Create(shared.unitsJson);
        }

        protected override void Update()
        {
            // Nothing runs until Activate sets m_isActivate.
            if (!m_isActivate)
            {
                return;
            }

            // Pending async loads are started in every frame where they exist. Command updates
            // below still run in that same frame.
            if (resources.existsAsyncLoadInfo)
            {
                StartCoroutine(LoadAsyncResource());
            }

            if (m_isPlay)
            {
                // Commands advance only when no unit reload is in progress and the round intro has
                // set m_isActiveBattle.
                if (!m_isResourceLoading && m_isActiveBattle)
                {
                    battleCommandManager.Update();
                    // EndRound clears m_isActiveBattle first, so this runs once per round even
                    // though the server reply arrives later.
                    if (battleCommandManager.isFinish)
                    {
                        EndRound();
                    }
                }
            }
        }

        public override void Activate()
        {
            // Every unit, on both sides, starts its idle motion on activation.
            m_isActivate = true;
            System.Array.ForEach(
                unitManager.GetAll(),
                i => { i.PlayMotion("idle"); }
            );
        }

        public override void Play()
        {
            m_isPlay = true;

            // With zero rounds left, OnLose runs with a null result and no round is requested.
            if (m_roundRemain == 0)
            {
                OnLose();
                return;
            }

            var rightUnits = unitManager.GetAll("right");
            // A right-side unit with positive life lets the current deck continue. Otherwise the
            // server's deck list decides between showing deck selection and losing.
            var alive = System.Array.Find(rightUnits, i => { return i.model.nowLife > 0; });
            if (alive != null)
            {
                StartRound(m_currentDeckNumber);
            }
            else
            {
                var rpc = Or.DI.Container.Get<RpcService>();
                rpc.Call(Brirezo.Commands.Battlefield.GetDecks(), (JsonObject decksJson) =>
                {
                    var decksCollection = (JsonCollection)decksJson;
                    var alive2 = decksCollection.Find(deck =>
                    {
                        var units = (JsonCollection)deck;
                        // A deck counts as usable when at least one of its units has now_life
                        // above zero.
                        var aliveUnit = units.Find(unit => { return (int)unit["now_life"] > 0; });
                        return aliveUnit != null;
                    });
                    if (alive2 != null)
                    {
                        ShowDeckSelectorEvent.Invoke(decksCollection);
                    }
                    else
                    {
                        OnLose();
                    }
                });
            }
        }

        public void PlayRestore()
        {
            // Unlike Play, this starts no round and makes no server call.
            m_isPlay = true;
        }

        void StartRound(int deckNumber)
        {
            // Records the deck for later automatic rounds, and stops command updates until the new
            // round's intro finishes.
            m_currentDeckNumber = deckNumber;
            m_isActiveBattle = false;

            var rpc = Or.DI.Container.Get<RpcService>();
            rpc.Call(Brirezo.Commands.Battlefield.StartRound(deckNumber), (JsonObject result) =>
            {
                var json = (JsonDictionary)result;
                // A reply without units keeps the current units and goes straight to round setup.
                if (!json.ContainsKey("units"))
                {
                    OnStartRound(json);
                    return;
                }

                // Otherwise the shared data is replaced, and each new unit's idle resource is
                // queued before the coroutine waits for them.
                shared = new BattleSharedData(json);

                shared.unitsJson.ForEach(unitJson =>
                {
                    var unitModel = new Brirezo.Models.Unit((JsonDictionary)unitJson);
                    resources.AddLoadUri(unitModel, unitModel.side, "idle");
                });

                StartCoroutine(LoadAsyncResourceReloadUnit(json));
            });
        }

        public System.Collections.IEnumerator LoadAsyncResourceReloadUnit(JsonDictionary raw)
        {
            // m_isResourceLoading holds Update off while units are swapped, so commands never run
            // against units that are only partly loaded.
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
            ++m_round;

            // The indicator shows the server's remaining rounds, not the local counter.
            roundIndicator.round = (int)raw["round_remain"];

            // The turn data becomes the command queue that Update drives.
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

            //KpcFlag@s 特殊ボイス
            // サーバから取得するまで時間がかかるのでバトルスタート時にロードしておく
            if (m_currentDeckNumber == 0 && m_round == 1)
            {
                // Special voices load only on the first round played with deck 0.
                OnLoadSpecialVoice();
            }
            //KpcFlag@e 特殊ボイス
            roundEffect.PlayRound(m_round, () =>
            {
                // Command updates begin only after the round intro effect completes.
                m_isActiveBattle = true;
            });
        }

        void EndRound()
        {
            // Blocks Update from calling EndRound again while the server reply is pending.
            m_isActiveBattle = false;

            var rpc = Or.DI.Container.Get<RpcService>();
            rpc.Call(Brirezo.Commands.Battlefield.EndRound(), (JsonObject result) =>
            {
                // isRoundEnd is true only when the server reports zero rounds left. For example,
                // round_remain 0 with no win key goes to Finish, while round_remain 2 leads to
                // another round.
                bool isRoundEnd = (int)result["round_remain"] == 0;
                // A present win key means this deck's fight is decided. True plays the win flow.
                // False finishes on the last round, and otherwise fetches decks to offer a new
                // one, or loses when no deck has a living unit.
                if (result["win"] != null)
                {
                    if ((bool)result["win"])
                    {
                        OnWin((JsonDictionary)result);
                    }
                    else
                    {
                        if (isRoundEnd)
                        {
                            Finish((JsonDictionary)result);
                        }
                        else
                        {
                            var rpc2 = Or.DI.Container.Get<RpcService>();
                            rpc2.Call(Brirezo.Commands.Battlefield.GetDecks(), (JsonObject decksJson) =>
                            {
                                var decksCollection = (JsonCollection)decksJson;
                                var alive = decksCollection.Find(deck =>
                                {
                                    var units = (JsonCollection)deck;
                                    var aliveUnit = units.Find(unit => { return (int)unit["now_life"] > 0; });
                                    return aliveUnit != null;
                                });
                                if (alive != null)
                                {
                                    ShowDeckSelectorEvent.Invoke(decksCollection);
                                }
                                else
                                {
                                    OnLose((JsonDictionary)result);
                                }
                            });
                        }
                    }
                }
                else
                {
                    // No verdict yet: finish on the last round, otherwise call the pause callback
                    // if requested, or start another round with the same deck.
                    if (isRoundEnd)
                    {
                        Finish((JsonDictionary)result);
                    }
                    else
                    {
                        if (m_pauseRound)
                        {
                            m_onPaused();
                        }
                        else
                        {
                            StartRound(m_currentDeckNumber);
                        }
                    }
                }
            });
        }

        void OnLose(JsonDictionary resultJson = null)
        {
            // The music stops and a sound plays before the lose effect. Finish runs only after the
            // effect ends, with null when the call came from Play.
            Or.DI.Container.Get<SoundService>().Bgm.Stop();
            resources.LoadAndPlaySound("_30730100");

            var ef = EffectFactory.CreateScenarioEffect(this, "result_lose");
            ef.PlayOnce(() => Finish(resultJson));
        }

        void OnWin(JsonDictionary resultJson)
        {
            // The win voice and sound play at once, and the result effect then handles any box
            // drop.
            Rules.PlayWinVoice(this, unitManager.GetAll());
            resources.LoadAndPlaySound("_30890100");

            var ef = EffectFactory.CreateScenarioEffect(this, "result_win");
            ef.PlayOnce(() =>
            {
                prizeBoxesIndicator.fader.Show();
                // With a drop, the box effect for its rarity plays, the rarity is added to
                // prizeBoxes and the indicator fades out before Finish. Without a drop, Finish
                // runs right away.
                if (resultJson["drop"] != null)
                {
                    string rarity = (string)resultJson["drop"]["rarity"];
                    resources.LoadAndPlaySound("_30710100");
                    var effect = EffectFactory.CreateBattlefieldPrizeBoxEffect(this, rarity);
                    effect.PlayOnce(() =>
                    {
                        prizeBoxes.Add(rarity);
                        prizeBoxesIndicator.fader.Hide();
                        Finish(resultJson);
                    });
                }
                else
                {
                    Finish(resultJson);
                }
            });
        }

        public void PauseRound(System.Action onPaused)
        {
            // Takes effect at the next EndRound that would start a round. The callback replaces
            // any earlier one.
            m_pauseRound = true;
            m_onPaused = onPaused;
        }

        public void ResumeRound(int deckNumber)
        {
            m_pauseRound = false;
            // Clears the pause and starts a round with the given deck, which becomes the current
            // deck.
            StartRound(deckNumber);
        }

        //KpcFlag@e 特殊ボイス
        void OnLoadSpecialVoice()
        {
            // Passes the local round counter, which is 1 when this is called from OnStartRound.
            Brirezo.Helpers.SpecialVoiceHelper.LoadSpecialVoiceBattle(this, null, voices, m_round);
        }
    }
}
