/*
 * Shows the reward from a dedication response. It uses the first item's icon, name and
 * description, or else the first equipment's icon and name. The confirm button sends the SetEffect
 * RPC behind a loading modal. OnRpcSetEffect closes the popup, after an alert when the response
 * has an error string.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Services;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event17010101DedicationResultAction : Action<Event17010101DedicationResultView>
	{
		public class Args : ActionArgs
		{
			public JsonDictionary result;

			public Args(
				JsonDictionary result
			)
			{
				this.result = result;
			}
		}

		private Args m_args;

		private JsonCollection m_items;
		private JsonCollection m_equipments;
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			view.button.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickConfirmButton();
			});

			// Both keys are optional; a missing key leaves its field null.
			if(m_args.result.ContainsKey("items"))
			{
				m_items = m_args.result["items"].collection;
			}
			if(m_args.result.ContainsKey("equipments"))
			{
				m_equipments = m_args.result["equipments"].collection;
			}

			// Items win over equipments; equipment is shown only when there is no item.
			if(m_items != null && m_items.Count >= 1)
			{
				view.itemIcon.Load(ImageHelper.GetItemIconPath((int)m_items[0]["image_id"]));
				view.itemName.text = (string)m_items[0]["item_name"];
				view.detail.text = (string)m_items[0]["description"];
			}
			else if(m_equipments != null)
			{
				view.itemIcon.Load(ImageHelper.GetEquipmentIconPath((int)m_equipments[0]["equipment_id"]));
				view.itemName.text = (string)m_equipments[0]["equipment_name"];
			}
			yield break;
		}

		private void OnClickConfirmButton() {
			DI.Container.Get<ModalService>().OpenLoading();
			// A callback call, not a waited one; the loading modal stays open until OnRpcSetEffect
			// runs.
			engine.rpc.Call(Commands.Event17010101.SetEffect(), OnRpcSetEffect);
		}

		void OnRpcSetEffect(JsonObject result) 
		{
			DI.Container.Get<ModalService>().CloseLoading();

			// IsDictionary is checked first, so a non-dictionary response counts as success and
			// just closes.
			if(result.IsDictionary && result.dictionary.ContainsKey("error") && !string.IsNullOrEmpty((string)result.dictionary["error"]))
			{
				// RemoveSelf is the alert's callback, so the popup closes when the alert is done.
				DI.Container.Get<ModalService>().OpenAlert("エラー",(string)result.dictionary["error"], RemoveSelf);
			}
			else
			{
				RemoveSelf();
			}
		}
	}
}
