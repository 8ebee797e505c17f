/*
 * Drives the player power popup. Header back, header close and the cancel button raise
 * CancelEvent, while recovery and buy raise their own events. A UserServiceObserver on the view
 * re-runs OnUserServiceUpdate on user updates, and one direct call sets the first state.
 * ChangeTitle swaps the battle title for the large-boss title.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using Brirezo.Services;
using Brirezo.Models;

namespace Brirezo.Views
{
	public class BattlePlayerPowerPopupAction : Brirezo.Core.Action<BattlePlayerPowerPopupView>
	{
		public event System.Action CancelEvent;
		public event System.Action RecoveryEvent;
		public event System.Action BuyEvent;
		
		protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
		{
			view.header.backButton.interactable = true;
			view.header.closeButton.interactable = true;
		
			view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());

			view.cancelButton.OnClickAsObservable().Subscribe(_ => OnClickCancelButton());
			view.recoveryButton.OnClickAsObservable().Subscribe(_ => OnClickRecoveryButton());
			view.buyButton.OnClickAsObservable().Subscribe(_ => OnClickBuyButton());
			
			var observer = view.GetComponent<Services.UserServiceObserver>();
			observer.SetListener(OnUserServiceUpdate);
			OnUserServiceUpdate();
			
			yield break;
		}
		
		void OnClickCancelButton()
		{
			CancelEvent();
		}
		
		void OnClickRecoveryButton()
		{
			RecoveryEvent();
		}
		
		void OnClickBuyButton()
		{
			BuyEvent();
		}
		void OnUserServiceUpdate()
		{
            // The threshold here is 5, higher than the lose popup's 2. A user with 4 magic sees
            // only buy, and one with 5 sees only recovery.
            var sufficient = engine.user.resource.magic >= 5;
            view.recoveryButton.gameObject.SetActive(sufficient);
            view.buyButton.gameObject.SetActive(!sufficient);
        }
        
        /// <summary>
        /// This class has no reverse call, so the large-boss title stays once it is set.
        /// </summary>
        public void ChangeTitle()
        {
            view.Title_Battle.SetActive(false);
            view.Title_LargeBoss.SetActive(true);
        }
	}
}
