/*
 * Sends the player to the store page for the configured SERVICE_PLATFORM when the view loads. The
 * TORVATRA and GOOGLEPLAY branches also quit the application.
 */
using Brirezo.Core;
using Brirezo.Types;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Or.DI;
using Brirezo.Services;
using UnityEngine;

namespace Brirezo.Views {

	public class ClientUpdateAction : Action<ClientUpdateView>
	{
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {

			// The APPSTORE branch opens the page but does not quit, and a platform matching no
			// branch does nothing.
			if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE) {
				Application.OpenURL("https://itunes.apple.com/us/app/brirezogaruzu/id1039795290?l=ja&ls=1&mt=8");
			}

			// TORVATRA ストアへ
			if (engine.config.general.SERVICE_PLATFORM == ServicePlatform.TORVATRA) {
				Application.OpenURL("http://www.game-portal.example/netgame_s/app/");
				Application.Quit();
			}

			if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.GOOGLEPLAY) {
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.games.app&hl=ja");
				Application.Quit();
			}

			yield break;
		}
	}
}
