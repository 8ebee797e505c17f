/*
 * Plays a chocolate-get LWF animation for a Valentine event card. OnViewLoad sets the message,
 * loads the sign and full textures in parallel, attaches the movie, swaps the loaded textures into
 * it and disables the close button. OnViewAdd starts AnimationPlay, which shows the message and
 * enables the button at set frames. A close opens the chocolate-get popup, and when that popup
 * closes an event confirm call is sent and its response moves to MypageAction.
 */
using UnityEngine;
using System.Collections;
using Or.Serialization;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	/// <summary>
	/// Event2016valentine02 action.
	/// </summary>
	public class Event2016Valentine02Action : Action<Event2016Valentine02View>
	{
		private Args m_args;
		private Texture2D _sign;
		private Texture2D _chara;

		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			m_args = eventData.args as Args;
			// テキスト
			view.messageText.text = (string)m_args.obj.dictionary["situation_text"];
			view.message.SetActive(false);
			yield return LoadResources();
			// Both waits finish before ChangeTexture, which reads the _sign and _chara fields that
			// the load callbacks fill.
			yield return LoadLWFWait();

			view.lwfPlayer["MC_choco_get_2016"].Stop();
			view.lwfPlayer.ChangeTexture(_sign, "sp_choco_get/lwf/sp_choco_get.lwfdata/sign");
			view.lwfPlayer.ChangeTexture(_chara, "sp_choco_get/lwf/sp_choco_get.lwfdata/chara");
			view.closeButton.interactable = false;

			view.closeButton.onClick.AddListener(()=>{
				dispatcher.AddPopupAction<Event2016ValentineGetChocoAction>(new Event2016ValentineGetChocoAction.Args(m_args.obj), null, _=>{
					engine.rpc.Call(Brirezo.Commands.Event.Confirm(), OnCloseResponse);
				});
			});
		}

		private void OnCloseResponse(JsonObject result)
		{
			dispatcher.MoveAction<MypageAction>();
		}

		#region private method
		private Coroutine LoadResources()
		{
			var request = new ParallelRequest();
			PushLoadSign(request);
			PushLoadFull(request);

			return request.RequestWait();
		}
		
		private void PushLoadSign(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaSignPath((int)m_args.obj.dictionary["card_id"]);
			request.LoadBundleAssetAsync<Texture2D>(path, (p, texture)=>{
				_sign = texture;
			});
		}
		
		private void PushLoadFull(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaFullPath((int)m_args.obj.dictionary["card_id"]);
			request.LoadBundleAssetAsync<Sprite>(path, (p, sprite)=>{
				// The full image loads as a Sprite and its texture is taken from it, while the
				// sign loads directly as a Texture2D.
				_chara = sprite.texture;
			});
		}

		private Coroutine LoadLWFWait()
		{
			return StartCoroutine(LoadLWFWaitCoroutine());
		}
		
		private IEnumerator LoadLWFWaitCoroutine()
		{
			// Waits one frame at a time until AttachMovie's callback sets the flag, which makes
			// the callback something a coroutine can yield on.
			bool isDone = false;
			view.lwfPlayer.AttachMovie("MC_choco_get_2016", movie =>{
				isDone = true;
			});
			while(!isDone)
			{
				yield return null;
			}
		}

		private void OnViewAdd()
		{
			StartCoroutine(AnimationPlay());
		}

		private IEnumerator AnimationPlay()
		{
			view.lwfPlayer.currentMovie.Play();
			bool flg = false;
			while(!flg)
			{
				// Each check covers a three-frame window so that a frame passed between polls
				// still triggers; for example, the message shows on any poll that sees frame 55,
				// 56 or 57.
				if(view.lwfPlayer.currentMovie.currentFrame >= 55 && view.lwfPlayer.currentMovie.currentFrame <= 57)
				{
					view.message.SetActive(true);
				}
				if(view.lwfPlayer.currentMovie.currentFrame >= 61 && view.lwfPlayer.currentMovie.currentFrame <= 63)
				{
					view.messageText.gameObject.SetActive(true);
				}
				if(view.lwfPlayer.currentMovie.currentFrame >= 84 && view.lwfPlayer.currentMovie.currentFrame <= 86)
				{
					flg = true;
					view.lwfPlayer.currentMovie.Stop();
					view.closeButton.interactable = true;
				}
				yield return null;
			}
			yield break;
		}
		#endregion

		public class Args : ActionArgs
		{
			public readonly JsonObject obj;
			
			public Args(JsonObject obj)
			{
				this.obj = obj;
			}
		}
	}
}
