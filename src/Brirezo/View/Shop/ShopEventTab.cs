/*
 * Drives one shop tab button. Initialize reads the tab's category and loads the on and off images:
 * event campaign artwork when the first looks entry has an event_id, otherwise the category's tab
 * artwork. It also shows the new badge and subscribes the button, so clicks raise
 * OnClickEventTabButton with the category. The owner then switches the tab's look with
 * ShowOnButton and ShowOffButton.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;
using Brirezo.Helpers;
using System;
using UniRx;

namespace Brirezo.View.Shop {
	public class ShopEventTab : MonoBehaviour {
		public ImageLazyLoader onImg;
		public ImageLazyLoader offImg;
		public Image onImage;
		public Image offImage;
		public Button button;
		public GameObject newIcon;
		
		private int m_category;
		public int category {
			get {
				return m_category;
			}
		}
		public event Action<int> OnClickEventTabButton;

		public void Initialize(Or.Serialization.JsonDictionary info)
		{
			m_category = (int)info["category"];
			// Only the first looks entry is checked. For example, event_id 12 there loads the
			// campaign paths for "12"; without it, the category number picks the tab images.
			if(info.ContainsKey("looks") && info["looks"].collection[0].dictionary.ContainsKey("event_id")){
				var id = (int)info["looks"].collection[0].dictionary["event_id"];
				onImg.Load(ImageHelper.GetEventCampaignPath(id.ToString(), "shop", "btn_on"));
				offImg.Load(ImageHelper.GetEventCampaignPath(id.ToString(), "shop", "btn_off"));
			}else{
				onImg.Load(ImageHelper.GetShopTabPath(m_category.ToString(),"on"));
				offImg.Load(ImageHelper.GetShopTabPath(m_category.ToString(),"off"));
			}
			if(info.ContainsKey("new")){
				setNewFlag((bool)info["new"]);
			}
			button.OnClickAsObservable()
				.Subscribe(_ => OnClickButton());
			// Every tab starts unselected, and the owner selects the current category's tab
			// afterwards.
			ShowOffButton();
		}

		public void setNewFlag(bool newflg)
		{
			newIcon.SetActive(newflg);
		}

		public void ShowOnButton()
		{
			// Selection is shown only by alpha, since both images stay active. The selected tab's
			// button is disabled so it cannot be clicked again.
			onImage.color = new Color(1,1,1,1);
			offImage.color = new Color(1,1,1,0);
			button.interactable = false;
		}

		public void ShowOffButton()
		{
			onImage.color = new Color(1,1,1,0);
			offImage.color = new Color(1,1,1,1);
			button.interactable = true;
		}

		private void OnClickButton()
		{
			if(OnClickEventTabButton != null) {
				OnClickEventTabButton(m_category);
			}
		}
	}
}
