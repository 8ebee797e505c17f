/*
 * Drives the dungeon map-select screen. It forwards area-button clicks, keeps each dungeon's floor
 * list, and wires the floor and area list popups, the walk-mode toggle buttons and the defcon
 * popup, raising their input again as its own events for an outer controller. setDungeonInfo must
 * run before floor lists can be looked up, because setFloors builds the dungeon_id-to-floors
 * dictionary from that data. ListPopupSetUp, WalkModeButtonSetUp and DefconPopupSetUp each
 * subscribe only once, guarded by a flag, and most of the matching popup methods return early
 * until that setup has run. The walk mode is read from and saved back to UserSettingsService
 * through the Container.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Or.Serialization;
using Or.DI;

using Brirezo;
using Brirezo.Services;
using Brirezo.AS;
using Brirezo.Commands;

using DG.Tweening;

using UnityEngine.UI;

namespace Brirezo.Components
{
	public class DungeonMapSelect : MonoBehaviour
	{
		/// <summary>
		/// Shown while a save is in progress and hidden again through UI_saving.
		/// </summary>
		[SerializeField] UnityEngine.GameObject UI_saver = null;
		[SerializeField] DungeonMapAreaButton[] AreaButtons = null;
		[SerializeField] DungeonAreaStatus area_status_top = null;

		/// <summary>
		/// Raised by OnClickAreaButton with the clicked dungeon ID, and always with false as the
		/// second argument.
		/// </summary>
		public event Action<int, bool> AreaButtonClickEvent = null;

		private int m_selected_dungeonID = 0;
		private int m_selected_floorIndex = 0;
		JsonCollection m_DungeonsInfo = null;
		Dictionary<string, JsonCollection> m_DungeonsInfoFloors = null;

		[SerializeField] DungeonAreaStatus area_status = null;
		[SerializeField] DungeonWanted wanted = null;
		[SerializeField] DungeonReport report = null;
		[SerializeField] DungeonFloorListItem currentFloor = null;
		[SerializeField] DungeonAreaListItem currentArea = null;

		[SerializeField] DungeonFloorListPopup floorlistPopup = null;
		[SerializeField] DungeonAreaListPopup arealistPopup = null;
		private bool isListPopupSetUp = false;
		public Button FloorSelectButton = null;
		public Button AreaSelectButton = null;
		public event Action ListPopupCloseEvent = null;
		public event Action FloorSelectButtonClickEvent = null;
		public event Action AreaSelectButtonClickEvent = null;
		public event Action<int> FloorSelectEvent = null;
		public event Action<int> AreaSelectEvent = null;

		[SerializeField] Button WalkModeNotWonderButton = null;
		[SerializeField] Button WalkModeWonderButton = null;
		[SerializeField] Image[] WalkModeNotWonderImages = null;
		[SerializeField] Image[] WalkModeWonderImages = null;
		private bool isWalkModeButtonSetup = false;
		private WalkModes NowWalkMode;
		public event Action<WalkModes> WalkModeButtonClickEvent = null;

		[SerializeField] DungeonDefcon defcon = null;
		[SerializeField] DungeonDefconPopup DefconPopup = null;
		private bool isDefconPopupSetup = false;
		public event Action<bool> defconEnterEvent = null;

		public void UI_saving(bool _isSaving)
		{
			UI_saver.SetActive(_isSaving);
		}

		/// <summary>
		/// Sets up every button whose ID matches. Each call adds another OnClickAreaButton
		/// subscription, so a click raises AreaButtonClickEvent once for each call made with that
		/// ID. Use the refresh methods below to change the camp or weather later without
		/// subscribing again.
		/// </summary>
		public void setAreaButton(int _dungeonID, string _weather, int _camp_dungeonID = 0)
		{
			foreach(DungeonMapAreaButton button in AreaButtons) {
				if(button.getDungeonID() == _dungeonID)
				{
					button.setActive();
					button.ClickEvent += OnClickAreaButton;
					button.setWeatherIcon(_weather);
					button.setCamp(_camp_dungeonID);
				}
            }
        }

		public void refreshAreaButtonCamp(int _dungeonID, int _camp_dungeonID = 0)
        {
			foreach (DungeonMapAreaButton button in AreaButtons)
			{
				if (button.getDungeonID() == _dungeonID)
				{					
					button.setCamp(_camp_dungeonID);
				}
			}
		}

		public void refreshAreaButtonWeather(int _dungeonID, string _weather)
		{
			foreach (DungeonMapAreaButton button in AreaButtons)
			{
				if (button.getDungeonID() == _dungeonID)
				{					
					button.setWeatherIcon(_weather);
				}
			}
		}

		public void OnClickAreaButton(int _Dungeonid)
        {
			if (AreaButtonClickEvent != null)
			{
				AreaButtonClickEvent(_Dungeonid, false);
            }
        }

		public void setAreaStatusTop(string _timezone_type)
		{
			area_status_top.SetIcon(_timezone_type, string.Empty);
		}

		public void setSelectedDungeon(int _dID, int _floor)
        {
			m_selected_dungeonID = _dID;
			m_selected_floorIndex = _floor;
        }

		public void setDungeonInfo(JsonCollection _c)
        {
			m_DungeonsInfo = _c;
			setFloors();
		}

		/// <summary>
		/// Returns null until setDungeonInfo has built the dictionary. After that, an ID with no
		/// entry throws KeyNotFoundException from the indexer.
		/// </summary>
		public JsonCollection getFloors_for_DungeonID(string _dungeon_id)
        {
			if (m_DungeonsInfoFloors == null)
            {
				return null;
            }

			return m_DungeonsInfoFloors[_dungeon_id];
        }

		/// <summary>
		/// Rebuilds the dictionary from scratch on each call. Dungeons without both "dungeon_id"
		/// and "floors" are skipped, and a repeated dungeon_id makes Add throw. Keys are the
		/// ToString of the ID, so callers pass for example 1101 as "1101".
		/// </summary>
		private void setFloors()
        {
			if (m_DungeonsInfo != null)
            {
				m_DungeonsInfoFloors = new Dictionary<string, JsonCollection>();
				foreach (JsonDictionary dungeon in m_DungeonsInfo)
				{
					if (dungeon.ContainsKey("dungeon_id") && dungeon.ContainsKey("floors"))
					{
						m_DungeonsInfoFloors.Add(dungeon["dungeon_id"].ToString(), (JsonCollection)dungeon["floors"]);
					}
				}
			}
		}

		public void setAreaStatus(string _timezone_type, string _weather_type)
		{
			area_status.SetIcon(_timezone_type, _weather_type);
		}

		public void DungeonWantedSetUp()
		{
			wanted.Initialize(DungeonWanted.LayoutTypes.GRID);
		}

		public void setDungeonWanted(JsonCollection _RareMonsterInfo, bool _isAnimation = false)
		{
			wanted.setIcons(_RareMonsterInfo, _isAnimation);
		}

		public void setDungeonReportInfo(JsonCollection _ReportInfo)
		{
			report.setDungeonReportInfo(_ReportInfo);
		}

		public void ChangeText(bool _isNext)
		{
			report.NextTextInit(_isNext);
		}

		public void StopRefresh()
		{
			report.StopRefresh();
		}

		/// <summary>
		/// Must run before the popup-related methods below, since they all return early while
		/// isListPopupSetUp is false.
		/// </summary>
		public void ListPopupSetUp()
		{
			if (!isListPopupSetUp)
			{
				AreaSelectButton.onClick.AddListener(this.OnClickAreaSelectButton);
				FloorSelectButton.onClick.AddListener(this.OnClickFloorSelectButton);
				
				floorlistPopup.setUP();
				floorlistPopup.PopupCloseEvent += OnFloorListPopupClose;
				floorlistPopup.EnterEvent += OnFloorListPopup_FloorSelected;
				
				arealistPopup.setUP();
				arealistPopup.PopupCloseEvent += OnAreaListPopupClose;
				arealistPopup.EnterEvent += OnAreaListPopup_AreaSelected;
				isListPopupSetUp = true;
			}			
		}
		
		public void OnClickFloorSelectButton()
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			if (FloorSelectButtonClickEvent != null)
            {
				FloorSelectButtonClickEvent();
            }
        }

		public void OnClickAreaSelectButton()
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			if (AreaSelectButtonClickEvent != null)
            {
				AreaSelectButtonClickEvent();
            }

        }

		/// <summary>
		/// Mission results are packed into three slots in order, skipping missions without
		/// "attained". For example, [{attained:true}, {}, {attained:false}] gives [true, false,
		/// false]. Without "missions" all three stay false, and more than three attained entries
		/// would overflow the array.
		/// </summary>
		public void setCurrentFloorStatus(JsonDictionary _floor, int _floor_Index)
		{
			if (!isListPopupSetUp)
			{
				return;
			}

			bool[] MissionStatus = new bool[3];

			if (_floor.ContainsKey("missions"))
			{
				JsonCollection missions = (JsonCollection)_floor["missions"];

				int i = 0;
				foreach (JsonDictionary mission in missions)
				{
					if (mission.ContainsKey("attained"))
					{						
						MissionStatus[i] = (bool)mission["attained"];
						i++;
					}
				}
			}

			currentFloor.Init(_floor_Index, MissionStatus);
		}

		public void setCurrentAreaStatus(int _dungeon_id)
		{
			if (!isListPopupSetUp)
			{
				return;
			}

			currentArea.Init(_dungeon_id);
		}

		/// <summary>
		/// The floor list comes from getFloors_for_DungeonID, so the popup gets null if
		/// setDungeonInfo has not run yet.
		/// </summary>
		public void FloorListPopupOpen(int _dungeon_id = 1101, int _floor_Index = 1, JsonDictionary _camp = null)
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			floorlistPopup.setFloorItems(getFloors_for_DungeonID(_dungeon_id.ToString()), false, _dungeon_id, _camp);
			floorlistPopup.setCurrentMissionStatus(_floor_Index);
			floorlistPopup.PopupActiveSelf(true);
		}


		public void AreaListPopupOpen(int _dungeon_id = 1101, int _floor_Index = 1, JsonDictionary _camp = null)
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			arealistPopup.setAreaItems(m_DungeonsInfo, _dungeon_id, false, _camp);
			arealistPopup.PopupActiveSelf(true);
		}

		public void OnFloorListPopup_FloorSelected(int _floor_Index)
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			if (FloorSelectEvent != null)
			{
				FloorSelectEvent(_floor_Index);
			}

		}

		/// <summary>
		/// The current area image is cleared only when someone listens to AreaSelectEvent.
		/// </summary>
		public void OnAreaListPopup_AreaSelected(int _dungeon_id)
        {
			if (!isListPopupSetUp)
			{
				return;
			}

			if (AreaSelectEvent != null)
			{
				currentArea.ImageClear();				
				AreaSelectEvent(_dungeon_id);
			}
		}

		/// <summary>
		/// Both list popups raise the same ListPopupCloseEvent, so listeners cannot tell which
		/// popup closed.
		/// </summary>
		public void OnFloorListPopupClose()
		{
			if (!isListPopupSetUp)
			{
				return;
			}

			if (ListPopupCloseEvent != null)
            {
				ListPopupCloseEvent();
            }
		}

		public void OnAreaListPopupClose()
		{
			if (!isListPopupSetUp)
			{
				return;
			}

			if (ListPopupCloseEvent != null)
			{
				ListPopupCloseEvent();
			}
		}

		/// <summary>
		/// Hides both popups, whichever one is open.
		/// </summary>
		public void ListPopupClose()
		{
			if (!isListPopupSetUp)
			{
				return;
			}

			floorlistPopup.PopupActiveSelf(false);
			arealistPopup.PopupActiveSelf(false);
		}

		public void MissionFallingStar(Action<string> _event)
		{
			currentFloor.FallingStarInit(_event);
		}

		public void MissionStarInit(Action<string> _event, bool[] _missions)
        {
			currentFloor.MissionStarInit(_event, _missions);
        }




		/// <summary>
		/// Stored as an int in UserSettingsService.DungeonWalkMode, where 0 is NOT_WONDER and 1 is
		/// WONDER.
		/// </summary>
		public enum WalkModes
		{
			NOT_WONDER = 0,
			WONDER
		}

		/// <summary>
		/// Index into a walk-mode button's images: the plain image and the selected (THRUE) one.
		/// </summary>
		public enum NORMAL_THRUE
		{
			NORMAL = 0,
			THRUE
		}

		/// <summary>
		/// Reads the saved mode before drawing the button images, so the toggle opens showing the
		/// persisted choice.
		/// </summary>
		public void WalkModeButtonSetUp()
		{
			if (!isWalkModeButtonSetup)
			{
				WalkModeWonderButton.onClick.AddListener(this.OnClickWonderButton);
				WalkModeNotWonderButton.onClick.AddListener(this.OnClickNotWonderButton);

				UserSettingsService us = Container.Get<UserSettingsService>();
				NowWalkMode = (WalkModes)us.DungeonWalkMode;
				setWalkModeButtonImage();
				isWalkModeButtonSetup = true;

			}
		}

		/// <summary>
		/// Clicking the mode that is already selected still saves the setting and redraws the
		/// images.
		/// </summary>
		public void OnClickNotWonderButton()
        {
			switch (NowWalkMode)
			{
				case (WalkModes.NOT_WONDER):				

					break;
				case (WalkModes.WONDER):					
					NowWalkMode = WalkModes.NOT_WONDER;
					break;
			}

			DungeonWalkModeSet(NowWalkMode);
			setWalkModeButtonImage();
		}

		public void OnClickWonderButton()
        {
			switch (NowWalkMode)
			{				
				case (WalkModes.WONDER):					

					break;
				case (WalkModes.NOT_WONDER):					
					NowWalkMode = WalkModes.WONDER;
					break;
			}

			DungeonWalkModeSet(NowWalkMode);
			setWalkModeButtonImage();
		}

		/// <summary>
		/// Saves the setting at once, so each click writes it to storage.
		/// </summary>
		private void DungeonWalkModeSet(WalkModes _type)
		{
			UserSettingsService us = Container.Get<UserSettingsService>();
			us.DungeonWalkMode = (int)_type;
			us.Save();

		}

		/// <summary>
		/// In each button's image array, index 0 is the plain image and index 1 the selected one.
		/// The selected mode's button shows its selected image and the other button shows its plain
		/// one, so both arrays need at least two elements.
		/// </summary>
		public  void setWalkModeButtonImage()
		{					

			switch (NowWalkMode)
			{				
				case (WalkModes.WONDER):
					WalkModeWonderImages[(int)NORMAL_THRUE.NORMAL].gameObject.SetActive(false);
					WalkModeWonderImages[(int)NORMAL_THRUE.THRUE].gameObject.SetActive(true);
					WalkModeNotWonderImages[(int)NORMAL_THRUE.NORMAL].gameObject.SetActive(true);
					WalkModeNotWonderImages[(int)NORMAL_THRUE.THRUE].gameObject.SetActive(false);
					break;
				case (WalkModes.NOT_WONDER):
					WalkModeNotWonderImages[(int)NORMAL_THRUE.NORMAL].gameObject.SetActive(false);
					WalkModeNotWonderImages[(int)NORMAL_THRUE.THRUE].gameObject.SetActive(true);
					WalkModeWonderImages[(int)NORMAL_THRUE.NORMAL].gameObject.SetActive(true);
					WalkModeWonderImages[(int)NORMAL_THRUE.THRUE].gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// Does nothing while the defcon object is inactive.
		/// </summary>
		public void setDungeonDefcon(bool _isEnable)
		{
			if (defcon.gameObject.activeSelf)
			{
				defcon.setDefcon(_isEnable);
			}
		}

		/// <summary>
		/// The flag is set even when DefconPopup is unassigned, so the guards in OpenDefconPopup
		/// and OnConfirmDefconPopup pass in that case too.
		/// </summary>
		public void DefconPopupSetUp()
		{
			if (!isDefconPopupSetup)
			{
				if (DefconPopup != null)
				{
					DefconPopup.setUP();
					DefconPopup.EnterEvent += OnConfirmDefconPopup;
				}

				isDefconPopupSetup = true;
			}
		}

		/// <summary>
		/// Shows exactly one of the two panels: the alert panel when _isAlert is true, otherwise
		/// the safety panel. The other panel is hidden first.
		/// </summary>
		public void OpenDefconPopup(bool _isAlert)
        {
			if (!isDefconPopupSetup)
			{
				return;
			}

			if (_isAlert)
            {
				DefconPopup.SafetyPopupActive(false);
				DefconPopup.AlertPopupActive(true);
			}
			else
            {
				DefconPopup.AlertPopupActive(false);
				DefconPopup.SafetyPopupActive(true);
			}			
        }

		/// <summary>
		/// Unlike the other defcon methods, this one has no setup guard.
		/// </summary>
		public void CloseDefconPopup()
		{
			DefconPopup.AlertPopupActive(false);
			DefconPopup.SafetyPopupActive(false);
		}

		public void OnConfirmDefconPopup(bool _isDefcon)
        {
			if (!isDefconPopupSetup)
			{
				return;
			}

			if (defconEnterEvent != null)
			{
				defconEnterEvent(_isDefcon);
			}
		}
	}
}
