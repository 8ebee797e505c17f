/*
 * Fills the error screen from optional Args and sends the player back to bootstrap when the button
 * is clicked.
 */
using Brirezo.Core;
using UnityEngine.UI;
using UniRx;
using System.Collections;

namespace Brirezo.Views {

	public class ErrorAction : Action<ErrorView>
	{
		public sealed class Args : ActionArgs
		{
			public string	caption = null;
			public string	message = null;
		}

		private void OnViewMoved() {
			view.button.OnClickAsObservable().Subscribe((_) => {
				dispatcher.MoveAction<BootstrapAction>();
			});
		}

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
			var args = eventData.args as Args;
			// Missing args or args of another type fall back to an empty Args. Null or empty
			// strings leave the view's existing text in place.
			if (args == null) {
				args = new Args();
			}
			if (!string.IsNullOrEmpty(args.caption)) {
				view.caption.text = args.caption;
			}
			if (!string.IsNullOrEmpty(args.message)) {
				view.message.text = args.message;
			}
			yield break;
		}
	}
}
