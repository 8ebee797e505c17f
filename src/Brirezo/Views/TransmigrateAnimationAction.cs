/*
 * Plays the cut-scene for a card's transmigration, then hands control back to the card list.
 * OnViewLoad fetches the background, the chat sprite and the unit's idle and run palette textures
 * in one parallel request, and preloads the sound effects. It then fills in the board and spawns a
 * unit from the card JSON. OnViewAdd starts PlayAnimation, which awaits each step in turn: the
 * run, the board fade-in, the board hold, the board fade-out, the start effect, the complete
 * effect and the chat message. The steps read m_unit, m_ToPosition, m_message and
 * m_TransmigrateCount, which are set during loading. When the chat text ends, the action moves to
 * TransmigrationAction.
 */
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Battle.Helpers;
using Or.Serialization;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Brirezo.Views
{
	public class TransmigrateAnimationAction : Action<TransmigrateAnimationView>
	{
		/// <summary>
		/// Converted from milliseconds, so 500 gives 0.5 s; each background FadeTo uses this
		/// duration.
		/// </summary>
		private static float BACKGROUND_FADE_WAIT = GetSecond(500f);
		/// <summary>
		/// The background fades from COLOR1 (white) to COLOR2 (mid grey) when the board appears,
		/// then to COLOR3 (darker grey) when it leaves, and back to COLOR1 before the message.
		/// </summary>
		private static Color BACKGROUND_FADE_COLOR1 = Color.white;
		private static Color BACKGROUND_FADE_COLOR2 = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		private static Color BACKGROUND_FADE_COLOR3 = new Color(0.3f, 0.3f, 0.3f, 1.0f);

		/** 歩行アニメのフレーム総数 */
		private const int MAX_WALK_FRAME_COUNT = 30;

		/// <summary>
		/// Carries the raw card JSON, the position name written on the board and the message played
		/// in the chat at the end.
		/// </summary>
		public class Args : ActionArgs {
			public readonly JsonDictionary card;
			public readonly string positionName;
			public readonly string message;

			public Args(JsonDictionary card, string positionName, string message) {
				this.card = card;
				this.positionName = positionName;
				this.message = message;
			}
		}

		/// <summary>
		/// Instance created from view.unitPrefab during loading; the run and complete steps move,
		/// animate and filter it.
		/// </summary>
		private Brirezo.Components.Unit m_unit;

		/// <summary>
		/// End point of the run, set during loading and used by PlayRunAnimation.
		/// </summary>
		private Vector3 m_ToPosition;
		private string m_message;

		private Sprite m_backgroundSprite;
		private PaletteImageTexture m_unitTextureIdle;
		private PaletteImageTexture m_unitTextureRun;
		/// <summary>
		/// Read from the card's transmigration_count; PlayTransmigrationStartEffect uses it to pick
		/// the effect linkage names.
		/// </summary>
		private int m_TransmigrateCount;
		/// <summary>
		/// Every asset request is queued on one ParallelRequest and awaited with RequestWait, so
		/// the callbacks have filled the sprite and texture fields before the code below uses them.
		/// The chat sprite callback keeps nothing.
		/// </summary>
		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			var args = eventData.args as Args;
			var cardJson = args.card;

			m_message = args.message;

			var req = new ParallelRequest ();

			// BG
			var BGPath = string.Format ("BattleBg/{0}/{0}.png", "office_boke");
			req.LoadBundleAssetAsync<Sprite> (BGPath,
				(string _, Sprite asset) => {
					m_backgroundSprite = asset;
				}
			);

			// キャラチャット
			req.LoadBundleAssetAsync<Sprite> (ImageHelper.GetCharaChatFullPath ((int)cardJson ["card_id"], "normal"), 
				(string _, Sprite asset) => {
				}
			);

			// キャラ画像
			req.LoadExternal<PaletteImageTexture> (
				ImageHelper.GetChara3DPath (cardJson, "idle", "enemy"),
				(string _, PaletteImageTexture asset) => {
					m_unitTextureIdle = asset;
				} 
			);
			req.LoadExternal<PaletteImageTexture> (
				ImageHelper.GetChara3DPath (cardJson, "run", "enemy"),
				(string _, PaletteImageTexture asset) => {
					m_unitTextureRun = asset;
				} 
			);

			// テクスチャ、チャットSPの読み込み
			yield return req.RequestWait();


			// SE
			yield return engine.sound.Se.LoadWait(new string[] {
				"_30800001",
				"_30800700",
				"_20071302",
				"_20030803",
				"_26010602",
				"_31002400",
				"_20040701",
				"_31001200"
			});


			view.background.SetSprite (m_backgroundSprite);

			var honorName = string.Empty;
			// The honor name stays empty when the key is missing or its value is empty.
			if (cardJson.ContainsKey ("honor_name") && !string.IsNullOrEmpty ((string)cardJson ["honor_name"])) {
				honorName = (string)cardJson ["honor_name"];
			}

			view.transmigrationBoard.Initialize (
				(string)cardJson["fullname"],
				honorName,
				args.positionName
			);

			m_TransmigrateCount = (int)cardJson ["transmigration_count"];

			// The side entry is forced to "right" in the card JSON before the Card model is built
			// from it.
			cardJson.Remove ("side");
			cardJson.AddObject ("side", "right");

			var card = new Card (cardJson);

			// NOTE それっぽく見せるため移動した感
			m_unit = GameObject.Instantiate<Brirezo.Components.Unit> (view.unitPrefab);
			// The keys "idle" and "run" are the names later passed to m_unit.Play.
			m_unit.Initialize (card, new Dictionary<string, PaletteImageTexture>(){
				{ "idle", m_unitTextureIdle },
				{ "run", m_unitTextureRun },
			});
			m_unit.transform.parent = view.battleCanvas.transform;

			// Both points use left-side slot 1 and differ only in z, from 7 to -3, so the unit
			// travels 10 units along z.
			var from = BattleGridLayout.Layout ("left", 1, new Vector3 (0f, 0f, 7f));

			m_ToPosition = BattleGridLayout.Layout ("left", 1, new Vector3 (0f, 0f, -3f));
			m_unit.transform.position = from; 

			view.chatUI.setIsBattle (false);
			view.chatUI.fader.HideImmediate ();
			yield break;
		}

		/// <summary>
		/// Starts the whole animation sequence as a coroutine on this action.
		/// </summary>
		private void OnViewAdd ()
		{
			StartCoroutine (PlayAnimation());
		}

		/// <summary>
		/// BGM stays ducked from the run through the complete effect and is restored before the
		/// message.
		/// </summary>
		private IEnumerator PlayAnimation ()
		{
			// BGMを下ダッキングしておく
			engine.sound.Bgm.Duck ();

			yield return StartCoroutine (PlayRunAnimation ());
			yield return StartCoroutine (PlayFadeInBoard ());
			yield return StartCoroutine (PlayShowBoard ());
			yield return StartCoroutine (PlayFadeOutBoard ());
			yield return StartCoroutine (PlayTransmigrationStartEffect ());
			yield return StartCoroutine (PlayTransmigrationCompleteEffect ());

			// ダッキン解除
			engine.sound.Bgm.UnDuck ();

			yield return StartCoroutine (ShowMessage ());
		}

		/// <summary>
		/// Moves the unit linearly to m_ToPosition over 1 s with the run animation, then switches
		/// it to idle.
		/// </summary>
		private IEnumerator PlayRunAnimation ()
		{
			var wait = 1f;

			engine.sound.Se.Play("_30800001", true);

			m_unit.Play ("run");
			iTween.MoveTo (m_unit.gameObject, iTween.Hash (
				"position", m_ToPosition,
				"time", wait,
				"easetype", iTween.EaseType.linear
			));

			yield return new WaitForSeconds (wait);

			m_unit.Play ("idle");
		}

		/// <summary>
		/// The board slides from y 20 to y 0 over 0.6 s while fading in. The 0.5 s background fade
		/// runs alongside and is not awaited.
		/// </summary>
		private IEnumerator PlayFadeInBoard ()
		{
			var wait = GetSecond (600f);

			engine.sound.Se.Play("_30800700", true);

			view.transmigrationBoard.Show (
				new Vector3 (0f, 20f, 0f),
				new Vector3 (0f, 0f, 0f),
				wait
			);

			// 背景を浮遊感あるのヤツに切り替える
			view.background.FadeTo(BACKGROUND_FADE_WAIT, BACKGROUND_FADE_COLOR1, BACKGROUND_FADE_COLOR2);

			// 完了まで待つ
			yield return new WaitForSeconds (wait);
		}

		/// <summary>
		/// Starts the board's badge and star movies and holds for 1.55 s.
		/// </summary>
		private IEnumerator PlayShowBoard ()
		{
			var wait = GetSecond (1550f);

			engine.sound.Se.Play("_20071302", true);

			view.transmigrationBoard.Play ();

			// 完了まで待つ
			yield return new WaitForSeconds (wait);
		}

		/// <summary>
		/// Returns at once, so the 0.15 s board hide and the background fade overlap the start
		/// effect.
		/// </summary>
		private IEnumerator PlayFadeOutBoard ()
		{
			var wait = GetSecond (150f);

			view.transmigrationBoard.Hide (wait);

			view.background.FadeTo(BACKGROUND_FADE_WAIT, BACKGROUND_FADE_COLOR2, BACKGROUND_FADE_COLOR3);

			yield break;
		}

		/// <summary>
		/// transmigration_count 0 gives syunin, 1 gives kachou and 2 gives jichou; any other value
		/// keeps the syunin default. For example, count 1 selects "career_up_kachou_add_MC" and
		/// "career_up_kachou_particle_MC".
		/// </summary>
		private IEnumerator PlayTransmigrationStartEffect ()
		{
			var positionName = "syunin";
			if (m_TransmigrateCount == 0) {
				//主任
				positionName = "syunin";
			} else if (m_TransmigrateCount == 1) {
				// 課長
				positionName = "kachou";
			} else if (m_TransmigrateCount == 2) {
				// 次長
				positionName = "jichou";
			}

			var linkageNameFirstCircleMC = "career_up_" + positionName + "_add_MC";
			var linkageNameParticleMC = "career_up_" + positionName + "_particle_MC";
			var linkageNameFirstOverMC = "career_up_change_effect_MC";

			// LinkageName差し替えで使い回してるせいでfirstが長い
			view.transmigrationFirstOverMC.setLinlageName (linkageNameFirstOverMC);
			view.transmigrationFirstCircleMC.setLinlageName (linkageNameFirstCircleMC);
			view.transmigrationParticleMC.setLinlageName (linkageNameParticleMC);

			// アニメーション再生
			var movie_firstOver = view.transmigrationFirstOverMC.PlayOnce (1);

			// SE
			engine.sound.Se.Play("_20030803", true);

			// Polls the over movie once per frame. At frame 64 it starts the circle movie a single
			// time, guarded by the null check, and it leaves after frame 96. If PlayOnce returns
			// null, the step ends at once.
			var isChackMovie = true;

			if (movie_firstOver != null) {
				LWF.Movie movie_firstCircle = null;

				while (isChackMovie) {
					if (movie_firstOver.currentFrame >= 64 && null == movie_firstCircle) {
						movie_firstCircle = view.transmigrationFirstCircleMC.Play ();

						// 衝撃波SE追加
						engine.sound.Se.Play("_26010602", true);
					}

					if (isChackMovie && movie_firstOver.currentFrame >= 96) {
						isChackMovie = false;
					}

					yield return null;
				}
			}
		}

		/// <summary>
		/// Total length is 1.5 s: 0.4 s, then the last sound effect, then 1.5 - 0.4 = 1.1 s more.
		/// </summary>
		private IEnumerator PlayTransmigrationCompleteEffect ()
		{
			engine.sound.Se.Play ("_31002400", true);

			// フィルター設定
			TransmigrationFilter.SetFilter (m_unit.animator, 1);

			// 兵士キラキラ
			view.transmigrationParticleMC.Play ();

			// SE
			engine.sound.Se.Play("_20040701", true);

			// テキスト
			view.transmigrationTextMC.PlayOnce (1);

			// SE
			var wait1 = GetSecond(400f);
			yield return new WaitForSeconds(wait1);
			engine.sound.Se.Play("_31001200", true);
			var wait2 = GetSecond(1500f) - wait1;

			yield return new WaitForSeconds (wait2);
		}

		/// <summary>
		/// Restores the background to white and shows the unit's chat portrait. The coroutine ends
		/// immediately, and leaving the scene waits for the PlayText completion callback.
		/// </summary>
		private IEnumerator ShowMessage ()
		{
			view.background.FadeTo(BACKGROUND_FADE_WAIT, BACKGROUND_FADE_COLOR3, BACKGROUND_FADE_COLOR1);

			view.chatUI.Show (null);

			// チャット
			view.chatUI.ShowChatCharacter((int)m_unit.model.cardId, m_unit.model.cardName, "normal", m_unit.model.honorName);
			view.chatUI.PlayText (m_message, () => {
				dispatcher.MoveAction<TransmigrationAction> ();
			});

			yield break;
		}

		// NOTE View以外にも入れておきたかったため
		static private float GetSecond (float milliSecond)
		{
			// For example, 1550 becomes 1.55 s.
			return milliSecond / 1000f;
		}
	}
}
