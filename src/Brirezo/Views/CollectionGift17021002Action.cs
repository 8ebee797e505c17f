/*
 * Shows an animated gift popup for one card and one fixed situation id. The card id comes from one
 * of two argument types: CollectionGiftActionArgs, whose card triggers an RPC for the text, or
 * this class's Args, whose eventAttain dictionary supplies the id and optional text directly.
 * Either way, m_cardId then drives the parallel texture loads and the LWF movie is attached. The
 * textures, held in _sign and _chara, are swapped in once both are ready. On close, Args carrying
 * endFlg call an event confirm RPC and then move to MypageAction; every other case removes the
 * popup and broadcasts OnCollectionGiftRemove.
 */
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Services;
using LWF;
using Or.DI;
using Or.Serialization;
using Or.UI;
using System.Collections;
using UnityEngine;
using JsonObject = Or.Serialization.JsonObject;

namespace Brirezo.Views
{
    public class CollectionGift17021002View : Brirezo.Core.View
    {
        public LWFPlayer lwfPlayer;
        public GameObject message;
        public UnityEngine.UI.Text messageText;
        public UnityEngine.UI.Button closeButton;
    }

    public class CollectionGift17021002Action : Action<CollectionGift17021002View>
    {
        /// <summary>
        /// Sent with the card id when the text has to be fetched over RPC.
        /// </summary>
        const int SITUATION_ID = 17021002;
        JsonObject _card;
        Texture2D _sign;
        Texture2D _chara;
        /// <summary>
        /// Null unless the popup was opened with Args; OnViewLoad and the close handler both branch
        /// on it.
        /// </summary>
        Args m_args;
        /// <summary>
        /// Card id resolved in OnViewLoad from either argument type; the image path helpers read
        /// it.
        /// </summary>
        int m_cardId;

        /// <summary>
        /// Event-driven arguments: eventAttain must hold "card_id" and may hold "situation_text";
        /// endFlg sends closing through the event confirm.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary eventAttain;
            public readonly bool endFlg;

            public Args(JsonDictionary eventAttain, bool endFlg)
            {
                this.eventAttain = eventAttain;
                this.endFlg      = endFlg;
            }
        }

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // _card is set only for CollectionGiftActionArgs; with Args it stays null.
            if (eventData.args is CollectionGiftActionArgs)
            {
                _card = (eventData.args as CollectionGiftActionArgs).card;
            }
            m_args = eventData.args as Args;
            // This branch handles both a missing Args object and Args without eventAttain, and in
            // both cases reads the id from _card.
            if ((m_args == null) || (m_args.eventAttain == null))
            {
                m_cardId = (int)_card["card_id"];

                var response = engine.rpc.ObtainResponse();
                yield return engine.rpc.CallWait(CardBook.GetCardSituationText(m_cardId, SITUATION_ID), response);
                string situationText = (string)response.result;
                view.messageText.text = situationText;
                view.message.SetActive(false);
            }
            else
            {
                // With event data the id comes straight from eventAttain, and no RPC is made.
                m_cardId = (int)m_args.eventAttain["card_id"];
                // "situation_text" is optional; without it messageText keeps whatever text it
                // already had.
                if (m_args.eventAttain.ContainsKey("situation_text"))
                {
                    string situationText = m_args.eventAttain["situation_text"].ToString();
                    view.messageText.text = situationText;
                }
                view.message.SetActive(false);
            }

            // Runs after m_cardId is set, because both texture loads build their paths from it.
            yield return LoadResources();
            yield return LoadLWFWait();

            // Keeps the attached movie from playing until AnimationPlay starts it.
            view.lwfPlayer["MC_choco_get_2017"].Stop();

            // 画像差し替え
            view.lwfPlayer.ChangeTexture(_sign, "sp_choco_get/LwfdatasEvent/17021001/sp_choco_get.lwfdata/sign");
            view.lwfPlayer.ChangeTexture(_chara, "sp_choco_get/LwfdatasEvent/17021001/sp_choco_get.lwfdata/chara");

            view.closeButton.onClick.AddListener(() =>
                {
                    // endFlg counts only when eventAttain is present; in that case the popup is
                    // not removed here, and the RPC callback handles the rest.
                    if ((m_args != null) && (m_args.eventAttain != null) && m_args.endFlg)
                    {
                        EventConfirm();
                        return;
                    }

                    RemoveSelf();
                    dispatcher.BroadcastEvent("OnCollectionGiftRemove");
                }
            );

            yield break;
        }

        #region リソース操作

        /// <summary>
        /// Runs both texture loads on one ParallelRequest and returns a Coroutine that finishes
        /// with it.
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
            string path = ImageHelper.GetCharaSignPath(m_cardId);
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _sign = texture; });
        }

        void PushLoadFull(ParallelRequest request)
        {
            // The damaged full-body path replaces the normal one while the SPECTACLES effect is
            // active.
            string path = ImageHelper.GetCharaFullPath(m_cardId);
            // ダメージエフェクト中ならダメージ立ち絵を表示する
            if (engine.user.status.HasEffect((int)Brirezo.Types.ItemEffectType.SPECTACLES))
            {
                path = ImageHelper.GetCharaDamagedFullPath(m_cardId);
            }
            request.LoadBundleAssetAsync<Texture2D>(path, (string _, Texture2D texture) => { _chara = texture; });
        }

        Coroutine LoadLWFWait()
        {
            return StartCoroutine(LoadLWFWaitCoroutine());
        }

        /// <summary>
        /// Polls each frame until AttachMovie's callback reports the movie is attached.
        /// </summary>
        IEnumerator LoadLWFWaitCoroutine()
        {
            bool isDone = false;

            view.lwfPlayer.AttachMovie("MC_choco_get_2017", (movie) =>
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
        /// Polls the movie frame once per Unity frame: 55–57 shows the message box, 61–63 shows the
        /// text, and 84–86 stops the movie and ends the loop.
        /// </summary>
        IEnumerator AnimationPlay()
        {
            view.lwfPlayer.currentMovie.Play();

            var flg = false;
            while (!flg)
            {
                // The three-frame windows let a check still hit if the movie moves past a single
                // frame between polls.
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

        /// <summary>
        /// Sends the confirm command without waiting; the rest happens in OnRpcEventConfirmed when
        /// the response arrives.
        /// </summary>
        void EventConfirm()
        {
            engine.rpc.Call(Commands.Event.Confirm(), OnRpcEventConfirmed);
        }

        /// <summary>
        /// Notifies listeners that the gift popup is gone, then switches to MypageAction instead of
        /// only removing this popup.
        /// </summary>
        void OnRpcEventConfirmed(JsonObject result)
        {
            dispatcher.BroadcastEvent("OnCollectionGiftRemove");
            dispatcher.MoveAction<MypageAction>();
        }
    }
}
