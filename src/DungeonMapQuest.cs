/*
 * Drives the dungeon map's in-quest status panels: area status, rare-monster wanted icons, defcon
 * state, and the current floor and area. It also wires a give-up popup. Most setters skip their
 * update while the target object is inactive. GiveUpPopupSetUp must run once before
 * OpenGiveupPopup and OnGiveupPopup do anything, and the popup's answer is passed on through
 * GiveupEnterEvent.
 */
using UnityEngine;
using System;

using Or.Serialization;

using Brirezo;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.AS;
using Brirezo.Components;
using Brirezo.Commands;

using DG.Tweening;

public class DungeonMapQuest : MonoBehaviour
{
	public Transform OnQuestUI;	
	public Transform OutQuestUI;

	[SerializeField] DungeonAreaStatus area_status = null;
	[SerializeField] DungeonWanted wanted = null;
	[SerializeField] DungeonDefcon defcon = null;
	[SerializeField] DungeonFloorListItem currentFloor = null;
	[SerializeField] DungeonAreaListItem currentArea = null;

	public event Action<bool> GiveupEnterEvent = null;
	public event Func<System.Collections.IEnumerator> SetDeconActiveEvent = null;
	[SerializeField] DungeonGiveUpPopup GiveupPopup = null;
	private bool isGiveUpPopupSetup = false;

	public void setAreaStatus(string _timezone_type, string _weather_type)
	{
		if (area_status.gameObject.activeSelf)
		{
			area_status.SetIcon(_timezone_type, _weather_type);
		}
	}

	public void DungeonWantedSetUp()
	{
		wanted.Initialize(DungeonWanted.LayoutTypes.VERTICAL);
	}

	public void setDungeonWanted(JsonCollection _RareMonsterInfo, bool _isAnimation = false)
	{
		if (wanted.gameObject.activeSelf)
		{
			wanted.setIcons(_RareMonsterInfo, _isAnimation);
		}
	}

	public void setDungeonDefcon(bool _isEnable)
	{
		if (defcon.gameObject.activeSelf)
		{
			defcon.setDefcon(_isEnable);
		}
	}

	/// <summary>
	/// Packs "attained" flags into three slots in order, skipping missions without that key, the
	/// same way as the map-select screen. It then updates the floor and area items together.
	/// </summary>
	public void setCurrentMapStatus(JsonDictionary _floor, int _floor_Index, int _dungeon_id)
	{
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
		currentArea.Init(_dungeon_id);
	}

	/// <summary>
	/// The flag is set even when GiveupPopup is unassigned, so the later guards pass in that case
	/// too.
	/// </summary>
	public void GiveUpPopupSetUp()
	{
		if (!isGiveUpPopupSetup)
		{
			if (GiveupPopup != null)
			{
				GiveupPopup.setUp();
				GiveupPopup.EnterEvent += OnGiveupPopup;
			}

			isGiveUpPopupSetup = true;
		}
	}

	public void OpenGiveupPopup(PrizeBoxes _model, int[] _keepboxes)
	{
		if (!isGiveUpPopupSetup)
		{
			return;
		}

		GiveupPopup.OpenPopup(_model, _keepboxes);
	}

	public void OnGiveupPopup(bool _isGiveup)
	{
		if (!isGiveUpPopupSetup)
		{
			return;
		}

		if (GiveupEnterEvent != null)
		{
			GiveupEnterEvent(_isGiveup);
		}

	}

}
