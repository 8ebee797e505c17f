/*
 * Sends a quest-entry or restore RPC from a coroutine and stores the server's quest JSON in
 * `result`, with the deck index, stage id and quest name added to it. Boot wraps the passed
 * dictionary in a QuestInfo and starts InnerBoot; the caller yields on the returned Coroutine and
 * then reads `result` or `isTimeOver`. A restart sends Quest.Restore and skips the quest-kind
 * switch. A special quest answered with a bare false sets `isTimeOver`, and an error dictionary
 * with code 2 opens an alert that returns to quest selection; in both cases `result` is left
 * unset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Or.Serialization;
using Or.DI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;


namespace Brirezo.Battle
{
    public class BattleBootstrapper : MonoBehaviour
    {
        /// <summary>
        /// Holds the response dictionary with the three added keys; it is assigned only by
        /// CreateResult, so it stays null on the time-over and item-error paths.
        /// </summary>
        public JsonDictionary result;
        /// <summary>
        /// Set only when a special quest gets a bare false back from the enter call.
        /// </summary>
        public bool isTimeOver;

        private QuestInfo m_questInfo;


        public BattleBootstrapper() : base() { }


        /// <summary>
        /// Each call replaces m_questInfo before starting the coroutine, so the QuestInfo read by
        /// InnerBoot is the one from the latest call.
        /// </summary>
        public Coroutine Boot(JsonDictionary questInfo)
        {
            m_questInfo = new QuestInfo(questInfo);
            return StartCoroutine(InnerBoot());
        }

        private IEnumerator InnerBoot()
        {
            var response = new RpcService.Response();

            //　リスタートする場合です
            if (m_questInfo.restart)
            {
                // Restore takes no quest parameters, and its response is treated as quest JSON
                // with no time-over or error checks.
                yield return Container.Get<RpcService>().CallWait(Quest.Restore(), response);
                CreateResult((JsonDictionary)response.result);
                yield break;
            }

            // The questKind string picks one of five enter commands; labyrinth is the only one
            // that sends no stageId.
            RpcCommand command = null;
            switch (m_questInfo.questKind)
            {
                case "main":
                    command = Quest.MainEnter(m_questInfo.chapterId, m_questInfo.stageId, m_questInfo.deckIndex, m_questInfo.skip, m_questInfo.needResource);
                    break;
                case "special":
                    command = Quest.SpecialEnter(m_questInfo.chapterId, m_questInfo.stageId, m_questInfo.deckIndex, m_questInfo.skip, m_questInfo.needResource);
                    break;
                case "labyrinth":
                    command = Quest.LabyrinthEnter(m_questInfo.chapterId, m_questInfo.deckIndex, m_questInfo.skip, m_questInfo.needResource);
                    break;
                case "character_story":
                    command = Quest.CharacterEnter(m_questInfo.chapterId, m_questInfo.stageId, m_questInfo.deckIndex, m_questInfo.skip, m_questInfo.needResource);
                    break;
                case "shipment":
                    command = Event17052601.ShipmentQuestEnter(m_questInfo.chapterId, m_questInfo.stageId, m_questInfo.deckIndex, m_questInfo.skip, m_questInfo.needResource);
                    break;
            }
            yield return Container.Get<RpcService>().CallWait(command, response);

            //　制限時間internalがもう終わっている
            if(response.result.IsPrimitive && !(bool)response.result && m_questInfo.questKind == "special")
            {
                isTimeOver = true;
                yield break;
            }
            //　アイテム使用数オーバー
            if(response.result.IsDictionary && response.result.dictionary.ContainsKey("error"))
            {
                // Only error code 2 is handled here; an error dictionary with any other code goes
                // on to CreateResult like a normal response.
                if((int)response.result.dictionary["error"] == 2)
                {
                    // The coroutine ends right after opening the alert, and the callback moves the
                    // dispatcher to QuestAction once the alert is closed.
                    Container.Get<ModalService>().OpenAlert("アイテム効果時間終了", "アイテムの効果が切れました。\nクエスト選択に戻ります", () =>
                    {
                        Container.Get<Engine>().dispatcher.MoveAction<QuestAction>();
                    }, true, 0.8f);

                    yield break;
                }
            }

            CreateResult((JsonDictionary)response.result);
        }

        /// <summary>
        /// The keys are added to the response dictionary itself, which then becomes `result`, so
        /// callers see the server data and the local quest info in one object.
        /// </summary>
        private void CreateResult(JsonDictionary questJson)
        {
            questJson.AddObject("deck_index", m_questInfo.deckIndex);
            questJson.AddObject("stage_id", m_questInfo.stageId);
            questJson.AddObject("quest_name", m_questInfo.questName);
            result = questJson;
        }
    }
}
