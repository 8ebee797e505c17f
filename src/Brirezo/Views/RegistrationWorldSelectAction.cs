/*
 * Logs out and fetches the world list while the view loads. A null or primitive result is treated
 * as an error. A single dictionary is selected at once and the view is removed. A collection
 * becomes one button per world. Choosing a button opens a confirmation popup, and this view is
 * removed once the user has a world.
 */
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationWorldSelectAction : Core.Action<RegistrationWorldSelectView>
	{
		private JsonCollection m_worlds;

		/// <summary>アクション初期化イベントの前に必要な初期化処理をここに書く</summary>
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			engine.user.Logout();

			UserService.Response response = engine.user.ObtainResponse();
			yield return engine.user.GetWorlds(response);

			JsonObject worlds = response.result;
			// A primitive that parses as an integer is reported through RpcFailed; any other is
			// reported as a network failure.
			if( null == worlds || worlds.IsPrimitive )
			{
				int res = 0;
				if (int.TryParse((string)worlds, out res))
				{
					engine.error.RpcFailed(res);
				}
				else
				{
					engine.error.NetworkFailed();
				}
			}
			else if( worlds.IsDictionary )
			{
				engine.user.SetWorld( (JsonDictionary)worlds );				
				RemoveSelf();
			}
			else if( worlds.IsCollection )
			{
				m_worlds = (JsonCollection)worlds;
			}
		}

		private void OnViewAdd()
		{
			// With no collection stored, because of an error or a single world, the view removes
			// itself without building buttons.
			if( null == m_worlds )
			{
				RemoveSelf();
				return;
			}

			foreach( JsonDictionary world in m_worlds )
			{
				// world_id is 1-based, so world 1 uses WorldButtonObjs[0]. A button is clickable
				// only if the world is both opened and available.
				int worlId = (int)world["world_id"] - 1;
				var btn = GameObject.Instantiate(view.WorldButtonObjs[worlId]);
				btn.transform.SetParent (view.ContentsRoot);
				bool active = (bool)world["opened"] && (bool)world["available"];
				var button = btn.GetComponentInChildren<Button>();
				button.interactable = active;
				button.GetComponent<Brirezo.Components.UI.ImageSelector>().selectedKey = active ? "active" : "inactive";
				button.OnClickAsObservable().Subscribe( _ => { OnSelectWorld( world ); } );
			}
		}
	
		private void OnSelectWorld( JsonDictionary world )
		{
			RegistrationWorldSelectConfirmAction.Args args = new RegistrationWorldSelectConfirmAction.Args( world );
			dispatcher.AddPopupAction<RegistrationWorldSelectConfirmAction>(
				args
				, null
				, (result) => { if( null != engine.user.world ) RemoveSelf(); }
				, true
				);

		}

	}
}
