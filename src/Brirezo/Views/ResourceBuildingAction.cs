/*
 * Runs a building panel in one of four modes chosen by Args.type: "info", "levelup", "lineup" or
 * "assign". OnViewLoad first fetches the building by the caller's building_id. It then calls
 * Initialized, which starts the mode's request, and yields every frame until that mode's
 * completion path sets m_loaded. After an assign, unassign, remove-all, limit release or purchase,
 * TerritoryGetBuilding replaces m_resourceInfo. It then reloads either the card list (assign) or
 * the shop lineup (lineup). m_clicked keeps assign and remove clicks from overlapping until the
 * assign list reports completion.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using System;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Views.Territory;
using Or.Serialization;
using UnityEngine.UI;
using UnityEngine;
using Or.DI;


namespace Brirezo.Views
{
	public class ResourceBuildingAction : Brirezo.Core.Action<ResourceBuildingView>
	{
		private Args m_args;
		private JsonDictionary m_resourceInfo;
		private UserStatus m_status;
		private UserResource m_resource;
		private JsonCollection m_cardsInfo;
		private Brirezo.Models.Card[] m_cards;
		private int m_jobId;
		private SortType m_sortType;
		/// <summary>
		/// Sort choices offered by the filter popup; the current choice, m_sortType, is sent with
		/// them.
		/// </summary>
		private SortType[] m_sortTypes =
		{
			SortType.LEVEL,
			SortType.RARITY,
			SortType.CARD_SEQ_ID,
			SortType.ASSIGN
		};
		private UserSettingsService m_setting;
		private JsonDictionary m_lineupInfo;
		/// <summary>
		/// These codes are sent to GetShopLineup and match the cases in OnClickBuyResourceButton:
		/// 1000 food, 2000 wood, 3000 stone, 4000 iron.
		/// </summary>
		private int m_foodCode = 1000;
		private int m_woodCode = 2000;
		private int m_stoneCode = 3000;
		private int m_ironCode = 4000;
		/// <summary>
		/// Set by whichever callback finishes the current mode; OnViewLoad does not return until it
		/// is true.
		/// </summary>
		private bool m_loaded;
		/// <summary>
		/// Click guard for assign and remove. It is set on click and cleared by
		/// onAssignCompleteDelegate after the refresh, or right away when no slot is free.
		/// </summary>
		private bool m_clicked;

		public ResourceBuildingAction()
		{
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			// API
			var response = engine.rpc.ObtainResponse();
			// The fetched building replaces the caller's copy as m_resourceInfo. Later calls read
			// current.building_id, next.level and assign_cards from it.
			yield return engine.rpc.CallWait(Commands.Territory.GetBuilding((string)m_args.resourceInfo["current"]["building_id"]), response);
			m_resourceInfo = (JsonDictionary)response.result;

			Initialized();
			// For levelup and assign the flag is set from view delegates, not directly from an RPC
			// callback.
			while (!m_loaded)
			{
				yield return null;
			}
		}

		private void OnViewAdd()
		{
			view.closeButton.onClick.AddListener(() => { OnClickCloseButton(); });
			// Only levelup shows the arrow and plays the attached movie from frame 1. Lineup also
			// binds its per-resource buttons here, and "info" has no case.
			switch (m_args.type)
			{
				case "assign":
					{
						view.levelUp.arrow.gameObject.SetActive(false);
						break;
					}
				case "levelup":
					{
						view.levelUp.arrow.gameObject.SetActive(true);
						var store = view.levelUp.arrow.AttachMovie("arrow_territory_main_MC");
						store.GotoAndPlay(1);
						break;
					}
				case "lineup":
					{
						view.levelUp.arrow.gameObject.SetActive(false);
						SetResourceLineupListener();
						break;
					}
			}
		}

		private void Initialized()
		{
			m_status = engine.user.status;
			m_resource = engine.user.resource;

			// All panels are hidden first; each mode then shows only its own panel.
			view.DisableObj();

			int[] lineupCodes;

			switch (m_args.type)
			{
				case "info":	TerritoryGetResourceStatus();			break;
				case "levelup": SetLevelUpInfo();						break;
				case "lineup":
					lineupCodes = new int[] { m_foodCode, m_woodCode, m_stoneCode, m_ironCode };
					ResourceGetShopLineup(lineupCodes);					break;
				case "assign":	CardBoxGetCardsAll();					break;
			}
		}

		private void TerritoryGetResourceStatus()
		{
			engine.rpc.Call(Commands.Territory.GetResourceStatus(), OnRpcTerritoryGetResourceStatus);
		}

		private void OnRpcTerritoryGetResourceStatus(JsonObject result)
		{
			var statusInfo = (JsonDictionary)result;
			view.info.gameObject.SetActive(true);
			view.info.SetResourceInfo(m_args.resourceInfo, statusInfo);
			m_loaded = true;
		}

		private void SetLevelUpInfo()
		{
			view.levelUp.gameObject.SetActive(true);
			view.levelUp.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");
			// The upgrade button gets its listener only after the panel reports setup is complete,
			// and the same moment marks the view loaded.
			view.levelUp.onLevelupCompleteDelegate = () =>
			{
				view.levelUp.button.onClick.AddListener(() => { OnClickLevelUpButton(); });
				m_loaded = true;
			};
			view.levelUp.InitializeSetting(m_resourceInfo, m_resource, m_status);
		}

		private void OnClickLevelUpButton()
		{
			TerritoryUpgradeBuilding();
		}

		private void TerritoryUpgradeBuilding()
		{
			// Sends the level from the "next" entry, the level the building will reach, not the
			// current one.
			engine.rpc.Call(Commands.Territory.UpgradeBuilding((string)m_resourceInfo["current"]["building_id"], (int)m_resourceInfo["next"]["level"]), OnRpcTerritoryUpgradeBuilding);
		}

		private void OnRpcTerritoryUpgradeBuilding(JsonObject result)
		{
			RemoveSelf();
		}

		private void ResourceGetShopLineup(int[] lineupCodes)
		{
			engine.rpc.Call(Resource.GetShopLineup(lineupCodes), OnRpcResourceGetShopLineup);
		}

		private void OnRpcResourceGetShopLineup(JsonObject result)
		{
			m_lineupInfo = (JsonDictionary)result;
			view.lineup.gameObject.SetActive(true);
			view.lineup.Initialize(m_lineupInfo, m_resource);
			m_loaded = true;
		}

		private void SetResourceLineupListener()
		{
			var lineup = view.lineup;
			// Each iteration copies the code into a local, so every lambda captures its own
			// group's code. Old listeners are cleared first so a repeated call does not stack
			// handlers.
			for (int i = 0; i < lineup.lineupGroups.Length; i++)
			{
				int resourceCode = lineup.lineupGroups[i].code;
				lineup.lineupGroups[i].addButton.onClick.RemoveAllListeners();
				lineup.lineupGroups[i].fallButton.onClick.RemoveAllListeners();
				lineup.lineupGroups[i].supplementButton.onClick.RemoveAllListeners();
				lineup.lineupGroups[i].addButton.onClick.AddListener(() => { OnClickAddButton(resourceCode); });
				lineup.lineupGroups[i].fallButton.onClick.AddListener(() => { OnClickMinusButton(resourceCode); });
				lineup.lineupGroups[i].supplementButton.onClick.AddListener(() => { OnClickBuyResourceButton(resourceCode); });
			}
		}

		private void OnClickAddButton(int resourceCode)
		{
			view.lineup.AddResourceLineupClickCount(resourceCode);
		}

		private void OnClickMinusButton(int resourceCode)
		{
			view.lineup.MinusResourceLineupClickCount(resourceCode);
		}

		private void OnClickBuyResourceButton(int resourceCode)
		{
			var lineupResource = view.lineup.GetNowResourceLineup(resourceCode);
			// A null lineup for this code means there is nothing to buy, so no popup opens.
			if (lineupResource == null)
			{
				return;
			}

			string type = null;
			switch (resourceCode)
			{
				case 1000: type = "food"; break;
				case 2000: type = "wood"; break;
				case 3000: type = "stone"; break;
				case 4000: type = "iron"; break;
			}

			var args = new TerritoryBuyResourceAction.Args(lineupResource, type);
			// A failed purchase closes this action with Result(false). A success refreshes the
			// building, which in lineup mode reloads the shop lineup. A result of any other type
			// is ignored.
			dispatcher.AddPopupAction<TerritoryBuyResourceAction>(args, null, (_res) =>
			{
				var result = _res as TerritoryBuyResourceAction.Result;
				if (result != null)
				{
					if ( !result.success )
					{
						RemoveSelf(new Result(result.success));
						return;
					}
					TerritoryGetBuilding();
				}
			});
		}

		private void CardBoxGetCardsAll(bool flg = false)
		{
			// Both branches send the same request. flg false runs first-time setup via
			// OnRpcCardBoxGetCardsAll, and flg true only refreshes the existing list via
			// UpdateAssign.
			if (!flg) { engine.rpc.Call(CardBox.GetCardsAll(false), OnRpcCardBoxGetCardsAll); }
			else { engine.rpc.Call(CardBox.GetCardsAll(false), UpdateAssign); }
		}

		private void OnRpcCardBoxGetCardsAll(JsonObject result)
		{
			var cardsInfo = (JsonCollection)result;
			m_cardsInfo = cardsInfo;
			if (m_args.type == "assign")
			{
				SetAssignInitilize();
			}
		}

		private void SetAssignInitilize()
		{
			// Sort and job filter start from the saved settings for this screen.
			m_cards = ModelHelper.GetArray<Brirezo.Models.Card>(m_cardsInfo);
			m_setting = Container.Get<UserSettingsService>();
			m_sortType = (SortType)m_setting.cardSortTypeTerritoryAssign;
			m_jobId = m_setting.cardFilterJobIdTerritoryAssign;
			view.assign.gameObject.SetActive(true);
			// Runs each time the assign list finishes building, refreshes included. It releases
			// the click guard, marks the view loaded and closes the loading overlay. Remove-all is
			// enabled only when the building has assigned cards.
			view.assign.onAssignCompleteDelegate = () =>
			{
				m_clicked = false;
				m_loaded = true;
				var assign_cards = (JsonCollection)m_resourceInfo["assign_cards"];
				if ( assign_cards.Count == 0 )
				{
					view.allRemoveButton.interactable = false;
				}
				else
				{
					view.allRemoveButton.interactable = true;
				}
				Container.Get<ModalService>().CloseLoading();
			};
			// Slot items must exist before SetAssignListener, which iterates them to attach the
			// remove and lock handlers.
			view.assign.createAssignCharacterItems();
			SetAssignListener();
			view.assign.SetAssignCharaList(m_cards, m_resourceInfo, m_sortType, m_jobId);
		}

		private void UpdateAssign(JsonObject result)
		{
			var cardsInfo = (JsonCollection)result;
			m_cardsInfo = cardsInfo;
			m_cards = ModelHelper.GetArray<Brirezo.Models.Card>(m_cardsInfo);
			// The trailing true refreshes the existing list instead of building it anew; OnFilter
			// does the same.
			view.assign.SetAssignCharaList(m_cards, m_resourceInfo, m_sortType, m_jobId, true);
		}

		private void SetAssignListener()
		{
			view.assign.cardBoxList.ClickIconEvent += (icon) => { OnClickCardBoxIcon(icon); };
			view.assign.cardBoxList.ClickFilterButtonEvent += (obj) => { OnClickFilterButton(); };
			
			foreach (var item in view.assign.getAssignCharacterItems())
			{
				var button = item.gameObject;
				// The slot's GameObject is captured per item, so each remove handler unassigns the
				// card held in its own slot.
				item.removeButton.onClick.AddListener(() => { OnClickRemoveButton(button); });
				item.lockButton.onClick.AddListener(() => { OnClickLockButton(); });
			}
			view.allRemoveButton.onClick.AddListener(() => { OnClickAllRemoveButton(); });
		}

		private void OnClickCardBoxIcon(CardBoxIcon icon)
		{
			if (m_clicked)
			{
				return;
			}
			m_clicked = true;

			// The card goes to the first empty slot, and that slot's array index becomes the
			// assign index. Example: with slots 0 and 1 filled and slot 2 empty, assignIndex is 2.
			// With no empty slot the icon and the guard are restored and nothing is sent.
			icon.button.interactable = false;
			foreach (var item in view.assign.getAssignCharacterItems())
			{
				if ( item.empty )
				{
					StartCoroutine(TerritoryAssign(icon.card.cardSeqId, Array.IndexOf(view.assign.getAssignCharacterItems(), item), icon.card.cardId));
					return;
				}
			}
			icon.button.interactable = true;
			m_clicked = false;
		}

		private IEnumerator TerritoryAssign(long cardSeqId, int assignIndex, long cardId)
		{
			var response = engine.rpc.ObtainResponse();
			// The assign request completes before the card's v019 voice is loaded and played, and
			// only then is the building refreshed.
			yield return engine.rpc.CallWait(Commands.Territory.assign((string)m_resourceInfo["current"]["building_id"], cardSeqId, false, assignIndex), response);
			yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[] { (int)cardId }, new string[] { "v019" });
			Container.Get<SoundService>().Voice.Play((int)cardId, "v019");
			TerritoryGetBuilding();
		}

		private void OnClickRemoveButton(GameObject button)
		{
			if (m_clicked)
			{
				return;
			}
			m_clicked = true;
			// Only this slot's button is disabled; the refresh that follows rebuilds the list.
			button.GetComponent<AssignCharacter>().removeButton.interactable = false;
			TerritoryUnassign(button.GetComponent<AssignCharacter>().card.cardSeqId);
		}

		private void TerritoryUnassign(long cardSeqId)
		{
			engine.rpc.Call(Commands.Territory.Unassign((string)m_resourceInfo["current"]["building_id"], cardSeqId), OnRpcTerritoryUnassign);
		}

		private void OnRpcTerritoryUnassign(JsonObject result)
		{
			TerritoryGetBuilding();
			view.allRemoveButton.interactable = true;
		}

		private void OnClickAllRemoveButton()
		{
			view.allRemoveButton.interactable = false;
			bool flg = false;
			// The button stays disabled only if at least one slot is occupied. With every slot
			// empty it is re-enabled and no request is sent.
			for (int i = 0; i < view.assign.getAssignCharacterItems().Length; i++)
			{
				if ( !view.assign.getAssignCharacterItems()[i].empty)
				{
					flg = true;
				}
			}
			if (!flg)
			{
				view.allRemoveButton.interactable = true;
				return;
			}
			TerritoryAssignAll();
		}

		private void TerritoryAssignAll()
		{
			engine.rpc.Call(Commands.Territory.AssignAll((string)m_resourceInfo["current"]["building_id"], null), OnRpcTerritoryAssignAll);
		}

		private void OnRpcTerritoryAssignAll(JsonObject result)
		{
			TerritoryGetBuilding();
		}

		private void OnClickLockButton()
		{
			// Loading opens before the popup and closes once the popup is added. After the popup's
			// result it reopens, and onAssignCompleteDelegate closes it once the refresh finishes.
			Container.Get<ModalService>().OpenLoading();
			var args = new TerritoryAssignLimitReleaseAction.Args(m_resourceInfo);
			dispatcher.AddPopupAction<TerritoryAssignLimitReleaseAction>(args, (action) => { Container.Get<ModalService>().CloseLoading(); }, (result) =>
			{
				Container.Get<ModalService>().OpenLoading();
				TerritoryGetBuilding();
			});
		}

		private void OnClickFilterButton()
		{
			var args = new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_jobId);
			dispatcher.AddPopupAction<CardFilterPopupAction>(args, (action) =>
			{
				// Handlers are attached in the add callback, once the popup action exists. Decide
				// removes the popup, applies the new sort and job, and plays a tab sound; cancel
				// only removes the popup.
				var cardFilterAction = dispatcher.GetAction<CardFilterPopupAction>();
				cardFilterAction.OnDecide += (sortType, filteringJobId) =>
				{
					dispatcher.RemoveAction<CardFilterPopupAction>();
					OnFilter(sortType, filteringJobId);
					Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE);
				};
				cardFilterAction.OnCancel += () => { dispatcher.RemoveAction<CardFilterPopupAction>(); };
			});
		}

		public void OnFilter(SortType sortType, int jobId)
		{
			// Re-sorts and filters the cards already held in m_cards without a new card request.
			m_jobId = jobId;
			m_sortType = sortType;
			view.assign.SetAssignCharaList(m_cards, m_resourceInfo, m_sortType, m_jobId, true);
		}

		public void TerritoryGetBuilding()
		{
			// The id comes from m_args, not m_resourceInfo, so every refresh targets the building
			// the action was opened with.
			engine.rpc.Call(Commands.Territory.GetBuilding((string)m_args.resourceInfo["current"]["building_id"]), OnRpcTerritoryGetBuilding);
		}

		private void OnRpcTerritoryGetBuilding(JsonObject result)
		{
			var response = (JsonDictionary)result;
			m_resourceInfo = response;
			// In info and levelup modes the refreshed data is stored but nothing else is reloaded.
			if ( m_args.type == "assign" ) { CardBoxGetCardsAll(true); }
			if (m_args.type == "lineup")
			{
				var lineupCodes = new int[] { m_foodCode, m_woodCode, m_stoneCode, m_ironCode };
				ResourceGetShopLineup(lineupCodes);
			}
		}

		private void OnClickCloseButton()
		{
			RemoveSelf();
		}

		public class Args : ActionArgs
		{
			public readonly JsonDictionary resourceInfo;
			public readonly string type;
			public Args(JsonDictionary resourceInfo,string type)
			{
				this.resourceInfo = resourceInfo;
				this.type = type;
			}
		}

		/// <summary>
		/// Passed to RemoveSelf only when a purchase fails, so success is false in every shown use.
		/// </summary>
		public class Result : ActionResult
		{
			public bool success;

			public Result(bool success)
			{
				this.success = success;
			}
		}
	}
}
