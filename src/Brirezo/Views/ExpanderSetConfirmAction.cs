/*
 * Confirmation screen for attaching selected expander cards to an equipment item. OnViewLoad
 * stores the Args and builds a before/after preview. The before view gets the selected equipment
 * as is, and the after view gets a dictionary with each card's stat bonuses, effects and specials
 * added on. Both slot rows are filled from the equipment's slot_count and used_slot_count. Confirm
 * sends the equipment and card sequence IDs by RPC, the reply opens ExpanderSetAnimationAction,
 * and this screen closes with Result(true) through the popup callback; close and return close it
 * with Result(false).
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
    public class ExpanderSetConfirmAction : Action<ExpanderSetConfirmView>
    {
        // 引数
        public class Args : ActionArgs
        {
            // 判定結果
            public readonly JsonDictionary selectEquipment;
            /// <summary>
            /// Cards in the order they will fill the free slots, which SetExpanderIcons relies on
            /// when it maps slots to cards.
            /// </summary>
            public readonly List<JsonDictionary> selectExpanders;

            // コンストラクタ
            public Args(JsonDictionary selectEquipment, List<JsonDictionary> selectExpanders)
            {
                this.selectEquipment = selectEquipment;
                this.selectExpanders = selectExpanders;
            }
        }

        // 結果
        public class Result : ActionResult
        {
            /// <summary>
            /// True only on the RPC reply path; both the close and return buttons send false.
            /// </summary>
            public bool success;

            // コンストラクタ
            public Result(bool success)
            {
                this.success = success;
            }
        }

        // 引数
        private Args m_args;

        // コンストラクタ
        public ExpanderSetConfirmAction()
        {
        }

        // ビュー読み込み時
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // 引数の取り出し
            m_args = eventData.args as Args;

            // Runs synchronously before the coroutine ends, so the preview is filled by the time
            // loading finishes.
            Initialized();

            yield break;
        }

        // 初期化処理群を呼んだりパラメータを設定したり
        private void Initialized()
        {
            view.beforEquipment.SetItem(m_args.selectEquipment);
            // The after view receives a new JsonDictionary and List built from the arguments,
            // because MergeExpanders writes stats, effects and specials into the dictionary it is
            // given.
            view.afterEquipment.SetItem(MergeExpanders(new JsonDictionary(m_args.selectEquipment), new List<JsonDictionary>(m_args.selectExpanders)));
            SetExpanderIcons();
            DI.Container.Get<TutorialService>().OnCheckPoint();
        }

        // 拡張のエフェクトをマージ
        private JsonDictionary MergeExpanders(JsonDictionary afterEquipment, List<JsonDictionary> expanders)
        {
            var mergedSpecials = new List<JsonDictionary>();
            // The equipment's own specials are copied once, ahead of every card's specials.
            if (afterEquipment.ContainsKey("specials"))
            {
                foreach (JsonDictionary special in afterEquipment["specials"].collection)
                {
                    mergedSpecials.Add(new JsonDictionary(special));
                }
            }
            foreach (var expander in expanders)
            {
                // Flat stats are summed card by card after parsing both sides as integer strings;
                // for example, attack "10" with two cards of "3" and "2" ends as 15.
                var plusStatus = new string[] { "attack", "defence", "mattack", "mdefence", "accuracy", "evasion", "critical" };
                foreach (var p in plusStatus)
                {
                    afterEquipment[p] = new JsonObject(int.Parse((string) afterEquipment[p]) + int.Parse((string) expander[p]));
                };

                var effectStatus = new string[] { "max_hp", "str", "inte", "vit", "dex", "agi", "pie", "luk" };
                foreach (var e in effectStatus)
                {
                    // Only positive card values are merged, so zero or negative values leave
                    // effects unchanged. An equipment without an effects entry gets one created
                    // from the first positive value.
                    if (int.Parse((string) expander[e]) > 0)
                    {
                        if (afterEquipment.ContainsKey("effects"))
                        {
                            if (afterEquipment["effects"].dictionary.ContainsKey(e))
                            {
                                afterEquipment["effects"][e] = new JsonObject(int.Parse((string) afterEquipment["effects"][e]) + int.Parse((string) expander[e]));
                            }
                            else
                            {
                                afterEquipment["effects"].dictionary.Add(e, new JsonObject(expander[e]));
                            }
                        }
                        else
                        {
                            // The new effects dictionary holds just this stat; later stats and
                            // cards take the ContainsKey branch above.
                            var dict = new Dictionary<string, int>();
                            dict.Add(e, int.Parse((string) expander[e]));
                            afterEquipment.Add("effects", new JsonObject(dict));
                        }
                    }
                }

                foreach (JsonDictionary special in expander["specials"].collection)
                {
                    mergedSpecials.Add(new JsonDictionary(special));
                }
            }

            // When no specials were collected, the specials entry is left as it was; otherwise it
            // is replaced or added with the combined list.
            if (mergedSpecials.Count > 0)
            {
                if (afterEquipment.ContainsKey("specials"))
                {
                    afterEquipment["specials"] = MergeSpecials(mergedSpecials);
                }
                else
                {
                    afterEquipment.Add("specials", MergeSpecials(mergedSpecials));
                }
            }

            return afterEquipment;
        }

        // 特効のエフェクトをマージ
        private JsonObject MergeSpecials(List<JsonDictionary> specials)
        {
            // Combines specials that share a param_type_name: the first one seen stays in the list
            // and later ones add their value into it. For example, "Fire+3" (value 3) followed by
            // "Fire+2" (value 2) gives one entry with value 5 and display_status "Fire+5".
            var mergedSpecials = new List<JsonDictionary>();
            foreach (var special in specials)
            {
                var merge = mergedSpecials.Count <= 0 ? null : mergedSpecials.Where(a => a["param_type_name"].ToString() == special["param_type_name"].ToString()).FirstOrDefault();
                if (merge != null)
                {
                    Debug.Log("Merge" + merge["display_status"].ToString() + ":" + special["display_status"].ToString());
                    var total = new JsonObject(int.Parse((string) mergedSpecials[mergedSpecials.IndexOf(merge)]["value"]) + int.Parse((string) special["value"]));
                    mergedSpecials[mergedSpecials.IndexOf(merge)]["value"] = total;
                    var disp = mergedSpecials[mergedSpecials.IndexOf(merge)]["display_status"].ToString();
                    // Keeps the display text before the first "+" and appends the new total after
                    // it.
                    var dispTotal = new JsonObject( disp.Remove(disp.IndexOf("+")) + "+" + total.ToString());
                    mergedSpecials[mergedSpecials.IndexOf(merge)]["display_status"] = dispTotal;
                }
                else
                {
                    Debug.Log("Add" + special["display_status"].ToString());
                    // A special with a new param_type_name is added as it is, so later matches
                    // update this same dictionary.
                    mergedSpecials.Add(special);
                }
            }

            return new JsonObject(mergedSpecials);
        }

        // 拡張カードのアイコン設定
        private void SetExpanderIcons()
        {
            // Equipment without used_slot_count counts as having no filled slots.
            var userSlotCount = !m_args.selectEquipment.ContainsKey("used_slot_count") ? 0 : (int) m_args.selectEquipment["used_slot_count"];
            for (var i = 0; i < view.beforExpanders.Length; i++)
            {
                // Slots at index slot_count or above are hidden; for example, slot_count 3 with
                // four slot widgets shows indexes 0 to 2 and hides 3.
                if ((int) m_args.selectEquipment["slot_count"] - 1 >= i)
                {
                    view.beforExpanders[i].gameObject.SetActive(true);
                    if (userSlotCount > i)
                    {
                        view.beforExpanders[i].SetItem((int) m_args.selectEquipment["expanders"][i]["icon_id"], (bool) m_args.selectEquipment["expanders"][i]["is_extended"], false);
                    }
                    else
                    {
                        view.beforExpanders[i].SetItem(0, false, false);
                    }
                }
                else
                {
                    view.beforExpanders[i].gameObject.SetActive(false);
                }
            }
            // Example for the after row: slot_count 4, used_slot_count 1 and two selected cards
            // show the existing card at 0, selectExpanders[0] and [1] at 1 and 2 with the third
            // argument true, and an empty slot at 3.
            for (var i = 0; i < view.afterExpanders.Length; i++)
            {
                if ((int) m_args.selectEquipment["slot_count"] - 1 >= i)
                {
                    view.afterExpanders[i].gameObject.SetActive(true);
                    if (userSlotCount > i)
                    {
                        view.afterExpanders[i].SetItem((int) m_args.selectEquipment["expanders"][i]["icon_id"], (bool) m_args.selectEquipment["expanders"][i]["is_extended"], false);
                    }
                    else if (m_args.selectExpanders.Count + userSlotCount > i)
                    {
                        // i - userSlotCount maps the first free slot to the first selected card.
                        view.afterExpanders[i].SetItem((int) m_args.selectExpanders[i - userSlotCount]["icon_id"], (bool) m_args.selectExpanders[i - userSlotCount]["is_extended"], true);
                    }
                    else
                    {
                        view.afterExpanders[i].SetItem(0, false, false);
                    }
                }
                else
                {
                    view.afterExpanders[i].gameObject.SetActive(false);
                }
            }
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
            var expanderIds = m_args.selectExpanders.Select(i => (int) i["expander_seq_id"]).ToArray();
            // Only sequence IDs go to the server, and expanderIds keeps the order of
            // selectExpanders.
            var equipmentId = (int) m_args.selectEquipment["equipment_seq_id"];

            // 通信
            engine.rpc.Call(EquipmentExpanderBox.AttachExpanderToEquipment(equipmentId, expanderIds), OnRpcExpanderStrong);
        }

        // 連金リザルトRPC
        private void OnRpcExpanderStrong(JsonObject result)
        {
            // 返り値の変換
            var resultInfo = (JsonDictionary) result;

            // リザルトのアニメーションを表示の為のアクション作成
            var args = new ExpanderSetAnimationAction.Args(resultInfo);

            // リザルトのアニメーション表示のアクションを登録
            dispatcher.AddPopupAction<ExpanderSetAnimationAction>(args, action =>
            {
                // この画面を閉じる指定
                RemoveSelf(new Result(true));
            });
        }
    }
}
