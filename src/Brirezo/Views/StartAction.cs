/*
 * Chooses where the game goes after the start screen. Once the view has moved in, Initialize
 * resumes the tutorial if it waits at stage one. Otherwise it asks the server in turn about an
 * unfinished quest, battlefield, large boss (only when the user's status has it released) and
 * dungeon, opening the matching reopen popup on a hit. After each check it stops if
 * dispatcher.reserved is set; if no check sets it, it moves to MypageAction.
 */
using System.Collections;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Battle.Extensions;
using Or.Serialization;

namespace Brirezo.Views
{
    public class StartAction : Action<StartView>
    {
        private Brirezo.Models.UserStatus m_status;

        public StartAction()
        {
        }

        void OnViewMoved()
        {
            StartCoroutine(Initialize());
        }

        IEnumerator Initialize()
        {
            if (CheckTutorial())
            {
                yield break;
            }

            m_status = engine.user.status;

            // Each check waits for its RPC round trip before the next starts, so this order is the
            // priority among resume popups.
            yield return StartCoroutine(TryResumeQuest());

            if (dispatcher.reserved)
            {
                yield break;
            }

            yield return StartCoroutine(TryResumeBattlefield());

            if (dispatcher.reserved)
            {
                yield break;
            }

            if (m_status.isLARGE_BOSS_RELEASE())
            {
                yield return StartCoroutine(TryResumeLargeBoss());

                if (dispatcher.reserved)
                {
                    yield break;
                }
            }

            yield return StartCoroutine(TryResumeDungeon());

            if (dispatcher.reserved)
            {
                yield break;
            }

            dispatcher.MoveAction<MypageAction>();
        }

        /// <summary>
        /// 初回クリア前中断 -> チュートリアルの再開判定
        /// </summary>
        bool CheckTutorial()
        {
            var tutorial = Or.DI.Container.Get<TutorialService>();

            // Only a standby tutorial at stage 1 is resumed here; other stages fall through to the
            // normal resume checks.
            if (tutorial.standby && tutorial.currentStage == 1)
            {
                tutorial.Start();
                return true;
            }
            return false;
        }

        IEnumerator TryResumeQuest()
        {
            RpcService.Response hasQuest = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Quest.HasQuest(), hasQuest);
            // The quest itself is fetched only when the first call says one exists.
            if((bool)(hasQuest.result) == false)
            {
                yield break;
            }
            
            RpcService.Response quest = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Quest.GetQuest(), quest);
            // A null quest result opens no popup, and the sequence goes on to the next check.
            if (quest.result != null)
            {
                var args = new QuestReopenPopupAction.Args((JsonDictionary)quest.result);
                dispatcher.MoveAction<QuestReopenPopupAction>(args);
            }
        }

        IEnumerator TryResumeBattlefield()
        {
            RpcService.Response existsBattlefield = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Battlefield.Exists(), existsBattlefield);
            // The result is cast straight to bool, so the call has to answer with a boolean.
            if ((bool)(existsBattlefield.result))
            {
                dispatcher.MoveAction<BattlefieldRestorePopupAction>();
            }
        }

        IEnumerator TryResumeLargeBoss()
        {
            RpcService.Response existsLargeBoss = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.LargeBoss.Exists(), existsLargeBoss);
            if ((bool)(existsLargeBoss.result))
            {
                dispatcher.MoveAction<LargeBossReopenPopupAction>();
            }
        }

        IEnumerator TryResumeDungeon()
        {
            RpcService.Response existsDungeon = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.Exists(), existsDungeon);
            if ((bool)(existsDungeon.result))
            {
                dispatcher.MoveAction<DungeonReopenPopupAction>();
            }
        }
    }
}
