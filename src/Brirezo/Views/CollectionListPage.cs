/*
 * Shows one page of up to nine collection cells in a grid. Assigning pageIndex rebuilds the page:
 * the old cells are destroyed, then each card number in the page's range gets a filled item if the
 * data source's cards contain it, or a placeholder otherwise. dataSource must be assigned before
 * pageIndex, because the rebuild reads it. Clicking a filled cell raises ClickedEvent with that
 * card's JSON.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Brirezo.Commands;
using Brirezo.Helpers;
using UniLinq;

namespace Brirezo.Views
{
	public class CollectionListPage : MonoBehaviour
	{
		/// <summary>
		/// Holds the shelf range, the cards keyed by card number string, and the shelf type that
		/// decides how numbers are shown.
		/// </summary>
		public class DataSource
		{
			public int beginCardNo;
			public int endCardNo;
			public Or.Serialization.JsonDictionary cards;
			public int ex;
			public DataSource(int beginCardNo, int endCardNo, Or.Serialization.JsonDictionary cards, int ex)
			{
				this.beginCardNo = beginCardNo;
				this.endCardNo = endCardNo;
				this.cards = cards;
                this.ex = ex;
			}
		}
		/// <summary>
		/// Cells per page; CollectionListAction also divides by nine to find a card's page.
		/// </summary>
		public const int MAX_ITEMS = 9;

		[SerializeField] GridLayoutGroup _gridLayoutGroup;
		[SerializeField] GameObject Item;
        [SerializeField] GameObject EmptyItem;
		public event Action<Or.Serialization.JsonObject> ClickedEvent;

		List<GameObject> _items = new List<GameObject>();
		/// <summary>
		/// -1 until the first assignment.
		/// </summary>
		int _pageIndex = -1;

		DataSource _dataSource;

		public int pageIndex
		{
			get { return _pageIndex; }
			// Every assignment rebuilds the cells, even when the value is unchanged.
			set { UpdatePageIndex(value); }
		}

		public DataSource dataSource
		{
			set { _dataSource = value; }
		}

		public void ResetNew(int cardNo)
		{
            var cards = _items.Select(a => a.GetComponent<CollectionListItem>());
            // Placeholder cells have no CollectionListItem, so GetComponent returns null and the
            // null check skips them; the match uses the displayed card number.
            var target = cards.FirstOrDefault(
                a => a != null && a.cardNumber.number == cardNo
            );
            if (target != null)
            {
                target.newIcon.SetActive(false);
            }
		}

		void UpdatePageIndex(int pageIndex)
		{
			// Numbering starts at 1 regardless of beginCardNo. With pageIndex 2 and endCardNo 20
			// this gives 19 to min(27, 20) = 20, so two cells.
			var beginCardNumber = pageIndex * MAX_ITEMS + 1;
			var endCardNumber = Math.Min(beginCardNumber + MAX_ITEMS - 1, _dataSource.endCardNo);
			RemakePageItems(beginCardNumber, endCardNumber);
			// The index is stored only after the rebuild.
			_pageIndex = pageIndex;
		}

		void RemakePageItems(int beginCardNo, int endCardNo)
		{
			Clear();
			for (var i = beginCardNo; i <= endCardNo; i++)
			{
				// With no cards dictionary, every number becomes a placeholder.
				if (_dataSource.cards != null && _dataSource.cards.ContainsKey(i.ToString()))
				{
					AddItem(_dataSource.cards[i.ToString()]);
				}
				else
				{
					AddEmptyItem(i);
				}
			}
		}

		void AddItem(Or.Serialization.JsonObject data)
		{
			var container = Instantiate(this.Item);
			container.transform.SetParent(_gridLayoutGroup.transform);
			SetToItem(
				container.GetComponent<CollectionListItem>(),
				data
			);
			_items.Add(container);
		}

		void SetToItem(CollectionListItem item, Or.Serialization.JsonObject data)
		{
			item.cardNumber.number = (int) data["card_no"];
            // The honor name and EX marker are shown only for a present, non-empty honor_name;
            // otherwise the prefab's state is left as it is.
            if (data.dictionary.ContainsKey("honor_name") && !string.IsNullOrEmpty((string)data["honor_name"])) {
                item.cardExNumber.SetActive(true);
                item.honorName.text = (string) data["honor_name"];
                item.honorName.gameObject.SetActive (true);
            }

            item.cardName.text = (string) data["card_name"];

            item.newIcon.SetActive((int) data["new"] != 0);
            item.iconImageLoader.Load(ImageHelper.GetCharaIconPath((int) data["card_id"]));
            item.jobIcon.Initialize((int)data["job_id"]);
            item.jobRankStars.Refresh((int)data["base_job_rank"], (int)data["max_job_rank"]);
            // Special and collabo shelves hide the card number group.
            if (_dataSource.ex >= (int)STAFF_TYPE.SPECIAL_STAFF){
                item.numberGroup.SetActive(false);
            }
            // Each cell is a new instance, so it gets exactly one listener and captures its own
            // data.
            item.button.onClick.AddListener(() => OnClicked(data));
            item.hasVoiceStone.SetActive(CollectionUtility.HasVoiceStone((Or.Serialization.JsonDictionary)data));
            item.hasGift.selectedKey = CollectionUtility.HasGifts((Or.Serialization.JsonDictionary)data) ? "on" : "off";

		}

		void OnClicked(Or.Serialization.JsonObject data)
		{
			if (ClickedEvent != null) ClickedEvent(data);
		}

		void AddEmptyItem(int cardNumber)
		{
			var container = Instantiate(EmptyItem);
			container.transform.SetParent(_gridLayoutGroup.transform);
			container.GetComponent<CollectionListEmptyItem>().cardNumber.number = cardNumber;

            // EX shelves show the EX number marker, special and higher hide the whole number
            // group, and the plain staff shelf hides the EX marker.
            if (_dataSource.ex == (int)STAFF_TYPE.EX_STAFF)
            {
                container.GetComponent<CollectionListEmptyItem>().cardExNumber.SetActive(true);
            }else if(_dataSource.ex >= (int)STAFF_TYPE.SPECIAL_STAFF){
                container.GetComponent<CollectionListEmptyItem>().numberGroup.SetActive(false);
            }else{
                container.GetComponent<CollectionListEmptyItem>().cardExNumber.SetActive(false);
            }

			_items.Add(container);
		}

		void Clear()
		{
			// Destroy takes effect at the end of the frame, but the list is emptied at once so new
			// cells start from index 0.
			_items.ForEach(Destroy);
			_items.Clear();
		}
	}
}
