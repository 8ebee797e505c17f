/*
 * Runs the territory screen. On load it goes back to the my-page action if the territory is not
 * open, applies event looks to the background, and requests every building over RPC. It then waits
 * until the building animations finish, and may jump straight into the atelier menu. Clicking a
 * building or the atelier marks it as selected, creates that building's button prefab under
 * view.buttons and wires each button to open a popup action. Most popup results lead to
 * TerritoryGetAllBuildings(true), which reloads the data, replays the buildings and selects the
 * previous building again through m_selectBuildingInfo. engine.interactable stays off while a
 * button set animates in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Brirezo.Models;
using System;
using Or.Serialization;
using Brirezo.Services;
using Or.DI;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Types;
using Brirezo.Views.Territory;

using UniLinq;

namespace Brirezo.Views {
	public class TerritoryAction : Brirezo.Core.Action<TerritoryView> {
		
		/// <summary>
		/// Entry for the selected building, with "current"."building_id" naming it; null until the
		/// first selection. For the atelier it is a built dictionary that holds only that id.
		/// </summary>
		Or.Serialization.JsonDictionary m_selectBuildingInfo = null;
		/// <summary>
		/// Whole RPC result, keyed by building name; each building's entry is cast to
		/// JsonDictionary where it is used.
		/// </summary>
		Or.Serialization.JsonDictionary m_buildingsInfo = null;
		/// <summary>
		/// Overlay passed to every popup; OnViewLoad sets it to black at 0.6 alpha.
		/// </summary>
		Brirezo.Types.NullableColor m_overlayColor = new Brirezo.Types.NullableColor();
		/// <summary>
		/// Key of the green movie that is attached now, empty while none is; it is detached before
		/// a new key is attached.
		/// </summary>
		private string m_attachedGreenMCKey = string.Empty;
		private string m_attachedCloudMCKey = string.Empty;
		/// <summary>
		/// Set once the building animations complete; OnViewLoad waits on it and Update runs timers
		/// only after it is set.
		/// </summary>
		private bool m_loaded;
		/// <summary>
		/// Set when an atelier popup closes; AtelierMove waits on it.
		/// </summary>
		private bool m_atelier_loaded = false;

		private TerritoryAction.Args m_args = null;
		public TerritoryAction() { }

		/// <summary>
		/// isAtelierMove makes the screen open the atelier and press its "strong" button by itself
		/// once loaded.
		/// </summary>
		public class Args : Brirezo.Core.ActionArgs{
			public readonly bool isAtelierMove;

			public Args (bool isAtelierMove){
				this.isAtelierMove = isAtelierMove;
			}
		}

		protected override System.Collections.IEnumerator OnViewLoad(Core.ViewLoadEvent ev) {
			if (!engine.user.status.isTerritoryOpened) {
				dispatcher.MoveAction<MypageAction> ();
				yield break;
			}
			if (ev.args != null) {
    			// The "as" cast gives null for args of another type, and the atelier move is then
    			// skipped.
    			m_args = ev.args as Args;
			}
			yield return StartCoroutine(UpdateLooks());

			m_overlayColor.a = 0.6f;
			m_overlayColor.r = 0;
			m_overlayColor.g = 0;
			m_overlayColor.b = 0;
			// The reply to this call starts the building animations, and their completion sets
			// m_loaded, which the loop below waits for.
			TerritoryGetAllBuildings();

			view.selectPlayer.Load ("lwf/sp_territry_select.lwfdata/sp_territry_select");

			while (!m_loaded) {
				yield return null;
			}
			if (m_args != null && m_args.isAtelierMove) {
				yield return StartCoroutine(AtelierMove());
			}
		}

		/// <summary>
		/// Selects the atelier, presses its "strong" button once input is allowed, then waits until
		/// the popup that button opens has closed.
		/// </summary>
		private System.Collections.IEnumerator AtelierMove(){
			OnClickAtelier ();
			yield return StartCoroutine(WaitAtelierButton());
			while (!m_atelier_loaded) {
				yield return null;
			}
		}
		/// <summary>
		/// Polls once per frame. engine.interactable stays false until the new button set finishes
		/// animating, so the click is made only after that.
		/// </summary>
		private System.Collections.IEnumerator WaitAtelierButton(){
			while (true) {
				if (engine.interactable) {
					foreach (var pair in view.categoryButtons.GetComponent<BuildingButtons>().buttonPairs) {
						if (pair.type == "strong") {
							pair.button.onClick.Invoke ();
							yield break;
						}
					}
				}
				yield return null;

			}
		}

		void OnViewAdd() {
			SetListener();
			Container.Get<SoundService>().Bgm.PlayMypageBGM();
			Container.Get<TutorialService> ().OnCheckPoint ();
		}

		void OnBgmPlayerClose(){
			var sound = Container.Get<SoundService> ();
			sound.Bgm.PlayMypageBGM ();
		}

		void OnViewRemove() {
			engine.userSettings.Save();
		}

		/// <summary>
		/// Each frame after loading, passes the building data to the building timers.
		/// </summary>
		void Update() {
			if (m_buildingsInfo != null && m_loaded) {
				view.buildingLWFs.TimerSet (m_buildingsInfo);
			}
		}

		/// <summary>
		/// With flg false the reply sets up the first animations and leads to m_loaded; with true
		/// it takes the refresh path.
		/// </summary>
		private void TerritoryGetAllBuildings(bool flg = false) {
			if (flg == false)
			{
				engine.rpc.Call (Brirezo.Commands.Territory.GetAllBuildings (), OnRpcTerritoryGetAllBuildings);
			}
			else
			{
				engine.rpc.Call (Brirezo.Commands.Territory.GetAllBuildings (), OnRpcTerritoryGetAllBuildingsUpdate);
			}
		}

		void OnRpcTerritoryGetAllBuildings(JsonObject result) {
			m_buildingsInfo = ((JsonDictionary)result);
			BuildingsLwfPlay ();
		}

		/// <summary>
		/// Replays the four buildings with fresh data. It selects the building stored in
		/// m_selectBuildingInfo again so that its buttons are rebuilt from the new entry.
		/// </summary>
		void OnRpcTerritoryGetAllBuildingsUpdate (JsonObject result) {
			m_buildingsInfo = (JsonDictionary)result;
			string[] builsName = { "office", "resource", "publicity", "product" };
			foreach (var builName in builsName) {
				view.buildingLWFs.SetBuildingLWFPlay ((JsonDictionary)m_buildingsInfo [builName]);
			}
			if (m_selectBuildingInfo != null) {
				OnClickBuildings ((string)m_selectBuildingInfo ["current"] ["building_id"]);
			}
			StartCoroutine(UpdateLooks());

			// Turns the building buttons back on; they are turned off when a level-up popup
			// returns a result.
			view.officeButton.interactable = true;
			view.productButton.interactable = true;
			view.publicityButton.interactable = true;
			view.resourceButton.interactable = true;
		}

		void BuildingsLwfPlay() {
			// The completion delegate is set before Initialize so that the end of the animations
			// is seen and m_loaded becomes true.
			view.buildingLWFs.onCompleteLWFPlaydelegate = () => {
				OnCompleteLwfPlay ();
			};
			string[] builsName = { "office", "resource", "publicity", "product" };
			foreach (var builName in builsName) {
				view.buildingLWFs.Initialize ((JsonDictionary)m_buildingsInfo [builName]);
			}
		}

		void OnCompleteLwfPlay() {
			m_loaded = true;
		}

		private void SetListener() {
			view.header.homeButton.onClick.AddListener (() => {
				OnClickHomeButton ();
			});
			view.officeButton.onClick.AddListener (() => {
				OnClickBuildings("office");
			});
			view.resourceButton.onClick.AddListener (() => {
				OnClickBuildings("resource");
			});
			view.publicityButton.onClick.AddListener (() => {
				OnClickBuildings("publicity");
			});
			view.productButton.onClick.AddListener (() => {
				OnClickBuildings("product");
				(Container.Get<TutorialService> ()).OnClick ();
			});
			view.atelierButton.onClick.AddListener (() => {
				OnClickAtelier ();
			});
			// After a level-up animation the old buttons are removed and the data is reloaded.
			view.buildingLWFs.onCompleteLevelupLWFPlaydelegate = () => {
				RemoveButtonsChild ();
				TerritoryGetAllBuildings (true);
			};
			SetAtelier ();
		}

		/// <summary>
		/// The atelier can be pressed only when the expander is open; the frame shown changes to
		/// match.
		/// </summary>
		private void SetAtelier() {
			var flag = (Container.Get<Brirezo.Services.UserService>()).status.isExpanderOpened;
			view.atelierButton.interactable = flag;
			if (flag) {
				view.atelierLWF.AttachMovie ("atelier", null).GotoAndStop ("rank01_normal");
			} else {
				view.atelierLWF.AttachMovie ("atelier", null).GotoAndStop ("rank00_normal");
			}
		}
		private void OnClickHomeButton() {
			dispatcher.MoveAction<MypageAction> ();
		}

		private void OnClickBuildings(string builName) {
			// Clicking the building that is already selected while its buttons are shown does
			// nothing, so the set is not rebuilt.
			if (m_selectBuildingInfo != null && (string)m_selectBuildingInfo ["current"] ["building_id"] == builName && view.buttons.childCount != 0) {
				return;
			}
			// Input stays off until the animation of the new button set completes (delegate
			// below).
			engine.interactable = false;
			m_selectBuildingInfo = (JsonDictionary)m_buildingsInfo [builName];
			SelectBuildingPlay (builName);

			// Destroys the previous button set before the new prefab is created.
			RemoveButtonsChild ();

			// The first entry whose builName matches supplies the prefab.
			BuildingButtons buildingButtons = view.buildingsButtons
				.Where ((i) => i.builName == builName)
				.FirstOrDefault ();
			GameObject categoryButtons = GameObject.Instantiate (buildingButtons.buttonsPrefab);
			view.categoryButtons = categoryButtons;
			view.categoryButtons.GetComponent<BuildingButtons> ().onAnimationCompleteDelegate = () => {
				engine.interactable = true;
			};
			view.categoryButtons.transform.SetParent (view.buttons);
			view.categoryButtons.transform.localPosition = new Vector3 (0.0f, -105.0f, 0.0f);

			ActivePairObject ();

			SetBuildingButtonsListener ();
		}

		/// <summary>
		/// Builds the dictionary {"current": {"building_id": "atelier"}} so that the same-selection
		/// check works as it does for buildings. Each button opens AtelierBuildingAction with its
		/// type. Closing the popup clears the buttons and sets m_atelier_loaded, and a result opens
		/// the atelier menu again.
		/// </summary>
		private void OnClickAtelier(){
			if (m_selectBuildingInfo != null && (string)m_selectBuildingInfo ["current"] ["building_id"] == "atelier" && view.buttons.childCount != 0) {
				return;
			}
			engine.interactable = false;
			JsonDictionary current = new JsonDictionary (null);
			JsonDictionary pair = new JsonDictionary (null);
			current.AddObject ("building_id", "atelier");
			pair.AddObject ("current", current);
			m_selectBuildingInfo = pair;
			var pos = view.atelierLWF.transform.localPosition;
			view.selectPlayer.transform.localPosition = new Vector3 (pos.x,pos.y+30,pos.z);
			view.selectPlayer.AttachMovie ("terrtory_select", null).GotoAndPlay (1);

			RemoveButtonsChild ();

			BuildingButtons buildingButtons = view.buildingsButtons
				.Where ((i) => i.builName == "atelier")
				.FirstOrDefault ();
			GameObject categoryButtons = GameObject.Instantiate (buildingButtons.buttonsPrefab);
			view.categoryButtons = categoryButtons;
			view.categoryButtons.GetComponent<BuildingButtons> ().onAnimationCompleteDelegate = () => {
				engine.interactable = true;
			};
			view.categoryButtons.transform.SetParent (view.buttons);
			view.categoryButtons.transform.localPosition = new Vector3 (0.0f, -105.0f, 0.0f);

			ActiveAtelierObject ();

			// The type is copied into a local so that each listener keeps its own value.
			foreach (var pa in view.categoryButtons.GetComponent<BuildingButtons> ().buttonPairs) {
				var type = pa.type;
				pa.button.onClick.AddListener (() => {
					var args = new AtelierBuildingAction.Args (null, type,false);
					dispatcher.AddPopupAction<AtelierBuildingAction> (args, (a) => {
						RemoveButtonsChild();
						m_atelier_loaded = true;
					}, (r) => {
						OnClickAtelier ();
					}, true, m_overlayColor);		
				});

			}
		}

		/// <summary>
		/// Puts the selection marker above the building's player, 20 units up for office and 30 for
		/// the others, then plays the selection movie from frame 1.
		/// </summary>
		private void SelectBuildingPlay(string builName) {
			var player = view.buildingLWFs.buildingGroups
				.Where ((i) => i.buildingId == builName)
				.FirstOrDefault ().player;
			Vector3 pos = player.transform.localPosition;
			if (builName == "office") {
				view.selectPlayer.transform.localPosition = new Vector3 (pos.x, pos.y + 20, pos.z);
			} else {
				view.selectPlayer.transform.localPosition = new Vector3 (pos.x, pos.y + 30, pos.z);
			}

			if(builName == "office" || builName == "product"){
				if((int)m_selectBuildingInfo["current"]["rank"] >= 3){
					view.selectPlayer.AttachMovie ("terrtory_select", null).GotoAndPlay(1);
				}else{
					view.selectPlayer.AttachMovie ("terrtory_select", null).GotoAndPlay(1);
				}
			}else{
				if((int)m_selectBuildingInfo["current"]["rank"] >= 4){
					view.selectPlayer.AttachMovie ("terrtory_select", null).GotoAndPlay(1);
				}else{
					view.selectPlayer.AttachMovie ("terrtory_select", null).GotoAndPlay(1);
				}
			}
		}

		/// <summary>
		/// ペアオブジェクトアクティブ
		/// </summary>
		private void ActivePairObject() {
			// A null "next" means there is no further level, so the levelup button is shown
			// disabled.
			JsonDictionary jsonNext = (JsonDictionary)m_selectBuildingInfo ["next"];
			var buildingButtons = view.categoryButtons.GetComponent<BuildingButtons>();
			// These defaults stay in place only when no chara or party pair sets them.
			var partyLevel = 1;
			var partyMaxLevel = 3;
			var charaLevel = 1;
			var charaMaxLevel = 3;
			foreach (var pair in buildingButtons.buttonPairs) {
				// Reads research "9001". With no current entry the level is 0 and the maximum
				// comes from "next". For example, level 3 of max 3 disables the button and shows
				// the pair's sprite, while a null current with next max 3 gives level 0, and the
				// button stays enabled.
				if (pair.type == "chara") {
					var current91 = (JsonDictionary)m_selectBuildingInfo ["researches"] ["9001"] ["current"];
					var next91 = (JsonDictionary)m_selectBuildingInfo ["researches"] ["9001"] ["next"];
					if (current91 != null) {
						charaLevel = (int)current91 ["level"];
						charaMaxLevel = (int)current91 ["max_level"];
					} else {
						charaLevel = 0;
						charaMaxLevel = (int)next91 ["max_level"];
					}
					if (charaLevel == charaMaxLevel) {
						pair.button.interactable = false;
						pair.button.image.sprite = pair.sprite;
					} else {
						pair.button.interactable = true;
					}
				}else if (pair.type == "party") {
					// Same rule for research "9002" and the party button.
					var current92 = (JsonDictionary)m_selectBuildingInfo ["researches"] ["9002"] ["current"];
					var next92 = (JsonDictionary)m_selectBuildingInfo ["researches"] ["9002"] ["next"];
					if (current92 != null) {
						partyLevel = (int)current92 ["level"];
						partyMaxLevel = (int)current92 ["max_level"];
					} else {
						partyLevel = 0;
						partyMaxLevel = (int)next92 ["max_level"];
					}
					if(partyLevel == partyMaxLevel){
						pair.button.interactable = false;
						pair.button.image.sprite = pair.sprite;
					}else{
						pair.button.interactable = true;
					}
				}
				// A null state means no level-up is running: levelup is shown, or disabled when
				// there is no next level, and nowlevelup is hidden.
				if(m_selectBuildingInfo["current"]["state"] == null)
				{
					if (pair.type == "levelup")
					{
						if(jsonNext == null)
						{
							pair.button.image.sprite = pair.sprite;
							pair.button.interactable = false;
						}else{
							pair.button.gameObject.SetActive(true);
						}
					}
					else if(pair.type == "nowlevelup")
					{
						pair.button.gameObject.SetActive(false);
					}
				}else if((int)m_selectBuildingInfo["current"]["state"] == 1)
				{
					if(pair.type == "nowlevelup")
					{
						pair.button.gameObject.GetComponent<NowLevelupButton>().magicCount.text = m_selectBuildingInfo["current"]["skip_magic"].ToString();
						pair.button.gameObject.SetActive(true);
					}else if(pair.type == "levelup")
					{
						pair.button.gameObject.SetActive(false);
					}
					else if(pair.type == "info")
					{
						pair.button.interactable = true;
					}
					else if(pair.type == "lineup")
					{
						pair.button.interactable = true;
					}
					else if(pair.type == "skill")
					{
						pair.button.interactable = true;
					}
					else
					{
						pair.button.interactable = false;
						if(pair.type == "chara")
						{
							if(charaLevel != charaMaxLevel){
								pair.button.interactable = true;
							}
						}
						else if(pair.type == "party")
						{
							if(partyLevel != partyMaxLevel){
								pair.button.interactable = true;
							}
						}
					}
				}
			}
			// The completion of this animation turns engine.interactable back on.
			buildingButtons.AnimationButtons ();
		}
		/// <summary>
		/// All atelier buttons are enabled, without any state or level checks.
		/// </summary>
		private void ActiveAtelierObject() {
			var buildingButtons = view.categoryButtons.GetComponent<BuildingButtons>();
			foreach (var pair in buildingButtons.buttonPairs) {
				pair.button.interactable = true;
			}
			buildingButtons.AnimationButtons ();
		}

		/// <summary>
		/// Unity's Destroy runs at the end of the frame, so childCount does not shrink during the
		/// loop and every child is reached by index.
		/// </summary>
		private void RemoveButtonsChild() {
			if (view.buttons.transform.childCount != 0) {
				for (int i = 0; i < view.buttons.transform.childCount; i++) {
					Destroy (view.buttons.transform.GetChild (i).gameObject);
				}
			}
		}

		private void SetBuildingButtonsListener () {
			foreach (var pair in view.categoryButtons.GetComponent<BuildingButtons> ().buttonPairs) {
				var type = pair.type;
				pair.button.onClick.AddListener (() => {
					OnClickBuildingButtons (type);
				});
			}
		}

		/// <summary>
		/// nowlevelup opens TerritoryNowLevelUpAction for any building. Other types go to the popup
		/// of the selected building_id. Closing a popup clears the buttons.
		/// </summary>
		private void OnClickBuildingButtons(string type) {
			if (type == "nowlevelup") {
				var args = new TerritoryNowLevelUpAction.Args ((JsonDictionary)m_selectBuildingInfo);
				dispatcher.AddPopupAction<TerritoryNowLevelUpAction>(args,(a)=>{
					RemoveButtonsChild();
				},(r)=>{
					var result = r as TerritoryNowLevelUpAction.Result;
					// A result disables the building buttons and starts the level-up animation.
					// Its completion reloads the data, and the refresh turns them back on.
					if (result != null) {
						view.officeButton.interactable = false;
						view.productButton.interactable = false;
						view.publicityButton.interactable = false;
						view.resourceButton.interactable = false;
						view.buildingLWFs.LevelUpPlay ((JsonDictionary)m_selectBuildingInfo);
					}
				}, true, m_overlayColor);		

			} else if ((string)m_selectBuildingInfo ["current"] ["building_id"] == "office") {
				var args = new OfficeBuildingAction.Args ((JsonDictionary)m_selectBuildingInfo, type,false);
				dispatcher.AddPopupAction<OfficeBuildingAction>(args,(a)=>{
					RemoveButtonsChild();
				},(r)=>{
					TerritoryGetAllBuildings(true);
				}, true, m_overlayColor);		
			} else if ((string)m_selectBuildingInfo ["current"] ["building_id"] == "product") {
				var args = new ProductBuildingAction.Args ((JsonDictionary)m_selectBuildingInfo, type);
				dispatcher.AddPopupAction<ProductBuildingAction>(args,(a)=>{
					RemoveButtonsChild();
				},(r)=>{
					TerritoryGetAllBuildings(true);
				}, true, m_overlayColor);
				(Container.Get<TutorialService> ()).OnClick ();
			} else if ((string)m_selectBuildingInfo ["current"] ["building_id"] == "publicity") {
				var args = new PublicityBuildingAction.Args ((JsonDictionary)m_selectBuildingInfo, type);
				dispatcher.AddPopupAction<PublicityBuildingAction>(args,(a)=>{
					RemoveButtonsChild();
				},(r)=>{
					TerritoryGetAllBuildings(true);
				}, true, m_overlayColor);		
			} else if ((string)m_selectBuildingInfo ["current"] ["building_id"] == "resource") {
				var args = new ResourceBuildingAction.Args ((JsonDictionary)m_selectBuildingInfo, type);
				dispatcher.AddPopupAction<ResourceBuildingAction>(args,(a)=>{
					RemoveButtonsChild();
				},(r)=>{
					// A null result, like success true, reloads the buildings.
					var result = r as ResourceBuildingAction.Result;
					if(result != null && result.success == false)
					{
						//失敗はエラーなのでマイページへ（ポップアップ無し）
						dispatcher.MoveAction<MypageAction>();
					}else{
						TerritoryGetAllBuildings(true);
					}
				}, true, m_overlayColor);		
			}
		}
			
		/// <summary>
		/// Waits until the background has loaded with the event looks, then applies the green and
		/// cloud overrides.
		/// </summary>
		System.Collections.IEnumerator UpdateLooks() {
			var looks = dispatcher.m_eventLooks;
			yield return view.territoryBackground.LoadWait (looks);
			UpdateGreenMC (looks);
			UpdateCloudMC (looks);
		}


		/// <summary>
		/// A looks entry for "greenMC" with hidden nonzero gives an empty key. Otherwise it gives
		/// replacement_name. With no entry or no looks, the default "greenMC" is used.
		/// </summary>
		void UpdateGreenMC (Or.Serialization.JsonCollection looks) {
				string currentMCKey = "greenMC"; //default value;
				if (looks != null) {
					var looklook = (JsonDictionary)looks.Find((i) => (string)i["object_name"] == "greenMC");
					if (looklook != null) {
						currentMCKey = (int)looklook["hidden"] != 0 ? string.Empty : (string)looklook["replacement_name"];
				}
			}
			// An empty key changes nothing, so a hidden override leaves the current movie
			// attached.
			if (currentMCKey.Length > 0) {
				if (m_attachedGreenMCKey.Length > 0) {
					view.greenMc.DetachMovie (m_attachedGreenMCKey, m_attachedGreenMCKey);
				}
				view.greenMc.AttachMovie (currentMCKey, null);
				m_attachedGreenMCKey = currentMCKey;
			}
		}

		/// <summary>
		/// Same rules as the green movie, using the "cloudMC" entry.
		/// </summary>
		void UpdateCloudMC (Or.Serialization.JsonCollection looks) {
			string currentMCKey = "cloudMC"; //default value;
			if (looks != null) { 
				var looklook = (JsonDictionary) looks.Find((i) => (string)i["object_name"] == "cloudMC");
				if (looklook != null) {
					currentMCKey = (int)looklook["hidden"] != 0 ? string.Empty : (string)looklook["replacement_name"];
				}
			}
			if (currentMCKey.Length > 0) {
				if (m_attachedCloudMCKey.Length > 0) {
					view.cloudMc.DetachMovie (m_attachedCloudMCKey, m_attachedCloudMCKey);
				}
				view.cloudMc.AttachMovie (currentMCKey, null);
				m_attachedCloudMCKey = currentMCKey;
			}
		}
	}
}
