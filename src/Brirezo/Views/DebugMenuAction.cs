/*
 * Debug menu. On view load it wires each button to a move to a test or sample action, a popup, a
 * cache clear, the opening movie or a frame rate toggle. The frame rate label is set once at load
 * from the current rate and again on every change.
 */
using System.Collections;
using Brirezo.Core;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Services;
using Brirezo.Helpers;
using UnityEngine;
using UniRx;

namespace Brirezo.Views {

	public class DebugMenuAction : Action<DebugMenuView> {
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			this.view.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
			
			this.view.testLwfButton.OnClickAsObservable().Subscribe(_ => {
				dispatcher.MoveAction<TestLWFAction>();
			});

			this.view.testBattleButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<TestBattleAction>());
			this.view.testScenarioButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<TestScenarioAction>());
			this.view.testPaymentButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<TestPaymentAction>());
			this.view.testSkeletonButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<TestSkeletonAction>());

			this.view.sampleButton.OnClickAsObservable().Subscribe(_ => {
				dispatcher.MoveAction<SampleTopAction>();
			});

			// Clears Unity's asset bundle cache.
			this.view.deleteCacheButton.OnClickAsObservable().Subscribe(_ => Caching.CleanCache());

			this.view.openingMovieButton.OnClickAsObservable().Subscribe(_ => {
				// Joins the configured external asset base URI with the movie path; the log notes
				// that playback works only on a device.
				string externalAssetUri = PathHelper.Combine(engine.config.general.EXTERNAL_ASSET_URI, "/sp/movie/op.mp4");
				Handheld.PlayFullScreenMovie(externalAssetUri, Color.black, FullScreenMovieControlMode.CancelOnInput);
				Debug.Log("端末でのみ再生可");
			});

			this.view.titleButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<TitleAction>());

			// Shows the current rate on the label before any press.
			ChangeFrameRate(Application.targetFrameRate);
			// Switches to the configured target rate unless it is already active, in which case it
			// halves it with a shift: with a target of 60, 60 becomes 30, and 30 or any other
			// value becomes 60.
			this.view.changeFrameRateButton.OnClickAsObservable().Subscribe(_ => {
				// 表示している値と反対の値に変更
				ChangeFrameRate(Application.targetFrameRate != engine.config.general.TARGET_FRAME_RATE ? engine.config.general.TARGET_FRAME_RATE : engine.config.general.TARGET_FRAME_RATE >> 1);
			});

			this.view.paymentTestButton.OnClickAsObservable().Subscribe(_ => dispatcher.MoveAction<AppleShopAction>());
			this.view.debugGuestIdSettingButton.OnClickAsObservable().Subscribe(_ => dispatcher.AddPopupAction<DebugGuestIdSettingAction>());
			this.view.linkageButton.OnClickAsObservable().Subscribe(_ => dispatcher.AddPopupAction<DebugLinkageAction>());

			yield break;
		}

		/// <summary>
		/// Updates the button label first, then Application.targetFrameRate.
		/// </summary>
		void ChangeFrameRate(int frameRate) {
			this.view.changeFrameRateButton.GetComponentInChildren<Text>().text = string.Format("フレームレート変更\n(now:{0})", frameRate.ToString());
			Application.targetFrameRate = frameRate;
		}
	}
}
