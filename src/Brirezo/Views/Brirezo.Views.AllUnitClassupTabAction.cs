/*
 * Drives the class-up tab for one card. It asks the server for the class-up cost, then shows the
 * current and next job, the required level, the gold cost and one item row per button. Each row is
 * enabled only when that option is affordable. Picking a row opens a confirmation popup, and a
 * result from it moves on to the class-up effect with the card before and after. The last cost
 * reply, the needed items and a money snapshot are kept in fields, so later money or item changes
 * can redraw the tab or request the cost again.
 */
using System;
using System.Collections.Generic;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Or.Serialization;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using UniRx;
using UniRx.Triggers;
using System.Text.RegularExpressions;

namespace Brirezo.Views
{
	public class AllUnitClassupTabAction : Brirezo.Core.Action<Brirezo.Views.AllUnitClassupTabView>, Brirezo.Views.IAllUnitTabAction
	{
		private Brirezo.Models.Card m_card;
		private Brirezo.Models.Card m_nextCard;
		private Or.Serialization.JsonDictionary[] m_needItems;
		private Or.Serialization.JsonDictionary m_needCost;
		private long m_money;
		private Brirezo.Views.AllUnitAction.OnRemovedCardsDelegate m_removedCardsEvent;
		private Brirezo.Views.AllUnitAction.OnUpdatedCardDelegate m_updatedCardEvent;

		public event Brirezo.Views.AllUnitAction.OnRemovedCardsDelegate RemovedCardsEvent
		{
			// Synchronized add and remove lock this instance while the delegate is combined or
			// removed.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.m_removedCardsEvent = (Brirezo.Views.AllUnitAction.OnRemovedCardsDelegate)System.Delegate.Combine(this.m_removedCardsEvent, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.m_removedCardsEvent = (Brirezo.Views.AllUnitAction.OnRemovedCardsDelegate)System.Delegate.Remove(this.m_removedCardsEvent, value);
			}
		}

