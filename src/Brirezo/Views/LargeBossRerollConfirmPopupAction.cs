/*
 * Fills a reroll confirmation popup from a dictionary passed in Args: the needed item count, the
 * owned count and how many rerolls remain. The owned count turns red when it is short or when
 * there is no has_item entry, and white otherwise. Confirm closes the popup with a Result and
 * cancel closes it with null, so whoever opened it tells the two apart by the result.
 */
using System.Collections;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class LargeBossRerollConfirmPopupAction : Action<LargeBossRerollConfirmPopupView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary rerollDict;

            public Args(JsonDictionary _rerollDict)
            {
                rerollDict = _rerollDict;
            }
        }

        public class Result : ActionResult
        {
        }

        private Args m_args;
        private JsonDictionary m_Reroll_need_item;
        private JsonDictionary m_Reroll_has_item;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
            var rerolldict = m_args.rerollDict;
            // With no dictionary, the texts keep their scene values and only the buttons get
            // wired.
            if(rerolldict != null)
            {
                m_Reroll_need_item = (JsonDictionary)rerolldict["need_item"];
                if (rerolldict.ContainsKey("has_item")) {
                    m_Reroll_has_item = (JsonDictionary)rerolldict["has_item"];
                }

                view.text_needRerollCount.text = (string)m_Reroll_need_item["need_quantity"];

                // has_item is optional; when it is absent the player is treated as owning none.
                if ( m_Reroll_has_item != null ) {
                    view.text_haveItemCount.text = (string)m_Reroll_has_item["quantity"];
                    // Equal counts count as enough, so the text stays white.
                    if ( (int)m_Reroll_has_item["quantity"] < (int)m_Reroll_need_item["need_quantity"] ) {
                        view.text_haveItemCount.color = new Color(1f, 0f, 0f, 1f);    // アイテムが足りない場合は数を赤文字にする
                    } else  {
                        view.text_haveItemCount.color = new Color(1f, 1f, 1f, 1f);
                    }
                } else    {
                    view.text_haveItemCount.text = "0";
                    view.text_haveItemCount.color = new Color(1f, 0f, 0f, 1f);
                }

                // 残りリロール数
                if((int)rerolldict["reroll_count"] < (int)rerolldict["can_reroll_count"] )
                {
                    view.text_RerollNot.SetActive(false);
                    view.text_Caution.SetActive(true);
                    int canRerollCount = (int)rerolldict["can_reroll_count"] - (int)rerolldict["reroll_count"];   // 今回リロールできる回数
                    view.text_CanRerollCount.text = canRerollCount.ToString();
                }
                else
                {
                    view.text_RerollNot.SetActive(true);
                    view.text_Caution.SetActive(false);
                }
            }

            // Both subscriptions are made on each view load, after the texts are set.
            view.RerollConfirmButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnRerollConfirm();
            });

            view.RerollCancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnRerollCancel();
            });

            yield break;
        }

        private void OnRerollCancel()
        {
            RemoveSelf(null);
        }

        private void OnRerollConfirm()
        {
            RemoveSelf(new Result());
        }
    }
}
