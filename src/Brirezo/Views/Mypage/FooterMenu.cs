/*
 * Holds the footer's navigation buttons and three notification marker objects, and lets callers
 * show or hide each marker by passing the flag straight to SetActive; no click behavior is
 * attached to the buttons here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Mypage
{
	public class FooterMenu : MonoBehaviour
	{
		// Footer Button
		public Button itemButton;
		public Button missionButton;
		public Button collectionListButton;
		public Button shopButton;
		public Button transmigrationButton;
		public Button gachaButton;
		public Button witchShopButton;
		// Mission Icon RedInformation
		public GameObject missionInfomation;
		public GameObject gachaInformation;
		public GameObject shopInformation;
		
		public void setMissionInformation(bool _isActive)
		{
			missionInfomation.SetActive(_isActive);
		}

		public void setGachaInformation(bool _isActive)
		{
			gachaInformation.SetActive(_isActive);
		}

		public void setShopInformation(bool _isActive)
		{
			shopInformation.SetActive(_isActive);
		}
	}
}
