/*
 * Keeps a bar of resource gauges in step with UserService.resource and opens the shop from the
 * magic buttons. Start registers UpdateResources with a sibling UserServiceObserver when present,
 * wires both buttons and does one initial refresh. Each refresh also drives the platform magic
 * button's badge from the dispatcher's campaign flag. Clicking either button opens the shop and
 * broadcasts an event that hides the badge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Types;
using Brirezo.Core;
using Brirezo.Services;
using UniRx;
using Brirezo.Models;
using Brirezo.Views;
using Debug = UnityEngine.Debug;

namespace Brirezo.Components
{
	public class ResourceIndicator : MonoBehaviour
	{
		public ResourceGauge moneyUI;
		public ResourceGauge battleCoinUI;
		public ResourceGauge woodUI;
		public ResourceGauge stoneUI;
		public ResourceGauge foodUI;
		public ResourceGauge ironUI;
		public ResourceGauge magicUI;

		System.Action<string> m_onClickEvent;
		public event System.Action<string> clickEvent
		{
			add { m_onClickEvent += value; }
			remove { m_onClickEvent -= value; }
		}

		public Button magicButton;
		public Button platformMagicButton;

		public GameObject PFMagicButtonBadge;

		void Start () 
		{
			var userServiceObserver = GetComponent<UserServiceObserver>();

			if(null != userServiceObserver)
			{
				userServiceObserver.SetListener(UpdateResources);
			}

			if(null != magicButton)
			{
				magicButton.OnClickAsObservable().Subscribe(_ => 
				{
					OnClickMagicButton();
				});
			}

			if(null != platformMagicButton)
			{
				// Forced active here, regardless of its state in the scene.
				platformMagicButton.gameObject.SetActive(true);
				platformMagicButton.OnClickAsObservable().Subscribe(_ => 
				{
					OnClickPlatformMagicButton();
				});
			}

			UpdateResources();
		}

		public void UpdateResources() 
		{
			var userService 	= Or.DI.Container.Get<UserService>();
			
			var userResource 	= userService.resource;

			// Inactive gauges are skipped. Money and battle coins show a number only, while wood,
			// stone, food and iron also get their cap. Values are cast to int before display.
			if(moneyUI.gameObject.activeSelf) 
				moneyUI.SetValue((int)userResource.money);

			if(battleCoinUI.gameObject.activeSelf) 
				battleCoinUI.SetValue((int)userResource.battleCoin);

			if(woodUI.gameObject.activeSelf) 
				woodUI.SetValue((int)userResource.wood, (int)userResource.maxWood);

			if(stoneUI.gameObject.activeSelf) 
				stoneUI.SetValue((int)userResource.stone, (int)userResource.maxStone);

			if(foodUI.gameObject.activeSelf) 
				foodUI.SetValue((int)userResource.food, (int)userResource.maxFood);

			if(ironUI.gameObject.activeSelf) 
				ironUI.SetValue((int)userResource.iron, (int)userResource.maxIron);

			if(magicUI.gameObject.activeSelf) 
			{
				magicUI.SetValue((int)userResource.magic);
				var tutorialService = Or.DI.Container.Get<TutorialService>();
				// The badge is left untouched while the tutorial is on standby or already is set.
				if (!tutorialService.standby && !tutorialService.already)
				{
					var engine = Or.DI.Container.Get<Engine>();
					if (engine.dispatcher.isMagicShopCampaign())
					{
						MagicBadgeEnable(engine.dispatcher.getIsMagicShopCampaignBadge());
					}
					else
					{
						MagicBadgeEnable(false);
					}
				}
			}
		}

		public void MagicBadgeEnable (bool _isEnable) 
		{
			if(PFMagicButtonBadge != null) 
			{
				PFMagicButtonBadge.SetActive(_isEnable);
				// Hiding also clears the dispatcher's badge flag, so later refreshes during the
				// campaign keep it hidden. Nothing happens when no badge object is assigned.
				if(!_isEnable)
				{
					var dispatcher = Or.DI.Container.Get<Engine>().dispatcher;
					dispatcher.setIsMagicShopCampaignBadge(false);
				}
			}
		}

		void OnClickMagicButton() 
		{
			ShopOpen();
			BadgeDisable();
		}

		void OnClickPlatformMagicButton() 
		{
			ShopOpen();
			BadgeDisable();
		}

		void ShopOpen()
		{
			var dispatcher = Or.DI.Container.Get<Engine>().dispatcher;

			var servicePlatform = Or.DI.Container.Get<Engine>().config.general.SERVICE_PLATFORM;
			// On the App Store platform the Apple shop opens only on an iPhone player, so other
			// runtimes such as the editor open nothing. Every other platform opens
			// MagicShopAction.
			if (servicePlatform == ServicePlatform.APPSTORE)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					dispatcher.AddPopupAction<AppleShopAction>();
				}
			}
			else
			{
				dispatcher.AddPopupAction<MagicShopAction>();
			}
		}

		public void BadgeDisable() 
		{
			var dispatcher = Or.DI.Container.Get<Engine>().dispatcher;
			dispatcher.BroadcastEvent("OnClickResourceIndicator");
		}

		/// <summary>
		/// Named after the broadcast event; hides the badge.
		/// </summary>
		public void OnClickResourceIndicator() 
		{
			MagicBadgeEnable(false);
		}
	}
}
