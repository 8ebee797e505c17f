/*
 * Confirms one world passed in through Args and shows its banner keyed by world id. Deciding sends
 * a select-world request. An "OK" result removes the popup. A numeric result is reported as an RPC
 * error code, and anything else as a network failure; in both error cases the popup stays open.
 * Cancel just removes it.
 */
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using UniRx;
using UnityEngine;

namespace Brirezo.Views
{
	public class RegistrationWorldSelectConfirmAction : Core.Action<RegistrationWorldSelectConfirmView>
	{
		public class Args : ActionArgs
		{
			public JsonDictionary world;
			public Args( JsonDictionary world )
			{
				this.world = world;
			}
		}

		private JsonDictionary m_world;
		
		/// <summary>アクション初期化イベントの前に必要な初期化処理をここに書く</summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			var args = eventData.args as Args;
			m_world = args.world;

			view.banner.selectedKey = (string)m_world ["world_id"];
			view.decisionButton.OnClickAsObservable ().Subscribe (_ => {OnDicision();});
			view.cancelButton.OnClickAsObservable().Subscribe( _ => { OnCancel(); } );

			yield break;
		}
		
		private void OnDicision()
		{
			StartCoroutine(SelectWorld(m_world));	
		}

		private void OnCancel()
		{
			RemoveSelf();
		}

		private IEnumerator SelectWorld( JsonDictionary world  )
		{
			UserService.Response response = engine.user.ObtainResponse();
			yield return engine.user.SelectWorld(world, response);

			// The result is compared as a string, so only the exact text "OK" counts as success.
			if( "OK" == (string)response.result )
			{
				NextAction();
			}
			else
			{
				int res=0;
				if( int.TryParse( (string)response.result , out res ))
				{
					engine.error.RpcFailed(res);
				}
				else
				{
					engine.error.NetworkFailed();
				}
			}
		}

		private void NextAction()
		{
			RemoveSelf();
		}
	}
}
