/*
 * Plays a full-screen movie: on view load it stores the Args, and when OnViewMoved runs it stops
 * the BGM and plays an mp4 from the external asset location. It then invokes the completed
 * callback. Handheld.PlayFullScreenMovie pauses Unity during playback, so the callback runs after
 * the movie ends.
 */
using UnityEngine;
using System;
using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Views;
using DI = Or.DI;

namespace Brirezo.Views
{
	public class MovieAction : Brirezo.Core.Action<MovieView>
	{
		private Args _args;

		public class Args : ActionArgs
		{
			public string	fileName;
			public bool		canSkip;
			public System.Action	completed;

			public Args (string fileName, bool canSkip=true, System.Action completed=null)
			{
				this.fileName	= fileName;
				this.canSkip	= canSkip;
				this.completed	= completed;
			}
		}

		#region Actions

		/// <summary>
		/// Only captures the arguments; playback waits for OnViewMoved.
		/// </summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			_args = eventData.args as Args;
			yield break;
		}
			
		private void OnViewMoved()
		{
			StopBGM();
			PlayMovie(_args.fileName, _args.canSkip);
			OnCompleted();
		}

		#endregion

		private void StopBGM()
		{
			DI.Container.Get<SoundService>().Bgm.Stop();
		}

		private void PlayMovie(string fileName, bool canSkip)
		{
			var url = engine.config.general.EXTERNAL_ASSET_URI;
			// Joins the external asset URI, "sp/movie" and the file name with ".mp4" appended.
			var path = Brirezo.Helpers.PathHelper.Combine(url, "sp/movie", fileName + ".mp4");
			// Skippable movies stop on touch; otherwise controls are hidden and the movie cannot
			// be cancelled.
			var mode = canSkip ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden;

			Handheld.PlayFullScreenMovie(path, Color.black, mode);
		}

		private void OnCompleted()
		{
			if (_args.completed != null)
			{
				_args.completed();	// ムービー終了後呼び出し
			}
		}
	}
}
