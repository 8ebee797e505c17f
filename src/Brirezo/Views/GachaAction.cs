/*
 * Routes the gacha screen: when the Exists call returns true it moves straight to
 * GachaSelectAction and stops; otherwise it loads the background, asks CanDrawFree on the same
 * reused response object and opens GachaTopAction in FREE_GACHA mode when that is true, else in
 * GACHA mode.
 */
using System.Collections;
using Or.DI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャレイヤーアクション
	/// </summary>
	public class GachaAction : Action<GachaView>
	{
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			RpcService.Response response = engine.rpc.ObtainResponse();

			yield return engine.rpc.CallWait(Commands.Gacha.Exists(), response);

			//レッドロ
			if ((bool)response.result)
			{
				// キャラ一覧遷移
				engine.dispatcher.MoveAction<GachaSelectAction> ();

				yield break;
			}

			// BG
			yield return view.background.LoadWait ();


			yield return engine.rpc.CallWait(Commands.Gacha.CanDrawFree(), response);

			GachaTopAction.Args args = new GachaTopAction.Args (GachaTopAction.GachaTopTypeParams.GACHA);

			if ((bool)response.result) {
				args = new GachaTopAction.Args (GachaTopAction.GachaTopTypeParams.FREE_GACHA);
			}

			// ガチャトップ遷移
			yield return dispatcher.AddActionWait<GachaTopAction>(args);
		}
	}
}
