/*
 * A list icon for one rune entry. Initialize stores the entry and loads its icon image from
 * "icon_id". A click raises SelectEvent with the stored dictionary, or with null after Clear.
 */
namespace Brirezo.Components
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Or.Serialization;
	using Brirezo.Helpers;

	public class RuneBoxIcon : ListBoxIcon
	{
		public event Action<JsonDictionary> SelectEvent;
		public GameObject selectedGrow;
		public void setButtonInteractable(bool _isInterractable)
		{
			button.interactable = _isInterractable;
		}
		private void Start()
		{
			if(null==image){
				image = GetComponent<Image>();
			}
			// Start sets the button interactable, overriding a false value set earlier by
			// setButtonInteractable.
			button.interactable=true;
		}
		/// <summary>
		/// Each call adds another OnClick listener, so repeated calls raise SelectEvent more than
		/// once per click.
		/// </summary>
		public void setOnClickListener(bool _isInterractable){
			button.onClick.AddListener(OnClick);
			setButtonInteractable(_isInterractable);
		}
		public JsonDictionary runeInfo { get; private set; }

		public void Initialize(int runeIconId, JsonDictionary runeInfo)
		{
			this.runeInfo = runeInfo;
			ImageLazyLoader loader = GetComponent<ImageLazyLoader>();
			loader.Load(Brirezo.Helpers.ImageHelper.GetRuneIconPath((int)runeInfo["icon_id"]),-1,false);
		}

		public void Clear()
		{
			this.image.color = new Color(1, 1, 1, 0);
			runeInfo = null;
		}

		private void OnClick()
		{
			OnSelect();
		}
		private void OnSelect()
		{
			if (SelectEvent != null) { SelectEvent(runeInfo); }
		}

	}
}
