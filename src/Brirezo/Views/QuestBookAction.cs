/*
 * Drives a three-level quest browser (parts, then chapters, then stages) across three tabs: main
 * story, character stories and events. Each tab's part, chapter and stage lists are fetched by
 * RPC, stored in shared fields, and turned into prefab instances by the Set* coroutines. Every
 * click records the choice in a string dictionary. That dictionary travels to the scenario screen
 * and returns through Args, so LoadSelectedData can rebuild the same tab, chapter and stage and
 * reselect the quest. Refresh hides all areas before each step, and UpdateObject then sets the
 * back button and scroll arrows from whichever area is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Or.DI;
using Or.Serialization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UniRx;
using UniLinq;

using Brirezo.Core;
using Brirezo.Services;

using Brirezo.Commands;

using Brirezo.Components;
using Brirezo.Views.Scenario;

namespace Brirezo.Views {

 	public class QuestBookAction : Brirezo.Core.Action<QuestBookView> {

		/// <summary>
		/// Cast from the view-load event. Its selection dictionary, when present, replaces the
		/// empty default below.
		/// </summary>
		private Args m_args;

		/// <summary>
		/// The meaning depends on the tab: a main part number, a character job id (compared with
		/// "job_id") or an event year.
		/// </summary>
		private int m_selectPartId = 1;
		/// <summary>
		/// Holds a main "chapter_id", a character "card_id" or an event "special_quest_id",
		/// depending on the tab.
		/// </summary>
		private int m_selectChapterId = 1;

		private bool m_hasMain;
		private bool m_hasCharacters;

		/// <summary>
		/// The number of distinct main part ids, or 0 until GetMainParts has run. SetMainParts uses
		/// 0 to decide whether to fetch.
		/// </summary>
		private int m_limitPartId;
		private int m_selectStageId;
		private int m_selectQuestId;

		/// <summary>
		/// Selection state under the keys "part_type", "part_id", "chapter_id" and "quest_id", with
		/// all values stored as strings. It can be the same instance passed in through Args, so
		/// SetSelectedData writes into the caller's dictionary.
		/// </summary>
		private Dictionary<string, string> m_beforeSelectedData = new Dictionary<string, string>();

		private int [] m_jobs = new int[] {
			101, 102, 103, 104, 105, 106, 107, 108
		};

		private JsonDictionary m_unlockItem = new JsonDictionary();
		/// <summary>
		/// In the character tab this holds the filtered and sorted character list, which plays the
		/// role of the chapter list.
		/// </summary>
		private JsonCollection m_chapters = new JsonCollection();
		private JsonCollection m_stages = new JsonCollection();
		private JsonCollection m_eventYears = new JsonCollection();
		private JsonCollection m_characters = new JsonCollection();

		/// <summary>
		/// Instances created for the current part list. They are destroyed and cleared before each
		/// rebuild, and their counts drive UpdateArrows.
		/// </summary>
		private List<GameObject> _partContents = new List<GameObject>();
		private List<GameObject> _chapterContents = new List<GameObject>();
		private List<QuestBookContent> _questContents = new List<QuestBookContent>();

		public QuestBookAction() { }
		/// <summary>
		/// Fetches the QuestBook.Top flags, then either restores a saved selection or switches on
		/// the first available tab. Setting a toggle's isOn raises its value-changed stream, which
		/// the handlers subscribed in SetListner react to.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {

			var sound = Container.Get<SoundService>();
			sound.Bgm.PlayMypageBGM();

			m_args = eventData.args as Args;

			if (m_args.beforeSelectedData != null) {
				m_beforeSelectedData = m_args.beforeSelectedData;
			}

			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.Top(), response);

			m_hasMain = (bool)response.result["QuestBook.has_main"];
			m_hasCharacters = (bool)response.result["QuestBook.has_characters"];

			view.modalObject.SetActive(true);

			// More than one entry is required. A dictionary holding only "part_type", for example,
			// falls through to default tab selection.
			if (m_beforeSelectedData != null && m_beforeSelectedData.Count > 1) {
				Container.Get<ModalService>().OpenLoading();
				// Started rather than yielded, so this coroutine finishes while restoration
				// continues. LoadSelectedData hides the modal and closes the loading indicator
				// itself.
				StartCoroutine(LoadSelectedData());

			} else {
				// Tab priority is main, then characters, then events. The event tab is used even
				// when both flags are false.
				if (m_hasMain) {
					view.mainButton.isOn = true;
				} else if (m_hasCharacters)  {
					view.charaButton.isOn = true;
				} else {
					view.eventButton.isOn = true;
				}
				view.modalObject.SetActive(false);
			}

			yield break;
		}
		/// <summary>
		/// Counts distinct part_id values across all main chapters. For example, part ids 1, 1, 2,
		/// 3 give m_limitPartId = 3, and SetMainParts then creates buttons numbered 1 to 3.
		/// </summary>
		IEnumerator GetMainParts() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetMainChapters(), response);
			var parts = new Dictionary<int, int>();
			var chapters = (JsonCollection)response.result;
			foreach (var chapter in chapters) {
				if (!parts.ContainsKey(chapter["part_id"])) {
					parts.Add(chapter["part_id"], chapter["part_id"]);
				}
			}
			m_limitPartId = parts.Count;
			yield break;
		}

		/// <summary>
		/// Requests every main chapter again and keeps only those whose part_id equals
		/// m_selectPartId.
		/// </summary>
		IEnumerator GetMainChapters() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetMainChapters(), response);
			List<JsonObject> chapters = (JsonCollection)response.result;
			chapters = chapters.Where(i => i["part_id"] == m_selectPartId).ToList();
			var c = new JsonCollection(chapters);
			m_chapters = c;
			yield break;
		}

		IEnumerator GetMainStages() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetMainStages(m_selectChapterId), response);
			m_stages = (JsonCollection)response.result;
			yield break;
		}

		/// <summary>
		/// The character list is fetched once and cached. Each later call only filters by job_id ==
		/// m_selectPartId and sorts by "extra", then by "card_no", ascending.
		/// </summary>
		IEnumerator GetCharacters() {

			if (m_characters == null || m_characters.Count == 0) {
				var response = engine.rpc.ObtainResponse();
				yield return engine.rpc.CallWait(QuestBook.GetCharacters(), response);
				m_characters = (JsonCollection)response.result;
			}

			var c = new JsonCollection(m_characters.Where(i => i["job_id"] == m_selectPartId).ToList());
			c.Sort((a, b) => {
				var result = 0;
				result = a["extra"] - b["extra"];
				if (result != 0) return result;
				return a["card_no"] - b["card_no"];
			});

			m_chapters = c;
			yield break;
		}

		IEnumerator GetCharacterStages() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetCharacterStages(m_selectChapterId), response);
			m_stages = (JsonCollection)response.result;
			yield break;
		}

		/// <summary>
		/// A single response carries two keyed results: the unlock item shown by the unlock popup,
		/// and the list of event years.
		/// </summary>
		IEnumerator GetEventYears() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.EventYears(), response);
			m_unlockItem = (JsonDictionary)response.result["QuestBook.get_event_unlock_item"];
			var years = (JsonCollection)response.result["QuestBook.get_event_years"];
			var y = new JsonCollection(years);
			m_eventYears = y;
			yield break;
		}

		IEnumerator GetEventChapters() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetEventChapters(m_selectPartId), response);
			m_chapters = (JsonCollection)response.result;
			yield break;
		}

		IEnumerator GetEventStages() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetEventStages(m_selectChapterId), response);
			m_stages = (JsonCollection)response.result;
			yield break;
		}

		private void OnViewAdd() {
			SetListner();
		}

		private void SetListner() {

			// Only the main and character tabs are gated by the Top flags. The event tab's
			// interactable state is not changed here.
			view.mainButton.interactable = m_hasMain;
			view.charaButton.interactable = m_hasCharacters;

			view.readButton.OnClickAsObservable().Subscribe(_ => OnClickReadButton());
			view.openButton.OnClickAsObservable().Subscribe(_ => OnClickUnlockButton());

			view.backButton.OnClickAsObservable().Subscribe(_ => OnClickBackButton());

			view.header.backButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<LibraryAction>());
			view.catalogButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<CollectionListAction>());

			view.mainButton.OnValueChangedAsObservable().Subscribe(OnClickMainButton);
			view.charaButton.OnValueChangedAsObservable().Subscribe(OnClickCharaButton);
			view.eventButton.OnValueChangedAsObservable().Subscribe(OnClickEventButton);

		}

		/// <summary>
		/// Rebuilds the saved tab, chapter and stage views, then selects the saved quest. int.Parse
		/// requires "part_id", "chapter_id" and "quest_id" to be present as integer strings. A zero
		/// part or chapter id stops the restore, leaving only the tab state from OnViewLoad.
		/// </summary>
		IEnumerator LoadSelectedData() {

			m_selectPartId = int.Parse(m_beforeSelectedData["part_id"]);
			m_selectChapterId = int.Parse(m_beforeSelectedData["chapter_id"]);
			m_selectQuestId = int.Parse(m_beforeSelectedData["quest_id"]);

			if (m_selectPartId == 0 || m_selectChapterId == 0) {
				view.modalObject.SetActive(false);
				Container.Get<ModalService>().CloseLoading(false);
				yield break;
			}

			switch (m_beforeSelectedData["part_type"]) {
				case "main":
					// Turning the tab on also fires its value-changed handler, which starts
					// building the part list in a separate coroutine. Only the main path waits 0.1
					// seconds afterwards.
					yield return ChangeButton("main", true);
					yield return new WaitForSeconds(0.1f);
					// The chapter list is built before Refresh hides it. This keeps it populated,
					// so the back button on the stage list returns to the saved chapter list.
					yield return SetMainChapter();
					Refresh();
					yield return SetMainStages();
					break;
				case "chara":
					yield return ChangeButton("chara", true);
					yield return SetCharacterChapters();
					Refresh();
					yield return SetCharacterStages();
					break;
				case "event":
					yield return ChangeButton("event", true);
					yield return SetEventChapter();
					Refresh();
					yield return SetEventStages();
					break;
			}

			// Matches on the saved quest id. Every stage entry with that id has Select called on
			// it.
			foreach (var content in _questContents) {
				if ((int)content.stageInfo["quest_id"] == m_selectQuestId) {
					content.Select();
				}
			}



			yield return UpdateObject();

			view.modalObject.SetActive(false);
			Container.Get<ModalService>().CloseLoading(false);

			yield break;
		}

		/// <summary>
		/// Sets the toggle for "main", "chara" or "event". Any other type string changes nothing.
		/// </summary>
		IEnumerator ChangeButton(string type, bool on) {
			switch (type) {
				case "main":
					view.mainButton.isOn = on;
					yield break;
				case "chara":
					view.charaButton.isOn = on;
					yield break;
				case "event":
					view.eventButton.isOn = on;
					yield break;
			}
			yield break;
		}

		/// <summary>
		/// The value-changed stream also reports false when a toggle turns off. Only the switch-on
		/// event rebuilds the view.
		/// </summary>
		private void OnClickMainButton(bool changed) {
			if (!changed) return;
			SetSelectedData("part_type", "main");
			Refresh();
			StartCoroutine(SetMainParts());
		}

		private void OnClickCharaButton(bool changed) {
			if (!changed) return;
			SetSelectedData("part_type", "chara");
			Refresh();
			SetCharacterParts();
		}

		private void OnClickEventButton(bool changed) {
			if (!changed) return;
			SetSelectedData("part_type", "event");
			Refresh();
			StartCoroutine(SetEventYears());
		}

		private void OnClickReadButton() {

			var sound = Container.Get<SoundService>();
			sound.Bgm.Stop();

			// The selection dictionary is passed along so that returning to this action can
			// restore the same position.
			var scenarioArgs = new ScenarioAction.Args(m_selectQuestId, m_beforeSelectedData);
			dispatcher.MoveAction<ScenarioAction>(scenarioArgs);
		}

		private void OnClickUnlockButton() {
			var modalArgs = new UnlockPopupAction.Args(m_unlockItem);
			// The callback's result is cast to UnlockPopupAction.Result. The unlock RPC runs only
			// when success is set.
			dispatcher.AddPopupAction<UnlockPopupAction>(modalArgs, null, (r) => {
				var result = r as UnlockPopupAction.Result;
				if (result.success) {
					StartCoroutine(UnlockQuest());
				}
			});
		}

		/// <summary>
		/// Steps back exactly one level: chapters to parts, or stages to chapters. When the part
		/// area is shown, neither branch applies and only the button and arrow state is recomputed.
		/// </summary>
		private void OnClickBackButton() {

			if (view.chapterArea.gameObject.activeSelf) {
				view.chapterArea.gameObject.SetActive(false);
				view.partArea.gameObject.SetActive(true);
			} else if (view.stageArea.gameObject.activeSelf) {
				view.stageArea.gameObject.SetActive(false);
				view.chapterArea.gameObject.SetActive(true);
			}

			UpdateBackButton();
			UpdateArrows();
		}

		IEnumerator SetMainParts() {

			// The part count is fetched once and cached for the rest of the action.
			if (m_limitPartId == 0) {
				yield return GetMainParts();
			}

			_partContents.ForEach(Destroy);
			_partContents.Clear();

			view.partArea.SetActive(true);

			// Buttons use sequential ids from 1 up to the distinct-part count, not the part_id
			// values returned by the server.
			for (int i = 1; i <= m_limitPartId; i++) {
				var content = Instantiate(view.partPrefab);
				content.transform.SetParent(view.partContents.transform, false);
				var partContent = content.GetComponent<QuestBookPartContent>();
				partContent.Initialize("main", i);
				partContent.ClickMainStageEvent += OnClickPartButton;
				_partContents.Add(content);
			}

			yield return UpdateObject();
		}

		IEnumerator SetMainChapter() {

			yield return GetMainChapters();

			_chapterContents.ForEach(Destroy);
			_chapterContents.Clear();

			view.chapterArea.SetActive(true);

			foreach (JsonDictionary chapter in m_chapters) {
				var content = Instantiate(view.prefab);
				content.transform.SetParent(view.chapterContents.transform, false);
				var chapterContent = content.GetComponent<QuestBookContent>();
				chapterContent.Initialize("chapter", chapter);
				chapterContent.ClickMainStageEvent += OnClickChapterButton;
				_chapterContents.Add(content);
			}

			yield return UpdateObject();
		}

		IEnumerator SetMainStages() {

			yield return GetMainStages();

			_questContents.ForEach(a => Destroy(a.gameObject));
			_questContents.Clear();

			view.stageArea.SetActive(true);

			foreach (JsonDictionary stage in m_stages) {
				QuestBookContent questContent = CreateQuestStage("stage", stage);
				_questContents.Add(questContent);
			}

			_questContents.ForEach(a => {
				a.SelectEvent += OnSelect;
			});

			yield return UpdateObject();
		}

		/// <summary>
		/// Builds one part button per fixed job id without any RPC. This runs synchronously, unlike
		/// the other list builders.
		/// </summary>
		void SetCharacterParts() {

			_partContents.ForEach(Destroy);
			_partContents.Clear();

			view.partArea.SetActive(true);

			foreach (var job in m_jobs) {
				var content = Instantiate(view.partPrefab);
				content.transform.SetParent(view.partContents.transform, false);
				var partContent = content.GetComponent<QuestBookPartContent>();
				partContent.Initialize("character", job);
				partContent.ClickMainStageEvent += OnClickJobButton;
				_partContents.Add(content);
			}

			// Arrows are forced on here instead of going through UpdateObject, so the back button
			// stays hidden as left by Refresh.
			view.partArrows.SetActive(true);
		}

		IEnumerator SetCharacterChapters() {

			yield return GetCharacters();

			_chapterContents.ForEach(Destroy);
			_chapterContents.Clear();

			view.chapterArea.SetActive(true);

			foreach (JsonDictionary chapter in m_chapters) {
				var content = Instantiate(view.charaPrefab);
				content.transform.SetParent(view.chapterContents.transform, false);
				content.GetComponent<Scenario.Character>().ClickCharaButtonEvent += OnClickCaractorButton;
				content.GetComponent<Scenario.Character>().SetCharacterInfo(chapter);
				_chapterContents.Add(content);
			}

			yield return UpdateObject();
		}

		IEnumerator SetCharacterStages() {

			yield return GetCharacterStages();

			_questContents.ForEach(a => Destroy(a.gameObject));
			_questContents.Clear();

			view.stageArea.SetActive(true);

			foreach (JsonDictionary stage in m_stages) {
				QuestBookContent questContent = CreateQuestStage("character_stage", stage);
				_questContents.Add(questContent);
			}

			_questContents.ForEach(a => {
				a.SelectEvent += OnSelect;
			});

			yield return UpdateObject();
		}

		IEnumerator SetEventYears() {

			_partContents.ForEach(Destroy);
			_partContents.Clear();

			view.partArea.SetActive(true);

			// Event years are fetched only while the cached list is empty. Later visits to the tab
			// reuse them.
			if (m_eventYears == null || m_eventYears.Count() == 0) {
				yield return GetEventYears();
			}

			foreach (var e in m_eventYears) {
				var content = Instantiate(view.partPrefab);
				content.transform.SetParent(view.partContents.transform, false);
				var partContent = content.GetComponent<QuestBookPartContent>();
				partContent.Initialize("event", e["year"]);
				partContent.ClickMainStageEvent += OnClickEventYearButton;
				_partContents.Add(content);
			}

			yield return UpdateObject();
		}

		IEnumerator SetEventChapter() {

			yield return GetEventChapters();

			_chapterContents.ForEach(Destroy);
			_chapterContents.Clear();

			view.chapterArea.SetActive(true);

			// Each event chapter dictionary is given a 1-based "chapter_id" for its display.
			// Selecting a chapter still uses "special_quest_id".
			int i = 1;
			foreach (JsonDictionary chapter in m_chapters) {
				var content = Instantiate(view.prefab);
				content.transform.SetParent(view.chapterContents.transform, false);
				var chapterContent = content.GetComponent<QuestBookContent>();
				chapter.AddObject("chapter_id", i);
				chapterContent.Initialize("event_chapter", chapter);
				chapterContent.ClickMainStageEvent += OnClickEventChapterButton;
				_chapterContents.Add(content);
				i++;
			}

			yield return UpdateObject();
		}

		IEnumerator SetEventStages() {


			yield return GetEventStages();

			_questContents.ForEach(a => Destroy(a.gameObject));
			_questContents.Clear();

			view.stageArea.SetActive(true);

			foreach (JsonDictionary stage in m_stages) {
				QuestBookContent questContent = CreateQuestStage("event_stage", stage);
				_questContents.Add(questContent);
			}

			_questContents.ForEach(a => {
				a.SelectEvent += OnSelect;
			});

			yield return UpdateObject();
		}

		/// <summary>
		/// Creates a stage entry in the stage container and wires its click to OnClickStageButton.
		/// The type string tells QuestBookContent which layout to use.
		/// </summary>
		private QuestBookContent CreateQuestStage(string type, JsonDictionary stage) {
			var content = Instantiate(view.prefab);
			var questContent = content.GetComponent<QuestBookContent>();
			questContent.Initialize(type, stage);
			questContent.ClickMainStageEvent += OnClickStageButton;
			content.transform.SetParent(view.stageContents.transform, false);
			return questContent;
		}

		/// <summary>
		/// Unlocks the selected stage within the selected chapter. It then reloads the unlock item
		/// so a later popup shows current values, and rebuilds the stage list through the event
		/// path.
		/// </summary>
		IEnumerator UnlockQuest() {
			int[] ids = new int[] { m_selectStageId };
			yield return engine.rpc.CallWait(QuestBook.Unlock(m_selectChapterId, ids));
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(UpdateEventUnlockItem());
			Refresh();
			yield return StartCoroutine(SetEventStages());
		}

		private void OnClickPartButton(QuestBookPartContent partContent) {
			m_selectPartId = partContent.id;
			SetSelectedData("part_id", m_selectPartId.ToString());
			Refresh();
			StartCoroutine(SetMainChapter());
		}

		private void OnClickChapterButton(QuestBookContent chapterContent) {
			m_selectChapterId = chapterContent.stageInfo["chapter_id"];
			SetSelectedData("chapter_id", m_selectChapterId.ToString());
			Refresh();
			StartCoroutine(SetMainStages());
		}

		/// <summary>
		/// Character stages leave the description empty, as cleared by the prior Refresh. The
		/// entry's unlock overlay decides whether the read button or the open button is shown.
		/// </summary>
		private void OnClickStageButton(QuestBookContent chapterContent) {

			if (chapterContent.contentType != "character_stage") {
				view.questDetail.text = chapterContent.stageInfo["description"];
			}

			view.readButton.gameObject.SetActive(!chapterContent.unlock.activeSelf);
			view.openButton.gameObject.SetActive(chapterContent.unlock.activeSelf);

			view.readButton.interactable = true;
			// The stage id is kept for UnlockQuest, while only the quest id is written to the
			// saved selection.
			m_selectQuestId = chapterContent.stageInfo["quest_id"];
			m_selectStageId = chapterContent.stageInfo["stage_id"];
			SetSelectedData("quest_id", m_selectQuestId.ToString());
		}

		private void OnClickJobButton(QuestBookPartContent partContent) {
			m_selectPartId = partContent.id;
			SetSelectedData("part_id", m_selectPartId.ToString());
			Refresh();
			StartCoroutine(SetCharacterChapters());
		}

		/// <summary>
		/// In the character tab, the character's card id serves as the chapter id sent to
		/// GetCharacterStages.
		/// </summary>
		private void OnClickCaractorButton(Scenario.Character chapterContent) {
			m_selectChapterId = chapterContent.charaInfo["card_id"];
			SetSelectedData("chapter_id", m_selectChapterId.ToString());
			Refresh();
			StartCoroutine(SetCharacterStages());
		}

		private void OnClickEventYearButton(QuestBookPartContent partContent) {
			m_selectPartId = partContent.id;
			SetSelectedData("part_id", m_selectPartId.ToString());
			Refresh();
			StartCoroutine(SetEventChapter());
		}

		private void OnClickEventChapterButton(QuestBookContent chapterContent) {
			m_selectChapterId = chapterContent.stageInfo["special_quest_id"];
			SetSelectedData("chapter_id", m_selectChapterId.ToString());
			Refresh();
			StartCoroutine(SetEventStages());
		}

		/// <summary>
		/// Resets the screen to a blank state by hiding every area, arrow set and action button and
		/// clearing the description. Each navigation step calls this before it shows the next area.
		/// </summary>
		private void Refresh() {

			view.partArea.gameObject.SetActive(false);
			view.chapterArea.gameObject.SetActive(false);
			view.stageArea.gameObject.SetActive(false);

			view.backButton.gameObject.SetActive(false);

			view.readButton.interactable = false;
			view.readButton.gameObject.SetActive(false);
			view.openButton.gameObject.SetActive(false);

			view.partArrows.SetActive(false);
			view.chapterArrows.SetActive(false);
			view.stageArrows.SetActive(false);

			view.questDetail.text = string.Empty;
		}

		/// <summary>
		/// A coroutine wrapper, so the Set* coroutines can yield it as their last step.
		/// </summary>
		private IEnumerator UpdateObject() {
			UpdateBackButton();
			UpdateArrows();
			yield break;
		}

		/// <summary>
		/// The back button is visible whenever the part list is not the active area.
		/// </summary>
		private void UpdateBackButton() {
			view.backButton.gameObject.SetActive(!view.partArea.gameObject.activeSelf);
		}

		/// <summary>
		/// Arrows appear only for the active area, and only past a fixed count per level: more than
		/// 6 parts, 12 chapters or 9 stages. For example, 7 parts show the part arrows, while 9
		/// stages do not show the stage arrows.
		/// </summary>
		private void UpdateArrows() {
			view.partArrows.SetActive(view.partArea.gameObject.activeSelf && _partContents.Count > 6);
			view.chapterArrows.SetActive(view.chapterArea.gameObject.activeSelf && _chapterContents.Count > 12);
			view.stageArrows.SetActive(view.stageArea.gameObject.activeSelf && _questContents.Count > 9);
		}



		IEnumerator UpdateEventUnlockItem() {
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(QuestBook.GetEventUnlockItem(), response);
			m_unlockItem = (JsonDictionary)response.result;
			yield break;
		}

		/// <summary>
		/// Clears the selection on every stage entry. The item argument is not used.
		/// </summary>
		void OnSelect(JsonDictionary item) {
			foreach (var content in _questContents) {
				content.Unselect();
			}
		}

		/// <summary>
		/// Adds the key or overwrites it, so each selection level keeps only its latest value.
		/// </summary>
		void SetSelectedData(string key, string value) {
			if (m_beforeSelectedData.ContainsKey(key)) {
				m_beforeSelectedData[key] = value;
			} else {
				m_beforeSelectedData.Add(key, value);
			}
		}

		/// <summary>
		/// Carries the selection dictionary into OnViewLoad. A null dictionary leaves the action's
		/// own empty one in place.
		/// </summary>
		public class Args : ActionArgs {
			public readonly Dictionary<string, string> beforeSelectedData;

			public Args(Dictionary<string, string> _beforeSelectedData) {
				beforeSelectedData = _beforeSelectedData;
			}
		}
	}

}
