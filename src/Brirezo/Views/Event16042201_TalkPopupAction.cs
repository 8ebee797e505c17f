/*
 * Conversation popup that types out one character's message. OnViewLoad calls IsMessage for the
 * room and removes itself on a false result; otherwise it preloads the character's full image,
 * fills portrait, name and floor image, wires tap and close, and starts the textRollAction
 * coroutine. Taps advance a three-step state: the first speeds the typing up, the second shows the
 * whole message, and once typing has finished the next tap closes the popup. The close button
 * stops typing and closes at any time.
 */
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using System.Collections;
using UniRx;
using UnityEngine.UI;

namespace Brirezo.Views
{
    /// <summary>
    /// 会話ポップアップアクション.
    /// </summary>
    public class Event16042201_TalkPopupAction : Action<Event16042201_TalkPopupView>
    {
        public class Args : ActionArgs
        {
            public readonly int room_id;
            public readonly int card_id;
            public readonly string chara_name;
            public readonly string message;

            public Args(int room_id, int card_id, string chara_name, string message)
            {
                this.room_id = room_id;
                this.card_id = card_id;
                this.chara_name = chara_name;
                this.message = message;
            }
        }

        private Args m_args;

        private bool m_isMessageFinalize;
        private bool m_isTextRollSpeedUp;
        private bool m_isTextRollEnd;

        //-----------------------------------
        // 初期化
        //
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            RpcService.Response response = engine.rpc.ObtainResponse();
            yield return engine.rpc.CallWait(Event16042201.IsMessage(m_args.room_id), response);

            // A null response is treated like a false result: the popup closes without showing
            // anything.
            if (response != null) {
                if((bool)response.result == false){
                    //会話読んでいないからポップアップ消す
                    RemoveSelf();
                    yield break;
                }
            } else {
                RemoveSelf();
                yield break;
            }


            yield return StartCoroutine(loadAsset(m_args.card_id));


            view.charaFullImage.Load(ImageHelper.GetCharaFullPath(m_args.card_id));
            view.CharaNametext.text = m_args.chara_name;
            view.MessageText.text = string.Empty;

            // room_id is 1-based: room 1 uses floorImages[0].
            view.UI_floorImage.sprite = view.floorImages[m_args.room_id - 1];

            view.tapArea.OnClickAsObservable().Subscribe(_ => OnClickTapArea());
            view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickClose());

            textRollActionInit();

            yield break;
        }

        //-----------------------------------
        // 会話文テキスト流し
        //
        private void textRollActionInit()
        {
            // Started by name so it can be stopped by name; stopping first keeps only one typing
            // loop running.
            StopCoroutine("textRollAction");
            StartCoroutine("textRollAction");
        }
        private IEnumerator textRollAction()
        {

            //キャラ会話文ロール
            string viewTex = string.Empty;
            bool isTextRoll = true;

            // Seconds between revealed characters; the first tap lowers it to 0.02.
            float timeSpan = 0.08f;
            float timer = 0;
            int stringIndex = 0;

            while (isTextRoll)
            {
                timer += UnityEngine.Time.deltaTime;


                if (m_isTextRollSpeedUp)
                {
                    timeSpan = 0.02f;
                }
                else
                {
                    timeSpan = 0.08f;
                }



                if (timer > timeSpan)
                {

                    // Each tick shows one more character, starting from none: a 5-character
                    // message shows lengths 0 to 5 over 6 ticks, and the loop ends once the index
                    // passes 5.
                    viewTex = m_args.message.Substring(0, stringIndex);
                    view.MessageText.text = viewTex;

                    stringIndex++;

                    if (stringIndex > m_args.message.Length)
                        isTextRoll = false;


                    timer = 0;
                    viewTex = null;
                }
                // Checked every frame, so the second tap shows the full message at once instead of
                // waiting for the next tick.
                if (m_isTextRollEnd)
                {
                    viewTex = m_args.message;
                    view.MessageText.text = viewTex;

                    stringIndex = m_args.message.Length;


                    isTextRoll = false;

                    timer = 0;
                    viewTex = null;
                }

                yield return null;

            }

            textRollActionFinalize();
            yield break;
        }
        private void textRollActionFinalize()
        {
            StopCoroutine("textRollAction");

            // Once this flag is set, a tap closes the popup instead of changing the typing speed.
            m_isMessageFinalize = true;
        }
        //-----------------------------------
        // ボタン処理
        //
        private void OnClickTapArea()
        {
            if (m_isMessageFinalize)
            {
                RemoveSelf();
            }
            else if (m_isTextRollSpeedUp)
            {
                m_isTextRollEnd = true;
            }
            else
            {
                m_isTextRollSpeedUp = true;
            }
        }
        private void OnClickClose()
        {
            textRollActionFinalize();

            RemoveSelf();
        }

        private IEnumerator loadAsset(int cardID)
        {

            ParallelRequest req = new ParallelRequest();
            req.LoadIndex();
            // The callback ignores the sprite; the loop below waits only for the request to
            // complete before the image is shown.
            req.LoadBundleAssetAsync<UnityEngine.Sprite>(ImageHelper.GetCharaFullPath(cardID), (string path, UnityEngine.Sprite s) => { });
            req.Request();

            while (req.isDone == false)
            {
                yield return null;
            }

            yield break;
        }
    }
}
