/*
 * Drives the result screen that shows a newly obtained card. On view load it sets the quest header
 * and wires the next button, then builds a Card from the "new_card" entry of the result JSON. It
 * loads the character sprite and the card's "v020" voice before filling the name, flavor text,
 * stats, job and rank widgets. Adding the view plays that voice from the stored card, removing it
 * stops all voices, and pressing next only raises ClickNextButtonEvent for the owner to handle.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using UniRx;

using System.Collections.Generic;

using Or;
using Or.Serialization;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Services;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class BattleResultGachaAction : Brirezo.Core.Action<BattleResultGachaView>
    {
        /// <summary>
        /// Kept so OnViewAdd can play the voice. It is set only when OnViewLoad reaches the card
        /// parse, so OnViewAdd relies on load having run first.
        /// </summary>
        private Card m_card;

        /// <summary>
        /// Starts with an empty handler so raising the event needs no null check.
        /// </summary>
        public event System.Action ClickNextButtonEvent = () => { };

        protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 初期化
            var args = eventData.args as BattleResultAction.Args;
            view.resultTitle.Initialize(args.questInfo.stageId, args.questInfo.questName);
            view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());

            // ==================================================
            // 表示
            // ==================================================

            // 新カード情報
            var card = new Card((JsonDictionary)args.resultJson["new_card"]);
            m_card = card;

            // ==================================================

            // キャラ絵

            // ロード
            var request = new ParallelRequest();
            request.LoadBundleAssetAsync<Sprite>(
                assetPath: ImageHelper.GetCharaFullPath((int)card.cardId),
                onLoadedAsset: (string path, Sprite sprite) =>
                {
                    view.charaImage.sprite = sprite;
                }
            );
            // Waits until the sprite request finishes before continuing, so the voice load and
            // text setup happen after the image is assigned.
            yield return request.RequestWait(null);

            // ==================================================

            // ボイス

            // ロード
            var voicePath = SoundHelper.GetCharaVoicePath((int)card.cardId, "v020");
            yield return engine.sound.Voice.LoadAtPath(voicePath);

            // ==================================================

            // ユニット情報

            view.unitNameUI.text = card.cardName;
            view.flavorUI.text = card.description;

            // ステータス
            view.hpUI.text = card.maxHp.ToString();
            view.atkUI.text = card.attack.ToString();
            view.defUI.text = card.defence.ToString();
            view.matkUI.text = card.mattack.ToString();
            view.mdefUI.text = card.mdefence.ToString();

            // 職業
            var jobRow = DI.Container.Get<MasterService>(null).Get<Queries.Jobs>().rows.Find(row => (
                row.jobId == card.jobId && row.jobRank == card.baseJobRank
            ));
            view.jobNameUI.text = jobRow.jobName;
            view.jobIconUI.Initialize(jobRow.jobId);

            // 昇級数
            view.jobRankUI.Refresh(
                card.baseJobRank,
                card.maxJobRank
            );
        }

        private void OnViewRemove()
        {
            engine.sound.Voice.StopAll();
        }

        private void OnViewAdd()
        {
            // Plays the same "v020" clip that OnViewLoad loaded by path for this card id.
            engine.sound.Voice.Play((int)m_card.cardId, "v020", true);
        }

        private void OnClickNextButton()
        {
            ClickNextButtonEvent();
        }
    }
}
