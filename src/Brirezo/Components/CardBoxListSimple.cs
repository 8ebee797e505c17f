/*
 * Shows cards through a pool of CardBoxIcon clones that only ever grows. Refresh hides every
 * pooled icon, then activates one icon per card, cloning m_baseIcon only when no hidden icon is
 * left. Filling each icon is left to the onInitialize callback. Select moves the lightUI highlight
 * onto the icon that holds a given cardSeqId. Clicks on icons and on the filter button are passed
 * on to the two events.
 */
using Brirezo.Models;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;

namespace Brirezo.Components
{
	/// <summary>
	/// カードボックス一覧
	/// </summary>
	public class CardBoxListSimple : MonoBehaviour
	{
		public FilterButton filterButtonUI;
		public GameObject lightUI;
		[SerializeField]
		private GameObject m_placeHolder;
		[SerializeField]
		public CardBoxIcon m_baseIcon;
		private List<CardBoxIcon> m_icons = new List<CardBoxIcon>();

		public void Initialize()
		{
			// Filterボタン
			if (filterButtonUI != null)
			{
				filterButtonUI.buttonUI.OnClickAsObservable().Subscribe(_ => OnClickFilterButton());
			}
		}

		public void Refresh(Models.Card[] cards, Action<CardBoxIcon, Models.Card> onInitialize)
		{
			if (lightUI != null)
			{
				lightUI.SetActive(false);
				lightUI.transform.SetParent(this.placeHolder.transform);
			}
			Clear();
			Array.ForEach(cards, card =>
			{
				// Hidden icons are reused in pool order: a pool of 3 icons and 5 cards reuses all
				// 3 and clones 2, while 2 cards leave the third icon hidden.
				var icon = m_icons.Find(i => !i.gameObject.activeSelf);
				if (icon == null)
				{
					icon = Instantiate(m_baseIcon);
					InitializeIcon(icon);
				}
				icon.gameObject.SetActive(true);
				if (onInitialize != null)
				{
					// The list never calls Initialize on the icon itself, so Select can only match
					// a cardSeqId if this callback sets the icon's card.
					onInitialize(icon, card);
				}
			});
			selectedIcon = null;
		}

		public void Clear()
		{
			m_icons.ForEach(i => i.gameObject.SetActive(false));
		}

		public void Select(long cardSeqId)
		{
			var icon = m_icons.Find(i => i.card.cardSeqId == cardSeqId);
			if (icon == null)
			{
				UnSelect();
			}
			else
			{
				selectedIcon = icon;
				if (lightUI != null)
				{
					lightUI.SetActive(true);
					lightUI.transform.SetParent(icon.transform);
					lightUI.transform.position = icon.transform.position;
				}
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

		public GameObject placeHolder
		{
			get
			{
				return m_placeHolder != null ? m_placeHolder : (m_placeHolder = gameObject);
			}
		}

		/// <summary>
		/// Starting with an empty handler keeps the delegate non-null, so it can be invoked with no
		/// null check.
		/// </summary>
		private Action<CardBoxIcon> m_clickIconEvent = (CardBoxIcon _) => { };
		public event Action<CardBoxIcon> ClickIconEvent
		{
			add
			{
				m_clickIconEvent += value;
			}
			remove
			{
				m_clickIconEvent -= value;
			}
		}

		private Action<FilterButton> m_clickFilterButtonEvent = (FilterButton _) => { };
		public event Action<FilterButton> ClickFilterButtonEvent
		{
			add
			{
				m_clickFilterButtonEvent += value;
			}
			remove
			{
				m_clickFilterButtonEvent -= value;
			}
		}

		public CardBoxIcon selectedIcon { get; private set; }

		public CardBoxIcon[] icons
		{
			get
			{
				return m_icons.ToArray();
			}
		}

		private void OnClickFilterButton()
		{
			m_clickFilterButtonEvent(filterButtonUI);
		}

		private void OnClickIcon(CardBoxIcon icon)
		{
			selectedIcon = icon;
			m_clickIconEvent(icon);
		}

		private void InitializeIcon(CardBoxIcon icon)
		{
			icon.button.OnClickAsObservable().Subscribe(_ => OnClickIcon(icon));
			icon.transform.SetParent(placeHolder.transform);
			m_icons.Add(icon);
		}
	}
}
