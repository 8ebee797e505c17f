/*
 * Sets up an event button on the left menu. It sends the event ID through ButtonEvent on click,
 * loads the animation from a folder chosen by that ID, adds an optional gift or info badge, and
 * starts playback.
 */
using System;
using LWF;
using Or.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Mypage
{
	public class LeftMenuEventButton : MonoBehaviour
	{
		public LWFPX LWF;
		public GameObject presentIcon;
		public GameObject exclametionIcon;
		public event Action<int> ButtonEvent;

		public enum EventButtonBadge {
			NONE = 0,
			GIFT = 1,
			INFO = 2,
		}

		public void setButton(int _id = 0, EventButtonBadge badgeType = EventButtonBadge.NONE)
		{
			UnityEngine.UI.Button _button = GetComponent<UnityEngine.UI.Button>();
			_button.OnClickAsObservable().Subscribe(_ =>
			{
				ButtonEvent(_id);
			});
			
			// The root path must be set before Init, and the badge is added between Init and Play.
			LWF.LWFRootPath = GetRootPath(_id);
			LWF.Init();
			setBadge(badgeType);
			LWF.Play(string.Empty);
		}

		/// <summary>
		/// For event ID 12 this returns "LwfdatasEvent/12/". When events are disabled it returns an
		/// empty string.
		/// </summary>
		public static string GetRootPath(int eventID){
			if (EventHelper.enableEvent == false) {
				return string.Empty;
			}
			var _returnName = "LwfdatasEvent/" + eventID.ToString() + "/";
			return _returnName;
		}

		private void setBadge(EventButtonBadge badgeType = EventButtonBadge.NONE)
		{
			// GIFT adds the present icon and INFO adds the exclamation icon. NONE and any other
			// value add nothing.
			switch(badgeType) {
				case EventButtonBadge.GIFT: {
					var obj = UnityEngine.Object.Instantiate(presentIcon);
					obj.transform.SetParent(gameObject.transform);
					break;
				}
				case EventButtonBadge.INFO: {
					var obj = UnityEngine.Object.Instantiate(exclametionIcon);
					obj.transform.SetParent(gameObject.transform);
					break;
				}
				default: break;
			}
		}
	}
}
