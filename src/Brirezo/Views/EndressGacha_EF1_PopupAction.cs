/*
 * Plays a one-shot LWF effect popup whose file, movie clip, start delay and auto-close behaviour
 * come from Args, with sound effects tied to fixed frames of the clip. OnViewLoad configures the
 * effect, waits the requested delay, registers the frame-to-sound table and initialises the
 * effect, and only then sets m_isViewLoad. From that point Update polls the effect's current frame
 * each frame and raises m_isFrameOver once it reaches the total frame count. After that the popup
 * closes itself on the next Update when auto-close is on, or on a tap on tapArea, which is ignored
 * while the effect is still playing.
 */
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	/// <summary>
	/// チュートリアルのガチャ演出表示アクション
	/// </summary>
	public class EndressGacha_EF1_PopupAction : Brirezo.Core.Action<EndressGacha_EF1_PopupView>
	{

		/// <summary>
		/// 引数
		/// </summary>
		public class Args : ActionArgs
		{
			public readonly string LWFfileName;
			public readonly string MCName;
			public readonly bool isAutoDelete;
			/// <summary>
			/// Seconds to wait, via WaitForSeconds, before the sound table is set and the effect is
			/// initialised.
			/// </summary>
			public readonly float waitTime;

			public Args(string LWFfileName, string MCName, bool isAutoDelete, float waitTime)
			{
				this.LWFfileName = LWFfileName;
				this.MCName = MCName;
				this.isAutoDelete = isAutoDelete;
				this.waitTime = waitTime;
			}
		}

		/// <summary>
		/// Filled by the cast in OnViewLoad; every later read of the file name, clip name, delay
		/// and auto-close flag goes through it.
		/// </summary>
		private Args m_args;

		/// <summary>フレーム数</summary>
		private int m_totalFrame;

		/// <summary>フレーム数カウント</summary>
		private int m_frameCount;

		/// <summary>ビューがロードされたかを判定するフラグ</summary>
		private bool m_isViewLoad;

		/// <summary>自動的に閉じるか</summary>
		private bool m_isAutoDelete;

		/// <summary>再生が終了したか</summary>
		private bool m_isFrameOver;


		#region -------------------- View Load --------------------

		/// <summary>
		/// ビュー読み込み
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			// An argument of another type makes the as-cast yield null, and the first m_args field
			// read below then throws.
			m_args = eventData.args as Args;

			//自動的に閉じないなら
			if (m_isAutoDelete == false)
			{
				//自動削除false
				view.effectLWF.setIsAutoDelete(false);
				//タップ操作の追加
				view.tapArea.onClick.AddListener(OnClickTapArea);
			}
			else
			{
				view.effectLWF.setIsAutoDelete(true);
			}
			//エフェクトの設定
			view.effectLWF.setLWFfileName(m_args.LWFfileName);
			view.effectLWF.setMovieClipName(m_args.MCName);
			//任意のタイミングで表示
			yield return new UnityEngine.WaitForSeconds(m_args.waitTime);

			//SEのフレーム番号
			int[] frames = new int[] { 1, 31, 35, 57, 79, 97, 105, 110, 115, 118, 121, 124, 127, 130, 133, 135, 137, 141, 143, 145, 147, 149, 151 };
			//そのフレーム番号で再生するSE
			Types.SystemSoundType.Codes[] codes = new[] { Types.SystemSoundType.Codes.EVENT16083101_SPARK_1,Types.SystemSoundType.Codes.EVENT16083101_SPARK_2,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1, Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_2,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_2,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_2,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_2,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_2,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,
			Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1,Types.SystemSoundType.Codes.EVENT16083101_LETTER_1 };
			// The two arrays are paired by position and both hold 23 entries: frame 1 goes with
			// SPARK_1, frame 31 with SPARK_2, frame 35 with LETTER_1, and so on, so a frame added
			// to one array needs a code in the same slot of the other.
			view.effectLWF.setSounds(frames, codes);

			//イニシャライズ
			view.effectLWF.Init();
			//フレーム数取得
			m_totalFrame = view.effectLWF.getTotalFrame();
			//自動的に閉じるか
			m_isAutoDelete = m_args.isAutoDelete;

			// Set last so Update does not read the current frame or compare against m_totalFrame
			// until Init has run and the total frame count has been read.
			m_isViewLoad = true;
		}

		#endregion


		#region -------------------- Updata --------------------

		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			//ロードが終わっていて、再生が終了していないならフレームをチェック
			if (m_isViewLoad && m_isFrameOver == false)
			{
				//現在のフレーム取得
				m_frameCount = view.effectLWF.getCurrentFrame();

				//フレーム数が演出の長さを越したら
				if (m_frameCount >= m_totalFrame)
				{
					//フレームが終了したフラグ
					m_isFrameOver = true;
				}
			}

			//再生が終了したフラグがあり、自動的に閉じるなら
			if (m_isFrameOver && m_isAutoDelete)
			{
				//二重に処理をしない様にフラグを下す
				m_isAutoDelete = false;
				//自動的に閉じる
				AutoDelete();
			}
		}

		#endregion


		#region -------------------- AutoDelete --------------------

		/// <summary>
		/// 自動的に閉じる
		/// </summary>
		private void AutoDelete()
		{
			//自分を閉じる
			RemoveSelf();
		}

		#endregion


		#region -------------------- OnClick --------------------

		/// <summary>
		/// タップしたら
		/// </summary>
		private void OnClickTapArea()
		{
			//エフェクトが終了してたら
			if (m_isFrameOver)
			{
				//自分を閉じる
				RemoveSelf();
			}
		}

		#endregion
	}
}
