/*
 * Drives the dungeon screen: it loads bundles, deck and sound, asks the server for dungeon state,
 * and switches the view between area select, floor (map) select, quest and in-dungeon modes.
 * Server data arrives through coroutine RPC calls in Top, GetFloor and their helpers, is cached in
 * the fields, and is pushed into the view's sub-controllers. The view's controllers raise events,
 * wired once in SetListener, and those events drive the flows for battle, give-up, finish, mission
 * stars, door warp and restore. Many flows end by calling GetFloorInit again to rebuild the map.
 * The isGetFloorLoading, m_Restore, m_FinishResult and m_doorMove flags decide what that rebuild
 * does on its way out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Brirezo.AS;
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Dungeon;
using Brirezo.Types;
using Brirezo.Models;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Views
{
	/// <summary>
	/// Action bound to DungeonView; `view`, `engine` and `dispatcher` come from the base class. All
	/// server traffic goes through engine.rpc, and every popup or scene change goes through the
	/// dispatcher.
	/// </summary>
	public class DungeonAction : Brirezo.Core.Action<DungeonView>
	{
		/// <summary>
		/// Map sheet name read from the floor response; it is kept across refreshes, because a
		/// refresh GetFloor neither reloads nor changes it.
		/// </summary>
		private string m_texture_name = string.Empty;
		/// <summary>
		/// Set from the Dungeon.Exists RPC at load. While true, a dungeon run is pending restore:
		/// fades are skipped, BattleStart sends the full restore payload, and the mode switches
		/// leave the fader opaque. It is cleared once the restore is consumed.
		/// </summary>
		private bool m_Exists = false;
		/// <summary>
		/// Restore payload from Dungeon.Restore. While it is non-null, GetFloor keeps the saving UI
		/// up and ends in RestoreEnter, which nulls it so the restore runs once.
		/// </summary>
		private JsonDictionary m_Restore;
		/// <summary>
		/// Default selection until Top, a restore, an area click or a door replaces it; the ID and
		/// floor index are always sent together to the floor RPCs.
		/// </summary>
		private int m_selected_dungeonID = 1101;
		private int m_selected_floorIndex = 1;
		private JsonCollection Dungeon_get_dungeons;
		private JsonCollection m_DungeonsInfo;
		private JsonCollection m_RareMonsterInfo;
		/// <summary>
		/// Latest Dungeon.GetFloor result. It is null until the first GetFloor completes, and the
		/// mode switches check for that before reading weather and timezone from it.
		/// </summary>
		private JsonDictionary dungeonGetFloorInfo;
		/// <summary>
		/// Camp position (dungeon_id, floor_index) from Top or Floor. OnClickAreaButton uses it to
		/// jump straight to the camped floor.
		/// </summary>
		private JsonDictionary m_camp_info;
		private JsonCollection m_report_info;
		/// <summary>
		/// Re-entry guard: a GetFloor already in flight makes later GetFloor and GetFloorInit calls
		/// return at once, without queuing.
		/// </summary>
		private bool isGetFloorLoading = false;
		private bool m_restore_battle_is_battle;
		private global::Brirezo.Models.Dungeon m_dungeon;
		private global::Brirezo.Dungeon.SharedData m_sharedData;
		/// <summary>
		/// Result of a finished dungeon run. Its "missions" and "door" entries drive the result
		/// chain, and GetFloor clears it only after it has used it to pick Top(true) over
		/// GetDungeonInit.
		/// </summary>
		private JsonDictionary m_FinishResult;
		/// <summary>
		/// Set by OnWarpStart so the next GetFloor ends by playing the warp_end effect, which shows
		/// the player unit again.
		/// </summary>
		private bool m_doorMove = false;

		private JsonCollection m_treasure;
		private JsonCollection m_decks;
		/// <summary>
		/// Keeps the deck popup from opening twice; the popup's close callback clears it.
		/// </summary>
		private bool m_isDeckChange = false;
		private enum UImodeChangeState{ forAreaSelect, forMapSelect, forQuest, forEnter};
		private bool isDefconTimeOut = false;
		/// <summary>
		/// Mode the screen was last switched to. OnItemOver reads it to decide whether closing the
		/// error popup returns to map select.
		/// </summary>
		private UImodeChangeState m_UImodeChangeState = UImodeChangeState.forAreaSelect;

		private string FIELD_BGM_NAME = "dungeon_top";
		/// <summary>
		/// Set from Top's Dungeon.is_read_scenario. While false, OnUImodeChange_forAreaSelect
		/// leaves the fader opaque so the prologue can open over a covered map.
		/// </summary>
		private bool m_is_read_scenario = true;

		private string m_SelectedStageName = string.Empty;

		public DungeonAction() : base()
		{
		}

		private void PlayFieldBGM()
		{
			Brirezo.Services.SoundService sound = Or.DI.Container.Get<Brirezo.Services.SoundService>();
			sound.Bgm.Play(FIELD_BGM_NAME);
		}

		/// <summary>
		/// Updates the selection fields and mirrors them into the map-select UI. Callers still have
		/// to start GetFloorInit themselves to fetch the new floor.
		/// </summary>
		public void setSelectedDungeon(int _dID, int _floor)
		{
			m_selected_dungeonID = _dID;
			m_selected_floorIndex = _floor;
			view.Dungeon_MapSelect.setSelectedDungeon(m_selected_dungeonID, m_selected_floorIndex);
		}

		/// <summary>
		/// Load order matters. Bundles, the default deck and the sounds come first, SetListener
		/// runs before any RPC result can raise view events, and the popups are set up before Top,
		/// which may jump straight into a restore.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// Frees assets from the previous screen before the dungeon bundles are loaded.
			Resources.UnloadUnusedAssets();

			yield return StartCoroutine(loadAssetImages("Dungeon_Chara/player"));
			yield return StartCoroutine(loadAssetImages("Dungeon/Howto"));		
			yield return StartCoroutine(loadLWFAsset());

			yield return StartCoroutine(SetDefaultDeck());

			SoundService sound = Or.DI.Container.Get<SoundService>();
			yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.DUNGEON));
			yield return StartCoroutine(sound.InitializeDungeonSE());

			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);

			UserStatus user_status = engine.user.status;
			// The timeout flag is read once here. The first setDefcon call opens the timeout popup
			// and clears the flag.
			isDefconTimeOut = user_status.is_dungeon_defcon_timeout;

			SetListener();

			// The Exists answer has to be known before Top, which uses it to choose between
			// restoring a run and the normal or scenario start.
			var res_Exists = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.Exists(), res_Exists);
			m_Exists = (bool)res_Exists.result;
			view.Dungeon_Determine.setUP();
			view.Dungeon_MapSelect.DungeonWantedSetUp();
			view.Dungeon_MapSelect.WalkModeButtonSetUp();
			view.Dungeon_MapSelect.ListPopupSetUp();
			view.Dungeon_MapSelect.ListPopupClose();
			view.Dungeon_MapSelect.DefconPopupSetUp();
			view.Dungeon_MapQuest.DungeonWantedSetUp();
			view.Dungeon_MapQuest.GiveUpPopupSetUp();
			view.DungeonMap_Controller.EntenPopupSetUp();

			// Area select is shown first. Top may then move on to map select (restore) or open the
			// prologue over it.
			OnUImodeChange_forAreaSelect();
			yield return StartCoroutine(Top());
			Or.DI.Container.Get<UserSettingsService>().Save();
		}

		/// <summary>
		/// Fetches the combined top payload and fills area buttons, treasure, reports and timezone,
		/// all guarded by key checks. With _isRefresh true (after a finished run) it skips
		/// setDefcon and lets GetFloor run it. With a pending dungeon it starts the restore;
		/// otherwise it decides between the prologue and the field BGM.
		/// </summary>
		private IEnumerator Top(bool _isRefresh = false)
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.Top(), response);
			var dungeonTopInfo = (JsonDictionary)response.result;
			// Stays 0 when there is no camp, so setAreaButton gets no matching camp dungeon.
			int camp_dungeon_id = 0;
			if(dungeonTopInfo.ContainsKey("Dungeon.get_camp") && dungeonTopInfo["Dungeon.get_camp"].IsDictionary)
			{
				m_camp_info = (JsonDictionary)dungeonTopInfo["Dungeon.get_camp"];
				if(m_camp_info.ContainsKey("dungeon_id"))
				{
					camp_dungeon_id = (int)m_camp_info["dungeon_id"];
				}
			}

			if(dungeonTopInfo.ContainsKey("Dungeon.get_dungeons"))
			{
				m_DungeonsInfo = (JsonCollection)dungeonTopInfo["Dungeon.get_dungeons"];
				foreach(JsonObject DungeonList in m_DungeonsInfo)
				{
					JsonDictionary dungeonList = (JsonDictionary)DungeonList;
					if(dungeonList.ContainsKey("dungeon_id"))
					{
						// Every entry that has dungeon_id must also carry weather.weather_type,
						// because it is read without a check.
						view.Dungeon_MapSelect.setAreaButton((int)dungeonList["dungeon_id"], (string)dungeonList["weather"]["weather_type"], camp_dungeon_id);
					}
				}
				view.Dungeon_MapSelect.setDungeonInfo(m_DungeonsInfo);
			}

			if(dungeonTopInfo.ContainsKey("TreasureBox.get_all"))
			{
				m_treasure = (JsonCollection)dungeonTopInfo["TreasureBox.get_all"];
				RefreshTreasures();
			}

			if(dungeonTopInfo.ContainsKey("Dungeon.prompt_reports"))
			{
				m_report_info = (JsonCollection)dungeonTopInfo["Dungeon.prompt_reports"];
				// Reports go to the select UI only while both quest panels are hidden, so they
				// never overwrite a run in progress.
				if(!view.Dungeon_MapQuest.OnQuestUI.gameObject.activeSelf && !view.Dungeon_MapQuest.OutQuestUI.gameObject.activeSelf)
				{
					view.Dungeon_MapSelect.setDungeonReportInfo(m_report_info);
				}
			}

			if(dungeonTopInfo.ContainsKey("Dungeon.get_timezone"))
			{
				JsonDictionary timeZone = (JsonDictionary)dungeonTopInfo["Dungeon.get_timezone"];
				view.Dungeon_MapSelect.setAreaStatusTop((string)timeZone["timezone_type"]);
			}

			if(!_isRefresh)
			{
				yield return StartCoroutine(setDefcon());
			}

			// Restore path: the saved base position overrides the selection. OnClickAreaButton is
			// called with _isRestore true so the camp floor does not replace it, and the GetFloor
			// it starts ends in RestoreEnter.
			if(m_Exists)
			{
				var res_Restore = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.Restore(), res_Restore);
				m_Restore = (JsonDictionary)res_Restore.result;

				if(m_Restore.ContainsKey("restore"))
				{
					var restore = (JsonDictionary)m_Restore["restore"];
					m_selected_dungeonID = (int)m_Restore["restore"]["base"]["dungeon_id"];
					m_selected_floorIndex = (int)m_Restore["restore"]["base"]["floor_index"];
					OnClickAreaButton(m_selected_dungeonID, true);
				}
				else
				{
					// Without a "restore" entry the pending-restore state is dropped, so GetFloor
					// ends normally.
					m_Restore = null;
				}
			}
			else
			{
				// A missing key counts as "already read": the field BGM plays and no prologue
				// opens.
				if(dungeonTopInfo.ContainsKey("Dungeon.is_read_scenario"))
				{
					m_is_read_scenario = (bool)dungeonTopInfo["Dungeon.is_read_scenario"];
					if(!m_is_read_scenario)
					{
						GetScenarioInit();
					}
					else
					{
						PlayFieldBGM();
					}
				}
				else
				{
					PlayFieldBGM();
				}
			}
		}

		private void OnClickHowToButton()
		{
			dispatcher.AddPopupAction<DungeonHowToPopupAction>();
		}

		private void OnClickAtelirButton()
		{
			var param = new TerritoryAction.Args(true);
			dispatcher.MoveAction<TerritoryAction>(param);
		}

		/// <summary>
		/// Fetches both GetFloor and Floor for the current selection and pushes them into the
		/// views. A first load (not a refresh) loads the map texture bundle and builds the chip
		/// roots; a refresh reloads the decks instead. It then rebuilds the map field and rechecks
		/// defcon. It ends by entering a pending restore or closing the loading overlay, and plays
		/// the warp end effect after a door move.
		/// </summary>
		private IEnumerator GetFloor(bool _isRefresh = false)
		{
			if(isGetFloorLoading)
			{
				yield break;
			}
			Or.DI.Container.Get<Brirezo.Services.ModalService>().OpenLoading(null);
			isGetFloorLoading = true;
			// When a restore is pending, the saving UI stays as it is; RestoreEnter turns it off
			// when it finishes.
			if(m_Restore == null)
			{
				view.Dungeon_MapSelect.UI_saving(true);
			}
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.GetFloor(m_selected_dungeonID, m_selected_floorIndex), response);
			dungeonGetFloorInfo = (JsonDictionary)response.result;
			var floor_response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.Floor(m_selected_dungeonID, m_selected_floorIndex), floor_response);
			var floor_info = (JsonDictionary)floor_response.result;
			if(floor_info.ContainsKey("Dungeon.get_camp"))
			{
				var camp_info = floor_info["Dungeon.get_camp"];
				if(camp_info.IsDictionary)
				{
					m_camp_info = (JsonDictionary)camp_info;
				}
			}
			if(floor_info.ContainsKey("Dungeon.prompt_reports"))
			{
				m_report_info = (JsonCollection)floor_info["Dungeon.prompt_reports"];
				if(m_report_info != null && !view.Dungeon_MapQuest.OnQuestUI.gameObject.activeSelf && !view.Dungeon_MapQuest.OutQuestUI.gameObject.activeSelf)
				{
					view.Dungeon_MapSelect.setDungeonReportInfo(m_report_info);
				}
			}
			Or.DI.Container.Get<UserSettingsService>().Save();

			if(dungeonGetFloorInfo.ContainsKey("missions"))
			{
				view.Dungeon_MapSelect.setCurrentFloorStatus(dungeonGetFloorInfo, m_selected_floorIndex);
			}
			view.Dungeon_MapSelect.setCurrentAreaStatus(m_selected_dungeonID);

			if(!_isRefresh)
			{
				if(dungeonGetFloorInfo != null && dungeonGetFloorInfo.ContainsKey("texture_name"))
				{
					m_texture_name = (string)dungeonGetFloorInfo["texture_name"];
				}
				// When the floor has no texture_name, the previous m_texture_name is reused for
				// both the bundle path and the map sheet.
				yield return StartCoroutine(loadAssetImages("Dungeon_Map/" + m_texture_name));
				view.MapImage_Controller.setMapSheetTexture(m_texture_name);
				view.DungeonMap_Controller.makeChipRootObjs();
			}
			else
			{
				var Deckresponse = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(Brirezo.Commands.Deck.GetAll(), Deckresponse);
				m_decks = (JsonCollection)Deckresponse.result;
			}

			setSelectedStageName();

			// Treasure is refreshed even when Floor returns no list, which redraws the cached one.
			if(floor_info.ContainsKey("TreasureBox.get_all"))
			{
				var TreasureBoxGetAll = (JsonCollection)floor_info["TreasureBox.get_all"];
				m_treasure = TreasureBoxGetAll;
			}
			RefreshTreasures();

			if(dungeonGetFloorInfo != null)
			{
				if(dungeonGetFloorInfo.ContainsKey("weather") && dungeonGetFloorInfo.ContainsKey("timezone"))
				{
					var GetFloorWeather = (JsonDictionary)dungeonGetFloorInfo["weather"];
					var GetFloorTimeZone = (JsonDictionary)dungeonGetFloorInfo["timezone"];
					view.Dungeon_MapSelect.setAreaStatus((string)GetFloorTimeZone["timezone_type"], (string)GetFloorWeather["weather_type"]);
				}

				view.Dungeon_MapQuest.setCurrentMapStatus(dungeonGetFloorInfo, m_selected_floorIndex, m_selected_dungeonID);
			}

			// After a finished run the whole top payload is reloaded silently; otherwise only the
			// dungeon list is fetched again.
			if(m_FinishResult != null)
			{
				yield return StartCoroutine(Top(true));
			}
			else
			{
				yield return StartCoroutine(GetDungeonInit());
			}
			yield return StartCoroutine(GetRareMonsterInit());

			view.DungeonMap_Controller.setDungeonInfo(dungeonGetFloorInfo, m_selected_dungeonID, m_selected_floorIndex);
			view.DungeonMap_Controller.MakeMapField(_isRefresh);
			view.DungeonMap_Controller.CursorSetActive(false);
			yield return StartCoroutine(setDefcon());
			// Cleared only here, after Top(true) has been chosen and the result chain has read the
			// door and missions.
			m_FinishResult = null;

			// The guard drops before RestoreEnter, so a GetFloor started from the restore flow is
			// not swallowed.
			isGetFloorLoading = false;
			if(m_Restore != null)
			{
				RestoreEnter();
			}
			else
			{
				view.Dungeon_MapSelect.UI_saving(false);
				Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
			}
			if(m_doorMove)
			{
				m_doorMove = false;
				view.DungeonMap_Controller.EffectLwfInit("sp_dungeon", "warp_end", null, OnWarpEnd);
			}
		}

		private void OnWarpEnd()
		{
			view.DungeonMap_Controller.setMyUnitHide(false);
		}

		/// <summary>
		/// Consumes m_Restore exactly once, because it is nulled before anything else can re-enter.
		/// An "is_battle" restore copies whatever of lose, background, cells, units, boxes,
		/// dropped_boxes and event is present into a battle payload and goes straight to OnBattle.
		/// Otherwise it clears m_Exists and resumes walking on the map.
		/// </summary>
		private void RestoreEnter()
		{
			if(m_Restore != null)
			{
				OnUImodeChange_forQuest();
				JsonDictionary restore = (JsonDictionary)m_Restore["restore"];
				m_Restore = null;
				if(restore.ContainsKey("is_battle"))
				{
					m_restore_battle_is_battle = (bool)restore["is_battle"];
					JsonDictionary battle_Json = new JsonDictionary();
					JsonDictionary baseInfo = null;
					JsonDictionary eventInfo = null;
					if(restore.ContainsKey("lose"))
					{
						battle_Json.AddObject("lose", restore["lose"]);
					}
					if(restore.ContainsKey("background"))
					{
						battle_Json.AddObject("background", restore["background"]);
					}
					if(restore.ContainsKey("base"))
					{
						baseInfo = (JsonDictionary)restore["base"];
						battle_Json.AddObject("cells", baseInfo["cells"]);
						battle_Json.AddObject("units", baseInfo["units"]);
					}
					// Box counts by key "1" to "4" go into slots 0 to 3. For example, boxes
					// {"1":2,"3":1} gives [2,0,1,0]; missing keys stay 0.
					int[] bocksInit = new int[4]{0,0,0,0};
					if(restore.ContainsKey("boxes"))
					{
						battle_Json.AddObject("boxes", restore["boxes"]);
						JsonDictionary boxes_Json = (JsonDictionary)restore["boxes"];
						if(boxes_Json != null)
						{
							if(boxes_Json.ContainsKey("1"))
							{
								bocksInit[0] = (int)boxes_Json["1"];
							}
							if(boxes_Json.ContainsKey("2"))
							{
								bocksInit[1] = (int)boxes_Json["2"];
							}
							if(boxes_Json.ContainsKey("3"))
							{
								bocksInit[2] = (int)boxes_Json["3"];
							}
							if(boxes_Json.ContainsKey("4"))
							{
								bocksInit[3] = (int)boxes_Json["4"];
							}
						}
					}
					int[] keepTreasure = new int[4]{0,0,0,0};

					if(restore.ContainsKey("dropped_boxes"))
					{
						battle_Json.AddObject("dropped_boxes", restore["dropped_boxes"]);
					}
					if(restore.ContainsKey("event"))
					{
						eventInfo = (JsonDictionary)restore["event"];
						battle_Json.AddObject("event", restore["event"]);
					}

					// keepTreasure starts at zero, so these additions copy the restored counts
					// into the array passed on to BattleStart.
					keepTreasure[0] += bocksInit[0];
					keepTreasure[1] += bocksInit[1];
					keepTreasure[2] += bocksInit[2];
					keepTreasure[3] += bocksInit[3];

					// Called while m_Exists is still true, so the fader stays opaque through the
					// switch and BattleStart takes its restore branch.
					OnUImodeChange_forEnter((JsonDictionary)restore["base"]);
					view.DungeonMap_Controller.RestoreEnter(restore, true, eventInfo);

					OnBattle(battle_Json, keepTreasure);
				}
				else
				{
					m_Exists = false;

					// m_Exists is cleared before the mode switch, so OnUImodeChange_forEnter runs
					// as for a normal entry.
					OnUImodeChange_forEnter((JsonDictionary)restore["base"]);
					view.DungeonMap_Controller.RestoreEnter(restore, false);

					PlayFieldBGM();
				}
			}
			view.Dungeon_MapSelect.UI_saving(false);
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
		}

		private IEnumerator GetDungeonInit()
		{
			yield return StartCoroutine(GetDungeon());
		}

		private IEnumerator GetDungeon()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.GetDungeons(), response);
			m_DungeonsInfo = (JsonCollection)response.result;
			view.Dungeon_MapSelect.setDungeonInfo(m_DungeonsInfo);
		}

		private IEnumerator GetRareMonsterInit()
		{
			yield return StartCoroutine(GetRareMonster());
		}

		/// <summary>
		/// Fetches the wanted list for the selected dungeon only. A null result leaves the wanted
		/// panels as they were.
		/// </summary>
		private IEnumerator GetRareMonster()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.GetRareMonsters(m_selected_dungeonID), response);
			m_RareMonsterInfo = (JsonCollection)response.result;

			if(m_RareMonsterInfo != null)
			{
				setDungeonWanted(m_RareMonsterInfo);
			}
		}

		/// <summary>
		/// Feeds both panels from the same list. The select panel is never animated; only the quest
		/// panel gets _isAnimation.
		/// </summary>
		private void setDungeonWanted(JsonCollection _rare_monster_info, bool _isAnimation = false)
		{
			if(_rare_monster_info != null)
			{
				view.Dungeon_MapSelect.setDungeonWanted(_rare_monster_info, false);
				view.Dungeon_MapQuest.setDungeonWanted(_rare_monster_info, _isAnimation);
			}
		}

		private IEnumerator GetFloorInit(bool _isRefresh = false)
		{
			if(isGetFloorLoading)
			{
				yield break;
			}
			yield return StartCoroutine(GetFloor(_isRefresh));
		}

		/// <summary>
		/// Entry point for battles, from the map controller's BattleStartEvent and from a restored
		/// battle in RestoreEnter.
		/// </summary>
		public void OnBattle(JsonDictionary _DungeonMove, int[] _keepBoxes)
		{
			StopCoroutine("BattleStart");
			StartCoroutine(BattleStart(_DungeonMove, _keepBoxes));
		}

		/// <summary>
		/// Covers the map and opens the battle popup. A normal battle fades the fader up by 0.1 per
		/// frame, about ten frames to opaque; a restore sets it opaque at once. A normal battle
		/// sends event, cells, units and background; a restore also sends lose, boxes and
		/// dropped_boxes. isRestore captures m_Exists before it is cleared.
		/// </summary>
		private IEnumerator BattleStart(JsonDictionary _DungeonMove, int[] _keepBoxes)
		{
			if(!m_Exists)
			{
				float alpha = 0.0f;
				bool isFade = true;
				while(isFade)
				{
					alpha += 0.1f;
					if(alpha >= 1f)
					{
						isFade = false;
					}
					view.UI_MAP_FADER.alpha = alpha;
					view.ViewRoot.SetActive(false);
					yield return null;
				}
			}
			else
			{
				view.UI_MAP_FADER.alpha = 1f;
				view.ViewRoot.SetActive(false);
			}

			JsonDictionary battleJson = null;
			if(!m_Exists)
			{
				System.Collections.Hashtable BattleHash = new System.Collections.Hashtable();
				BattleHash.Add("event", _DungeonMove["event"]);
				BattleHash.Add("cells", _DungeonMove["cells"]);
				BattleHash.Add("units", _DungeonMove["units"]);
				BattleHash.Add("background", _DungeonMove["background"]);
				battleJson = BattleHash.ToJson();
			}
			else
			{
				System.Collections.Hashtable BattleHash = new System.Collections.Hashtable();
				BattleHash.Add("lose", _DungeonMove["lose"]);
				BattleHash.Add("boxes", _DungeonMove["boxes"]);
				BattleHash.Add("dropped_boxes", _DungeonMove["dropped_boxes"]);
				BattleHash.Add("event", _DungeonMove["event"]);
				BattleHash.Add("cells", _DungeonMove["cells"]);
				BattleHash.Add("units", _DungeonMove["units"]);
				BattleHash.Add("background", _DungeonMove["background"]);
				battleJson = BattleHash.ToJson();
			}

			var deck_index = view.DungeonMap_Controller.getDeckIndex();

			bool isRestore = m_Exists;
			m_Exists = false;
			view.Dungeon_MapSelect.UI_saving(false);
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();

			var args = new DungeonBattleAction.Args(battleJson, m_dungeon, m_sharedData, _keepBoxes, deck_index, isRestore);
			// The battle popup's result first updates the kept boxes on the map. "GiveUp" then
			// goes to the give-up flow with new_completed; any other result goes through the
			// rare-monster and battle-move handling.
			dispatcher.AddPopupAction<DungeonBattleAction>(args, null, (r) => {
				DungeonBattleAction.Result result = r as DungeonBattleAction.Result;
				if(result != null)
				{
					view.DungeonMap_Controller.OnBattleKeepBox(result.keepboxes);
					if(result.resultParam == "GiveUp")
					{
						OnBattlePopupFinish(null, result.resultParam, result.new_completed);
					}
					else
					{
						OnBattlePopupFinish(result.resultJson, result.resultParam);
					}
				}
			}, true, new Color(0f,0f,0f,0f));
			yield break;
		}

		public void OnBattlePopupInit()
		{
			StopCoroutine("OnBattlePopup");
			StartCoroutine("OnBattlePopup");
		}

		/// <summary>
		/// Fades the map fader from opaque back to clear by 0.1 per frame; the loop ends on the
		/// first frame where alpha reaches 0 or below.
		/// </summary>
		private IEnumerator OnBattlePopup()
		{
			float alpha = 1f;
			bool isFade = true;
			while(isFade)
			{
				alpha -= 0.1f;
				if(alpha <= 0f)
				{
					isFade = false;
				}
				view.UI_MAP_FADER.alpha = alpha;
				yield return null;
			}
		}

		/// <summary>
		/// Common return point after a battle or a give-up. It restores the BGM and the root view,
		/// resets pause state, then sends "GiveUp" to OnDungeonFinish and any other result to the
		/// rare-monster and battle-move handling.
		/// </summary>
		private void OnBattlePopupFinish(JsonDictionary _EndRoundResult, string _resultParam, bool _new_completed = false)
		{
			PlayFieldBGM();
			m_FinishResult = null;

			view.ViewRoot.SetActive(true);
			view.DungeonMap_Controller.PauseParamReset();
			if(_resultParam == "GiveUp")
			{
				OnDungeonFinish(null, _resultParam, _new_completed);
			}
			else
			{
				OnBattleRareMonster(_EndRoundResult);
			}
		}

		/// <summary>
		/// Updates the wanted list, with animation, only when the round result carries
		/// rare_monsters. The map controller always gets the round result to continue the move.
		/// </summary>
		private void OnBattleRareMonster(JsonDictionary _EndRoundResult)
		{
			if(_EndRoundResult.ContainsKey("rare_monsters"))
			{
				m_RareMonsterInfo = (JsonCollection)_EndRoundResult["rare_monsters"];
				setDungeonWanted(m_RareMonsterInfo, true);
			}
			view.DungeonMap_Controller.OnBattleMove(_EndRoundResult);
		}

		/// <summary>
		/// "GiveUp" goes to GiveUpInit, which clears the run and refreshes the floor. Any other
		/// finish stores the result and enters the result chain with _isResult false, so the
		/// BattleResultAction popup is skipped and OnResultView runs directly.
		/// </summary>
		public void OnDungeonFinish(JsonDictionary _FinishResult, string _resultParam, bool _new_completed = false)
		{
			if(_resultParam == "GiveUp")
			{
				GiveUpInit(_new_completed);
			}
			else
			{
				m_FinishResult = _FinishResult;
				ResultInit(false);
			}
		}

		/// <summary>
		/// After a give-up the map is refreshed with _isRefresh true. m_FinishResult was nulled by
		/// OnBattlePopupFinish, so GetFloor takes its GetDungeonInit branch rather than Top(true).
		/// </summary>
		private void GiveUpInit(bool _new_completed)
		{
			if(_new_completed)
			{
				view.MapImage_Controller.RedrawMaskCompletedInit();
			}
			view.DungeonMap_Controller.IsDungeonEnterMovingCancel();
			bool forClear = true;
			OnUImodeChange_forQuest();
			StartCoroutine(GetFloorInit(forClear));
		}

		private void ResultInit(bool _isResult = true)
		{
			if(_isResult)
			{
				var deck_index = view.DungeonMap_Controller.getDeckIndex();
				var args = new BattleResultAction.Args(null, m_FinishResult, m_SelectedStageName, deck_index);
				dispatcher.AddPopupAction<BattleResultAction>(args, null, r => 
					{
						OnResultView();
					}
				);
			}
			else
			{
				OnResultView();
			}
		}

		/// <summary>
		/// Starts the post-run chain. Newly attained missions play a star effect that leads through
		/// MissionStarFaling, MissionStarActivate, MissionConfirm and OnMissionConfirm, and then
		/// into GoResultDoor(true). With none it goes straight to GoResultDoor.
		/// </summary>
		private void OnResultView()
		{
			view.UI_FAIRY_BUTTON.gameObject.SetActive(false);

			view.DungeonMap_Controller.CursorSetActive(false);

			view.Dungeon_MapSelect.UI_saving(true);

			int missionComplete = CheckMissionComplete();
			if(missionComplete > 0)
			{
				OnUImodeChange_forMapSelect();
				// The effect name embeds the count. For example, two newly attained missions play
				// mission_star2_normal plus mission_star2_add.
				view.DungeonMap_Controller.EffectLwfInit("sp_dungeon", "mission_star" + missionComplete.ToString() + "_normal", null, MissionStarFaling);
				view.DungeonMap_Controller.EffectLwfInit("sp_dungeon_add", "mission_star" + missionComplete.ToString() + "_add");
			}
			else
			{
				GoResultDoor();
			}
		}

		private void MissionStarFaling()
		{
			view.Dungeon_MapSelect.MissionFallingStar(OnMissionFallingStar);
		}

		public void OnMissionFallingStar(string _name)
		{
			MissionStarActivate();
		}

		/// <summary>
		/// Reads "attained" into three flags, in the response's mission order, for the star
		/// animation. The array size means the response is expected to list at most three missions.
		/// </summary>
		private void MissionStarActivate()
		{
			bool[] missionInfo = new bool[3];
			if(m_FinishResult.ContainsKey("missions"))
			{
				var missions = (JsonCollection)m_FinishResult["missions"];
				int i = 0;
				foreach(JsonDictionary mission in missions)
				{
					if(mission.ContainsKey("attained"))
					{
						missionInfo[i] = (bool)mission["attained"];
					}
					i++;
				}
			}
			view.Dungeon_MapSelect.MissionStarInit(OnMissionStarActivate, missionInfo);
		}

		public void OnMissionStarActivate(string _name)
		{
			GoResultMission();
		}

		private void GoResultMission()
		{
			StopCoroutine("MissionConfirm");
			StartCoroutine(MissionConfirm());
		}

		/// <summary>
		/// Confirms the floor's missions with the server. A non-dictionary response is passed on as
		/// a null prize, so the completion popup still opens.
		/// </summary>
		private IEnumerator MissionConfirm()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.ConfirmMission(m_selected_dungeonID, m_selected_floorIndex), response);
			var resJson = response.result;
			JsonDictionary prizeJson = null;
			if(resJson.IsDictionary)
			{
				prizeJson = (JsonDictionary)response.result;
			}
			OnMissionConfirm(prizeJson);
		}

		private void OnMissionConfirm(JsonDictionary _prizeJson = null)
		{
			bool[] missionInfo = new bool[3];
			if(m_FinishResult.ContainsKey("missions"))
			{
				var missions = (JsonCollection)m_FinishResult["missions"];
				int i = 0;
				foreach(JsonDictionary mission in missions)
				{
					if(mission.ContainsKey("attained"))
					{
						missionInfo[i] = (bool)mission["attained"];
					}
					i++;
				}
			}
			var args = new DungeonMissionCompleteAction.Args(missionInfo, _prizeJson);
			dispatcher.AddPopupAction<DungeonMissionCompleteAction>(args, null, r => 
				{
					GoResultDoor(true);
				}
			);
		}

		/// <summary>
		/// Counts missions whose "confirmed" and "attained" flags differ, treating missing keys as
		/// false. For example, [{confirmed:true, attained:true}, {confirmed:false, attained:true},
		/// {attained:false}] counts 1. The three-slot arrays expect at most three missions.
		/// </summary>
		private int CheckMissionComplete()
		{
			bool[] confirmedUpdate = new bool[3];
			bool[] missionInfoUpdate = new bool[3];
			int confcount = 0;
			if(m_FinishResult.ContainsKey("missions"))
			{
				var missions = (JsonCollection)m_FinishResult["missions"];
				int i = 0;
				foreach(JsonDictionary mission in missions)
				{
					if(mission.ContainsKey("confirmed"))
					{
						confirmedUpdate[i] = (bool)mission["confirmed"];
					}
					if(mission.ContainsKey("attained"))
					{
						missionInfoUpdate[i] = (bool)mission["attained"];
					}
					if(confirmedUpdate[i] != missionInfoUpdate[i])
					{
						confcount++;
					}
					i++;
				}
			}
			return confcount;
		}

		/// <summary>
		/// A "door" in the finish result switches to map select and plays the door effect, which
		/// ends in ResultFinish. Without one, ResultFinish runs at once, switching to quest mode
		/// first unless the mission popup chain led here.
		/// </summary>
		private void GoResultDoor(bool isMission = false)
		{
			JsonDictionary doorJson = null;
			if(m_FinishResult != null && m_FinishResult.ContainsKey("door"))
			{
				doorJson = (JsonDictionary)m_FinishResult["door"];
			}
			if(doorJson != null)
			{
				OnUImodeChange_forMapSelect();
				ResultOpenDoor(doorJson);
			}
			else
			{
				if(!isMission)
				{
					OnUImodeChange_forQuest();
				}
				ResultFinish();
			}
		}

		/// <summary>
		/// Picks the door animation. isSameDungeon stays true only when m_DungeonsInfo is null, or
		/// when every entry has a dungeon_id and none matches the door's dungeon_id. Example: the
		/// list holds 1101 and 1201 and the door is 1301, so the flag stays true and
		/// "dungeon_nextarea2" plays. Had the door been 1201, "sp_dungeon_nextfloor" would play.
		/// </summary>
		private void ResultOpenDoor(JsonDictionary _door)
		{
			bool isSameDungeon = true;
			if(m_DungeonsInfo != null)
			{
				foreach(JsonDictionary info in m_DungeonsInfo)
				{
					if(info.ContainsKey("dungeon_id"))
					{
						int doorID = (int)_door["dungeon_id"];
						int infoID = (int)info["dungeon_id"];
						if(doorID == infoID)
						{
							isSameDungeon = false;
						}
					}
					else
					{
						isSameDungeon = false;
					}
				}
			}

			string a_name = "sp_dungeon_nextfloor";
			if(isSameDungeon)
			{
				if((int)_door["dungeon_id"] == 1201)
				{
					a_name = "dungeon_nextarea1";
				}
				if((int)_door["dungeon_id"] == 1301)
				{
					a_name = "dungeon_nextarea2";
				}
			}

			view.DungeonMap_Controller.EffectLwfInit("sp_dungeon", a_name, null, ResultFinish);
		}

		/// <summary>
		/// Door present: it plays warp_start, hides the player unit, and defers to OnWarpStart,
		/// which still needs m_FinishResult. No door: the current floor is refreshed;
		/// m_FinishResult is still set, so GetFloor reloads Top(true).
		/// </summary>
		private void ResultFinish()
		{
			view.DungeonMap_Controller.PauseParamReset();
			if(m_FinishResult != null && m_FinishResult.ContainsKey("door"))
			{
				JsonDictionary doorJson = null;
				doorJson = (JsonDictionary)m_FinishResult["door"];
				if(doorJson != null)
				{
					view.DungeonMap_Controller.EffectLwfInit("sp_dungeon", "warp_start", null, OnWarpStart);
					view.DungeonMap_Controller.setMyUnitHide(true);
					return;
				}
			}
			StartCoroutine(GetFloorInit(true));
		}

		/// <summary>
		/// Moves the selection to the door's target and runs a full, non-refresh GetFloor.
		/// m_doorMove makes that GetFloor end with warp_end, which shows the unit again.
		/// </summary>
		private void OnWarpStart()
		{
			m_doorMove = true;
			JsonDictionary doorJson = null;
			doorJson = (JsonDictionary)m_FinishResult["door"];
			m_selected_dungeonID = (int)doorJson["dungeon_id"];
			m_selected_floorIndex = (int)doorJson["floor_index"];
			setSelectedDungeon(m_selected_dungeonID, m_selected_floorIndex);
			StartCoroutine(GetFloorInit());
		}

		private void OnClickPrologueButton()
		{
			GetScenarioInit(true);
		}

		public void GetScenarioInit(bool _isViewed = false)
		{
			StartCoroutine(GetScenario(_isViewed));
		}

		/// <summary>
		/// Fetches the scenario and shows it in a TalkAction popup, using the dungeon_prologue LWF
		/// data from the bundle that loadLWFAsset loaded at view load. The popup opens only if the
		/// response has "scenes"; otherwise the loading overlay is closed and the field BGM plays.
		/// </summary>
		private IEnumerator GetScenario(bool _isViewed = false)
		{
			Dictionary<string, ApplicationDomain> domains = new Dictionary<string, ApplicationDomain> 
			{
				{"dungeon_prologue",	new ApplicationDomain("LwfdatasDungeon/main/dungeon_prologue.lwfdata/dungeon_prologue", false)}
			};

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.GetScenario(), response);
			var Scenario = (JsonDictionary)response.result;

			Or.DI.Container.Get<Brirezo.Services.ModalService>().OpenLoading();

			// Only a response that contains scenes opens the talk popup. Otherwise the loading
			// overlay opened above is closed and the field BGM starts.
			if(Scenario.ContainsKey("scenes"))
			{
				view.DungeonMap_Controller.RootSetActive(false);
				view.UI_MAP_QUEST.SetActive(false);
				view.UI_MAP_SELECT.SetActive(false);
				TalkAction.Args scenarioArgs = new TalkAction.Args(Scenario, _isViewed, domains);
				Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
				view.UI_MAP_FADER.alpha = 0f;
				// On close the scenario counts as read and the screen returns to area select.
				// FinishScenario then reports it to the server and closes the loading overlay that
				// this callback reopened.
				dispatcher.AddPopupAction<TalkAction>(scenarioArgs, null, r => 
					{
						Or.DI.Container.Get<Brirezo.Services.ModalService>().OpenLoading();
						m_is_read_scenario = true;
						view.DungeonMap_Controller.RootSetActive(true);
						OnUImodeChange_forAreaSelect();
						FinishScenarioInit(_isViewed);
					}, true, new Color(0f, 0f, 0f, 0f)
				);
			}
			else
			{
				Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
				PlayFieldBGM();
			}
		}

		private void FinishScenarioInit(bool _isViewed = false)
		{
			PlayFieldBGM();
			StartCoroutine(FinishScenario(_isViewed));
		}

		private IEnumerator FinishScenario(bool _isViewed = false)
		{
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.FinishScenario());
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
			// Only the automatic first showing (not the prologue button) follows up with the
			// how-to popup.
			if(!_isViewed)
			{
				OnClickHowToButton();
			}
		}

		/// <summary>
		/// Loads the dungeon LWF bundle and polls isDone once per frame until the request finishes.
		/// </summary>
		private IEnumerator loadLWFAsset()
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync("LwfdatasDungeon/main");
			req.Request();
			while(!req.isDone)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Loads the given asset bundle path and yields each frame until it is done; OnViewLoad and
		/// GetFloor wait on it before using the images.
		/// </summary>
		private IEnumerator loadAssetImages(string _texture_path = "")
		{
			var req = new ParallelRequest();
			req.LoadIndex();
			req.LoadBundleAsync(_texture_path);
			req.Request();
			while(!req.isDone)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Wires the view events and buttons to this action. It runs once from OnViewLoad, so
		/// calling it again would add every handler a second time.
		/// </summary>
		private void SetListener()
		{
			view.DungeonMap_Controller.BattleStartEvent += OnBattle;
			view.DungeonMap_Controller.DungeonEnterEvent += OnDungeonEnter;
			// The finish event carries two arguments, so _new_completed keeps its default of false
			// on this path.
			view.DungeonMap_Controller.DungeonFinishEvent += (r, p) => OnDungeonFinish(r, p);
			view.DungeonMap_Controller.GlobalItemUesdSetDefconEvent += OnGlobalItemUsed;
			view.DungeonMap_Controller.EnterItemOverEvent += OnItemOver;
			view.DungeonMap_Controller.EnterUnitOverEvent += OnUnitOver;
			view.DungeonMap_Controller.EnterTreasureOverEvent += OnTreasureOver;
			view.DungeonMap_Controller.DungeonRestoreEndEvent += OnDungeonRestoreEnd;
			view.DungeonMap_Controller.GiveUpEvent += OnGiveUpButton;
			view.DungeonMap_Controller.FairyClickEvent += OnClickFairy;
			view.DungeonMap_Controller.FairyStartEvent += OnFairyStart;
			view.DungeonMap_Controller.FairyCancelEvent += OnFairyCancel;
			view.Dungeon_MapQuest.GiveupEnterEvent += OnGiveupEnterEvent;
			view.Dungeon_Determine.EnterItemOverEvent += OnItemOver;
			view.Dungeon_MapSelect.AreaButtonClickEvent += OnClickAreaButton;
			view.Dungeon_MapSelect.AreaSelectButtonClickEvent += OnClickAreaSelectButton;
			view.Dungeon_MapSelect.FloorSelectButtonClickEvent += OnClickFloorSelectButton;
			view.Dungeon_MapSelect.ListPopupCloseEvent += OnListPopupClose;
			view.Dungeon_MapSelect.FloorSelectEvent += OnListPopup_FloorSelected;
			view.Dungeon_MapSelect.AreaSelectEvent += OnListPopup_AreaSelected;
			view.Dungeon_MapQuest.SetDeconActiveEvent += setDefcon;
			view.Dungeon_MapSelect.defconEnterEvent += OnConfirmDefconPopup;
			view.UImodeChange_forQuest_2.onClick.AddListener(OnUImodeChange_forQuest);
			view.UImodeChange_forQuest.onClick.AddListener(OnUImodeChange_forQuest);
			view.UImodeChange_forMapSelect.onClick.AddListener(OnUImodeChange_forMapSelect);
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
			view.header.backButton.onClick.AddListener(OnClickBackButton);
			view.LeftReportButton.onClick.AddListener(OnClickMessageLeft);
			view.RightReportButton.onClick.AddListener(OnClickMessageRight);
			view.deckChangeButton.onClick.AddListener(OnClickDeckChangeButton);
			view.giveupButton.onClick.AddListener(OnClickGiveupButton);
			view.btn_atelier.onClick.AddListener(OnClickAtelirButton);
			view.HowtoButton.onClick.AddListener(OnClickHowToButton);
			view.prologueButton.onClick.AddListener(OnClickPrologueButton);
			view.UI_FAIRY_BUTTON.onClick.AddListener(OnClickFairyButton);
			// The magic button is observed through UniRx; the other buttons use UnityEvent
			// listeners.
			view.magicButton.OnClickAsObservable().Subscribe(_ => OnClickMagicButton());
		}

		private void RefreshTreasures()
		{
			if(m_treasure != null)
			{
				view.Dungeon_Determine.setItems(m_treasure);
			}
		}

		private IEnumerator TreasureBox_GetAll()
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.TreasureBox.GetAll(), response);
			var TreasureBoxGetAll = (JsonCollection)response.result;
			m_treasure = TreasureBoxGetAll;
		}

		/// <summary>
		/// Selecting a different dungeon resets the floor to 1. Outside a restore, the camp floor
		/// wins when the camp lies in that dungeon: with camp {dungeon_id:1101, floor_index:3},
		/// clicking 1101 selects floor 3. The name-based Stop and Start pair means only the newest
		/// click's GetFloorInit keeps running.
		/// </summary>
		public void OnClickAreaButton(int _dungeonID, bool _isRestore = false)
		{
			if(m_selected_dungeonID != _dungeonID)
			{
				m_selected_floorIndex = 1;
			}
			m_selected_dungeonID = _dungeonID;
			if(!_isRestore && m_camp_info != null)
			{
				int camp_dungeon_id = (int)m_camp_info["dungeon_id"];
				int camp_floor_index = (int)m_camp_info["floor_index"];
				if(camp_dungeon_id == m_selected_dungeonID)
				{
					m_selected_floorIndex = camp_floor_index;
				}
			}
			setSelectedDungeon(m_selected_dungeonID, m_selected_floorIndex);
			OnUImodeChange_forMapSelect();

			StopCoroutine("GetFloorInit");
			StartCoroutine("GetFloorInit", false);
		}

		public void OnClickAreaSelectButton()
		{
			OnSelectAreaListPopup();
		}

		public void OnClickFloorSelectButton()
		{
			OnSelectFloorListPopup();
		}

		/// <summary>
		/// Picking a floor from the list keeps the dungeon and reloads the map as a full,
		/// non-refresh GetFloor.
		/// </summary>
		public void OnListPopup_FloorSelected(int _selectFloor)
		{
			OnListPopupClose();

			m_selected_floorIndex = _selectFloor;
			setSelectedDungeon(m_selected_dungeonID, m_selected_floorIndex);
			StartCoroutine(GetFloorInit());
		}

		/// <summary>
		/// Picking another area always starts at floor 1 and ignores the camp floor, unlike
		/// OnClickAreaButton.
		/// </summary>
		public void OnListPopup_AreaSelected(int _selectArea)
		{
			OnListPopupClose();

			m_selected_floorIndex = 1;
			m_selected_dungeonID = _selectArea;
			setSelectedDungeon(m_selected_dungeonID, m_selected_floorIndex);
			StartCoroutine(GetFloorInit());
		}

		/// <summary>
		/// The quest-mode buttons are disabled while a list popup is open; OnListPopupClose enables
		/// them again.
		/// </summary>
		public void OnSelectFloorListPopup()
		{
			UImodeChange_forQuest_ActiveSelf(false);
			view.Dungeon_MapSelect.FloorListPopupOpen(m_selected_dungeonID, m_selected_floorIndex, m_camp_info);
		}

		public void OnSelectAreaListPopup()
		{
			UImodeChange_forQuest_ActiveSelf(false);
			view.Dungeon_MapSelect.AreaListPopupOpen(m_selected_dungeonID, m_selected_floorIndex, m_camp_info);
		}

		public void OnListPopupClose()
		{
			view.Dungeon_MapSelect.ListPopupClose();
			UImodeChange_forQuest_ActiveSelf(true);
		}

		public void OnClickDeckChangeButton()
		{
			if(m_decks != null && !m_isDeckChange)
			{
				m_isDeckChange = true;
				OpenDeckWindow();
			}
		}

		/// <summary>
		/// Opens the deck selector in select-only mode, titled with the current stage name. A
		/// chosen deck index is applied to the map and saved; any close releases the m_isDeckChange
		/// guard.
		/// </summary>
		private void OpenDeckWindow()
		{
			var questInfo = new JsonDictionary();
			questInfo.AddObject("quest_name", m_SelectedStageName);

			{
				var param = new Brirezo.Views.QuestDeckPopupAction.Args(m_decks, questInfo, (JsonDictionary)null, "DeckSelectOnly");
				dispatcher.AddPopupAction<QuestDeckPopupAction>(param, null, (r) =>
					{
						var _result = r as Brirezo.Views.QuestDeckPopupAction.DeckSelectResult;
						if(_result != null)
						{
							view.DungeonMap_Controller.setDeckIndex(_result.selcetedDeckID);
							Or.DI.Container.Get<UserSettingsService>().Save();
						}
						m_isDeckChange = false;
					}
				);
			}
		}

		/// <summary>
		/// Looks up the selected dungeon's name in Dungeon_get_dungeons (the last match wins) and
		/// combines it with the floor index between fixed literals. When no name is found, it uses
		/// a fixed fallback literal. The result titles the deck popup and BattleResultAction.
		/// </summary>
		private void setSelectedStageName()
		{
			string areaName = string.Empty;
			if(Dungeon_get_dungeons != null)
			{
				int s_id = m_selected_dungeonID;
				foreach(JsonDictionary dic in Dungeon_get_dungeons)
				{
					if((int)dic["dungeon_id"] == s_id)
					{
						areaName = (string)dic["dungeon_name"];
					}
				}
			}
			if(areaName!=string.Empty)
			{
				m_SelectedStageName = string.Empty;
				m_SelectedStageName = m_SelectedStageName + areaName + " 第" + m_selected_floorIndex + "層";

			}
			else
			{
				m_SelectedStageName = "浮遊大陸";
			}
		}

		/// <summary>
		/// Starts at deck 0, then tries the saved deck number. That deck is kept only when its
		/// entry is a dictionary with "cards" or is itself a collection, and its card list is not
		/// empty; otherwise the index stays 0.
		/// </summary>
		private	IEnumerator	SetDefaultDeck()
		{
			view.DungeonMap_Controller.setDeckIndex(0);

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Deck.GetAll(), response);
			m_decks = (JsonCollection)response.result;

			int selectDeckNumber = Or.DI.Container.Get<UserSettingsService>().selectDeckNumber;
			int deckIndex = selectDeckNumber;

			// The saved number indexes m_decks directly, so it must lie within the range of decks
			// the server returned.
			var deckJson = m_decks[selectDeckNumber];
			JsonCollection cardsJson = null;
			if(deckJson.IsDictionary && ((JsonDictionary)deckJson).ContainsKey("cards"))
			{
				cardsJson = (JsonCollection)deckJson["cards"];
			}
			else if(deckJson.IsCollection)
			{
				cardsJson = (JsonCollection)deckJson;
			}
			else
			{
				deckIndex = 0;
			}

			if(cardsJson != null && cardsJson.Count == 0)
			{
				deckIndex = 0;
			}

			if(deckIndex != 0)
			{
				view.DungeonMap_Controller.setDeckIndex(deckIndex);
			}
		}

		/// <summary>
		/// Blocks map hits and refreshes the danger state from UpdateDefcon; a defcon_level above 0
		/// counts as active. A pending timeout wins: the popup opens in timeout form and the flag
		/// is cleared. An unconfirmed active defcon opens the confirm popup. In both cases
		/// DefconFinalize waits for the popup's answer; otherwise it runs at once.
		/// </summary>
		private IEnumerator setDefcon()
		{
			Or.DI.Container.Get<Brirezo.Services.ModalService>().OpenLoading();
			if(view.DungeonMap_Controller.isMapHitSetActive())
			{
				view.DungeonMap_Controller.MapHitDesable();
			}
			var defcon_response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.UpdateDefcon(), defcon_response);
			var defcon = (JsonDictionary)defcon_response.result;
			bool isDefcon = false;
			if(defcon.ContainsKey("defcon_level") && (int)defcon["defcon_level"] > 0)
			{
				isDefcon = true;
			}
			view.DungeonMap_Controller.SetDefconEffect(isDefcon);
			view.Dungeon_MapSelect.setDungeonDefcon(isDefcon);
			if(isDefconTimeOut)
			{
				view.Dungeon_MapSelect.OpenDefconPopup(false);
				isDefconTimeOut = false;
				Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
				yield break;
			}
			if(isDefcon && defcon.ContainsKey("confirmed") && !(bool)defcon["confirmed"])
			{
				view.Dungeon_MapSelect.OpenDefconPopup(true);
				isDefconTimeOut = false;
				Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
				yield break;
			}
			DefconFinalize();
		}

		/// <summary>
		/// The popup answer always finalizes. Only a positive answer also reports the confirmation
		/// to the server; that call is not awaited.
		/// </summary>
		public void OnConfirmDefconPopup(bool _isDefcon)
		{
			if(_isDefcon)
			{
				StopCoroutine("ConfirmDefcon");
				StartCoroutine(ConfirmDefcon());
			}
			DefconFinalize();
		}

		private IEnumerator ConfirmDefcon()
		{
			yield return engine.rpc.CallWait(Brirezo.Commands.Dungeon.ConfirmDefcon());
		}

		/// <summary>
		/// Closes the defcon popup, re-enables map hits through the map controller's own check, and
		/// closes the loading overlay.
		/// </summary>
		private void DefconFinalize()
		{
			view.Dungeon_MapSelect.CloseDefconPopup();
			if(view.DungeonMap_Controller.isMapHitSetActive())
			{
				view.DungeonMap_Controller.MapHitSetActive(true);
			}
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
		}

		public void OnClickMessageLeft()
		{
			view.Dungeon_MapSelect.ChangeText(false);
		}

		public void OnClickMessageRight()
		{
			view.Dungeon_MapSelect.ChangeText(true);
		}

		public void OnClickLeft()
		{
			view.DungeonMap_Controller.ZoomReset();
		}

		public void OnClickRight()
		{
			view.DungeonMap_Controller.Zoom();
		}

		public void OnClickBackButton()
		{
			OnUImodeChange_forAreaSelect();
		}

		private void OnClickHomeButton()
		{
			dispatcher.MoveAction<MypageAction>();
		}

		private void UImodeChange_forQuest_ActiveSelf(bool _isActive)
		{
			view.UImodeChange_forQuest_2.interactable = _isActive;
			view.UImodeChange_forQuest.interactable = _isActive;
		}

		/// <summary>
		/// Besides switching to the in-dungeon UI, records whether the treasure box was already
		/// full when the run started, and saves it.
		/// </summary>
		public void OnDungeonEnter(JsonDictionary _dungeonEnter)
		{
			view.Dungeon_MapSelect.StopRefresh();
			OnUImodeChange_forEnter(_dungeonEnter);

			UserStatus user_status = engine.user.status;
			user_status.is_over_treasure_box_DungeonStart = user_status.is_over_treasure_box;
			Or.DI.Container.Get<UserSettingsService>().Save();
		}

		/// <summary>
		/// Switches to the in-dungeon UI with map hits off and applies the optional rare_monsters,
		/// weather with timezone, and defcon data from the entry or restore payload. A defcon entry
		/// must carry defcon_level.
		/// </summary>
		public void OnUImodeChange_forEnter(JsonDictionary _dungeonEnter)
		{
			view.Dungeon_MapQuest.OnQuestUI.gameObject.SetActive(true);
			view.Dungeon_MapQuest.OutQuestUI.gameObject.SetActive(false);

			view.DungeonMap_Controller.MapHitSetActive(false);

			if(_dungeonEnter.ContainsKey("rare_monsters"))
			{
				m_RareMonsterInfo = (JsonCollection)_dungeonEnter["rare_monsters"];
				setDungeonWanted(m_RareMonsterInfo);
			}
			if(_dungeonEnter.ContainsKey("weather") && _dungeonEnter.ContainsKey("timezone"))
			{
				var GetFloorWeather = (JsonDictionary)_dungeonEnter["weather"];
				var GetFloorTimeZone = (JsonDictionary)_dungeonEnter["timezone"];
				view.Dungeon_MapQuest.setAreaStatus((string)GetFloorTimeZone["timezone_type"], (string)GetFloorWeather["weather_type"]);
			}
			if(_dungeonEnter.ContainsKey("defcon"))
			{
				var defcon = (JsonDictionary)_dungeonEnter["defcon"];
				bool isDefcon = false;
				if((int)defcon["defcon_level"] > 0)
				{
					isDefcon = true;
				}
				view.Dungeon_MapQuest.setDungeonDefcon(isDefcon);
			}
			view.MapImage_Controller.SelectMaskSetActive(false);
			m_UImodeChangeState = UImodeChangeState.forEnter;
		}

		/// <summary>
		/// Quest (floor-detail) mode: the select panels are hidden and map hits are enabled. They
		/// are disabled again while a finish result is being shown. The fader stays opaque during a
		/// pending restore.
		/// </summary>
		public void OnUImodeChange_forQuest()
		{
			view.Dungeon_MapQuest.OnQuestUI.gameObject.SetActive(false);
			view.Dungeon_MapQuest.OutQuestUI.gameObject.SetActive(true);

			view.UI_MAP_FADER.alpha = 1f;
			view.UI_MAP_SELECT.SetActive(false);
			view.UI_MAP_SELECT_ALL_UI.SetActive(false);
			view.UI_MAP_SELECT_MAP_UI.SetActive(false);
			view.UI_MAP_SELECT_AREA_UI.SetActive(false);
			view.UI_MAP_QUEST.SetActive(true);

			view.DungeonMap_Controller.setIsWonder();
			view.DungeonMap_Controller.MapHitSetActive(true);

			// While a finish result is pending, map hits stay off so the result chain cannot be
			// interrupted by taps.
			if(m_FinishResult != null)
			{
				if(view.DungeonMap_Controller.isMapHitSetActive())
				{
					view.DungeonMap_Controller.MapHitDesable();
				}
			}

			view.DungeonMap_Controller.RootSetActive(true);
			view.DungeonMap_Controller.setDungeonQuestMode();
			if(!m_Exists)
			{
				view.UI_MAP_FADER.alpha = 0f;
			}
			view.header.gameObject.SetActive(false);
			view.MapImage_Controller.SelectMaskSetActive(true);
			view.Dungeon_MapQuest.setCurrentMapStatus(dungeonGetFloorInfo, m_selected_floorIndex, m_selected_dungeonID);
			m_UImodeChangeState = UImodeChangeState.forQuest;
		}

		/// <summary>
		/// Map-select mode: the magic count is refreshed, the map is shown in select mode with hits
		/// off, and cached weather, wanted list and reports are reapplied. The fader stays opaque
		/// during a pending restore.
		/// </summary>
		public void OnUImodeChange_forMapSelect()
		{
			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);
			view.UI_MAP_FADER.alpha = 1f;
			view.UI_MAP_QUEST.SetActive(false);
			view.UI_MAP_SELECT_ALL_UI.SetActive(true);
			view.UI_MAP_SELECT_MAP_UI.SetActive(true);
			view.UI_MAP_SELECT_AREA_UI.SetActive(false);
			view.UI_MAP_SELECT.SetActive(true);

			view.DungeonMap_Controller.MapHitSetActive(false);

			view.DungeonMap_Controller.RootSetActive(true);
			view.DungeonMap_Controller.setDungeonSelectMode();

			if(!m_Exists)
			{
				view.UI_MAP_FADER.alpha = 0f;
			}
			view.header.gameObject.SetActive(true);
			view.header.ChangeLeftButton(global::Brirezo.Components.PopupHeader.LeftButton.BACK);

			if(dungeonGetFloorInfo != null)
			{
				if(dungeonGetFloorInfo.ContainsKey("weather") && dungeonGetFloorInfo.ContainsKey("timezone"))
				{
					var GetFloorWeather = (JsonDictionary)dungeonGetFloorInfo["weather"];
					var GetFloorTimeZone = (JsonDictionary)dungeonGetFloorInfo["timezone"];
					view.Dungeon_MapSelect.setAreaStatus((string)GetFloorTimeZone["timezone_type"], (string)GetFloorWeather["weather_type"]);
				}
				setDungeonWanted(m_RareMonsterInfo);
			}
			if(m_report_info != null)
			{
				view.Dungeon_MapSelect.setDungeonReportInfo(m_report_info);
			}
			view.MapImage_Controller.SelectMaskSetActive(false);
			m_UImodeChangeState = UImodeChangeState.forMapSelect;
		}

		/// <summary>
		/// Area-select mode: the cached dungeon list refreshes the weather and camp markers, the
		/// map root is hidden, and the header shows Home. Once a floor has loaded, its data must
		/// hold "timezone", because it is read here without a check.
		/// </summary>
		public void OnUImodeChange_forAreaSelect()
		{
			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);
			if(m_DungeonsInfo != null)
			{
				foreach(JsonDictionary DungeonList in m_DungeonsInfo)
				{
					if(DungeonList.ContainsKey("dungeon_id"))
					{
						view.Dungeon_MapSelect.refreshAreaButtonWeather((int)DungeonList["dungeon_id"], (string)DungeonList["weather"]["weather_type"]);
						if(m_camp_info != null)
						{
							view.Dungeon_MapSelect.refreshAreaButtonCamp((int)DungeonList["dungeon_id"], (int)m_camp_info["dungeon_id"]);
						}
						if(dungeonGetFloorInfo != null)
						{
							var GetFloorTimeZone = (JsonDictionary)dungeonGetFloorInfo["timezone"];
							view.Dungeon_MapSelect.setAreaStatusTop((string)GetFloorTimeZone["timezone_type"]);
						}
						if(m_report_info != null)
						{
							view.Dungeon_MapSelect.setDungeonReportInfo(m_report_info);
						}
					}
				}
			}

			view.UI_MAP_FADER.alpha = 1f;
			view.UI_MAP_QUEST.SetActive(false);
			view.UI_MAP_SELECT_ALL_UI.SetActive(true);
			view.UI_MAP_SELECT_MAP_UI.SetActive(false);
			view.UI_MAP_SELECT_AREA_UI.SetActive(true);
			view.UI_MAP_SELECT.SetActive(true);

			view.DungeonMap_Controller.RootSetActive(false);
			view.DungeonMap_Controller.setDungeonSelectMode();

			// The fader clears only with no pending restore and the prologue already read, so the
			// prologue or restore can open over a covered screen.
			if(!m_Exists && m_is_read_scenario == true)
			{
				view.UI_MAP_FADER.alpha = 0f;
			}
			view.header.gameObject.SetActive(true);
			view.header.ChangeLeftButton(global::Brirezo.Components.PopupHeader.LeftButton.HOME);

			m_UImodeChangeState = UImodeChangeState.forAreaSelect;
		}

		/// <summary>
		/// Any full item-type box opens the limit popup. Closing it returns to map select unless
		/// the screen is already in area select.
		/// </summary>
		public void OnItemOver()
		{
			UserStatus user_status = engine.user.status;

			if(user_status.isOverItemBox
				|| user_status.isOverRuneBox
				|| user_status.isOverExpanderBox
				|| user_status.isOverAccessoryBox
				|| user_status.isOverArmorBox
				|| user_status.isOverWeaponBox
				|| user_status.isOverCostumeBox)
			{
				dispatcher.AddPopupAction<ItemBoxLimitErrorPopupAction>(null, null, r =>
					{
						if(m_UImodeChangeState != UImodeChangeState.forAreaSelect)
						{
							OnUImodeChange_forMapSelect();
						}
					}
				);
			}
		}

		public void OnUnitOver()
		{
			UserStatus user_status = engine.user.status;

			if(user_status.isOverCardBox)
			{
				dispatcher.AddPopupAction<UnitLimitErrorPopupAction>(null, null, r =>
					{
						OnUImodeChange_forMapSelect();
					}
				);
			}
		}

		/// <summary>
		/// On the treasure limit popup, OK lets the map controller resume; cancel returns to map
		/// select. A result of another type does nothing.
		/// </summary>
		public void OnTreasureOver()
		{
			UserStatus user_status = engine.user.status;

			if(user_status.is_over_treasure_box)
			{
				dispatcher.AddPopupAction<TreasureLimitErrorPopupAction>(null, null, r =>
					{
						var view = r as Brirezo.Views.TreasureLimitErrorPopupAction.Result;
						if(view != null)
						{
							bool isOK = view.isOK;
							if(isOK)
							{
								this.view.DungeonMap_Controller.OnTreasureOverRestart(isOK);
							}
							else
							{
								OnUImodeChange_forMapSelect();
							}
						}
					}
				);
			}
		}

		/// <summary>
		/// App Store builds open the Apple shop popup; every other platform opens the magic shop.
		/// </summary>
		private void OnClickMagicButton()
		{
			var conf = Or.DI.Container.Get<Core.Engine>().config;
			if(conf.general.SERVICE_PLATFORM == ServicePlatform.APPSTORE)
			{
				Or.DI.Container.Get<Core.Engine>().dispatcher.AddPopupAction<AppleShopAction>();
			}
			else
			{
				Or.DI.Container.Get<Core.Engine>().dispatcher.AddPopupAction<MagicShopAction>();
			}
		}

		private void OnMenuClose()
		{
			UserResource resource = Or.DI.Container.Get<UserService>().resource;
			view.magicUI.SetValue(resource.magic);
		}

		public void OnDungeonRestoreEnd()
		{
			StopCoroutine("OnDungeonRestoreEndFader");
			StartCoroutine("OnDungeonRestoreEndFader");
		}

		/// <summary>
		/// Fades the fader from opaque to clear, then starts the restored movement and closes the
		/// saving UI and loading overlay.
		/// </summary>
		private IEnumerator OnDungeonRestoreEndFader()
		{
			float alpha = 1f;
			bool isFade = true;
			while(isFade)
			{
				alpha -= 0.1f;
				if(alpha <= 0f)
				{
					isFade = false;
				}
				view.UI_MAP_FADER.alpha = alpha;
				yield return null;
			}
			view.DungeonMap_Controller.RestoreMoveStart();
			OnDungeonRestoreEndFaderFinalize();
		}

		public void OnDungeonRestoreEndFaderFinalize()
		{
			StopCoroutine("OnDungeonRestoreEndFader");
			view.Dungeon_MapSelect.UI_saving(false);
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
		}

		private void OnClickGiveupButton()
		{
			view.DungeonMap_Controller.OnGiveup();
		}

		public void OnGiveUpButton(Brirezo.Models.PrizeBoxes _model, int[] _keepboxes)
		{
			view.Dungeon_MapQuest.OpenGiveupPopup(_model, _keepboxes);
		}

		/// <summary>
		/// Confirming sends GiveUp and, on response, unpauses and runs the shared give-up finish
		/// with the server's new_completed flag. Cancelling only unpauses.
		/// </summary>
		public void OnGiveupEnterEvent(bool _isEnter)
		{
			if(_isEnter)
			{
				engine.rpc.Call(Brirezo.Commands.Dungeon.GiveUp(), 
					(result) => {
						bool new_completed = (bool)result["new_completed"];
						view.DungeonMap_Controller.PauseOut(true);
						OnBattlePopupFinish(null, "GiveUp", new_completed);
						view.UI_FAIRY_BUTTON.gameObject.SetActive(false);
					}
				);
			}
			else
			{
				view.DungeonMap_Controller.PauseOut(false);
			}
		}

		private void OnFairyStart(string _fairytype)
		{
			view.UI_FAIRY_BUTTON.gameObject.SetActive(true);
		}

		private void OnFairyCancel()
		{
			view.UI_FAIRY_BUTTON.gameObject.SetActive(false);
		}

		private void OnClickFairyButton()
		{
			view.UI_FAIRY_BUTTON.gameObject.SetActive(false);
			view.DungeonMap_Controller.OnFairyClickEvent();
		}

		/// <summary>
		/// Hides the fairy button and sends the tapped start index; the server's move list is
		/// passed to the map controller to animate.
		/// </summary>
		private void OnClickFairy(int _start_index)
		{
			view.UI_FAIRY_BUTTON.gameObject.SetActive(false);
			engine.rpc.Call(Brirezo.Commands.Dungeon.TouchFairy(_start_index), 
				(result) => {
					var json = (JsonCollection)result;
					view.DungeonMap_Controller.OnFairyClickMove(json);
				}
			);
		}

		/// <summary>
		/// Re-reads the defcon timeout flag after a global item use. The coroutine is started by
		/// name so that a newer use cancels one still running.
		/// </summary>
		public void OnGlobalItemUsed(int eventType)
		{
			Or.DI.Container.Get<Brirezo.Services.ModalService>().OpenLoading();
			UserStatus user_status = engine.user.status;
			isDefconTimeOut = user_status.is_dungeon_defcon_timeout;
			StopCoroutine("ItemUsedsetDefcon");
			StartCoroutine("ItemUsedsetDefcon");
		}

		/// <summary>
		/// Closes the loading overlay opened by OnGlobalItemUsed; setDefcon then opens its own
		/// until the defcon state is known.
		/// </summary>
		private IEnumerator ItemUsedsetDefcon()
		{
			Or.DI.Container.Get<Brirezo.Services.ModalService>().CloseLoading();
			yield return StartCoroutine(setDefcon());
		}

		private void OnMagicButtonClicked(UniRx.Unit _unit)
		{
			OnClickMagicButton();
		}
	}
}
