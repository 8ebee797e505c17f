/*
 * Confirmation screen for attaching runes to an expander, with an optional protection item. On
 * load it fills the before/after expander views, shows up to six rune icons, and derives m_isSafe
 * from the after view's cost and capacity texts. It then sets the outcome label, loss rate and
 * item buttons from m_isSafe and m_useItemId, while owned item counts arrive later through a
 * separate RPC. The two item buttons toggle m_useItemId between 0 and one item ID and refresh the
 * labels. Confirm sends the expander ID, rune IDs and m_useItemId, the reply opens
 * ExpanderStrongAnimationAction, and this screen closes with Result(true) through the popup
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Net;
using Brirezo.Services;
using DI = Or.DI;

namespace Brirezo.Views
{
    public class ExpanderStrongConfirmAction : Action<ExpanderStrongConfirmView>
    {
        // 引数
        public class Args : ActionArgs
        {
            // 判定結果
            public readonly JsonDictionary selectExpander;
            public readonly List<JsonDictionary> selectRunes;

            // コンストラクタ
            public Args(JsonDictionary selectExpander, List<JsonDictionary> selectRunes)
            {
                this.selectExpander = selectExpander;
                this.selectRunes = selectRunes;
            }
        }

        // 結果
        public class Result : ActionResult
        {
            public bool success;

            // コンストラクタ
            public Result(bool success)
            {
                this.success = success;
            }
        }

        // 引数
        private Args m_args;

        // コスト適正枠以下で成功ならジンジンで「成功」
        // コスト適正枠以下で失敗ならジンジンで「失敗」
        // コスト適正枠オーバーで防止キキ増ならジンジンで「失敗(50%キキ)」
        // コスト適正枠オーバーで防止キッキならジンジンで「失敗(0%キッキ)」
        // コスト適正枠オーバーで防止無しならジンジンで「失敗(100%キッキ)」
        private string m_kinkinType = "safe";
        // 低額失敗時に「キキ増」の「キキ防止アイテム(小)」がセットされているか
        private bool m_isSafe = false;
        // セットしている「キキ防止アイテム」ID
        // 71021001 = 「キキ防止アイテム(小)」
        // 71021002 = 「キキ防止アイテム(大)」
        private int m_useItemId = 0;
        /// <summary>
        /// Both IDs are compared with m_useItemId and with the item_id values in the RPC reply.
        /// </summary>
        private int m_lowItemId = 71021001;
        private int m_highItemId = 71021002;
        /// <summary>
        /// Filled by the SetItemCount RPC reply and null until it arrives.
        /// </summary>
        private JsonCollection m_userItems = null;

        // コンストラクタ
        public ExpanderStrongConfirmAction()
        {
        }

        // ビュー読み込み時
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 引数の取り出し
            m_args = eventData.args as Args;

            Initialized();

            yield break;
        }

        // 初期化処理群を呼んだりパラメータを設定したり
        private void Initialized()
        {

            view.beforExpander.SetItem(m_args.selectExpander);
            // SetSafe reads the cost and capacity texts from afterExpander, so this SetItem has to
            // run before SetSafe.
            view.afterExpander.SetItem(m_args.selectExpander, m_args.selectRunes);
            SetRunes();
            // m_isSafe must be set before SetKinkin, SetItemUseButton and UpdateLostRare, because
            // they all branch on it.
            SetSafe();
            SetKinkin();
            SetItemUseButton();
            // The item button subscriptions are made during load, while close, return and confirm
            // are subscribed in OnViewAdd.
            SetItemButton();
            SetItemCount();
            UpdateLostRare();
            DI.Container.Get<TutorialService>().OnCheckPoint();
        }

        // セットしているルーンのアイコン設定
        private void SetRunes()
        {
            // With no runes the rune row is hidden; otherwise icons past the rune count are
            // hidden. For example, two runes fill icons 0 and 1 and hide 2 to 5, and the loop
            // assumes six runeIcons.
            if (m_args.selectRunes.Count == 0)
            {
                view.runes.SetActive(false);
            }
            else
            {
                view.runes.SetActive(true);
                for (var i = 0; i < 6; i++)
                {
                    if (m_args.selectRunes.Count - 1 < i)
                    {
                        view.runeIcons[i].gameObject.SetActive(false);
                        view.runeIcons[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        view.runeIcons[i].Load(ImageHelper.GetRuneIconPath((int) m_args.selectRunes[i]["icon_id"]));
                        view.runeIcons[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        // キキ防止アイテムの有無
        private void SetSafe()
        {
            // 消費ポイント(現在)
            var maxCost = int.Parse(view.afterExpander.maxCost.text.ToString());
            // 消費ポイント(最大)
            var capacity = int.Parse(view.afterExpander.capacity.text.ToString());
            // Cost at or under capacity counts as safe; for example, cost 12 with capacity 15 is
            // safe, but 16 with 15 is not.
            m_isSafe = maxCost <= capacity;
        }

        // ジンジン生成
        private void SetKinkin()
        {
            // Hides every label and then shows one: 0 when safe, 2 with the small item, 3 with the
            // large item, and 1 otherwise. m_isSafe takes priority over any selected item.
            for (int i = 0; i < view.kinkinTexts.Count(); i++)
            {
                view.kinkinTexts[i].gameObject.SetActive(false);
            }
            if (m_isSafe)
            {
                view.kinkinTexts[0].SetActive(true);
            }
            else if (m_useItemId == m_lowItemId)
            {
                view.kinkinTexts[2].SetActive(true);
            }
            else if (m_useItemId == m_highItemId)
            {
                view.kinkinTexts[3].SetActive(true);
            }
            else
            {
                view.kinkinTexts[1].SetActive(true);
            }
        }
        // 所持アイテムの計算
        private void SetItemCount()
        {
            // The counts arrive asynchronously. An item missing from the reply counts as zero,
            // which shows its count in red and hides its button.
            engine.rpc.Call(EquipmentExpanderBox.GetProtectExpanderItem(), r =>
            {
                m_userItems = (JsonCollection) r;

                var lowCount = 0;
                var highCount = 0;
                foreach (var item in m_userItems)
                {
                    // If an item ID appears more than once, the last quantity read wins.
                    if ((int) item["item_id"] == m_lowItemId)
                        lowCount = int.Parse(item["quantity"].ToString());
                    if ((int) item["item_id"] == m_highItemId)
                        highCount = int.Parse(item["quantity"].ToString());
                }
                var isLowEnough = lowCount > 0;
                var isHighEnough = highCount > 0;
                view.lowItemCurrentText.text = lowCount.ToString();
                view.highItemCurrentText.text = highCount.ToString();
                view.lowItemCurrentText.color = isLowEnough ? Color.white : Color.red;
                view.highItemCurrentText.color = isHighEnough ? Color.white : Color.red;
                view.lowItemButton.gameObject.SetActive(isLowEnough);
                // A button is hidden, not disabled, when the player owns none of that item.
                view.highItemButton.gameObject.SetActive(isHighEnough);
            });
        }
        // アイテムボタン
        private void SetItemButton()
        {
            view.lowItemButton.OnClickAsObservable().Subscribe(_ => OnClickLowItemButton());
            view.highItemButton.OnClickAsObservable().Subscribe(_ => OnClickHighItemButton());
        }
        // 低アイテムボタンが押された
        private void OnClickLowItemButton()
        {
            // Pressing the small item's button while it is selected clears the choice to 0.
            // Otherwise it selects the small item and deselects the large one, so at most one item
            // is chosen.
            var isActive = m_useItemId == m_lowItemId;
            view.lowItemActive.SetActive(!isActive);
            view.highItemActive.SetActive(false);
            m_useItemId = isActive ? 0 : m_lowItemId;
            view.itemUsePopup.SetActive(false);
            UpdateLostRare();
            SetKinkin();
        }
        // 高アイテムボタンが押された
        private void OnClickHighItemButton()
        {
            // Works like the small item handler, but for the large item ID.
            var isActive = m_useItemId == m_highItemId;
            view.lowItemActive.SetActive(false);
            view.highItemActive.SetActive(!isActive);
            m_useItemId = isActive ? 0 : m_highItemId;
            view.itemUsePopup.SetActive(false);
            UpdateLostRare();
            SetKinkin();
        }
        // キキ防止アイテム使用ボタン
        private void SetItemUseButton()
        {
            // 成功時はキキ防止アイテム使用ボタンは押せないのでここで設定する
            view.itemUseButton.interactable = m_isSafe ? false : true;
            view.itemUseButton.OnClickAsObservable().Subscribe(_ => OnClickItemUseButton());
        }
        // キキ率を設定する
        private void UpdateLostRare()
        {
            // キキ増図を更新
            if (m_isSafe || m_useItemId == m_highItemId)
            {
                // The large item or a safe cost gives 0%, the small item gives 50%, and no item
                // gives 100%.
                view.lostRateText.text = "0%";
                view.lostRateText.color = Color.white;
            }
            else if (m_useItemId == m_lowItemId)
            {
                view.lostRateText.text = "50%";
                view.lostRateText.color = Color.red;
            }
            else
            {
                view.lostRateText.text = "100%";
                view.lostRateText.color = Color.red;
            }
            // The selected item ID, or "0" when none is chosen, is used as the icon key.
            view.ItemUseIcon.selectedKey = m_useItemId.ToString();
        }

        // キキ防止アイテム使用ボタンが押された
        private void OnClickItemUseButton()
        {
            // Toggles the item popup; picking either item also closes it.
            view.itemUsePopup.SetActive(!view.itemUsePopup.activeSelf);
        }

        // ビュー登録時
        void OnViewAdd()
        {
            // × ボタンが押された
            view.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
            // もどる ボタンが押された
            view.returnButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
            // 確認 ボタンが押された
            view.confirmButton.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
        }

        // × ボタンが押された
        private void OnClickCloseButton()
        {
            RemoveSelf(new Result(false));
        }

        // 確認 ボタンが押された
        private void OnClickConfirmButton()
        {
            // ボタンの無効化 (連打防止)
            view.confirmButton.interactable = false;

            // IDのみ配列化
            var runeIds = m_args.selectRunes.Select(i => (int) i["rune_seq_id"]).ToArray();
            // m_useItemId is sent as chosen, and it is 0 when no item is selected.
            var expanderId = (int) m_args.selectExpander["expander_seq_id"];

            // 通信
            engine.rpc.Call(EquipmentExpanderBox.AttachRunes(expanderId, runeIds, m_useItemId), OnRpcExpanderStrong);
        }

        // 連金リザルトRPC
        private void OnRpcExpanderStrong(JsonObject result)
        {
            // 返り値の変換
            var resultInfo = (JsonDictionary) result;

            // リザルトのアニメーションを表示の為のアクション作成
            var args = new ExpanderStrongAnimationAction.Args((int) m_args.selectExpander["icon_id"],  resultInfo);

            // リザルトのアニメーション表示のアクションを登録
            dispatcher.AddPopupAction<ExpanderStrongAnimationAction>(args, action =>
            {
                // この画面を閉じる指定
                RemoveSelf(new Result(true));
            });
        }
    }
}
