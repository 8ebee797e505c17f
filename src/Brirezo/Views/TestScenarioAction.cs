/*
 * Draws a debug panel with Unity IMGUI that opens battle popups, moves to other actions and starts
 * a quest battle. When the view is added, an rpc asks the server whether a quest is in progress:
 * if so the panel offers a resume button, otherwise it loads the chapter list. Picking a chapter
 * loads its stages, and picking a stage builds a JSON request and moves to BattleBootstrapAction.
 * m_showDebug gates all drawing; it is cleared while a popup from this panel is open and set again
 * by that popup's close handlers.
 */
using System;
using System.Collections;
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
    public class TestScenarioAction : Brirezo.Core.Action<TestBattleView>
    {
        /// <summary>
        /// OnGUI draws nothing while this is false: before the first rpc reply arrives, and while a
        /// popup opened from the panel is showing.
        /// </summary>
        bool m_showDebug;
        /// <summary>
        /// Set when the server reports a quest in progress; OnGUI then draws the resume button and
        /// returns before the chapter and stage columns.
        /// </summary>
        bool m_isComeback;
        /// <summary>
        /// Holds the chapter from the most recent chapter click, because stage buttons read only
        /// stage_id and quest_name from their own data and take the chapter from here.
        /// </summary>
        int m_chapterId;
        JsonCollection m_chapters;
        JsonCollection m_stages;
        /// <summary>
        /// Read back from the skip toggle on every GUI pass and sent as "skip" in the stage start
        /// request.
        /// </summary>
        bool m_isSkip;

        public TestScenarioAction()
        {
        }

        void OnViewAdd()
        {
            // m_showDebug is only set inside the callbacks, so OnGUI draws nothing until a reply
            // arrives; in the no-quest branch m_chapters is assigned before m_showDebug, so the
            // chapter loop never reads a null collection.
            engine.rpc.Call(Commands.Quest.HasQuest(), (result)=>{
                if ((bool)result)
                {
                    // コンテニューボタンを表示する
                    m_isComeback = true;
                    m_showDebug = true;
                }
                else
                {
                    // ステージ確認してない様だから、ステージを表示する
                    engine.rpc.Call(Commands.Quest.MainChapters(10, 0), (chapters)=>{
                        m_chapters = (JsonCollection)chapters;
                        m_showDebug = true;
                    });
                }
            });
        }
        /// <summary>
        /// The popup column lists buttons in enum value order because Enum.GetValues returns them
        /// sorted by value: Giveup = 0 is row 0 at y = 0, and LargeBoss = 7 is row 7 at y = 350.
        /// </summary>
        private enum TestViewKeys
        {
            Giveup = 0,
            Lose,
            LoseShortage,
            Continue,
            PlayerPower,
            Deck,
            Battlefield,
            LargeBoss,
        }

        void OnGUI()
        {
            if (!m_showDebug) return;

            // i counts 200 px wide columns from the left: skip is column 0, largeBoss column 1,
            // the popup keys column 2, then either comeBack or the chapters column 3, and the
            // stages column 4 at x = 800.
            int i = 0;

            //  ---------------------------
            //  スキップボタン
            //  ---------------------------
            m_isSkip = GUI.Toggle(new Rect(200 * i, 0, 200, 50), m_isSkip, "skip");
            ++i;
            //  ---------------------------
            //  ラージボスボタン
            //  ---------------------------
            if (GUI.Button(new Rect(200 * i, 0, 200, 50), "largeBoss"))
            {
                OnClickLargeBossButton();
            }
            ++i;
            //  ---------------------------
            //  一般ポップアップ
            //  ---------------------------
            var keys = Enum.GetValues(typeof(TestViewKeys));
            for (int j = 0; j < keys.Length; j++)
            {
                var key = Enum.GetName(typeof(TestViewKeys), keys.GetValue(j));
                if (GUI.Button(new Rect(200 * i, 50 * j, 200, 50), key))
                {
                    OnClickPopupButton((TestViewKeys)keys.GetValue(j));
                }
            }

            if (m_isComeback)
            {
                //  ---------------------------
                //  コンテニューボタン
                //  ---------------------------
                ++i;
                if (GUI.Button(new Rect(200 * i, 0, 200, 50), "comeBack"))
                {
                    OnClickComebackButton();
                }
                // Returning here keeps the chapter and stage columns hidden while a quest can be
                // resumed.
                return;
            }

            //  ---------------------------
            //  チャプター
            //  ---------------------------
            ++i;
            // Each chapter gets its own row, 50 px below the previous one; chapter_name and
            // chapter_id are cast directly, so each entry must hold a string and an int.
            for (int j = 0; j < m_chapters.Count; ++j)
            {
                var data = (JsonDictionary)m_chapters[j];
                if (GUI.Button(new Rect(200 * i, 50 * j, 200, 50), (string)data["chapter_name"]))
                {
                    OnClickChapterButton((int)data["chapter_id"]);
                }
            }

            // m_stages stays null until a chapter has been clicked and its MainStages reply has
            // arrived, so the stage column appears only after that.
            if (m_stages == null) return;
            //  ---------------------------
            //  ステージ
            //  ---------------------------
            ++i;
            for (int j = 0; j < m_stages.Count; ++j)
            {
                var data = (JsonDictionary)m_stages[j];
                if (GUI.Button(new Rect(200 * i, 50 * j, 200, 50), (string)data["quest_name"]))
                {
                    OnClickStageButton(m_chapterId, (int)data["stage_id"]);
                }
            }
        }

        void OnClickPopupButton(TestViewKeys key)
        {
            // Hiding the panel first keeps its buttons from being pressed underneath the popup;
            // the popup close handlers set the flag back. Deck and Battlefield move away from this
            // action, so the flag is not restored for them.
            m_showDebug = false;

            switch (key)
            {
                case TestViewKeys.Giveup:
                    ShowGiveupPopup();
                    break;
                case TestViewKeys.Lose:
                    ShowLosePopup(false);
                    break;
                case TestViewKeys.LoseShortage:
                    ShowLosePopup(true);
                    break;
                case TestViewKeys.Continue:
                    ShowContinuePopup();
                    break;
                case TestViewKeys.PlayerPower:
                    ShowPlayerPowerPopup();
                    break;
                case TestViewKeys.Deck:
                    dispatcher.MoveAction<DeckAction>();
                    break;
                case TestViewKeys.Battlefield:
                    dispatcher.MoveAction<BattlefieldMapAction>(new BattlefieldMapAction.Args(1, 1, 0));
                    break;
                default:
                    break;
            }
        }

        void OnClickComebackButton()
        {
            // Rebuilds a start request from the saved quest. Unlike a fresh start from
            // OnClickStageButton, which sends quest_kind "main", deck_index 0 and skip, this one
            // sends an empty quest_kind, the saved deck dictionary with its index, and restart =
            // true.
            engine.rpc.Call(Commands.Quest.GetQuest(), (dataInfo)=>
            {
                var questInfo = (JsonDictionary)dataInfo["quest"];
                var deckInfo = (JsonDictionary)dataInfo["deck"];
                var sendData = new System.Collections.Hashtable();
                sendData.Add("quest_kind", string.Empty);
                sendData.Add("chapter_id", questInfo["chapter_id"]);
                sendData.Add("stage_id", questInfo["stage_id"]);
                sendData.Add("deck_index", deckInfo["deck_index"]);
                sendData.Add("quest_name", questInfo["quest_name"]);
                sendData.Add("deck", deckInfo);
                sendData.Add("restart", true);
                var json = sendData.ToJson();
                dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(json));
            });
        }

        void OnClickChapterButton(int chapterId)
        {
            m_chapterId = chapterId;
            // m_chapterId changes at once, but m_stages is replaced only when the reply arrives.
            engine.rpc.Call(Commands.Quest.MainStages(chapterId), (stages) =>{
                m_stages = (JsonCollection)stages;
            });
        }

        void OnClickStageButton(int chapterId, int stageId)
        {
            // The Hashtable is turned into JSON with the ToJson extension and handed to
            // BattleBootstrapAction through its Args.
            var sendData = new System.Collections.Hashtable();
            sendData.Add("quest_kind", "main");
            sendData.Add("chapter_id", chapterId);
            sendData.Add("stage_id", stageId);
            sendData.Add("deck_index", 0);
            sendData.Add("quest_name", "hogehoge");
            sendData.Add("skip", m_isSkip);
            var json = sendData.ToJson();
            dispatcher.MoveAction<BattleBootstrapAction>(new BattleBootstrapAction.Args(json));
        }

        void OnClickLargeBossButton()
        {
        }

        void ShowGiveupPopup()
        {
            var prizeBoxes = new PrizeBoxes();

            dispatcher.AddPopupAction<BattleGiveupPopupAction>(new BattleGiveupPopupAction.Args(prizeBoxes, BattleGiveupPopupAction.QuestType.QUEST, null),
                                                              (_) => {
                                                                  var unlock = new System.Action(() =>
                                                                  {
                                                                      dispatcher.RemoveAction<BattleGiveupPopupAction>();
                                                                      m_showDebug = true;
                                                                  });
                                                                  var action = dispatcher.GetAction<BattleGiveupPopupAction>();
                                                                  action.GiveUpEvent += unlock;
                                                                  action.CancelEvent += unlock;
                                                              });
        }

        void ShowLosePopup(bool shortage)
        {
            // Follows the same pattern as the giveup popup, with no args; any of the three hooked
            // events removes the popup and restores the panel.
            dispatcher.AddPopupAction<BattleLosePopupAction>(null,
                (_) => {
                    var unlock = new System.Action(() =>
                    {
                        dispatcher.RemoveAction<BattleLosePopupAction>();
                        m_showDebug = true;
                    });
                    var action = dispatcher.GetAction<BattleLosePopupAction>();
                    action.GiveupEvent += unlock;
                    action.BuyEvent += unlock;
                    action.RecoveryEvent += unlock;
                });
        }

        void ShowContinuePopup()
        {
            // Only CancelEvent is hooked, so cancelling is the one route that removes this popup
            // and restores the panel.
            dispatcher.AddPopupAction<BattleContinuePopupAction>(null,
                (_) => {
                    var unlock = new System.Action(() =>
                    {
                        dispatcher.RemoveAction<BattleContinuePopupAction>();
                        m_showDebug = true;
                    });
                    var action = dispatcher.GetAction<BattleContinuePopupAction>();
                    action.CancelEvent += unlock;
                });
        }

        void ShowPlayerPowerPopup()
        {
            // As with the continue popup, only CancelEvent removes this popup and restores the
            // panel.
            dispatcher.AddPopupAction<BattlePlayerPowerPopupAction>(null,
                (_) => {
                    var unlock = new System.Action(() =>
                    {
                        dispatcher.RemoveAction<BattlePlayerPowerPopupAction>();
                        m_showDebug = true;
                    });
                    var action = dispatcher.GetAction<BattlePlayerPowerPopupAction>();
                    action.CancelEvent += unlock;
                });
        }
    }
}
