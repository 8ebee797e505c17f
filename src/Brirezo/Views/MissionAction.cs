/*
 * Runs the mission screen: it fetches all mission sheets over RPC, optionally preselects a tab,
 * shows only tabs whose category has sheets, and wires header and toggle listeners. Every toggle
 * change rebuilds the list by filtering sheets by category and sorting their missions into new,
 * attained, plain and confirmed buckets. The buckets become ListItem rows in that order.
 * Confirming a row calls the server, then shows either an expiry alert or a reward popup. In both
 * cases the returned sheets replace the cache, the list is rebuilt and a global event is
 * broadcast. GetMission must finish before SetTab and the listeners, since both read
 * m_missionsJson.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Views.Mission;
using Brirezo.Helpers;
using DI = Or.DI;

namespace Brirezo.Views
{
	public partial class MissionAction : Brirezo.Core.Action<MissionView>
	{
		/// <summary>
		/// missionTab uses the same numbers as the category field, 0 tutorial through 4 event.
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly Int32 missionTab;
			public Args(Int32 missionTab) { this.missionTab = missionTab; }
		}

		#region TabEnum
		/// <summary>
		/// Values line up with the category numbers compared in SetTab and OnClickTabButton.
		/// </summary>
		private enum TabNames : Int32 {
			TAB_TUTORIAL = 0,
			TAB_MAIN,
			TAB_DAILY,
			TAB_WEEKLY,
			TAB_EVENT
		}
		#endregion

		#region localVariable
		/// <summary>
		/// Cached sheet list; each entry carries category, expire_date and a missions collection.
		/// It is replaced by GetMission and UpdateMission.
		/// </summary>
		private JsonCollection m_missionsJson;
		/// <summary>
		/// Row objects created by MakeMission; it is used to tear down the previous rows on
		/// rebuild.
		/// </summary>
		private List<GameObject> _missionObjects = new List<GameObject> () ;
		/// <summary>
		/// The four buckets are rebuilt on every list refresh. Their fill order in
		/// ValidateMissionList sets the on-screen row order.
		/// </summary>
		private List<JsonDictionary> m_newMissions;
		private List<JsonDictionary> m_attainedMissions;
		private List<JsonDictionary> m_missions ;
		private List<JsonDictionary> m_confirmedMissions;
		#endregion

		#region Actions
		/// <summary>
		/// The tab is preselected before listeners exist. UniRx's toggle observable emits the
		/// current isOn on subscribe, so SetListener also triggers the first list build.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var args = eventData.args as Args;

			yield return StartCoroutine(GetMission());

			if (args != null) {
				SelectTabButton (args.missionTab);
			}
			SetTab ();
			SetListener ();
			tutorial.OnCheckPoint();
		}
		#endregion

		private IEnumerator GetMission() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(GrowthMission.GetSheetsAll(), response);

			m_missionsJson = (JsonCollection)response.result;
		}

		/// <summary>
		/// Rebuilds the rows for whichever toggle is currently on and tells other listeners the
		/// mission data changed.
		/// </summary>
		private void UpdateMission(JsonCollection raw) {
			m_missionsJson = raw;
			OnClickTabButton ();
			dispatcher.BroadcastEvent("OnGlobalMissionReceive");
		}

		/// <summary>
		/// tutorial
		/// </summary>
		/// <value>The tutorial.</value>
		private TutorialService tutorial
		{
			get { return DI.Container.Get<TutorialService>(); }
		}
	}

	public partial class MissionAction
	{
		/// <summary>
		/// A category tab is shown only when at least one sheet has that category. The All toggle
		/// is never hidden here.
		/// </summary>
		private void SetTab ()
		{
			var tutorials = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 0);
			if (tutorials.Count > 0) {
				view.tutorialButton.gameObject.SetActive (true);
			} else {
				view.tutorialButton.gameObject.SetActive (false);
			}

			var mains = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 1);
			if (mains.Count > 0) {
				view.mainButton.gameObject.SetActive (true);
			} else {
				view.mainButton.gameObject.SetActive (false);
			}

			var dailys = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 2);
			if (dailys.Count > 0) {
				view.dailyButton.gameObject.SetActive (true);
			} else {
				view.dailyButton.gameObject.SetActive (false);
			}

			var weeklys = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 3);
			if (weeklys.Count > 0) {
				view.weeklyButton.gameObject.SetActive (true);
			} else {
				view.weeklyButton.gameObject.SetActive (false);
			}

			var events = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 4);
			if (events.Count > 0) {
				view.eventButton.gameObject.SetActive (true);
			} else {
				view.eventButton.gameObject.SetActive (false);
			}
		}

		private void SetListener ()
		{
			view.header.backButton.interactable = true;
			view.header.closeButton.interactable = true;
			// Back and close both remove this action.
			view.header.backButton.OnClickAsObservable ().Subscribe (_ => OnClickCloseButton ());
			view.header.closeButton.OnClickAsObservable ().Subscribe (_ => OnClickCloseButton ());

			view.allButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
			view.mainButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
			view.dailyButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
			view.weeklyButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
			view.tutorialButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
			view.eventButton.OnValueChangedAsObservable ().Subscribe (_ => OnClickTabButton ());
		}

		private void OnClickCloseButton ()
		{
			RemoveSelf();
		}

		/// <summary>
		/// The toggle that is on picks the sheet list. All passes the whole cache unfiltered, and
		/// each category tab passes only sheets with its number.
		/// </summary>
		private void OnClickTabButton () 
		{
			List<JsonObject> missionJson = null;

			if (view.allButton.isOn) {
				missionJson = m_missionsJson;
			}
			if (view.tutorialButton.isOn) {
				missionJson = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 0);
			}
			if (view.mainButton.isOn) {
				missionJson = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 1);
			}
			if (view.dailyButton.isOn) {
				missionJson = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 2);
			}
			if (view.weeklyButton.isOn) {
				missionJson = m_missionsJson.FindAll (missions => (Int32)missions ["category"] == 3);
			}
			if (view.eventButton.isOn) {
				missionJson = m_missionsJson.FindAll(missions => (Int32)missions["category"] == 4);
			}

			ValidateMissionList (missionJson);
		}

		/// <summary>
		/// Turns All off, then turns on the toggle for the given number. A value outside 0–4 only
		/// turns All off.
		/// </summary>
		private void SelectTabButton (Int32 tab)
		{
			view.allButton.isOn = false;
			if (tab == 0) {
				view.tutorialButton.isOn = true;
			}

			if (tab == 1) {
				view.mainButton.isOn = true;
			}

			if (tab == 2) {
				view.dailyButton.isOn = true;
			}

			if (tab == 3) {
				view.weeklyButton.isOn = true;
			}

			if (tab == 4) {
				view.eventButton.isOn = true;
			}
		}
			
		/// <summary>
		/// Existing rows are removed with DestroyImmediate so they are gone before the new rows are
		/// added to the same container in this frame.
		/// </summary>
		private void ValidateMissionList (List<JsonObject> missionsJson)
		{
			m_newMissions = new List<JsonDictionary> ();
			m_attainedMissions = new List<JsonDictionary> ();
			m_missions = new List<JsonDictionary> ();
			m_confirmedMissions = new List<JsonDictionary> ();

			var items = view.content.GetComponentsInChildren<ListItem>();

			Array.ForEach(items, item => {
				UnityEngine.Object.DestroyImmediate(item.gameObject);
			});

			// The limit text is set once per sheet, so the last sheet in the list decides what is
			// shown.
			missionsJson.ForEach (missionJson => {
				SetLimitText((String)missionJson ["expire_date"]);
				MergeMission((JsonCollection)missionJson["missions"], (String)missionJson ["category"]);
			});

			_missionObjects.ForEach (Destroy);

			// Rows are appended to the layout, so new missions come first, then claimable, then
			// unfinished, and confirmed ones last.
			MakeMission (m_newMissions);
			MakeMission (m_attainedMissions);
			MakeMission (m_missions);
			MakeMission (m_confirmedMissions);
		}

		/// <summary>
		/// That exact zero timestamp, or the All tab, gives an empty text. Otherwise the date is
		/// shown as month/day(weekday)hour:minute with Japanese weekday names, and the event tab
		/// always appends its notice, even to an empty limit.
		/// </summary>
		private void SetLimitText(String limit)
		{
			if (limit == "0000-00-00 00:00:00" || view.allButton.isOn) {
				limit = String.Empty;
			} else {
				var capture = DateTime.ParseExact (limit, "yyyy-MM-dd HH:mm:ss", null);
				var provider = new System.Globalization.CultureInfo ("ja-JP");
				limit = String.Format ("受け取り期限は{0}まで", capture.ToString ("MM/dd(ddd)H:mm",provider));
			}
			if (view.eventButton.isOn) {
				limit += " イベント期間の終了後は受け取れません。";
			}

			view.limitText.text = limit;
		}

		/// <summary>
		/// Precedence is new, then confirmed, then attained. For example, a mission with new and
		/// attained both true lands in the new bucket only.
		/// </summary>
		private void MergeMission (JsonCollection missionsJson, String category)
		{
			foreach (JsonDictionary mission in missionsJson) {
				if (!mission.ContainsKey("tab_category")) {
					mission.AddObject ("tab_category", category);
				}

				if ((Boolean)mission ["new"]) {
					m_newMissions.Add (mission);
				} else if ((Boolean)mission ["confirmed"]) {
					m_confirmedMissions.Add (mission);
				} else if ((Boolean)mission ["attained"]) {
					m_attainedMissions.Add (mission);
				} else {
					m_missions.Add (mission);
				}
			}
		}

		/// <summary>
		/// worldPositionStays false lets the vertical layout place each clone by its local layout
		/// values.
		/// </summary>
		private void MakeMission (List<JsonDictionary> missionsJson)
		{
			foreach(JsonDictionary missionJson in missionsJson) {
				var item = GameObject.Instantiate (view.listItem);
				item.GetComponent<ListItem>().Initialize(missionJson);
				item.GetComponent<ListItem>().ConfirmEvent += OnClickGetButton;

				_missionObjects.Add (item);
	
				item.transform.SetParent (view.content.transform, false);
			}
		}

		/// <summary>
		/// A prize that is the primitive false means the claim deadline has passed, so an alert is
		/// shown and the list is refreshed from the returned sheets. Otherwise the reward popup
		/// opens, and when it closes it is removed and the list is refreshed. The tutorial OnClick
		/// runs right away, before the server replies.
		/// </summary>
		private void OnClickGetButton(Int32 sheetId, Int32 missionId, String missionName)
		{
			engine.rpc.Call (GrowthMission.Confirm (sheetId, missionId), result => {
				if(result["prize"].IsPrimitive && !(Boolean)result["prize"]) {
					DI.Container.Get<ModalService>().OpenAlert("期限が終了しています", "ミッション達成報酬の受け取り期限が終了しているため\n受け取ることができません。", null, true, 0.8f);
					UpdateMission((JsonCollection)result["sheets"]);
				} else {
					dispatcher.AddPopupAction<RewardPopupAction>(new RewardPopupAction.Args (missionName, (JsonDictionary)result["prize"]), _ => {
						// Subscribed in the popup's add callback so the handler exists before the
						// player can press close.
						dispatcher.GetAction<RewardPopupAction>().CloseEvent += () => {
							dispatcher.RemoveAction<RewardPopupAction>();
							UpdateMission((JsonCollection)result["sheets"]);
						};
						DI.Container.Get<TutorialService>().OnCheckPoint();
					});
				}
			});
			DI.Container.Get<TutorialService>().OnClick();
		}
	}
}
