/*
 * Drives the achievement screen. On view load it fetches every achievement through one RPC, loads
 * and starts the BGM, and hands the same collection to the frame, list and data panels. It then
 * shows frame mode and wires the buttons and events. isDataMode and DataModeAt record whether the
 * detail panel is open and where it was opened from, which decides what close does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Components;

namespace Brirezo.Views
{
	public class AchievementAction : Brirezo.Core.Action<AchievementView>
	{
		private string BGM_Name = "scenario1";
		private JsonCollection m_achievement_all;
		private bool isDataMode = false;
		private string DataModeAt = string.Empty;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(Achievement.GetAll(), response);
			m_achievement_all = (JsonCollection)response.result;

			yield return StartCoroutine(loadSounds());

			engine.sound.Bgm.Play(BGM_Name, false, 0f, 0f);

			view.listMode.setAchievement(m_achievement_all);
			view.frameMode.setAchievement(m_achievement_all);
			view.dataMode.setAchievement(m_achievement_all);

			view.listMode.gameObject.SetActive(false);
			view.frameMode.gameObject.SetActive(true);

			// Runs after setAchievement so the frame panel is built from the loaded data.
			// Listeners are added only once everything is in place.
			view.frameMode.Init();

			SetListener();
		}

		private IEnumerator loadSounds()
		{
			var sound = Or.DI.Container.Get<SoundService>();
			yield return StartCoroutine(sound.loadBGMs(new string[]{BGM_Name}));
		}
		
		private void SetListener()
		{
			view.header.homeButton.onClick.AddListener(OnClickHomeButton);
			view.header.closeButton.onClick.AddListener(OnClickCloseButton);
			
			view.frameMode.ListModeButton.onClick.AddListener(OnClickListMode);

			view.listMode.ListItemSelectEvent += OnInitDataMode;
			view.frameMode.FigureClickEvent += OnInitDataMode;

			view.dataMode.DataZoomEvent += OnDataZoomMode;
		}

		public void OnClickListMode(){
			view.frameMode.gameObject.SetActive(false);
			view.listMode.gameObject.SetActive(true);
			view.header.ChangeRightButton(PopupHeader.RightButton.CLOSE);
			view.listMode.Init();
		}

		public void OnClickFrameMode(){
			view.listMode.gameObject.SetActive(false);
			view.frameMode.gameObject.SetActive(true);
			view.header.ChangeRightButton(PopupHeader.RightButton.MENU);
		}
		
		public void OnClickCloseButton(){
			// In data mode, close only leaves the detail panel. The MENU button returns only when
			// the panel was opened from "Frame"; otherwise the header keeps CLOSE for list mode.
			// Outside data mode, close returns to frame mode.
			if(isDataMode){
				StopCoroutine("OnInitDataModeLoad");
				view.dataMode.close();
				view.dataMode.gameObject.SetActive(false);
				isDataMode = false;
				if(DataModeAt == "Frame"){
					view.header.ChangeRightButton(PopupHeader.RightButton.MENU);
				}
				DataModeAt = string.Empty;
			}else{
				OnClickFrameMode();
			}
		}
		
		private void OnClickHomeButton()
		{	
			dispatcher.MoveAction<MypageAction>(null);	
		}

		public void OnInitDataMode(string _achievement_id,string _mode = ""){
			isDataMode = true;DataModeAt = _mode;
			// Stopping by name works only because the coroutine is started with the string
			// overload, so a second selection cancels the first load before it shows its panel.
			StopCoroutine("OnInitDataModeLoad");
			StartCoroutine("OnInitDataModeLoad",_achievement_id);
		}
			
		private IEnumerator OnInitDataModeLoad(string _achievement_id){
			// The large figure bundle is loaded before the panel is shown; for example, id "a1"
			// loads "AchievementFigureLarge/a1".
			yield return StartCoroutine(loadAssetImages("AchievementFigureLarge/" + _achievement_id));
			view.dataMode.gameObject.SetActive(true);
			view.dataMode.DataInit(_achievement_id);
			view.header.ChangeRightButton(PopupHeader.RightButton.CLOSE);
		}
		
		public void OnDataZoomMode(bool _isActive){
			view.header.gameObject.SetActive(!_isActive);
		}
		private IEnumerator loadAssetImages(string _path)
		{
			var req = new ParallelRequest();

			req.LoadIndex(null);
			req.LoadBundleAsync(_path, null, false);

			req.Request(null);

			while( !req.isDone )
				yield return null;
		}

	}
}
