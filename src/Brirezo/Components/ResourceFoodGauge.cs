/*
 * Shows the user's food against its maximum in a gauge. The gauge refreshes once in Start and
 * again whenever the required UserServiceObserver calls back. The two click handlers open a shop
 * popup and pick the Apple shop when the configured platform is APPSTORE.
 */
using UnityEngine;

using Or;
using Or.DI;
using Brirezo;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Views;
using Brirezo.Helpers;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Components
{
	[RequireComponent(typeof(Brirezo.Services.UserServiceObserver))]
	public class ResourceFoodGauge : MonoBehaviour {
		public ResourceGauge foodUI;
		
		private void Start()
		{
			var observer = GetComponent<UserServiceObserver>();
			if (null != observer) {
				observer.SetListener (UpdateResources);
			}
			
			UpdateResources();
		}
		
		/// <summary>
		/// Write-only: it shows or hides the food gauge object and leaves its values alone.
		/// </summary>
		public bool visibleResources {
			set {
				this.foodUI.gameObject.SetActive(value);
			}
		}
		
		public void UpdateResources()
		{
			var user = DI.Container.Get<UserService>().resource;
			// The casts truncate both values to int.
			this.foodUI.SetValue((int)user.food, (int)user.maxFood);
		}
		
		private void OnClickMagicButton()
		{
			// ショップポップアップ
			if (DI.Container.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE) {
				DI.Container.Get<Engine>().dispatcher.AddPopupAction<AppleShopAction>();
			}
			else {
				DI.Container.Get<Engine>().dispatcher.AddPopupAction<MagicShopAction>();
			}
		}
		
		private void OnClickPlatformMagicButton()
		{
			// ショップポップアップ
			if (DI.Container.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE) {
				// With APPSTORE configured but the app not running as an iPhone player, no popup
				// is added.
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					DI.Container.Get<Engine>().dispatcher.AddPopupAction<AppleShopAction>();
				}
			}
			else {
				DI.Container.Get<Engine>().dispatcher.AddPopupAction<MagicShopAction>();
			}
		}
	}
}
