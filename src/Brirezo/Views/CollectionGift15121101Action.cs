/*
 * Shows an animated gift popup for one card and one fixed situation id. OnViewLoad takes the card
 * from CollectionGiftActionArgs and fetches the situation text over RPC. It then loads the card's
 * face and full-body textures in parallel and attaches the LWF movie. Once both are ready, it
 * swaps the textures into the movie and wires the header buttons. The textures pass between these
 * steps through the _sign and _chara fields, so loading must finish before ChangeTexture runs.
 * AnimationPlay, started from OnViewAdd, plays the movie and reveals the message box and text at
 * fixed frame windows before stopping it.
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
using UniRx;
using UnityEngine;
using JsonObject = Or.Serialization.JsonObject;

namespace Brirezo.Views
{
    public class CollectionGift15121101View : Brirezo.Core.View
    {
        public PopupHeader header;
        public GameObject message;
        public LWFPlayer player;
        public UnityEngine.UI.Text text;
    }

    public class CollectionGift15121101Action : Action<CollectionGift15121101View>
    {
        /// <summary>
        /// Sent together with the card id to fetch the text shown in this popup.
        /// </summary>
        const int SITUATION_ID = 15121101;
        /// <summary>
        /// Card record handed over by the gift list; its "card_id" entry drives both the RPC and
        /// every image path.
        /// </summary>
        JsonObject _card;
        Texture2D _sign;
        Texture2D _chara;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // OnViewLoad needs args of type CollectionGiftActionArgs; with any other type the `as`
            // cast yields null and reading card fails.
            _card = (eventData.args as CollectionGiftActionArgs).card;

            var response = engine.rpc.ObtainResponse();
            // Waits until the RPC has filled response, so the result read on the next line is
            // complete.
            yield return engine.rpc.CallWait(CardBook.GetCardSituationText((int)_card["card_id"], SITUATION_ID), response);
            view.text.text = response.result.ToString();

            // Both loads must finish before ChangeTexture below, which reads _sign, _chara and the
            // attached movie.
            yield return LoadResources();
            yield return LoadLWFWait();

            // Holds the newly attached movie still until AnimationPlay starts it.
            view.player["MC_choco_get"].Stop();

            // 画像差し替え
            view.player.ChangeTexture(_sign, "sp_christmas_2015_present_characterCard/LwfdatasEvent/15121101/sp_christmas_2015_present_characterCard.lwfdata/sign");
            view.player.ChangeTexture(_chara, "sp_christmas_2015_present_characterCard/LwfdatasEvent/15121101/sp_christmas_2015_present_characterCard.lwfdata/chara");

            // テキスト非表示
            view.message.SetActive(false);
            view.text.gameObject.SetActive(false);

            // 閉じるボタン表示
            view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
                {
                    // Both header buttons close the popup the same way: remove this action, then
                    // tell listeners the gift popup is gone.
                    RemoveSelf();
                    dispatcher.BroadcastEvent("OnCollectionGiftRemove");
                }
            );

            // 戻るボタン表示
            view.header.backButton.OnClickAsObservable().Subscribe(_ =>
                {
                    RemoveSelf();
                    dispatcher.BroadcastEvent("OnCollectionGiftRemove");
                }
            );

            yield break;
        }

        #region リソース操作

        /// <summary>
        /// Queues both texture loads on one ParallelRequest and returns a Coroutine that OnViewLoad
        /// yields on until the request finishes.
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
            // The callback ignores the path argument and only stores the texture for
            // ChangeTexture.
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _sign = texture; });
        }

        void PushLoadFull(ParallelRequest request)
        {
            string path = ImageHelper.GetCharaFullPath((int)_card["card_id"]);
            // ダメージエフェクト中ならダメージ立ち絵を表示する
            if (engine.user.status.HasEffect((int)Brirezo.Types.ItemEffectType.SPECTACLES))
            {
                // While the user has the SPECTACLES effect, the damaged full-body image is used
                // instead of the normal one.
                path = ImageHelper.GetCharaDamagedFullPath((int)_card["card_id"]);
            }
            // Stores whichever full-body image was chosen above, normal or damaged, into the same
            // field.
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _chara = texture; });
        }

        Coroutine LoadLWFWait()
        {
            return StartCoroutine(LoadLWFWaitCoroutine());
        }

        /// <summary>
        /// AttachMovie reports completion only through its callback, so this polls once per frame
        /// until the callback sets isDone.
        /// </summary>
        IEnumerator LoadLWFWaitCoroutine()
        {
            bool isDone = false;

            view.player.AttachMovie("MC_choco_get", (movie) =>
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
        /// Polls the movie's frame once per Unity frame. Frames 55–57 show the message box, 61–63
        /// show the text, and 84–86 stop the movie and end the loop.
        /// </summary>
        IEnumerator AnimationPlay()
        {
            view.player.currentMovie.Play();

            var flg = false;
            while (!flg)
            {
                // A three-frame window lets the check hit even if the movie moves more than one
                // frame between polls; for example, reading 54 and then 56 still shows the
                // message.
                if ((view.player.currentMovie.currentFrame >= 55) && (view.player.currentMovie.currentFrame <= 57))
                {
                    view.message.SetActive(true);
                }
                if ((view.player.currentMovie.currentFrame >= 61) && (view.player.currentMovie.currentFrame <= 63))
                {
                    view.text.gameObject.SetActive(true);
                }
                if ((view.player.currentMovie.currentFrame >= 84) && (view.player.currentMovie.currentFrame <= 86))
                {
                    flg = true;

                    view.player.currentMovie.Stop();
                }

                yield return null;
            }
        }
    }
}
