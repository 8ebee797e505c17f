/*
 * Turns a raw quest description into a server-side quest entry and then hands the quest data to
 * the battle action. OnViewLoad reads the raw JSON from its Args, Boot wraps it in a QuestInfo
 * model and starts InnerBoot as a coroutine, and InnerBoot either asks the server to restore a
 * quest or sends the enter command that matches the quest kind. The server reply decides the next
 * screen. A false reply for a special quest, or a dictionary reply with error code 2, opens an
 * alert that leads back to quest selection. Otherwise OnBoot passes the QuestInfo and the reply on
 * to BattleAction.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    using Brirezo.Net;
    using Brirezo.Services;
    using Or.DI;
    using Or.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;


    public class BattleBootstrapAction : Action<BattleBootstrapView>
    {
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The view must be opened with BattleBootstrapAction.Args, because any other args type
            // yields null here.
            var args = eventData.args as Args;
            yield return Boot(args.questInfo);
        }

        /// <summary>
        /// Returning the Coroutine lets OnViewLoad yield on it, so view loading waits until
        /// InnerBoot has run to its end.
        /// </summary>
        private new Coroutine Boot(JsonDictionary raw)
        {
            var i = new Models.QuestInfo(raw);
            return StartCoroutine(InnerBoot(i));
        }

        private IEnumerator InnerBoot(Models.QuestInfo info)
        {
            // A single response object receives the reply of whichever call is made below.
            var rep = engine.rpc.ObtainResponse();

            if (info.restart)
            {
                // The restore reply goes straight to OnBoot without the time-over and error checks
                // further down.
                yield return engine.rpc.CallWait(Commands.Quest.Restore(), rep);

                OnBoot(info, (JsonDictionary)rep.result);
                yield break;
            }
            else
            {
                RpcCommand command = null;

                var questKind = info.questKind;
                switch (questKind)
                {
                    case "main":
                        command = Commands.Quest.MainEnter(info.chapterId, info.stageId, info.deckIndex, info.skip, info.needResource);
                        break;
                    case "special":
                        command = Commands.Quest.SpecialEnter(info.chapterId, info.stageId, info.deckIndex, info.skip, info.needResource);
                        break;
                    case "labyrinth":
                        // Labyrinth entry is the only command here that is sent without a stage
                        // id.
                        command = Commands.Quest.LabyrinthEnter(info.chapterId, info.deckIndex, info.skip, info.needResource);
                        break;
                    case "character_story":
                        command = Commands.Quest.CharacterEnter(info.chapterId, info.stageId, info.deckIndex, info.skip, info.needResource);
                        break;
                    case "shipment":
                        command = Commands.Event17052601.ShipmentQuestEnter(info.chapterId, info.stageId, info.deckIndex, info.skip, info.needResource);
                        break;
                    default:
                        break;
                }

                yield return engine.rpc.CallWait(command, rep);
            }

            // Only special quests treat a primitive false reply as time over. For other kinds,
            // flow continues to the checks below.
            if (rep.result.IsPrimitive && !(bool)rep.result)
            {
               if(info.questKind == "special") {
                   OnTimeOver();
                   yield break; // クエスト時間切れならミッション開始直前まで戻る
               }
            }
            {
                if (rep.result.IsDictionary && rep.result.dictionary.ContainsKey("error"))
                {
                    var d = rep.result.dictionary;
                    // Other error codes are not handled here, and the reply, error included, is
                    // passed on to OnBoot.
                    if ((int)d["error"] == 2) // アイテム効果時間終了はクエスト選択へ
                    {
                        var modal = Container.Get<ModalService>();
                        modal.OpenAlert("アイテム効果時間終了", "アイテムの効果が切れました。\nクエスト選択に戻ります", () =>
                        {
                            // The scene change happens in the alert callback, so the current
                            // screen stays until the player closes the alert.
                            dispatcher.MoveAction<QuestAction>();
                        });
                        yield break;
                    }
                }
            }
            {
                OnBoot(info, (JsonDictionary)rep.result);
            }
        }

        /// <summary>
        /// Shows the time-limit alert, and closing it returns to quest selection through
        /// QuestAction.
        /// </summary>
        private void OnTimeOver()
        {
            var modal = Container.Get<ModalService>();
            modal.OpenAlert("クエスト時間終了", "時間限定クエストは終了しました。\nクエスト選択に戻ります。", () =>
            {
                dispatcher.MoveAction<QuestAction>();
            });
        }

        private void OnBoot(Models.QuestInfo info, JsonDictionary questJson)
        {
            // Bundles the parsed QuestInfo with the server's quest JSON so BattleAction receives
            // both.
            var args = new BattleAction.Args(info, questJson);

            dispatcher.MoveAction<BattleAction>(args);
        }

        /// <summary>
        /// Carries the quest as raw JSON, and Boot parses it into QuestInfo.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary questInfo;
            public Args(JsonDictionary questInfo)
            {
                this.questInfo = questInfo;
            }
        }
    }
}
