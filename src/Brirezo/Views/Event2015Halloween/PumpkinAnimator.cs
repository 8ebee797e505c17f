/*
 * Plays the pumpkin point meter held in an LWF movie. Initialize shows the starting counters. On
 * the movie's first entered frame it also sets the meter fill and lights the small pumpkins.
 * Animate steps both meters and both counters up one tick at a time. If the points went over, it
 * opens the next pumpkin, then either fades the meter back to empty or, for the last pumpkin,
 * bursts every pumpkin before fading. Every path ends in Complete, which applies the target values
 * stored by Animate and runs the caller's callback. While this runs, engine input stays disabled.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Types;
using LWF;
using Or.DI;
using Or.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brirezo.Views.Event2015Halloween
{
	[RequireComponent(typeof(UILWFObject))]
	public class PumpkinAnimator : MonoBehaviour
	{
		/// <summary>
		/// Count of small pumpkin movies, named pumpkin1 to pumpkin5. Opening the one with this
		/// index plays the max animation instead of a plain fade-out.
		/// </summary>
		private const int PUMPKIN_NUM = 5;
		private const string SE_ID_SHOWPUMPKIN = "_31002300";
		private const string SE_ID_BOUND = "_31002200";
		private const string SE_ID_BOMB = "_20081002";

		UILWFObject m_lwfObject;
		UILWFObject lwfObject
		{
			get
			{
				return m_lwfObject != null
					? m_lwfObject
					: m_lwfObject = GetComponent<UILWFObject>();
			}
		}

		public NumericText needPointIndicator;
		public NumericText totalPointIndicator;

		bool m_isAnimating = false;
		bool isAnimating
		{
			get
			{
				return m_isAnimating;
			}
			// Assigning this also flips the engine-wide interactable flag, so input is blocked
			// from Animate until Complete.
			set
			{
				m_isAnimating = value;
				Or.DI.Container.Get<Engine>().interactable = !value;
			}
		}

		LWF.Movie m_mainMC;

		// 表示演出関連
		LWF.Movie m_meterMC;
		LWF.Movie m_pumpkinMeter;
		LWF.Movie m_percentMeter;

		int m_maxPoint = 0; // 最大ポイントかぼちゃパーセントを計算するのに使う
		/// <summary>
		/// End state captured by Animate. Complete applies it, so the display lands on exact values
		/// whatever the stepped animation reached.
		/// </summary>
		float m_targetPumpkinPercent;
		int m_targetPumpkinCount;
		int m_targetNeedPoint;
		int m_targetTotalPoint;

		/// <summary>
		/// Cleared right after Complete invokes it, so each Animate callback runs at most once.
		/// </summary>
		System.Action m_callback = null;

		public UnityEngine.Coroutine LoadWait()
		{
			return StartCoroutine(InnerLoadWait());
		}

		private IEnumerator InnerLoadWait()
		{
			yield return Or.DI.Container.Get<SoundService>().Se.LoadWait(new[] { SE_ID_SHOWPUMPKIN, SE_ID_BOUND, SE_ID_BOMB });
		}

		public void Initialize(JsonDictionary raw)
		{
			var pointData = (JsonDictionary)raw["point_data"];
			m_maxPoint = (int)pointData["max_point"];
			int currentPoint = (int)pointData["point"];
			int pumpkinCount = (int)pointData["pumpkin_count"];
			int needPoint = (int)pointData["next_point"];
			int totalPoint = (int)pointData["total_point"];

			needPointIndicator.number = needPoint;
			totalPointIndicator.number = totalPoint;

			m_mainMC = lwfObject.Play();

			// 表示されたらアニメーションを登録
			int handlerId = 0;
			// The child meter movies are looked up on the first enterFrame after Play. The handler
			// then removes itself. handlerId is declared first so the lambda can capture it.
			handlerId = m_mainMC.AddEventHandler("enterFrame", (m) =>
			{
				m_meterMC = m.lwf["meterMC"];
				m_pumpkinMeter = m.lwf["pumpkinMeter"];
				m_percentMeter = m.lwf["percentMeter"];

				SetPumpkinPercent(currentPoint, m_maxPoint);
				SetPumpkinCount(pumpkinCount);

				m.RemoveEventHandler("enterFrame", handlerId);
			});
		}

		void SetPumpkinPercent(int current, int max)
		{
			var percent = CalcPumpkinPercent(current, max);
			SetPumpkinPercent(percent);
		}

		void SetPumpkinPercent(float percent)
		{
			var pumpkinMeterFrame = Percent2Frame(m_pumpkinMeter, percent);
			var percentMeterFrame = Percent2Frame(m_percentMeter, percent);
			m_pumpkinMeter.GotoAndStop(pumpkinMeterFrame);
			m_percentMeter.GotoAndStop(percentMeterFrame);
		}

		void SetPumpkinCount(int count)
		{
			ControlAllSmallPumpkin((index, movie) =>
			{
				// Pumpkins up to index count show waitOn and the rest show waitOff. For example,
				// count 2 lights pumpkin1 and pumpkin2 and leaves 3 to 5 off.
				String label = index > count ? "waitOff" : "waitOn";
				movie.GotoAndStop(label);
			});
		}

		/// <summary>
		/// 表示済み前提
		/// </summary>
		public void Animate(JsonDictionary raw, System.Action callback)
		{
			m_callback = callback;

			var pointData = (JsonDictionary)raw["point_data"];
			var addData = (JsonDictionary)pointData["add_data"];
			var beforeData = (JsonDictionary)pointData["before"];
			var afterData = (JsonDictionary)pointData["after"];

			int bePumpkinCount = (int)beforeData["pumpkin_count"];
			int pumpkinCount = (int)afterData["pumpkin_count"];
			int point = (int)afterData["point"];
			var isOver = (bool)addData["is_over"];


			// The pumpkin opened on overflow is the one after the before-count. For example, 2
			// before opens pumpkin3.
			int nextPumpkin = bePumpkinCount + 1;

			// アニメ
			var percent = CalcPumpkinPercent(point, m_maxPoint);
			var animatePercent = 0f;
			// For example, when not over, a point of 300 with a max of 1000 animates to 0.3. When
			// over, the meter runs to full first.
			if (isOver)
			{
				// かぼちゃ満了まで、かぼちゃメーターのみ
				animatePercent = 1f;
			}
			else
			{
				// パーセント分だけ
				animatePercent = percent;
			}

			this.m_targetPumpkinPercent = percent;
			this.m_targetPumpkinCount = pumpkinCount;
			this.m_targetNeedPoint = (int)pointData["next_point"];
			this.m_targetTotalPoint = (int)afterData["total_point"];

			isAnimating = true;

			// 数が増えるSE
			Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.COUNT_NUMBER, true);

			AnimatePercentMovie(animatePercent, () =>
			{
				// 数が増えるSE止める
				Or.DI.Container.Get<SoundService>().Se.Stop();

				// On overflow the counters jump to 0 needed and the target total before the
				// pumpkin opens.
				if (isOver)
				{
					// かぼちゃ数前提
					needPointIndicator.number = 0;
					totalPointIndicator.number = m_targetTotalPoint;

					PlayAddPumpkinAnimation(nextPumpkin);
				}
				else
				{
					Complete();
				}
			});
		}

		void AnimatePercentMovie(float percent, System.Action callback)
		{
			StartCoroutine(InnerAnimatePercentMovie(percent, callback));
		}

		IEnumerator InnerAnimatePercentMovie(float percent, System.Action callback)
		{
			bool needPlayPumpkin = false;            // かぼちゃメーターをフレーム再生する必要あるか
			var pumpkinMeterFrame = Percent2Frame(m_pumpkinMeter, percent);
			// Meters only move forward. If a meter is already at or past its target frame, it
			// needs no steps; when both are, the callback fires at once.
			if (m_pumpkinMeter.currentFrame < pumpkinMeterFrame)
			{
				needPlayPumpkin = true;
			}
			bool needPlayPercent = false;            // かぼちゃパーセントをフレーム再生する必要あるか
			int percentMeterFrame = Percent2Frame(m_percentMeter, percent);
			if (m_percentMeter.currentFrame < percentMeterFrame)
			{
				needPlayPercent = true;
			}

			// 不要になるまで回る
			while (needPlayPumpkin || needPlayPercent)
			{
                // 差分ポイントと合計ポイント UI
                needPointIndicator.number -= 1;
                totalPointIndicator.number += 1;

				// Each meter advances one frame per tick until it reaches its own target, so the
				// loop lasts as long as the longer one.
				needPlayPumpkin = m_pumpkinMeter.currentFrame < pumpkinMeterFrame;
				if (needPlayPumpkin)
				{
					m_pumpkinMeter.GotoAndStop(m_pumpkinMeter.currentFrame + 1);
				}
				needPlayPercent = m_percentMeter.currentFrame < percentMeterFrame;
				if (needPlayPercent)
				{
					m_percentMeter.GotoAndStop(m_percentMeter.currentFrame + 1);
				}
				// At 0.5/15 s per tick, 15 steps take half a second. The counters above change by
				// one per tick rather than by the real point gain, and Complete later overwrites
				// them.
				yield return new WaitForSeconds(0.5f / 15.0f);
			}
			callback();
		}

		void PlayAddPumpkinAnimation(int pumpkinCount)
		{
			int handlerId = 0;
			// Waits for the meter movie to reach max_anime_end. It then removes itself, opens
			// pumpkinN with its sound, and branches on whether N is the last pumpkin.
			handlerId = m_meterMC.AddEventHandler("enterFrame", (m) =>
			{
				var label = m.GetCurrentLabel();
				switch (label)
				{
					case "max_anime_end":
						m.RemoveEventHandler("enterFrame", handlerId);

						// かぼちゃアニメ
						Or.DI.Container.Get<SoundService>().Se.Play(SE_ID_SHOWPUMPKIN, true);
						lwfObject.lwf[string.Format("pumpkin{0}", pumpkinCount)].GotoAndPlay("open");

						// １〜４であれば収納（＝次でかぼちゃ演出終了）
						if (pumpkinCount < PUMPKIN_NUM)
						{
							PlayFadeOut();
						}
						else
						{
							// 最後だけ特殊
							PlayMaxPumpkinAnimation();
						}
						break;
				}
			});
			Or.DI.Container.Get<SoundService>().Se.Play(SE_ID_BOUND, true);
			m_meterMC.GotoAndPlay("max_anime");
		}

		void PlayFadeOut()
		{
			int handlerId = 0;
			// Plays out. At out_end both meters reset to frame 1 and the meter plays in. The
			// handler stays attached until the wait label, where it removes itself and calls
			// Complete.
			handlerId = m_meterMC.AddEventHandler("enterFrame", (m) =>
			{
				var label = m.GetCurrentLabel();
				switch (label)
				{
					case "out_end":
						{
							// メーターバーに戻す
							m_pumpkinMeter.GotoAndStop(1);
							m_percentMeter.GotoAndStop(1);
							m.GotoAndPlay("in");
							break;
						}
					case "wait":
						m.RemoveEventHandler("enterFrame", handlerId);
						Complete();
						break;
				}
			});
			m_meterMC.GotoAndPlay("out");
		}

		void PlayMaxPumpkinAnimation()
		{
			int handlerId = 0;
			// Main movie plays max_wait. At max_wait_end it plays max_anime and every small
			// pumpkin plays bomb, each with the bomb sound. At max_anime_end the handler removes
			// itself and the usual fade-out follows.
			handlerId = m_mainMC.AddEventHandler("enterFrame", (m) =>
			{
				var label = m.GetCurrentLabel();
				switch (label)
				{
					case "max_wait_end":
						{
							m.GotoAndPlay("max_anime");

							// かぼちゃ演出
							ControlAllSmallPumpkin((index, movie) =>
							{
								Or.DI.Container.Get<SoundService>().Se.Play(SE_ID_BOMB, true);
								movie.GotoAndPlay("bomb");
							});
							break;
						}
					case "max_anime_end":
						{
							m.RemoveEventHandler("enterFrame", handlerId);
							PlayFadeOut();
							break;
						}
				}
			});
			m_mainMC.GotoAndPlay("max_wait");
		}

		void Complete()
		{
			// last
			SetPumpkinPercent(m_targetPumpkinPercent);
			SetPumpkinCount(m_targetPumpkinCount);
			needPointIndicator.number = m_targetNeedPoint;
			totalPointIndicator.number = m_targetTotalPoint;

			isAnimating = false;
			if (m_callback != null)
			{
				m_callback();
				m_callback = null;
			}
		}

		static float CalcPumpkinPercent(int current, int max)
		{
			// Not clamped. For example, 250 of 1000 gives 0.25, and values over max give more than
			// 1.
			return (float)current / (float)max;
		}

		// パーセントからフレームを出す
		static int Percent2Frame(LWF.Movie movie, float percent)
		{
			// Maps 0 to 1 onto frames 1 to totalFrames. With 101 frames, 0.25 gives floor(100 ×
			// 0.25) + 1 = 26. The Min stops percents above 1 from passing the last frame.
			int frame = Mathf.FloorToInt((movie.totalFrames - 1) * percent) + 1;
			return Mathf.Min(frame, movie.totalFrames);
		}

		// 小かぼちゃを全部引く関数
		void ControlAllSmallPumpkin(System.Action<int, LWF.Movie> callback)
		{
			// One-based to match the pumpkin1 to pumpkin5 movie names.
			for (var i = 1; i <= PUMPKIN_NUM; i++)
			{
				callback(i, m_mainMC.lwf[string.Format("pumpkin{0}", i)]);
			}
		}
	}
}
