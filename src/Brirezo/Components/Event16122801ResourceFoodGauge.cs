/*
 * Shows the user's food resource on a gauge and keeps it current. On Start it registers
 * UpdateResources with a UserServiceObserver on the same object, if one is attached, and then
 * draws the gauge once. UpdateResources resolves UserService from the container on every call and
 * reads its resource. The two click handlers open a shop popup chosen by the configured service
 * platform.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views;
using UnityEngine;
using UnityEngine.UI;
using Resolver = Or.DI.Container;

namespace Brirezo.Components
{
    public class Event16122801ResourceFoodGauge : MonoBehaviour
    {
        public ResourceGauge foodUI;

        // Use this for initialization
        private void Start()
        {
            var obs = GetComponent<UserServiceObserver>();
            if (null != obs)
            {
                obs.SetListener(UpdateResources);
            }
            // Drawn once here even when no observer exists, so the gauge reflects current data
            // right after Start.
            UpdateResources();
        }

        public bool visibleResources
        {
            set
            {
                foodUI.gameObject.SetActive(value);
            }
        }

        public void UpdateResources()
        {
            var userService = Resolver.Get<UserService>();
            var resource = userService.resource;

            // food and maxFood are cast to int, so any fractional part is dropped before display.
            foodUI.SetValue((int)resource.food, (int)resource.maxFood);
        }

        // マジックボタンが押された時の処理
        private void OnClickMagicButton()
        {
            if (Resolver.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                Resolver.Get<Brirezo.Core.Engine>().dispatcher.AddPopupAction<AppleShopAction>();
            }
            else
            {
                Resolver.Get<Brirezo.Core.Engine>().dispatcher.AddPopupAction<MagicShopAction>();
            }
        }

        /// <summary>
        /// Unlike OnClickMagicButton, on the App Store platform the Apple shop opens only when
        /// running as an iPhone player; on any other runtime the click does nothing.
        /// </summary>
        private void OnClickPlatformMagicButton()
        {
            if (Resolver.Get<Engine>().config.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer) {
                    Resolver.Get<Engine>().dispatcher.AddPopupAction<AppleShopAction>();

                }
            }
            else
            {
              Resolver.Get<Engine>().dispatcher.AddPopupAction<MagicShopAction>();
            }
        }
    }
}
