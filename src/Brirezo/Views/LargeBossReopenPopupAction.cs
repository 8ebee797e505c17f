/*
 * Pops up a choice after a large boss fight. Yes moves straight to LargeBossBattleAction with a
 * true argument. No sends a give-up RPC and moves to LargeBossGateAction only once that call's
 * callback runs. Loading the view first starts the large boss BGM through SoundService and waits
 * for that coroutine to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Or.DI;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class LargeBossReopenPopupAction : Action<LargeBossReopenPopupView> {

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var sound = Container.Get<SoundService>(null);
            yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.LARGE_BOSS));
        }

        private void OnViewAdd() {
            view.yesButton.onClick.AddListener(() => OnClickRestartButton());
            view.noButton.onClick.AddListener(() => OnClickReturnButton());
        }

        // もう一度挑戦
        private void OnClickRestartButton() {
            // 挑戦するからクリアし直したフラグを立てる
            dispatcher.MoveAction<LargeBossBattleAction>(new LargeBossBattleAction.Args(true));
        }

        // はじめからやり直す
        private void OnClickReturnButton() {
            // MoveActionをRPCコールの直後にすると状態が更新される前に読みにいってまう
            // コールバックの時に移動する
            // ゲートに戻るのでMoveActionで<LargeBossGateAction>にすると空押しポップが出るのでnullを入れる
            view.noButton.interactable = false; // 押したらボタン選択を消す
            // Disabling the button first stops a second press from sending another give-up call
            // while this one is still waiting for its callback.
            engine.rpc.Call(Commands.LargeBoss.GiveUp(), OnRpcLargeBossGiveUp);
        }

        private void OnRpcLargeBossGiveUp(Or.Serialization.JsonObject result)
        {
            dispatcher.MoveAction<LargeBossGateAction>(null);
        }
    }
}
