/*
 * Keeps one button and one count text per store and works on whichever matches the configured
 * service platform. setActiveButton stores the three buttons and shows only the matching one.
 * getButton and setInteractable then pick it again from the same setting.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Scenario;
using Brirezo.Services;
using Brirezo.Types;

namespace Brirezo.Components.iOS
{
	public class iOSMagicObjectSelector : MonoBehaviour
	{
		private Button androidButton;
		private Button iosButton;
        private Button googleplayButton;
		private bool isButtonSetOK = false;
		
		public void setActiveButton(Button andBt,Button iOSBt,Button googleplayBt){
			androidButton = andBt;
			iosButton = iOSBt;
			googleplayButton = googleplayBt;
		
			var engine = Container.Get<Brirezo.Core.Engine>();
			var	platform	= engine.config.general.SERVICE_PLATFORM;
			
			// On a platform other than these three, all three buttons are hidden.
			iOSBt.gameObject.SetActive(platform == ServicePlatform.APPSTORE);
			andBt.gameObject.SetActive(platform == ServicePlatform.TORVATRA);
			googleplayBt.gameObject.SetActive(platform == ServicePlatform.GOOGLEPLAY);
			isButtonSetOK = true;
		}
		
		/// <summary>
		/// Before setActiveButton runs, all three fields are null and this returns null.
		/// </summary>
		public Button getButton(){
			var engine = Container.Get<Brirezo.Core.Engine>();
			
			Button target = null;
			
			switch(engine.config.general.SERVICE_PLATFORM)
			{
			case ServicePlatform.APPSTORE: target = iosButton; break;
			case ServicePlatform.GOOGLEPLAY: target = googleplayButton; break;
			default: break;
			}
			
			// TORVATRA, any unlisted platform and an unset button all fall back to the Android button.
			if(target == null){
				target = androidButton;
			}
			
			return target;
		}
		/// <summary>
		/// Does nothing until setActiveButton has stored the buttons, so getButton is never reached
		/// while they are still null.
		/// </summary>
		public void setInteractable(bool isEnable){
			if(isButtonSetOK){
				Button target = getButton();
				target.interactable = isEnable;
			}
		}
		
		/// <summary>
		/// Needs none of the stored buttons: the three texts are passed in on each call, and only
		/// the chosen one is written.
		/// </summary>
		public void setMagicCountText(Text andText,Text iosText,Text googleplayText,string str){
			var engine = Container.Get<Brirezo.Core.Engine>();
			
			Text target = null;
			
			switch(engine.config.general.SERVICE_PLATFORM)
			{
			case ServicePlatform.APPSTORE: target = iosText; break;
			case ServicePlatform.GOOGLEPLAY: target = googleplayText; break;
			default: break;
			}
			
			// Same fallback as getButton: TORVATRA, other platforms and a null text all use andText.
			if(target == null){target = andText;}
			
			target.text = str;
		}
		
	}
}
