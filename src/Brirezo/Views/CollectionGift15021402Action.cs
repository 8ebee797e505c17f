/*
 * Plays an LWF gift animation for the card in CollectionGiftActionArgs. OnViewLoad fetches the
 * situation text, loads the sign and full textures in parallel, attaches the movie, stops it and
 * swaps in both textures. OnViewAdd starts AnimationPlay, which plays the movie, reveals the
 * message at set frames and stops it. Closing removes the popup and broadcasts
 * OnCollectionGiftRemove.
 */
using System;
using System.Collections;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Or;
using Or.Serialization;
using Or.UI;
using UnityEngine;

namespace Brirezo.Views
{
	public class CollectionGift15021402Action : Brirezo.Core.Action<CollectionGift15021402View>
	{
		private const int SITUATION_ID = 15021402;
		
		private JsonObject _card;
		private Texture2D _sign;
		private Texture2D _chara;
		
		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			_card = (eventData.args as CollectionGiftActionArgs).card;
			
			var response = engine.rpc.ObtainResponse();
			yield return engine.rpc.CallWait(
				CardBook.GetCardSituationText(_card["card_id"], SITUATION_ID),
				response);
			
			var text = (string)response.result;
			view.messageText.text = text;
			// Kept hidden until AnimationPlay reaches its frame range.
			view.message.SetActive(false);
			
			// Textures are loaded before the movie attaches, because ChangeTexture below uses
			// _sign and _chara, which only the load callbacks set.
			yield return LoadResources();
			yield return LoadLWFWait();

			// Stopped right after attaching so it stays still until AnimationPlay starts it.
			view.lwfPlayer["MC_choco_get"].Stop();
			view.lwfPlayer.ChangeTexture(_sign, "sp_choco_get/LwfdatasEvent/16012901/sp_choco_get.lwfdata/sign");
			view.lwfPlayer.ChangeTexture(_chara, "sp_choco_get/LwfdatasEvent/16012901/sp_choco_get.lwfdata/chara");
			
			view.closeButton.onClick.AddListener(()=>{
				RemoveSelf();
				dispatcher.BroadcastEvent("OnCollectionGiftRemove");
			});
		}
		
		private Coroutine LoadResources()
		{
			var request = new ParallelRequest();
			
			PushLoadSign(request);
			PushLoadFull(request);
			
			return request.RequestWait();
		}
		
		private void PushLoadSign(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaSignPath(_card["card_id"]);
			
			request.LoadBundleAssetAsync<Texture2D>(path, (path2, texture) => {
				_sign = texture;
			});
		}
		
		private void PushLoadFull(ParallelRequest request)
		{
			var path = ImageHelper.GetCharaFullPath(_card["card_id"]);
			
			if(engine.user.status.HasEffect((int)ItemEffectType.SPECTACLES))
			{
				path = ImageHelper.GetCharaDamagedFullPath(_card["card_id"]);
			}
			
			request.LoadBundleAssetAsync<Texture2D>(path, (path2, texture) => {
				_chara = texture;
			});
		}

		private Coroutine LoadLWFWait()
		{
			return StartCoroutine(LoadLWFWaitCoroutine());
		}
		
		private IEnumerator LoadLWFWaitCoroutine()
		{
			bool isDone = false;
			
			// Yields one frame at a time until the attach callback sets isDone.
			view.lwfPlayer.AttachMovie("MC_choco_get", (movie) => {
				isDone = true;
			});
			
			while(!isDone) yield return null;
		}
		
		private void OnViewAdd()
		{
			StartCoroutine(AnimationPlay());
		}
		
		private IEnumerator AnimationPlay ()
		{
			view.lwfPlayer.currentMovie.Play();
			
			// Checks the movie frame once per update. Frames 55 to 57 show the message panel, 61
			// to 63 show its text, and 84 to 86 stop the movie and end the loop. Each check spans
			// three frames, so it still matches if a movie frame is skipped between updates.
			bool flg = false;
			while (!flg) {
				// テキスト追加
				if (view.lwfPlayer.currentMovie.currentFrame >= 55 && view.lwfPlayer.currentMovie.currentFrame <= 57) {
					view.message.SetActive (true);
				}
				// メッセージ追加
				if (view.lwfPlayer.currentMovie.currentFrame >= 61 && view.lwfPlayer.currentMovie.currentFrame <= 63) {
					view.messageText.gameObject.SetActive (true);
				}

				if (view.lwfPlayer.currentMovie.currentFrame >= 84 && view.lwfPlayer.currentMovie.currentFrame <= 86) {
					flg = true;
					view.lwfPlayer.currentMovie.Stop ();
				}
				
				yield return null;
			}
			
			yield break;
		}
	}
}
