/*
 * Sends the player back to bootstrap when the maintenance button is clicked.
 */
using Brirezo.Core;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Views {

	public class MaintenanceAction : Action<MaintenanceView> {

		private void OnViewAdd() {
			view.button.OnClickAsObservable().Subscribe((_) => {
				dispatcher.MoveAction<BootstrapAction>();
			});
		}
	}
}
