/*
 * Runs one lucky-bag purchase and its reveal. OnViewLoad preloads a sound effect and three LWF
 * players from one file, hides them, then calls BuyTemple with the entry passed in Args.
 * OnRpcBuyTemple turns a failed reply into an alert that removes this action. A successful reply
 * leads either to PlayAnimation or straight to the result popup. Input is locked through
 * engine.interactable from the reply until an alert appears or the result popup's callback runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Types;
using Or.UI;
namespace Brirezo.Views
{
	public class Event2016NewYearAnimationAction : Action<Event2016NewYearAnimationView>
	{
        /// <summary>
        /// Carries the lineup entry chosen in the dedication list. OnViewLoad reads item_shop_id
        /// and price from it.
        /// </summary>
        public class Args : ActionArgs
        {
            public JsonDictionary result = null;
            public Args(JsonDictionary result)
            {
                this.result = result;
            }
        }

        private Args m_args;

        /// <summary>
        /// All three players load from this one LWF file, and each attaches a different movie.
        /// </summary>
        private string m_lwfPath = "Lwfdatas/Event/16010101/sp_newyear_2016.lwfdata/sp_newyear_2016";

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

            yield return Container.Get<SoundService>().Se.LoadWait(new [] {"_21011801"});

            //lwf情報読み込みとamtachMovie
            view.charaPlayer.Load(m_lwfPath);
            view.shinePlayer.Load(m_lwfPath);
            view.whitePlayer.Load(m_lwfPath);

            // shinePlayer gets its movie later in PlayAnimation, once the effect colour is known.
            view.charaPlayer.AttachMovie("chara");
            view.whitePlayer.AttachMovie("white");

            // All players start hidden; PlayAnimation reveals them at set frames.
            view.charaPlayer.gameObject.SetActive(false);
            view.shinePlayer.gameObject.SetActive(false);
            view.whitePlayer.gameObject.SetActive(false);
            
            //購入処理
            var response = engine.rpc.ObtainResponse();
            // item_shop_id must hold an int and price a dictionary, or the casts throw before the
            // call is sent.
            yield return engine.rpc.CallWait(Event16010101.BuyTemple((int)m_args.result["item_shop_id"], 1, (JsonDictionary)m_args.result["price"]), response);
            yield return StartCoroutine(OnRpcBuyTemple(response.result));

            yield break;
		}

        private IEnumerator OnRpcBuyTemple(JsonObject result)
        {
            // Input stays locked from here, and each branch decides when to release it.
            engine.interactable = false;
            Container.Get<ModalService>().CloseLoading();
            if (result.dictionary.ContainsKey("error_code"))
            {
                engine.interactable = true;
                // A server error_code opens an alert with null title and message. Closing it
                // removes this action.
                Container.Get<ModalService>().OpenAlert(null, null, RemoveSelf);
            }
            else if(!result.dictionary.ContainsKey("result") || (bool)result.dictionary["result"] != true)
            {
                // Reached when result is missing or not true.
                engine.interactable = true;
                Container.Get<ModalService>().OpenAlert("購入結果", "購入に失敗しました", RemoveSelf);
            }
            else
            {
                //ipn演出
                if (result.dictionary.ContainsKey("effect_type") && result.dictionary["effect_type"] != null)
                {
                    // A non-null effect_type plays the reveal before the result popup. Without
                    // one, the backdrop is hidden and the result popup opens directly.
                    yield return StartCoroutine(PlayAnimation(result));
                }
                else
                {
                    view.backImg.SetActive(false);
                    // The result popup's callback restores input and removes this action, so both
                    // close together.
                    dispatcher.AddPopupAction<Event2016NewYearDedicationResultAction>(new Event2016NewYearDedicationResultAction.Args(result.dictionary), a => { engine.interactable = true; RemoveSelf();});
                }
            }

            yield break;
        }

        /// <summary>
        /// アニメーション再生
        /// </summary>
        private IEnumerator PlayAnimation(JsonObject result)
        {
            //エフェクトのダウンロード/attachMovie
            string shineType = null;
            // effect_type arrives as a string and is parsed: "2" gives shine_blue, "3"
            // shine_green, and "1" or any other number shine_red. A non-numeric string makes
            // int.Parse throw.
            switch (int.Parse((string)result.dictionary["effect_type"]))
            {
                case 1:
                    shineType = "shine_red";
                    break;
                case 2:
                    shineType = "shine_blue";
                    break;
                case 3:
                    shineType = "shine_green";
                    break;
                default:
                    shineType = "shine_red";
                    break;
            }
            view.shinePlayer.AttachMovie(shineType);

            view.charaPlayer.gameObject.SetActive(true);
            view.charaPlayer.currentMovie.Play();
            var flg = false;
            // Polled once per frame through yield return null, keyed off charaPlayer's current
            // frame.
            while (!flg)
            {
                //SE
                if (view.charaPlayer.currentMovie.currentFrame == 1 || view.charaPlayer.currentMovie.currentFrame == 25)
                {
                    // At frames 1 and 25 the sound effect is stopped and started again, so the cue
                    // plays twice.
                    var sound = Container.Get<SoundService>();
                    sound.Se.Stop();
                    sound.Se.Play("_21011801", true);
                }

                if (view.charaPlayer.currentMovie.currentFrame == 32)
                {
                    // Frame 32 starts the coloured shine and frame 34 the white flash, two frames
                    // later.
                    view.shinePlayer.gameObject.SetActive(true);
                    view.shinePlayer.currentMovie.Play();
                }

                if (view.charaPlayer.currentMovie.currentFrame == 34)
                {
                    view.whitePlayer.gameObject.SetActive(true);
                    view.whitePlayer.currentMovie.Play();
                }

                if(view.shinePlayer.currentMovie.totalFrames == view.shinePlayer.currentMovie.currentFrame)
                {
                    //再生終了後shineを非アクティブ
                    view.shinePlayer.currentMovie.Stop();
                    view.shinePlayer.gameObject.SetActive(false);
                }

                // The end of the character movie ends the whole sequence: every player and the
                // backdrop are hidden and the loop exits.
                if (view.charaPlayer.currentMovie.totalFrames == view.charaPlayer.currentMovie.currentFrame)
                {
                    view.charaPlayer.currentMovie.Stop();
                    view.whitePlayer.currentMovie.Stop();
                    view.charaPlayer.gameObject.SetActive(false);
                    view.whitePlayer.gameObject.SetActive(false);
                    view.backImg.SetActive(false);
                    flg = true;
                }

                yield return null;
            }

            // Same result popup and callback as the no-effect branch.
            dispatcher.AddPopupAction<Event2016NewYearDedicationResultAction>(new Event2016NewYearDedicationResultAction.Args(result.dictionary), a => { engine.interactable = true; RemoveSelf();});

            yield break;
        }
	}
}
