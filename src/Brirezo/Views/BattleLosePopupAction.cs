/*
 * Sets up the lose popup. The header buttons are made non-interactable, and the give-up, recovery
 * and buy buttons raise matching events. A UserServiceObserver on the view calls
 * OnUserServiceUpdate when user data changes. That method is also called once right away, so the
 * first state matches the current resource.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Models;

namespace Brirezo.Views
{
	public class BattleLosePopupAction : Brirezo.Core.Action<BattleLosePopupView>
	{
		public event System.Action GiveupEvent;
        public event System.Action BuyEvent;
        public event System.Action RecoveryEvent;
        
		protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
		{
			// With back and close disabled, only the three body buttons respond in this popup.
			view.header.backButton.interactable = false;
			view.header.closeButton.interactable = false;

			view.giveupButton.OnClickAsObservable().Subscribe(_ => OnClickGiveupButton());
			view.recoveryButton.OnClickAsObservable().Subscribe(_ => OnClickRecoveryButton());
			view.buyButton.OnClickAsObservable().Subscribe(_ => OnClickBuyButton());
			
			var observer = view.GetComponent<Services.UserServiceObserver>();
			observer.SetListener(OnUserServiceUpdate);
			OnUserServiceUpdate();
			
			yield break;
		}
		
		void OnClickGiveupButton()
		{
			GiveupEvent();
		}
		
        void OnClickBuyButton()
        {
            BuyEvent();
        }

        void OnClickRecoveryButton()
        {
            RecoveryEvent();
        }

        void OnUserServiceUpdate()
        {
            // At 2 or more magic, the recovery button and its text show. At 1 or less, the buy
            // button and its text show instead, so exactly one pair is ever active.
            var sufficient = engine.user.resource.magic >= 2;
            view.recoveryButton.gameObject.SetActive(sufficient);
            view.recoveryText.gameObject.SetActive(sufficient);
            view.buyButton.gameObject.SetActive(!sufficient);
            view.buyText.gameObject.SetActive(!sufficient);
        }
	}
}
