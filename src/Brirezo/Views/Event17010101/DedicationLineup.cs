/*
 * A row that shows an item's money price and enables its order button only when the user's money
 * covers that price. A click raises OrderEvent with the stored item. SetInfo must run before
 * SetItem or a click, because both read the item that SetInfo stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using System;
using UniRx;
using Or.DI;
using Brirezo.Services;
using Brirezo.Components.UI;


namespace Brirezo.Views.Event17010101 {
	public class DedicationLineup : MonoBehaviour {

		JsonDictionary m_item;

		public NumericText	moneyCount;
		public Button		button;
		public ImageSelector buttonImg;


		private System.Action<JsonDictionary> m_orderEvent;
		public event System.Action<JsonDictionary> OrderEvent
		{
			add { m_orderEvent += value; } remove { m_orderEvent -= value; }
		}

        void Start() {
			button.OnClickAsObservable ().Subscribe (_ => { OnClickOrder (); });
		}

		public Coroutine SetInfo(JsonDictionary item) {
			m_item = item;
			// Items with no price entry or no money key are always orderable. Example: price 500
			// against 300 money disables the button, picks the minus image and turns the count
			// red; price 300 against 500 picks plus.
			if (m_item.ContainsKey ("price") && m_item ["price"].dictionary.ContainsKey ("money")) {
				moneyCount.number = (int)m_item ["price"].dictionary["money"];
				// The price is cast to long to compare with the user's money, while the display
				// uses int.
				if ((long)m_item ["price"].dictionary["money"] > Or.DI.Container.Get<UserService> ().resource.money) {
					button.interactable = false;
					buttonImg.selectedKey = "minus";
					moneyCount.color = Color.red;
				} else {
					button.interactable = true;
					buttonImg.selectedKey = "plus";
				}
			} else {
				button.interactable = true;
				buttonImg.selectedKey = "plus";
			}

			return null;
		}

		/// <summary>
		/// Recomputes the button state from the stored item against the user's current money,
		/// leaving the displayed number unchanged.
		/// </summary>
		public Coroutine SetItem() {
			if (m_item.ContainsKey ("price") && m_item ["price"].dictionary.ContainsKey ("money")) {
				if ((long)m_item ["price"].dictionary["money"] > Or.DI.Container.Get<UserService> ().resource.money) {
					button.interactable = false;
					buttonImg.selectedKey = "minus";
					moneyCount.color = Color.red;
				} else {
					button.interactable = true;
					buttonImg.selectedKey = "plus";
				}
			} else {
				button.interactable = true;
				buttonImg.selectedKey = "plus";
			}

			return null;
		}

        void OnClickOrder()
        {
			if (m_orderEvent != null) {
				m_orderEvent (m_item);
			}
        }
	}
}
