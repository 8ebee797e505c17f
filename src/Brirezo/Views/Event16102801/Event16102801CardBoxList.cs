/*
 * Keeps a pool of card icons under a placeholder parent and fills it from a card list, reusing
 * hidden icons before instantiating new ones from the template. Selection is shown by reparenting
 * one highlight object onto the chosen icon. Icon clicks, the filter button and card updates are
 * relayed outward as events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using UniRx;

namespace Brirezo.Views.Event16102801
{
	public class Event16102801CardBoxList : MonoBehaviour
	{
		public Event16102801FilterButton filterButtonUI;
		public GameObject lightUI;

		[SerializeField]
		private GameObject m_placeHolder;

		public GameObject placeHolder
		{
			get
			{
				if (m_placeHolder != null)
				{
					return m_placeHolder;
				}
				// Falls back to this object's own GameObject and caches it in the field.
				return m_placeHolder = gameObject;
			}
		}

		[SerializeField]
		public Event16102801CardBoxIcon m_baseIcon;

		private List<Event16102801CardBoxIcon> m_icons = new List<Event16102801CardBoxIcon>();

		/// <summary>
		/// ToArray returns a new array, so callers can't change the pool through it.
		/// </summary>
		public Event16102801CardBoxIcon[] icons => m_icons.ToArray();

		/// <summary>
		/// The empty default delegates let these events be raised without a null check.
		/// </summary>
		public event Action<Event16102801CardBoxIcon> ClickIconEvent = delegate { };
		public event Action<Event16102801FilterButton> ClickFilterButtonEvent = delegate (Event16102801FilterButton _) { };
		public event Action UpdateCardEvent;
		
		public void Initialize()
		{
			if (filterButtonUI != null)
			{
				filterButtonUI.buttonUI.OnClickAsObservable().Subscribe(_ =>
				{
					OnClickFilterButton();
				});
			}
		}

		public void Refresh(List<JsonObject> cards, Action<Event16102801CardBoxIcon, JsonDictionary> onInitialize)
		{
			if (lightUI != null)
			{
				lightUI.SetActive(false);
				lightUI.transform.SetParent(placeHolder.transform);
			}
			Clear();
			// The foreach casts each element to JsonDictionary. Since Clear has hidden every icon,
			// the pool grows only when there are more cards than icons: 5 pooled icons and 7 cards
			// reuse 5 and create 2.
			foreach (JsonDictionary card in cards)
			{
				var icon = m_icons.Find(i => !i.gameObject.activeSelf);
				if (icon == null)
				{
					icon = Instantiate(m_baseIcon);
					InitializeIcon(icon, card);
				}
				else
				{
					icon.Initialize(card);
				}
				icon.gameObject.SetActive(true);
				onInitialize?.Invoke(icon, card);
			}
			selectedIcon = null;
		}

		public void Clear()
		{
			m_icons.ForEach(i => { i.gameObject.SetActive(false); });
		}

		public void Select(long cardSeqId)
		{
			// Searches the whole pool, hidden icons included; no match clears the selection.
			var icon = m_icons.Find(i => (long)i.card["card_seq_id"] == cardSeqId);
			if (icon == null)
			{
				UnSelect();
				return;
			}
			selectedIcon = icon;
			if (lightUI != null)
			{
				lightUI.SetActive(true);
				lightUI.transform.SetParent(icon.transform);
				lightUI.transform.position = icon.transform.position;
			}
		}

		public void UnSelect()
		{
			selectedIcon = null;
			if (lightUI != null)
			{
				lightUI.SetActive(false);
			}
		}

		public void UnSelectAll()
		{
			UnSelect();
		}

		public Event16102801CardBoxIcon selectedIcon { get; private set; }

		void OnClickFilterButton()
		{
			ClickFilterButtonEvent(filterButtonUI);
		}

		void OnClickIcon(Event16102801CardBoxIcon icon)
		{
			selectedIcon = icon;
			ClickIconEvent(icon);
		}

		/// <summary>
		/// Runs only for newly created icons, so the click and update subscriptions made here carry
		/// over when an icon is reused.
		/// </summary>
		void InitializeIcon(Event16102801CardBoxIcon icon, JsonDictionary card)
		{
			icon.button.OnClickAsObservable().Subscribe(_ =>
			{
				OnClickIcon(icon);
			});	
			icon.UpdateCardEvent += UpdateCard;
			icon.transform.SetParent(placeHolder.transform);
			icon.Initialize(card);
			m_icons.Add(icon);
		}

		void UpdateCard()
		{
			UpdateCardEvent?.Invoke();
		}
	}
}