		public event Brirezo.Views.AllUnitAction.OnUpdatedCardDelegate UpdatedCardEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.m_updatedCardEvent = (Brirezo.Views.AllUnitAction.OnUpdatedCardDelegate)System.Delegate.Combine(this.m_updatedCardEvent, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.m_updatedCardEvent = (Brirezo.Views.AllUnitAction.OnUpdatedCardDelegate)System.Delegate.Remove(this.m_updatedCardEvent, value);
			}
		}

		private void OnViewAdd()
		{
			for (int b = 0; b < this.view.buttons.Length; b++)
			{
				// Each click handler needs its own copy of the index. Capturing b would give every
				// button the loop's final value.
				int j =  b;
				
				System.Action<UniRx.Unit> onNext = (UniRx.Unit _) => {
					this.OnClickClassupButton(j);
				};
				UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(UniRx.UnityUIComponentExtensions.OnClickAsObservable(this.view.buttons[b].button), onNext);
			}
		}

		public void SetCard(Brirezo.Models.Card card)
		{
			// A null card only hides the tab and keeps the previous m_card.
			if (card == null)
			{
				this.view.container.SetActive(false);
				return;
			}
			this.m_card = card;
			
			// The container stays hidden until the cost reply arrives, and it stays hidden for a
			// card already at its top job rank.
			this.view.container.SetActive(false);
			if (card.jobRank >= card.maxJobRank)
			{
				return;
			}
			
			Brirezo.Services.ModalService modalService = Or.DI.Container.Get<Brirezo.Services.ModalService>(null);
			// The loading modal is closed only in the reply callback.
			modalService.OpenLoading(null);
			
			Brirezo.Net.RpcCommand command = Brirezo.Commands.Classup.GetCost(card.cardSeqId);
			
			Brirezo.Net.OnRpcResultDelegate onResult = delegate (Or.Serialization.JsonObject r)
			{
				this.UpdateParameter((Or.Serialization.JsonDictionary)r);
				modalService.CloseLoading(false);
			};
			this.engine.rpc.Call(command, onResult);
		}

		private void UpdateParameter(Or.Serialization.JsonDictionary cost)
		{
			// The preview is a clone raised by one job rank, so the next job's name and icon come
			// from the same model code as the current ones.
			Brirezo.Models.Card clone = this.m_nextCard = this.m_card.Clone();
			clone.jobRank += 1L;
			Brirezo.Models.Job job = this.m_card.GetJob();
			Brirezo.Models.Job job2 = clone.GetJob();
			this.view.container.SetActive(true);
			this.view.prevCharaIcon.Initialize(this.m_card, true);
			this.view.prevClassName.text = job.jobName;
			this.view.nextCharaIcon.Initialize(clone, true);
			this.view.nextClassName.text = job2.jobName;
			
			// The level shown is the card's max level, in red while the card is below it. Gold
			// turns red when current money is below the cost.
			string levelColor = (this.m_card.level < this.m_card.maxLevel) ? "red" : "white";
			this.view.needLevel.text = string.Format("<color={0}>{1}</color>", levelColor, this.NumberToText((int)this.m_card.maxLevel));
			string moneyColor = (this.engine.user.resource.money < (long)cost["cost"]) ? "red" : "white";
			this.view.needGold.text = string.Format("<color={0}>{1}</color>", moneyColor, this.NumberToText((int)cost["cost"]));
			this.m_needCost = cost;
			// Money at render time, which OnGlobalUserUpdated compares to skip redraws when it has
			// not changed.
			this.m_money = this.engine.user.resource.money;
			foreach (Brirezo.Views.AllUnitClassupTabView.ButtonGroup buttonGroup in this.view.buttons)
			{
				buttonGroup.area.SetActive(true);
			}
			
			Or.Serialization.JsonCollection items = (Or.Serialization.JsonCollection)cost["items"];
			Or.Serialization.JsonCollection source = items;
			System.Func<Or.Serialization.JsonObject,int> keySelector = (Or.Serialization.JsonObject i) => {
				return (int)i["display_index"];
			};
			
			System.Func<Or.Serialization.JsonObject, Or.Serialization.JsonDictionary> selector = (Or.Serialization.JsonObject i) => {
				return (Or.Serialization.JsonDictionary)i;
			};
			// Items are sorted by display_index, highest first, and that order maps item k to
			// button k for both display and clicks. The items must not outnumber view.buttons.
			Or.Serialization.JsonDictionary[] array = m_needItems = source.OrderByDescending(keySelector).Select(selector).ToArray<Or.Serialization.JsonDictionary>();

			for (int k = 0; k < array.Length; k++)
			{
				Or.Serialization.JsonDictionary jsonDictionary = array[k];
				Brirezo.Views.AllUnitClassupTabView.ButtonGroup buttonGroup2 = this.view.buttons[k];
				buttonGroup2.itemName.text = (string)jsonDictionary["item_name"];
				buttonGroup2.itemImage.Load(Brirezo.Helpers.ImageHelper.GetItemIconPath((int)jsonDictionary["image_id"]), -1f, false);
				string quantityColor = ((int)jsonDictionary["quantity"] < (int)jsonDictionary["need_quantity"]) ? "red" : "white";
				buttonGroup2.itemQuantity.text = string.Format("<color={0}>{1}</color>/{2}", quantityColor, jsonDictionary["quantity"], jsonDictionary["need_quantity"]);
				// Each item is a separate class-up option, so each button is checked against its
				// own item along with the shared gold cost.
				bool canClassup = this.CanClassup(this.m_card, jsonDictionary, (int)cost["cost"]);
				buttonGroup2.button.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = (canClassup ? "enable" : "disable");
				buttonGroup2.button.interactable = canClassup;
			}
		}

		private void OnClickClassupButton(int index)
		{
			// Buttons past the item count have no option behind them and do nothing.
			if (this.m_needItems.Length <= index)
			{
				return;
			}
			
			Brirezo.Views.AllUnitClassupConfirmAction.Args args = new Brirezo.Views.AllUnitClassupConfirmAction.Args(this.m_card.cardSeqId, this.m_needItems[index], (int)this.m_needCost["cost"]);
			
			Brirezo.Core.OnRemovedActionDelegate onRemovedAction = delegate (Brirezo.Core.ActionResult r)
			{
				// Only a non-null result from the confirmation popup leads on to the effect
				// screen.
				if (r != null)
				{
					this.OnClassup();
				}
			};
			
			this.dispatcher.AddPopupAction<Brirezo.Views.AllUnitClassupConfirmAction>(args, null, onRemovedAction, true, null);
		}

		private void OnClassup()
		{
			Brirezo.Views.AllUnitClassupEffectAction.Args args = new Brirezo.Views.AllUnitClassupEffectAction.Args(this.m_card, this.m_nextCard);
			this.dispatcher.MoveAction<Brirezo.Views.AllUnitClassupEffectAction>(args);
		}

		private bool CanClassup(Brirezo.Models.Card card, Or.Serialization.JsonDictionary item, int needCost)
		{
			// Level is not checked here. card.canClassUp, the item's held quantity and current
			// money must all pass.
			return card.canClassUp && (int)item["quantity"] >= (int)item["need_quantity"] && this.engine.user.resource.money >= (long)needCost;
		}

		private string NumberToText(int digits)
		{
			// Inserts a comma after each digit group that has a multiple of three digits to its
			// right: 1234567 becomes 1,234,567, and 999 is unchanged.
			return Regex.Replace(digits.ToString(), "(\\d{1,3})(?=(?:\\d{3})+(?!\\d))", "$1,");
		}

		private void OnGlobalUserUpdated()
		{
			// Without a cost reply there is nothing to redraw, and unchanged money keeps the
			// current view.
			if (this.m_needCost == null)
			{
				return;
			}
			if (this.m_money == this.engine.user.resource.money)
			{
				return;
			}
			
			// The redraw reuses the stored reply. Only money and affordability change; item
			// quantities still come from the old reply.
			this.UpdateParameter(this.m_needCost);
		}

		private void OnGlobalItemBought()
		{
			// Held item counts come from the server reply, so a purchase needs a new cost request
			// rather than a redraw.
			if (this.m_card == null || this.m_card.jobRank >= this.m_card.maxJobRank)
			{
				return;
			}
			Brirezo.Services.ModalService modal = Or.DI.Container.Get<Brirezo.Services.ModalService>(null);
			modal.OpenLoading(null);
			this.engine.rpc.Call(Brirezo.Commands.Classup.GetCost(this.m_card.cardSeqId), delegate (Or.Serialization.JsonObject r)
			{
				this.UpdateParameter((Or.Serialization.JsonDictionary)r);
				modal.CloseLoading(false);
			});
		}

		private void OnGlobalItemSold()
		{
			// This is the same refresh as after a purchase, because selling also changes held
			// quantities.
			if (this.m_card == null || this.m_card.jobRank >= this.m_card.maxJobRank)
			{
				return;
			}
			Brirezo.Services.ModalService modal = Or.DI.Container.Get<Brirezo.Services.ModalService>(null);
			modal.OpenLoading(null);
			this.engine.rpc.Call(Brirezo.Commands.Classup.GetCost(this.m_card.cardSeqId), delegate (Or.Serialization.JsonObject r)
			{
				this.UpdateParameter((Or.Serialization.JsonDictionary)r);
				modal.CloseLoading(false);
			});
		}
	}
}
