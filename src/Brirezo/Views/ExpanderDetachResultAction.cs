/*
 * Shows the detach result popup; both the close and confirm buttons broadcast
 * "OnRemoveExpanderDetachResult" before removing it, so listeners learn it closed whichever button
 * was used.
 */
namespace Brirezo.Views
{
	using Brirezo.Core;
	using Brirezo.Models;
	using Or.Serialization;
	using System;
	using System.Collections;

	public class ExpanderDetachResultAction : Brirezo.Core.Action<ExpanderDetachResultView>
	{
		public class Args : ActionArgs
		{
			public readonly JsonDictionary resultInfo;

			public Args(JsonDictionary resultInfo)
			{
				this.resultInfo = resultInfo;
			}
		}

		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			yield break;
		}

		private void OnViewAdd()
		{
			view.closeButton.onClick.AddListener(() =>
			{
				OnClickCloseButton();
			});

			view.confirmButton.onClick.AddListener(() =>
			{
				OnClickCloseButton();
			});
		}

		private void OnClickCloseButton()
		{
			// Broadcast before RemoveSelf so the event goes out while this action is still
			// present.
			dispatcher.BroadcastEvent("OnRemoveExpanderDetachResult");

			RemoveSelf();
		}
	}
}
