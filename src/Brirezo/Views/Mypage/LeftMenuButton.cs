/*
 * Sets up one standard left-menu button from its name and the user's status. It links clicks to
 * StandardButtonEvent, picks and plays the button's animation clip, adds a dungeon badge when one
 * applies, and greys out buttons whose feature is still locked. Each name maps to its clip,
 * tutorial flag and lock rule through separate switch statements.
 */
using System;
using LWF;
using Or.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;

namespace Brirezo.Views.Mypage
{
	public class LeftMenuButton : MonoBehaviour
	{
		public LWFPX LWF;
		public GameObject dungeon_warning_Icon;
		public GameObject dungeon_safety_icon;
		public event Action<string, bool> StandardButtonEvent;

		public void setButton(UserStatus status, string _name = "")
		{
			UnityEngine.UI.Button _button = GetComponent<UnityEngine.UI.Button>();
			// Each call adds another subscription. A click raises StandardButtonEvent with the
			// name and whether that name counts as a tutorial button.
			_button.OnClickAsObservable().Subscribe(_ =>
			{
				StandardButtonEvent(_name, setIsTutorialButton(_name));
			});

			var _movieName = getMovieClipName(_name);
			// An unknown name gives an empty clip name, so the animation is neither set up nor
			// played, but the click and lock handling still run.
			if (_movieName != string.Empty)
			{
				LWF.setMovieClipName(_movieName);
				LWF.Init();

				if(_name == "Dungeon") {
					// The badge is added after Init and before Play.
					setDungeonBadge(status);
				}

				LWF.Play(string.Empty);
			}
			setDeactive(status, _button, _name);
		}

		private string getMovieClipName(string _name = "")
		{
			var _returnName = string.Empty;
			switch (_name)
			{
				case "Quest":
					_returnName = "sp_button_quest_mc";
					break;

				case "Deck":
					_returnName = "sp_button_fomation_mc";
					break;

				case "Territory":
					_returnName = "sp_button_territory_mc";
					break;

				case "AllUnit":
					_returnName = "sp_button_chara_mc";
					break;

				case "BattlefieldTop":
					_returnName = "sp_button_battle_mc";
					break;

				case "Compose":
					_returnName = "sp_button_compose_mc";
					break;

				case "Dungeon":
					_returnName = "sp_button_dungeon_mc";
					break;
				default:
					break;
			}

			return _returnName;
		}

		/// <summary>
		/// Only "Territory" returns true; every other name, known or not, returns false.
		/// </summary>
		private bool setIsTutorialButton(string _name = "")
		{
			bool isTutorial = false;
			switch (_name)
			{
				case "Quest":
					isTutorial = false;
					break;

				case "Deck":
					isTutorial = false;
					break;

				case "Territory":
					isTutorial = true;
					break;

				case "AllUnit":
					isTutorial = false;
					break;

				case "BattlefieldTop":
					isTutorial = false;
					break;

				case "Compose":
					isTutorial = false;
					break;

				case "Dungeon":
					isTutorial = false;
					break;

				default:
					break;
			}
			return isTutorial;
		}

		private void setDeactive(UserStatus status, UnityEngine.UI.Button target, string _name = "")
		{
			// Only Territory, BattlefieldTop and Dungeon can be locked, each when its own opened
			// flag is false. The other names are never disabled.
			switch(_name)
			{
				case "Quest":
					break;
					
				case "Deck":
					break;
					
				case "Territory":
					if(status.isTerritoryOpened == false)
					{
						DeactiveLWFButton(target);
					}
					break;
					
				case "AllUnit":
					break;
					
				case "BattlefieldTop":
					if(status.isBattleFieldOpened == false)
					{
						DeactiveLWFButton(target);
					}
					break;
					
				case "Compose":
					break;

				case "Dungeon":
					if(status.isDungeonOpened == false)
					{
						DeactiveLWFButton(target);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Makes the button non-clickable, turns off its scaling component and sets the animation
		/// root's red, green and blue to 40% with full alpha, so the locked button looks dimmed.
		/// </summary>
		private void DeactiveLWFButton(UnityEngine.UI.Button target)
		{
			target.interactable = false;
			target.GetComponent<Brirezo.Components.UI.LWFButtonScaler>().enabled = false;
			target.GetComponent<LWFPlayer>().lwf._root.SetColorTransform(new ColorTransform(0.4f, 0.4f, 0.4f, 1f, 0f, 0f, 0f, 0f));
		}

		private void setDungeonBadge(UserStatus _status)
		{
			// A positive defcon level shows the warning icon and takes priority over the timeout
			// flag, which shows the safety icon only when the level is 0 or less.
			if(_status.dungeon_defcon_level > 0) {
				var obj = UnityEngine.Object.Instantiate(dungeon_warning_Icon);
				obj.transform.SetParent(gameObject.transform);
				// Zeroing anchoredPosition3D places the badge on its anchor inside the button.
				obj.GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
			}else if(_status.is_dungeon_defcon_timeout) {
				var obj = UnityEngine.Object.Instantiate(dungeon_safety_icon);
				obj.transform.SetParent(gameObject.transform);
				obj.GetComponentInChildren<RectTransform>().anchoredPosition3D = Vector3.zero;
			}
		}
	}
}
