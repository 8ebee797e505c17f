/*
 * Creates the left-side menu buttons under ContentRoot from two inactive templates. One template
 * is for the standard buttons, whose names are listed in LeftButtonList. The other is for an
 * optional event button that is created only when an event is in effect.
 */
using UnityEngine;
using UnityEngine.Events;
using Brirezo.Models;
using Or.UI;
using Brirezo.Helpers;


namespace Brirezo.Views.Mypage
{
	public class LeftMenu : MonoBehaviour
	{
		[SerializeField]
		private GameObject StandardButtonPlayer;
		[SerializeField]
		private GameObject EventButtonPlayer;

		public Transform ContentRoot;

		/// <summary>
		/// These names must match the cases in LeftMenuButton, which turn each name into a movie
		/// clip, a tutorial flag and a lock rule.
		/// </summary>
		private static readonly string[] LeftButtonList = { "Quest", "Deck", "Territory", "AllUnit", "Dungeon", "BattlefieldTop", "Compose" };

		public string[] getLeftButtonList()
		{
			return LeftButtonList;
		}

		/// <summary>
		/// Makes a copy of the template, puts it under ContentRoot and activates it, then has
		/// LeftMenuButton configure it for the given name.
		/// </summary>
		public LeftMenuButton setStandardButton(UserStatus status, string _name = "")
		{
			LeftMenuButton _leftMenuButton = null;
			var _obj = UnityEngine.Object.Instantiate(StandardButtonPlayer);
			_obj.transform.SetParent(ContentRoot);
			_obj.gameObject.SetActive(true);

			_leftMenuButton = _obj.GetComponent<LeftMenuButton>();
			_leftMenuButton.setButton(status, _name);
			
			return _leftMenuButton;
		}

		public LeftMenuEventButton SetEventButton(int eventID = 0, LeftMenuEventButton.EventButtonBadge badgeType = LeftMenuEventButton.EventButtonBadge.NONE)
		{
			LeftMenuEventButton _leftMenuButton = null;
			
			// Returns null without creating anything when no event ID is given or events are
			// disabled, so callers must check the result.
			if (eventID == 0 || EventHelper.enableEvent == false) {
				return null;
			}
			var _obj = UnityEngine.Object.Instantiate(EventButtonPlayer);
			_obj.transform.SetParent(ContentRoot);
			_obj.gameObject.SetActive(true);

			_leftMenuButton = _obj.GetComponent<LeftMenuEventButton>();
			_leftMenuButton.setButton(eventID, badgeType);

			return _leftMenuButton;
		}
	}
}
