/*
 * Shows a gift popup with a character's full image, sign and situation message. It opens either
 * from the collection with a card or from an event with an eventAttain dictionary. With a card, a
 * server call returns the text for the first matching situation id. With eventAttain, the text
 * comes from situation_text, or the message is hidden. Both images load in parallel before the
 * close button is wired. For an event with endFlg set, closing sends a confirm and moves to
 * MypageAction instead of removing the popup.
 */
using System;
using System.Linq;
using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Commands;
using Brirezo.Types;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
	public class CollectionGift15021401Action : Brirezo.Core.Action<CollectionGift15021401View>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary eventAttain;
			public readonly bool endFlg;

			public Args(JsonDictionary eventAttain, bool endFlg)
			{
				this.eventAttain = eventAttain;
				this.endFlg = endFlg;
			}
		}
		
		private JsonObject _card;
		private Args m_args;
		private int m_cardId;
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Args may be CollectionGiftActionArgs or this class's Args. In the first case the as
			// cast below leaves m_args null, which sends control to the card branch.
			if (eventData.args is CollectionGiftActionArgs)
			{
				_card = (eventData.args as CollectionGiftActionArgs).card;
			}
			m_args = eventData.args as Args;
			
			if (m_args == null || m_args.eventAttain == null)
			{
				// Takes the first of the listed situation ids that the card holds, in the card's
				// own order.
				int situation = (int)_card["situations"].collection.Where (i => (int)i == 15021401 || (int)i == 16012901 || (int)i == 17021001).FirstOrDefault ();
				m_cardId = (int)_card ["card_id"];

				var response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(
					CardBook.GetCardSituationText (m_cardId, situation),
					response);
				view.message.text = response.result;
			} else {
				m_cardId = (int)m_args.eventAttain["card_id"];
				
				if (m_args.eventAttain.ContainsKey("situation_text"))
				{
					view.message.text = m_args.eventAttain["situation_text"];
				}
				else
				{
					view.message.gameObject.SetActive(false);
				}
			}

			yield return LoadResources();
			
			// Wired only after both images have loaded, so the close button does nothing until
			// then.
			view.closeButton.onClick.AddListener(()=>{
				if (this.m_args != null && this.m_args.eventAttain != null && this.m_args.endFlg) 
				{
					// イベント用コンファームが必要なケースのみここ
					EventConfirm();
				}
				else
				{
					RemoveSelf();
				}
			});
		}		

		/// <summary>
		/// Queues the sign and the full image on one ParallelRequest and returns a coroutine that
		/// waits for both.
		/// </summary>
		private Coroutine LoadResources()
		{
			var request = new ParallelRequest();
			
			PushLoadSign(request);
			PushLoadFull(request);
			
			return request.RequestWait();
		}

		private void PushLoadSign(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaSignPath(m_cardId);
			
			request.LoadBundleAssetAsync<Sprite>(path, (path2, sprite) => {
				view.sign.sprite = sprite;
			});
		}

		private void PushLoadFull(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaFullPath(m_cardId);
			
			// The damaged image is chosen from the user's SPECTACLES effect, not from the card.
			if(engine.user.status.HasEffect((int)ItemEffectType.SPECTACLES))
			{
				path = ImageHelper.GetCharaDamagedFullPath(m_cardId);
			}
			
			request.LoadBundleAssetAsync<Sprite>(path, (path2, sprite) => {
				view.chara.sprite = sprite;
			});
		}

		private void EventConfirm()
		{
			engine.rpc.Call(
				Commands.Event.Confirm(),
				OnRpcEventConfirmed);
		}
		
		private void OnRpcEventConfirmed(JsonObject result)
		{
			// Runs once the server answers the confirm.
			dispatcher.MoveAction<MypageAction>();
		}
	}
}
