/*
 * Shows a confirmation popup over a prize box display and reports the player's choice through
 * EnterEvent, true for enter and false for cancel. setUp must run first to hide the popup and wire
 * both buttons; OpenPopup then shows it and fills the box indicator with the boxes and kept-box
 * indices.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.Battle;
using Brirezo.Models;

namespace Brirezo.Components
{
	public class DungeonGiveUpPopup : MonoBehaviour {
        #region Variables
        [SerializeField] GameObject PopupBase;
        [SerializeField] PrizeBoxesIndicator PrizeBoxes;
        [SerializeField] Button EnterButton;
        [SerializeField] Button CancelButton;

        public event Action<bool> EnterEvent; 
        #endregion

        #region Public Functions
		public void setUp()
		{
            PopupBase.SetActive(false);
			EnterButton.onClick.AddListener(OnEnter);
			CancelButton.onClick.AddListener(OnCancel);
		}

		public void OpenPopup( PrizeBoxes _boxes , int[] _keepBoxes )
		{
            PopupBase.SetActive(true);
            PrizeBoxes.DungeonBoxInitialize(_boxes, _keepBoxes);
		}

		public void OnEnter()
		{
			// The popup only closes when a listener is attached, so with no subscriber a click
			// leaves it open.
			if(null != EnterEvent){
				EnterEvent( true );
                PopupBase.SetActive(false);
            }
		}

		public void OnCancel()
		{
			if(null != EnterEvent){
				EnterEvent( false );
                PopupBase.SetActive(false);
            }
		} 
        #endregion
    }
}
