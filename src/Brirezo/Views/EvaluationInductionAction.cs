/*
 * Drives the review-prompt popup. On load it reads the user's pending evaluation type to pick the
 * caution image, keeps a copy of that type, and clears the user's evaluation flags. Each of the
 * four buttons reports a two-digit code to MetapsService through GetEvaluationValue: the tens
 * digit comes from the kept type and the ones digit from the button. The popup then closes with a
 * Result whose evaluated field is true only for the rate and contact paths. Those two paths also
 * persist evaluated in the user settings and open an external URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Helpers;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class EvaluationInductionAction : Core.Action<EvaluationInductionView>
    {
        /// <summary>
        /// Copy of the evaluation type, taken before engine.user.evaluationType is reset to NONE.
        /// GetEvaluationValue reads this copy when a button is clicked later.
        /// </summary>
        private Evaluation m_evaluationType;

        public class Result : ActionResult
        {
            public bool evaluated;

            public Result(bool evaluated)
            {
                this.evaluated = evaluated;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // The selector key is the numeric value of the enum as text. It must be read before
            // the reset two lines below.
            view.caution.selectedKey = ((int)engine.user.evaluationType).ToString();

            m_evaluationType = engine.user.evaluationType;

            engine.user.evaluationOpen = false;
            engine.user.evaluationType = Evaluation.NONE;
            engine.user.gachaFreeDrown = false;

            view.contactButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickContactButton();
            });

            view.ratingButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickRatingButton();
            });

            view.notRatingButton.OnClickAsObservable().Subscribe(_ =>
            {
                // A ones digit of 9 marks a decline. For example, a QUEST prompt sends 29.
                var valueType = GetEvaluationValue(9);

                DI.Container.Get<MetapsService>().SetAttribute_Evalueation(valueType);

                RemoveSelf(new Result(false));
            });

            // Closing from the header is reported and resolved exactly like the decline button.
            view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                var valueType = GetEvaluationValue(9);

                DI.Container.Get<MetapsService>().SetAttribute_Evalueation(valueType);

                RemoveSelf(new Result(false));
            });

            yield break;
        }

        /// <summary>
        /// お問い合わせボタンをクリック
        /// </summary>
        private void OnClickContactButton()
        {
            DI.Container.Get<ModalService>().OpenLoading();

            // A ones digit of 2 marks the contact choice. For example, a PRODUCT prompt sends 12.
            var valueType = GetEvaluationValue(2);

            DI.Container.Get<MetapsService>().SetAttribute_Evalueation(valueType);

            // Saved immediately, so the evaluated flag persists even though the popup closes right
            // after.
            engine.userSettings.evaluated = true;
            engine.userSettings.Save();

            // Joins the login URI, the inquiry path, the guest platform id, the numeric service
            // platform and the guest secure token into one path.
            string inquiryUri = PathHelper.Combine(
                engine.config.general.LOGIN_URI,
                engine.config.general.INQUIRY_PATH,
                engine.user.guestPlatformId,
                ((int)engine.config.general.SERVICE_PLATFORM).ToString(),
                engine.user.guestSecureToken
            );

            Application.OpenURL(inquiryUri);
            DI.Container.Get<ModalService>().CloseLoading();
            RemoveSelf(new Result(true));
        }

        /// <summary>
        /// 評価するボタンをクリック
        /// </summary>
        private void OnClickRatingButton()
        {
            DI.Container.Get<ModalService>().OpenLoading();

            // A ones digit of 1 marks the rate choice. For example, a GACHA prompt sends 31.
            var valueType = GetEvaluationValue(1);

            DI.Container.Get<MetapsService>().SetAttribute_Evalueation(valueType);

            engine.userSettings.evaluated = true;
            engine.userSettings.Save();

            string platformPath = string.Empty;

            // Only the App Store and Google Play get a store link. For any other platform,
            // platformPath stays empty when it is passed to OpenURL.
            switch (engine.config.general.SERVICE_PLATFORM)
            {
                case ServicePlatform.APPSTORE:
                    platformPath = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=APP_STORE_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
                    break;
                case ServicePlatform.GOOGLEPLAY:
                    platformPath = "market://details?id=com.example.game";
                    break;
            }

            Application.OpenURL(platformPath);

            DI.Container.Get<ModalService>().CloseLoading();
            RemoveSelf(new Result(true));
        }

        /// <summary>
        /// 答えた時に送る値を返す
        /// </summary>
        /// <param name="onePlace">1の位に入る値はCase１～３で異なるので外から渡します</param>
        /// <returns></returns>
        private int GetEvaluationValue(int onePlace)
        {
            // The tens digit is 10, 20 or 30 by type. NONE and any other value fall to the default
            // and give the same 30 as GACHA.
            switch(m_evaluationType)
            {
                case Evaluation.PRODUCT:
                    return 10 + onePlace;
                case Evaluation.QUEST:
                    return 20 + onePlace;
                case Evaluation.GACHA:
                    return 30 + onePlace;
                default:
                    return 30 + onePlace;
            }
        }
    }
}
