/*
 * Confirmation popup for making a publicity building. It shows the chosen character, phrase and
 * phrase suffix, and on confirm sends a four-object layout to the server through Publish. It then
 * closes with the server's boolean wrapped in a Result, which its opener uses to decide whether to
 * refresh. The close button removes it without a Result.
 */
using Or.Serialization;
using Brirezo.Net;
using Brirezo.Core;
using System.Collections;
using UnityEngine;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using System.Collections.Generic;
using Brirezo.Commands;

namespace Brirezo.Views
{
    /// <summary>
    /// 宣伝建造物確認画面アクションクラス
    /// </summary>
    public class PublicityMakeComfirmationAction : Action<PublicityMakeComfirmationView>
    {
        /// <summary>
        /// 引数
        /// </summary>
        public class Args : ActionArgs
        {
            /// <summary>
            /// cardInfo must hold card_id and object_id; both word dictionaries must hold image_id,
            /// description and object_id, which Initialized and OnClickMakeButton read.
            /// </summary>
            public readonly JsonDictionary cardInfo;
            public readonly JsonDictionary wordInfo;
            public readonly JsonDictionary wordSuffixInfo;

            public Args(  JsonDictionary card,
                          JsonDictionary wordInfo,
                          JsonDictionary wordSuffixInfo)
            {
                this.cardInfo = card;
                this.wordInfo = wordInfo;
                this.wordSuffixInfo = wordSuffixInfo;
            }
        }

        /// <summary>
        /// 結果
        /// </summary>
        public class Result : ActionResult
        {
            public bool success;

            public Result(bool success)
            {
                this.success = success;
            }
        }

        /// <summary>
        /// 引数
        /// </summary>
        private Args m_args;

        /// <summary>
        /// 読み込み
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;

            Initialized();

            yield break;
        }

        /// <summary>
        /// 追加
        /// </summary>
        private void OnViewAdd()
        {
            view.closeButton.onClick.AddListener(() => { OnClickCloseButton(); });
            view.makeButton.onClick.AddListener(() => { OnClickMakeButton(); });
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialized()
        {
            UserStatus status = engine.user.status;
            // Uses the nickname form unless the company has been renamed, the same rule as the
            // building screen.
            view.companyName.text = !status.isRenamed ? string.Format("{0}さんの会社", status.nickName) : status.companyName;

            //任意変数セット
            view.wordSprite.Initialize((int)m_args.wordInfo["image_id"]);
            view.wordSuffixSprite.Initialize((int)m_args.wordSuffixInfo["image_id"]);
            ParallelRequest request = new ParallelRequest();
            string path = ImageHelper.GetCharaFullPath((int)m_args.cardInfo["card_id"]);
            // The character sprite loads asynchronously and is assigned whenever it arrives, so
            // the image can appear after the popup is shown.
            request.LoadBundleAssetAsync<Sprite>(path, (p, s) => { view.charaImg.sprite = s; });
            request.Request(null);
            // Builds the description from the phrase's description followed by the suffix's
            // description, joined by fixed text.
            view.descriotion.text = (string)m_args.wordInfo["description"] + "から履歴書が届く可能性が上昇\n" + "有能な人材から履歴書が届く可能性が" + (string)m_args.wordSuffixInfo["description"];
        }

        /// <summary>
        /// ボタンクリック(宣伝建造物作成確認)閉じる
        /// </summary>
        private void OnClickCloseButton()
        {
            RemoveSelf();
        }

        /// <summary>
        /// ボタンクリック(宣伝建造物作成確認)つくる
        /// </summary>
        private void OnClickMakeButton()
        {
            // Builds the layout as four objects with fixed positions: a fixed town hall, then the
            // character, phrase and suffix. Depth rises from 0 to 3, so each later object is drawn
            // above the earlier ones.
            JsonDictionary townhall = (JsonDictionary)Json.Deserialize("{}");
            townhall.AddObject("object_id", 1001);
            townhall.AddObject("pos_x", -62);
            townhall.AddObject("pos_y", -33);
            townhall.AddObject("depth", 0);
            JsonDictionary character = (JsonDictionary)Json.Deserialize("{}");
            character.AddObject("object_id", m_args.cardInfo["object_id"]);
            character.AddObject("card_id", m_args.cardInfo["card_id"]);
            character.AddObject("pos_x", -425);
            character.AddObject("pos_y", -220);
            character.AddObject("depth", 1);

            JsonDictionary word = (JsonDictionary)Json.Deserialize("{}");
            word.AddObject("object_id", m_args.wordInfo["object_id"]);
            word.AddObject("pos_x", 20);
            word.AddObject("pos_y", 60);
            word.AddObject("depth", 2);

            JsonDictionary wordsuffix = (JsonDictionary)Json.Deserialize("{}");
            wordsuffix.AddObject("object_id", m_args.wordSuffixInfo["object_id"]);
            wordsuffix.AddObject("pos_x", 20);
            wordsuffix.AddObject("pos_y", 130);
            wordsuffix.AddObject("depth", 3);

            List<JsonDictionary> objects = new List<JsonDictionary>();
            objects.Add(townhall);
            objects.Add(character);
            objects.Add(word);
            objects.Add(wordsuffix);

            TerritoryPublish(objects);
        }

        /// <summary>
        /// 宣伝物作成
        /// </summary>
        /// <param name="objects">宣伝情報</param>
        private void TerritoryPublish(List<JsonDictionary> objects)
        {
            engine.rpc.Call(Commands.Territory.Publish(objects), OnRpcTerritoryPublish);
        }

        /// <summary>
        /// 宣伝物作成レスポンス
        /// </summary>
        /// <param name="result">レスポンスデータ</param>
        private void OnRpcTerritoryPublish(JsonObject result)
        {
            // The response is cast straight to bool, so any other type throws; the opener
            // refreshes on any Result it receives.
            RemoveSelf(new Result((bool)result));
        }
    }
}
