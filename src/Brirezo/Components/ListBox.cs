/*
 * A generic list of icons built from a JSON collection, with one prefab instance per element, an
 * optional filter button and a highlight object that follows the selected icon. Clicks on icons
 * and on the filter button are forwarded through events that start with empty handlers, so raising
 * them needs no null check.
 */
namespace Brirezo.Components
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Or.Serialization;
	using UniRx;

	public class ListBox<T> : PrefabLayout
		where T : ListBoxIcon
	{
		// event
		public event Action<T> ClickIconEvent	   = (T _) => { };
		public event Action<FilterButton> ClickFilterButtonEvent   = (FilterButton _) => { };

		// properties
		public T		   selectedIcon     { get; protected set; }
		public FilterButton filterButtonUI	= null;			// アイコンリストの表示条件絞り込みボタン
		public GameObject   lightUI			= null;			// アイコンリストで選択されているアイコンを強調表示するための機構

		// fields
		protected T[]      m_icons;

		public T[] icons
		{
			get { return m_icons; }
		}

		public void Initialize(JsonCollection raws)
		{
			if (null != filterButtonUI)
			{
				// Calling Initialize again would add a second subscription, so later reloads go
				// through Refresh.
				filterButtonUI.buttonUI.OnClickAsObservable().Subscribe(_ => OnClickFilterButton());
			}
			Refresh(raws);
		}

		public void Refresh(JsonCollection raws)
		{
			// Select may have parented lightUI under an icon, so it is hidden and moved back under
			// placeHolder before the icons are cleared.
			if (lightUI != null)
			{
				lightUI.SetActive(false);
				lightUI.transform.SetParent(placeHolder.transform);
			}
			Clear();
			
			List<T> icons = new List<T>();
			foreach (var raw in raws)
			{
				var instance  = InnerInstantiateObject();
				var icon      = instance.GetComponent<T>();
				icon.button.OnClickAsObservable().Subscribe(_ => OnClickIcon(icon));
				icon.Initialize(raw);
				icons.Add(icon);
			}
			m_icons = icons.ToArray();

			selectedIcon = null;
		}

		public void Select(T icon)
		{
			if (icon == null)
			{
				// A null icon clears the selection and hides the highlight.
				UnSelect(selectedIcon);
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

		public void SelectAll()
		{
		}

		public void UnSelect(T icon)
		{
			selectedIcon = null;
			if (lightUI != null)
			{
				lightUI.SetActive(false);
			}
		}

		public void UnSelectAll()
		{
			UnSelect(null);
		}

		/// <summary>
		/// Records the clicked icon but leaves lightUI where it is; only Select moves the
		/// highlight.
		/// </summary>
		protected void OnClickIcon(T icon)
		{
			selectedIcon = icon;
			ClickIconEvent(icon);
		}

		protected void OnClickFilterButton()
		{
			ClickFilterButtonEvent(filterButtonUI);
		}

	}
}
