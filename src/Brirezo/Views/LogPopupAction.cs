/*
 * Fills a popup with one LogText row for each log entry passed in its Args, and closes the popup
 * when the header's close button is clicked. OnViewLoad stores the args before OnViewAdd builds
 * the rows, so the rows need the args to be loaded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class LogPopupAction : Brirezo.Core.Action<LogPopupView>
	{
		LogPopupAction.Args m_Args;

		public LogPopupAction ()
		{
		}

		protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
		{
			this.m_Args = (eventData.args as LogPopupAction.Args);
			yield break;
		}

		private void OnViewAdd ()
		{
			SetText ();
			this.view.header.closeButton.OnClickAsObservable ().Subscribe (delegate(UniRx.Unit _) {
				OnClickCancelButton ();
			});
		}

		/// <summary>
		/// A null or empty list adds no rows. Otherwise, each dictionary gets its own copy of the
		/// view's logText template.
		/// </summary>
		public void SetText ()
		{
			if (m_Args.textDatas == null || m_Args.textDatas.Count == 0) {
				return;
			}

			foreach (var log in m_Args.textDatas) {
				LogText text = UnityEngine.Object.Instantiate (view.logText);
				// Passing false keeps the template's local layout values when it moves under the
				// content area.
				text.transform.SetParent (view.contentArea.transform, false);
				text.Initialize (log);
			} 
		}

		private void OnClickCancelButton ()
		{	
			RemoveSelf (null);
		}

		public class Args : ActionArgs
		{
			public readonly List<Dictionary<string,string>> textDatas = new List<Dictionary<string,string>> ();

			/// <summary>
			/// The constructor replaces the initial empty list with the given list, even when that
			/// list is null.
			/// </summary>
			public Args (List<Dictionary<string,string>> _textDatas)
			{
				this.textDatas = _textDatas;
			}
		}
	}
}
