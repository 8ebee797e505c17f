/*
 * Confirmation popup for buying one lucky-bag item. SetItemInfo reads the price's currency
 * ("magic" or "money"). It switches the stone or gold widgets and compares the price with the
 * user's balance, marking a shortfall in red with a caution. Confirm runs the Buy RPC, opens the
 * lucky-bag result popup with the item and response, and closes this one. The magic-stone button
 * opens a shop, Apple's on APPSTORE and the magic shop elsewhere. When that shop closes,
 * SetItemInfo runs again to refresh the shown balance.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Commands;
using UniRx;
using Brirezo.Services;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event17010101LuckybagConfirmAction : Action<Event17010101LuckybagConfirmView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary item;

			public Args(JsonDictionary item)
			{
				this.item = item;
			}
		}

		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args   = eventData.args as Args;

			// The icon is picked by the item_shop_id as a string key.
			view.itemIcon.selectedKey = m_args.item["item_shop_id"].ToString();
			view.itemName.text = (string)m_args.item["name"];

			// Price and balance are shown before any button is subscribed.
			yield return StartCoroutine(SetItemInfo());

			view.header.closeButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickCloseButton();
			});

			view.itemOrderButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickConfirmButton();
			});

			view.spOrderButton.OnClickAsObservable().Subscribe(_ => 
			{
				OnClickMagicStoneButton();
			});
		}

		IEnumerator SetItemInfo()
		{
			// The first key of the price dictionary picks the currency, e.g. {"magic": 30} uses
			// the stone widgets and resource.magic.
			string priceType = m_args.item["price"].dictionary.Keys.First();
			view.needCount.text = m_args.item["price"].dictionary[priceType].ToString();

			long haveCount = 0;
			// Only "magic" and "money" change widgets; any other key leaves only needCount set.
			if(priceType == "magic")
			{
				view.needStone.SetActive(true);
				view.haveStone.SetActive(true);
				view.needGold.SetActive(false);
				view.haveGold.SetActive(false);
				haveCount = engine.user.resource.magic;
				view.haveCount.text = engine.user.resource.magic.ToString();
				// Strictly greater: 30 stones against a balance of 30 is enough.
				if((long)m_args.item["price"][priceType] > haveCount)
				{
					var inCol = "#C4121BFF";
					Color outCol;
					// Parses the hex RGBA into outCol, which colours both the title and the count.
					ColorUtility.TryParseHtmlString (inCol, out outCol);
					view.haveTitle.color = outCol;
					view.haveCount.color = outCol;
					view.caution.SetActive(true);
					view.itemOrderButton.gameObject.SetActive(true);
					view.spOrderButton.gameObject.SetActive(false);
					view.itemOrderButton.interactable = false;
				}
				else
				{
					view.itemOrderButton.gameObject.SetActive(true);
					view.spOrderButton.gameObject.SetActive(false);
				}
			}
			else if(priceType == "money")
			{
				view.needStone.SetActive(false);
				view.haveStone.SetActive(false);
				view.needGold.SetActive(true);
				view.haveGold.SetActive(true);
				haveCount = engine.user.resource.money;
				view.haveCount.text = engine.user.resource.money.ToString();
				if((long)m_args.item["price"][priceType] > haveCount)
				{
					var inCol = "#C4121BFF";
					Color outCol;
					ColorUtility.TryParseHtmlString (inCol, out outCol);
					view.haveTitle.color = outCol;
					view.haveCount.color = outCol;
					view.goldCaution.SetActive(true);
					view.itemOrderButton.interactable = false;
					view.spOrderButton.gameObject.SetActive(false);
				}
				else
				{
					view.itemOrderButton.gameObject.SetActive(true);
					view.spOrderButton.gameObject.SetActive(false);
				}
			}

			yield break;
		}

		private void OnClickCloseButton() {
			RemoveSelf();
		}

		private void OnClickConfirmButton() {
			StartCoroutine(Buy());
		}

		IEnumerator Buy()
		{
			DI.Container.Get<ModalService>().OpenLoading();
			var response = engine.rpc.ObtainResponse();
			// Always buys a quantity of 1, passing the item's price dictionary through.
			yield return engine.rpc.CallWait(Commands.Event17010101.Buy((int)m_args.item["item_shop_id"], 1, (JsonDictionary)m_args.item["price"]), response);

			// The result popup gets the raw response and does its own error checks, so this popup
			// closes whatever the outcome.
			dispatcher.AddPopupAction<Event17010101LuckybagResultAction>(
				new Event17010101LuckybagResultAction.Args(m_args.item, response.result.dictionary),
				null,
				null,
				true,
				null
			);

			// Closes itself before hiding the loading modal opened at the start of Buy.
			RemoveSelf();
			DI.Container.Get<ModalService>().CloseLoading();	
			yield break;
		}

		private void OnClickMagicStoneButton()
		{
			if(engine.config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				dispatcher.AddPopupAction<AppleShopAction>(
					null,
					null,
					(ActionResult r) => {
						// Rerun so the balance reflects any stones bought in the shop.
						StartCoroutine(SetItemInfo());
					},
					true,
					null
				);
			}
			else
			{
				dispatcher.AddPopupAction<MagicShopAction>(
					null,
					null,
					(ActionResult r) => {
						StartCoroutine(SetItemInfo());
					},
					true,
					null
				);
			}
		}
	}
}
