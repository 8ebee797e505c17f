/*
 * Shows a Valentine situation screen from event JSON. OnViewLoad sets the message text and waits
 * while the character's sign and full image load in parallel, then wires the close button. A close
 * opens the chocolate-get popup with the same JSON, and this action removes itself once that popup
 * closes.
 */
using UnityEngine;
using System.Collections;
using Or;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Helpers;


namespace Brirezo.Views
{
	public class Event2016Valentine01Action : Action<Event2016Valentine01View>
	{
		private Args m_args;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;

			// テキスト
			view.message.text = (string)m_args.obj.dictionary["situation_text"];

			// 画像
			yield return LoadResources();

			view.closeButton.onClick.AddListener(()=>{
				// RemoveSelf runs in the popup's close callback, not at the moment of the click.
				dispatcher.AddPopupAction<Event2016ValentineGetChocoAction>(new Event2016ValentineGetChocoAction.Args(m_args.obj), null, _=>{RemoveSelf();});
			});
		}

		public class Args : ActionArgs
		{
			public readonly JsonObject obj;

			public Args(JsonObject obj)
			{
				this.obj = obj;
			}
		}

		#region private method
		private Coroutine LoadResources()
		{
			// Both sprite loads go on one request so they run together. RequestWait returns a
			// coroutine that OnViewLoad waits on before it wires the button.
			var request = new ParallelRequest();
			PushLoadSign(request);
			PushLoadFull(request);

			return request.RequestWait();
		}

		private void PushLoadSign(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaSignPath((int)m_args.obj.dictionary["card_id"]);
			request.LoadBundleAssetAsync<Sprite>(path, (p, sprite)=>{
				view.sign.sprite = sprite;
			});
		}

		/// <summary>
		/// Shows the damaged full image in place of the normal one while the user has the spectacles
		/// effect.
		/// </summary>
		private void PushLoadFull(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaFullPath((int)m_args.obj.dictionary["card_id"]);
			if(engine.user.status.HasEffect((int)Brirezo.Types.ItemEffectType.SPECTACLES))
			{
				path = ImageHelper.GetCharaDamagedFullPath((int)m_args.obj.dictionary["card_id"]);
			}
			request.LoadBundleAssetAsync<Sprite>(path, (p, sprite)=>{
				view.chara.sprite = sprite;
			});
		}
		#endregion
	}
}
