/*
 * Shows what a purchase granted and reports the effect as seen. OnViewLoad reads items and
 * equipments from the reply passed in Args and fills one icon and name, preferring the first item.
 * An item also fills the description text. Pressing the button opens loading and sends SetEffect;
 * the reply then closes loading and removes this action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Or.DI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Helpers;
using System.Collections.Generic;

namespace Brirezo.Views
{
	public class Event2016NewYearDedicationResultAction : Action<Event2016NewYearDedicationResultView>
	{
        public class Args : ActionArgs
        {
            public JsonDictionary result = null;

            public Args(JsonDictionary result)
            {
                this.result = result;
            }
        }

        //効果で獲得したアイテム情報
        //デジちゃんへアイテムの一覧を表示
        private Args m_args;
        private JsonCollection m_items;
        private JsonCollection m_equipments;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
            //効果で獲得したアイテム情報
            m_args = eventData.args as Args;

            // ボタン
            view.button.OnClickAsObservable().Subscribe(_ => 
            {
                OnClickConfirmButton();
            });

            //アイテム情報取得
            if(m_args.result.ContainsKey("items"))
            {
                m_items = m_args.result["items"].collection;
            }

            //装備情報取得
            if(m_args.result.ContainsKey("equipments"))
            {
                m_equipments = m_args.result["equipments"].collection;
            }
            
            //アイテムが一個入っていたら
            if (m_items != null && m_items.Count >= 1)
            {
                view.itemIcon.Load(ImageHelper.GetItemIconPath((int)m_items[0]["image_id"]));
                view.itemName.text = (string)m_items[0]["item_name"];
                view.detail.text = (string)m_items[0]["description"];
            }

            //装備が入っていたら
            else if(m_equipments != null)
            {
                view.itemIcon.Load(ImageHelper.GetEquipmentIconPath((int)m_equipments[0]["equipment_id"]));
                view.itemName.text = (string)m_equipments[0]["equipment_name"];
            }

			yield break;
		}

        void OnClickConfirmButton()
        {
            // Loading stays open until OnRpcSetEffect runs.
            Container.Get<ModalService>().OpenLoading();

            //エフェクト終了したことをサーバーに通知しイベント情報を消します
            engine.rpc.Call(Event16010101.SetEffect(), OnRpcSetEffect);
        }

        void OnRpcSetEffect(JsonObject result)
        {
            Container.Get<ModalService>().CloseLoading();

            // The SetEffect reply is not read; any reply closes the popup.
            RemoveSelf();

        }
	}
}
