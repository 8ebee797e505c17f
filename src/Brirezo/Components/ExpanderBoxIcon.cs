/*
 * A list icon that shows one expander entry from a JSON dictionary and raises SelectEvent with
 * that dictionary when its button is clicked. Initialize stores the entry, shows or hides the
 * extended marker and starts loading the icon image. Clear makes the image fully transparent and
 * drops the entry, so a later click sends null.
 */
namespace Brirezo.Components
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using Or.Serialization;
	using Brirezo.Helpers;

	public class ExpanderBoxIcon : ListBoxIcon
	{
		public event Action<JsonDictionary> SelectEvent;
		public GameObject selectedGrow;
		public GameObject nonActive;
		public GameObject extended;

		/// <summary>
		/// Kept so Start can reapply a value that setButtonInteractable set earlier, instead of
		/// resetting the button.
		/// </summary>
		private bool isInteractable = true;

		public void setButtonInteractable(bool _isInterractable)
		{
			isInteractable = _isInterractable;
			button.interactable = _isInterractable;
		}
		private void Start()
		{
			if(null==image){
				image = GetComponent<Image>();
			}
			button.interactable=isInteractable;
		}
		/// <summary>
		/// Each call adds another OnClick listener, so calling it twice raises SelectEvent twice
		/// per click.
		/// </summary>
		public void setOnClickListener(bool _isInterractable){
			button.onClick.AddListener(OnClick);
			setButtonInteractable(_isInterractable);
		}
		public JsonDictionary expanderInfo { get; private set; }

		public void Initialize(JsonDictionary expanderInfo)
		{
			this.expanderInfo = expanderInfo;
			this.extended.SetActive((bool)expanderInfo["is_extended"]);
			ImageLazyLoader loader = GetComponent<ImageLazyLoader>();
			loader.Load(Brirezo.Helpers.ImageHelper.GetExpanderIconPath((int)expanderInfo["icon_id"]),-1,false);
		}

		public void Clear()
		{
			this.image.color = new Color(1, 1, 1, 0);
			expanderInfo = null;
		}

		private void OnClick()
		{
			OnSelect();
		}
		private void OnSelect()
		{
			if (SelectEvent != null) { SelectEvent(expanderInfo); }
		}

	}
}
