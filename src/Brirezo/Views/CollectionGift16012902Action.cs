/*
 * Shows an animated gift popup for one card and one fixed situation id. OnViewLoad fetches the
 * situation text over RPC and puts it into messageText while the message box stays hidden. It then
 * loads the face and full-body textures in parallel and attaches the LWF movie. Both must finish
 * before the textures, held in _sign and _chara, are swapped into the movie. The single close
 * button removes the popup and broadcasts OnCollectionGiftRemove. AnimationPlay, started from
 * OnViewAdd, reveals the message at fixed frames and stops the movie at a later window.
 */
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Services;
using LWF;
using Or.DI;
using Or.UI;
using System.Collections;
using UnityEngine;
using JsonObject = Or.Serialization.JsonObject;

namespace Brirezo.Views
{
    public class CollectionGift16012902View : Brirezo.Core.View
    {
        public LWFPlayer lwfPlayer;
        public GameObject message;
        public UnityEngine.UI.Text messageText;
        public UnityEngine.UI.Button closeButton;
    }

    public class CollectionGift16012902Action : Action<CollectionGift16012902View>
    {
        /// <summary>
        /// Sent together with the card id to fetch this popup's situation text.
        /// </summary>
        const int SITUATION_ID = 16012902;
        JsonObject _card;
        Texture2D _sign;
        Texture2D _chara;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // Expects CollectionGiftActionArgs; any other type leaves the cast null and reading
            // card fails.
            _card = (eventData.args as CollectionGiftActionArgs).card;

            var response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(CardBook.GetCardSituationText((int)_card["card_id"], SITUATION_ID), response);
            // The RPC result is used directly as the message string.
            string situationText = (string)response.result;
            view.messageText.text = situationText;
            // The message box stays hidden until AnimationPlay reaches frame 55.
            view.message.SetActive(false);

            // Textures and movie must both be ready before the ChangeTexture calls below read
            // them.
            yield return LoadResources();
            yield return LoadLWFWait();

            // Keeps the attached movie from playing until AnimationPlay starts it.
            view.lwfPlayer["MC_choco_get_2016"].Stop();

            // 画像差し替え
            view.lwfPlayer.ChangeTexture(_sign, "sp_choco_get/LwfdatasEvent/16012901/sp_choco_get.lwfdata/sign");
            view.lwfPlayer.ChangeTexture(_chara, "sp_choco_get/LwfdatasEvent/16012901/sp_choco_get.lwfdata/chara");

            // Closing removes this popup and then notifies listeners, in that order.
            view.closeButton.onClick.AddListener(() =>
                {
                    RemoveSelf();
                    dispatcher.BroadcastEvent("OnCollectionGiftRemove");
                }
            );

            yield break;
        }

        #region リソース操作

        /// <summary>
        /// Runs both texture loads on one ParallelRequest and returns a Coroutine that finishes
        /// when the request does.
        /// </summary>
        Coroutine LoadResources()
        {
            var request = new ParallelRequest();
            PushLoadSign(request); // 画像(顔アップ)
            PushLoadFull(request); // 画像(立ち絵)

            return request.RequestWait();
        }

        void PushLoadSign(ParallelRequest request)
        {
            string path = ImageHelper.GetCharaSignPath((int)_card["card_id"]);
            // The callback ignores the path and stores the texture for ChangeTexture.
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _sign = texture; });
        }

        void PushLoadFull(ParallelRequest request)
        {
            // Starts from the normal full-body path and switches to the damaged one only while the
            // SPECTACLES effect is active.
            string path = ImageHelper.GetCharaFullPath((int)_card["card_id"]);
            // ダメージエフェクト中ならダメージ立ち絵を表示する
            if (engine.user.status.HasEffect((int)Brirezo.Types.ItemEffectType.SPECTACLES))
            {
                path = ImageHelper.GetCharaDamagedFullPath((int)_card["card_id"]);
            }
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _chara = texture; });
        }

        Coroutine LoadLWFWait()
        {
            return StartCoroutine(LoadLWFWaitCoroutine());
        }

        /// <summary>
        /// Waits frame by frame for AttachMovie's callback, because the attach reports completion
        /// only through that callback.
        /// </summary>
        IEnumerator LoadLWFWaitCoroutine()
        {
            bool isDone = false;

            view.lwfPlayer.AttachMovie("MC_choco_get_2016", (movie) =>
            {
                isDone = true;
            });

            while (!isDone)
            {
                yield return null;
            }
        }

        #endregion

        void OnViewAdd()
        {
            StartCoroutine(AnimationPlay());
        }

        /// <summary>
        /// Checks the current movie frame once per Unity frame: 55–57 shows the message box, 61–63
        /// shows the text, and 84–86 stops the movie and exits.
        /// </summary>
        IEnumerator AnimationPlay()
        {
            view.lwfPlayer.currentMovie.Play();

            var flg = false;
            while (!flg)
            {
                // Using ranges instead of exact frames lets a poll that skips a frame still
                // trigger; for example, reading 54 and then 57 still shows the message.
                if ((view.lwfPlayer.currentMovie.currentFrame >= 55) && (view.lwfPlayer.currentMovie.currentFrame <= 57))
                {
                    view.message.SetActive(true);
                }
                if ((view.lwfPlayer.currentMovie.currentFrame >= 61) && (view.lwfPlayer.currentMovie.currentFrame <= 63))
                {
                    view.messageText.gameObject.SetActive(true);
                }
                if ((view.lwfPlayer.currentMovie.currentFrame >= 84) && (view.lwfPlayer.currentMovie.currentFrame <= 86))
                {
                    flg = true;

                    view.lwfPlayer.currentMovie.Stop();
                }

                yield return null;
            }
        }
    }
}
