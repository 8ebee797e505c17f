/*
 * Runs a quest scenario screen. OnViewLoad enters the quest over RPC, loads the BGMs and the
 * visual-effect bundle, queues unit and president images, wires the view's buttons, initializes
 * the scenario engine and waits for the resources. Adding the view activates the engine, and the
 * move transition plays it. The auto buttons set chat autoPlay to 0, 1 or 2 and exclude each
 * other. While the log or end popup is open, auto play is forced to 0. Time scale switches between
 * talk and battle values unless all-fast mode is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;
using Brirezo.Scenario;

namespace Brirezo.Views
{
	public class ScenarioAction : Brirezo.Core.Action<ScenarioView>
	{

		public class Args : ActionArgs
		{
			public readonly int questId;
			public readonly Dictionary<string,string> beforeSelectedData;


			public Args (int questId, Dictionary<string, string> beforeSelectedData)
			{
				this.questId = questId;
				this.beforeSelectedData = beforeSelectedData;
			}
		}

		ScenarioAction.Args m_args;
		Brirezo.Scenario.ScenarioEngine m_scenarioEngine;
		Brirezo.Scenario.ScenarioResourceLoader m_resources;
		public Brirezo.Scenario.ScenarioEngine scenarioEngine 
		{
			get {
				// The engine is looked up once with FindObjectOfType and then cached. Unity's
				// overloaded null check makes it look again if the cached object was destroyed.
				return m_scenarioEngine != null ? m_scenarioEngine : m_scenarioEngine = FindObjectOfType<Brirezo.Scenario.ScenarioEngine>();
			}
		}

		public Brirezo.Scenario.ScenarioResourceLoader resources 
		{
			get {
				return m_resources != null ? m_resources : m_resources = FindObjectOfType<Brirezo.Scenario.ScenarioResourceLoader>();
			}
		}

		int m_questId;
		bool m_isTalkMode = false;
		bool m_isAllFastMode = false;
		bool m_isLogPop=false;
		bool m_isEndPop=false;
		bool m_isClicked = false;
		int m_TalkFastMode = 0;
		int m_BattleFastMode = 0;
		float m_BattleTimeScale = 1F;
		float m_TalkTimeScale = 1F;

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			m_args = (ScenarioAction.Args)eventData.args;
			m_questId = m_args.questId;

			var response = engine.rpc.ObtainResponse ();
			yield return engine.rpc.CallWait (
				QuestBook.Enter (m_questId), 
				response
			);

			var questJson = (JsonDictionary)response.result;

			yield return scenarioEngine.LoadBgms (questJson);
			yield return StartCoroutine (loadVisualEffectAsset());

			// Unit data sits under "base" when that key exists. Otherwise it is read from the
			// top-level "units".
			var unitsJson = (JsonCollection)(questJson.ContainsKey ("base") ? questJson ["base"] ["units"] : questJson ["units"]);
			foreach (JsonDictionary unitJson in unitsJson) {
				var unit = new Brirezo.Models.Unit (unitJson);
				resources.AddLoadUri (unit, unit.side, "idle");
			}
			resources.AddLoadUriPresidentImages ();

			view.autoButton.ChangeValueEvent += OnChangeAutoButton;
			view.auto2Button.ChangeValueEvent += OnChangeAuto2Button;
			view.endButton.ClickEvent+= OnClickEndButton;
			view.chatUI.LogButtonClickEvent += OnClickLogButton;
			view.chatUI.ClickableAreaClickEvent += OnClickClickableArea;

			view.chatUI.fader.HideImmediate ();

			scenarioEngine.Initialize (m_args.questId,questJson);
			scenarioEngine.ShowChoicesEvent += OnShowChoices;
			scenarioEngine.QuestClearEvent += OnQuestClear;

			Color tempColor = scenarioEngine.screenOverlay.image.color;
			// Keeps the overlay's color but makes it fully opaque.
			scenarioEngine.screenOverlay.image.color = new Color (tempColor.r, tempColor.g, tempColor.b, 1.0f);

			yield return resources.LoadWait ();

		}

		//戦闘開始と一緒に戦闘画面のエフェクトセットのアセットロードを開始する
		public IEnumerator loadVisualEffectAsset()
		{
			var req = new ParallelRequest ();
			req.LoadIndex (null);
			req.LoadBundleAsync ("LwfdatasVisualEffect/VisualEffects/", null, false);
			req.Request(null);
			while (!req.isDone) {
				yield return null;
			}
		}

		private void OnViewAdd ()
		{
			scenarioEngine.Activate ();
		}

		private void OnViewMoved ()
		{
			scenarioEngine.Play ();
		}

		private void OnViewRemove ()
		{
			// Restores normal game speed, which the talk and battle time scales may have changed.
			UnityEngine.Time.timeScale = 1F;
			resources.UnloadAllBattleSounds ();
			engine.spriteCache.RemoveAll (false);
		}

		private void OnShowChoices (JsonCollection choicesJson, System.Action<string> callback)
		{
			var args = new ScenarioChoicesAction.Args (choicesJson);

			// The ChoiceEvent handler is attached only after the choices action has loaded. The
			// action is removed before the chosen label goes back to the engine.
			dispatcher.AddAction<ScenarioChoicesAction> (args, (_) => {
				dispatcher.GetAction<ScenarioChoicesAction> ().ChoiceEvent += ((string labelName) => {
					dispatcher.RemoveAction<ScenarioChoicesAction> ();
					callback.Invoke (labelName);
				});
			});
		}

		private void OnQuestClear (System.Action onComplete)
		{
			engine.sound.Bgm.Stop ();

			scenarioEngine.chat.Hide ();

			var args = new QuestBookAction.Args (m_args.beforeSelectedData);

			// Leaves the scenario for the quest book and passes back the selection data received
			// at entry.
			dispatcher.MoveAction<QuestBookAction> (args);
		}

		private void ShowEndPopup (System.Action callback)
		{
			dispatcher.AddPopupAction<ScenarioClosePopupAction> (
				null, 
				null, 
				(r) => {
					var result = r as ScenarioClosePopupAction.Result;
					// A successful result leaves for the quest book. Any other result runs the
					// callback, which resumes the scenario.
					if (result.success) {
						engine.sound.Bgm.Stop ();
						var args = new QuestBookAction.Args (m_args.beforeSelectedData);

						dispatcher.MoveAction<QuestBookAction> (args);
					} else
						callback.Invoke ();
				}
			);
		}

		private void OnClickEndButton ()
		{
			m_isEndPop = true;

			this.view.autoButton.off ();
			this.view.auto2Button.off ();
			scenarioEngine.chat.autoPlay = 0;
			// During a battle the engine is paused lazily and the popup opens in its callback.
			// Before a battle, it is paused at once.
			if (scenarioEngine.isBattleStarted) {
				scenarioEngine.LazyPause (() => {
					ShowEndPopup (() => {
						ResumeEnd();
					});
				});
			} else {
				scenarioEngine.Pause ();
				ShowEndPopup (() => {
					ResumeEnd();
				});
			}

		}

		private void ResumeEnd()
		{
			m_isEndPop = false;
			this.view.endButton.Reset();
			// This mirrors OnClickEndButton: Resume after a lazy pause during a battle, otherwise
			// Play again.
			if (scenarioEngine.isBattleStarted) {
				scenarioEngine.Resume ();
			} else {
				scenarioEngine.Play ();
			}
		}


		private void OnChangeAutoButton (bool on)
		{
			// Turning either auto button on switches the other off, so at most one auto mode
			// drives the chat.
			if (this.view.auto2Button.on == true) {
				this.view.auto2Button.off ();
			}
			// While a log or end popup is open, auto play stays off whatever the button says.
			if (m_isLogPop || m_isEndPop) {
				scenarioEngine.chat.autoPlay = 0;
			} else {
				scenarioEngine.chat.autoPlay = (on == false ? 0 : 1);
			}
		}

		private void OnChangeAuto2Button (bool on)
		{
			if (this.view.autoButton.on == true) {
				this.view.autoButton.off ();
			}
			if (m_isLogPop || m_isEndPop) {
				scenarioEngine.chat.autoPlay = 0;
			} else {
				scenarioEngine.chat.autoPlay = (on == false ? 0 : 2);
			}
		}

		private void OnClickLogButton ()
		{
			m_isLogPop = true;
			m_TalkTimeScale = 1f;
			this.view.autoButton.off ();
			this.view.auto2Button.off ();
			scenarioEngine.chat.autoPlay = 0;
			ShowLogPopup ();
		}
		private void OnClickClickableArea ()
		{
			this.view.autoButton.off ();
			this.view.auto2Button.off ();
			scenarioEngine.chat.autoPlay = 0;
		}

		private void ShowLogPopup ()
		{
			var args = new LogPopupAction.Args (scenarioEngine.chat.logTextData);
			dispatcher.AddPopupAction<LogPopupAction> (
				args,
				null, 
				(r)=>
				{
					this.m_isLogPop = false;
					scenarioEngine.chat.isLogPop = false;
					// Reapplies the auto setting after the popup closes. It passes true only when
					// m_TalkFastMode is positive; otherwise auto play stays 0.
					OnChangeAutoButton(m_TalkFastMode <= 0 ? false : true);
				}
			);
		}

		public void setTimeScale ()
		{
			// Talk mode uses m_TalkTimeScale and battle uses m_BattleTimeScale.
			if (!m_isTalkMode) {
				UnityEngine.Time.timeScale = m_BattleTimeScale;
			} else {
				UnityEngine.Time.timeScale = m_TalkTimeScale;
			}
		}

		public void OnChatUIHide ()
		{
			var logPopupAction = dispatcher.GetAction<LogPopupAction>();
			// Hiding the chat also closes any open log popup and tells the chat the log was
			// cancelled.
			if (logPopupAction != null)
			{
				dispatcher.RemoveAction<LogPopupAction>();
				scenarioEngine.chat.OnCompleteLogCancel ();
			}
			setTalkModeTimeScale (false);
		}

		public void OnChatUIShow ()
		{
			setTalkModeTimeScale (true);
		}

		private void setTalkModeTimeScale (bool _isTalk)
		{
			// In all-fast mode the talk flag and time scale are left unchanged.
			if (!m_isAllFastMode) {
				m_isTalkMode = _isTalk;
				setTimeScale ();
			}
		}
	}
}
