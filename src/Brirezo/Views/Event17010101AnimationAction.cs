/*
 * Loads the event's LWF bundle and two sound effects, loads the same lwfdata into three players,
 * and starts the time-of-day movie chosen from the result's "temple_at_type". When OnViewAdd runs,
 * PlayAnimation shows the character movie and polls its frame number every frame. At set frames it
 * fires sounds and starts the shine movie. The action removes itself once the character movie
 * reaches its last frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using UniRx;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class Event17010101AnimationAction : Action<Event17010101AnimationView>
	{
		private Args m_args;
		/// <summary>
		/// The one lwfdata path shared by all three players; LoadAsset fetches the bundle from its
		/// folder.
		/// </summary>
		private string m_lwfPath = "LwfdatasEvent/17010101/sp_newyear_2017.lwfdata/sp_newyear_2017";

		public class Args : ActionArgs
		{
			public JsonDictionary result;

			public Args(JsonDictionary result)
			{
				this.result = result;
			}
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			// The bundle request finishes before any player loads from m_lwfPath.
			yield return StartCoroutine(LoadAsset());

			yield return DI.Container.Get<SoundService>().Se.LoadWait(new string[]
			{
				"_21011801",
				"_30321100"
			});

			view.charaPlayer.Load(m_lwfPath); 
			view.shinePlayer.Load(m_lwfPath);
			view.newYearPlayer.Load(m_lwfPath);

			view.charaPlayer.AttachMovie("chara", null);
			view.shinePlayer.AttachMovie("shine_red", null);

			// Picks the time-of-day movie, e.g. "2" gives "newyear_evening"; any other value gives
			// null and no movie is attached to newYearPlayer.
			string newyearTypeMC = GetNewYearType(m_args.result["temple_at_type"].ToString());

			if (!string.IsNullOrEmpty(newyearTypeMC))
				view.newYearPlayer.AttachMovie(newyearTypeMC, null);

			// Character and shine stay hidden until PlayAnimation turns them on, so only the
			// time-of-day movie shows at first.
			view.charaPlayer.gameObject.SetActive(false);
			view.shinePlayer.gameObject.SetActive(false);
			view.newYearPlayer.gameObject.SetActive(true);

			view.newYearPlayer.currentMovie.Play();
		}

		private IEnumerator LoadAsset()
		{
			// Index first, then the event bundle, then the request is sent; the loop below checks
			// isDone once per frame.
			ParallelRequest req = new ParallelRequest();
			req.LoadIndex(null);
			req.LoadBundleAsync("LwfdatasEvent/17010101/", null, false);
			req.Request(null);

			while (!req.isDone)
			{
				yield return null;
			}
			yield break;
		}

		void OnViewAdd()
		{
			StartCoroutine(PlayAnimation());
		}

		string GetNewYearType(string templeAtType)
		{
			switch (templeAtType)
			{
				case "1":
					return "newyear_morning";
				case "2":
					return "newyear_evening";
				case "3":
					return "newyear_night";
			}
			return null;
		}

		private IEnumerator PlayAnimation()
		{
			view.charaPlayer.gameObject.SetActive(true);

			view.charaPlayer.currentMovie.Play();

			bool flg = false;

			// Runs once per frame; each check compares the current frame number exactly, so a cue
			// fires whenever the movie sits on that frame during a poll.
			while (!flg)
			{
				if (view.charaPlayer.currentMovie.currentFrame == 1 || view.charaPlayer.currentMovie.currentFrame == 25)
				{
					var sound = DI.Container.Get<SoundService>();
					// Stopping first makes the sound restart instead of layering over a copy still
					// playing.
					sound.Se.Stop();
					sound.Se.Play("_21011801");
				}
				if (view.charaPlayer.currentMovie.currentFrame == 32)
				{
					view.shinePlayer.gameObject.SetActive(true);
					view.shinePlayer.currentMovie.Play();
				}

				if (view.shinePlayer.currentMovie.currentFrame == 3)
				{
					DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.PRODUCT_SUCCESS);
				}

				// The shine movie is stopped on its last frame but stays visible.
				if (view.shinePlayer.currentMovie.totalFrames == view.shinePlayer.currentMovie.currentFrame)
				{
					view.shinePlayer.currentMovie.Stop();
				}

				// Only the character movie's end ends the loop and closes the action.
				if (view.charaPlayer.currentMovie.totalFrames == view.charaPlayer.currentMovie.currentFrame)
				{
					view.charaPlayer.currentMovie.Stop();
					flg = true;
				}
				yield return null;
			}

			RemoveSelf();
		}
	}
}
