/*
 * Top sample screen. On load it reads an optional character id from Args, falling back to a
 * default, then starts the icon load and an external palette texture load and waits for the
 * parallel request. Once the view is added, its buttons move to the redirect sample, open the
 * sample popup with a logging result callback, or load a random icon from a fixed list. It also
 * renders the palette sprite to a 360 by 270 texture shown on the sprite renderer.
 */
using System.Collections.Generic;
using System.Linq;
using Brirezo.Core;
using Brirezo.Commands;
using UnityEngine;
using Brirezo.Net;
using Brirezo.Services;
using Or.Serialization;
using Or;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Components;
using UniRx;

namespace Brirezo.Views
{
	public class SampleTopAction : SampleActionBase<SampleTopView>
	{
		private Args m_args = null; 
		
		public class Args : ActionArgs { 
			public long charaId;
			public Args (long charaId) {
				this.charaId = charaId; 
			}
		}
		
		
		protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent ev) {
			// The as-cast yields null when args are missing or of another type, which selects the
			// default id.
			m_args = ev.args as Args;
			var charaId = m_args != null
				? m_args.charaId
				: 10110001;

			var r = new ParallelRequest();
		
			view.lazyLoadIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)charaId));
			var uri = URIHelper.GetExternalAssetURI("sp/img/battle/president_idle.png");
			// The loaded asset is assigned to the palette sprite inside the callback, not after
			// this call returns.
			r.LoadExternal<PaletteImageTexture>(uri, (path, asset) => {
				Debug.Log(asset);
				view.paletteSprite.paletteImageTexture = asset;
			});

			yield return r.RequestWait();
		}

		private void OnViewChange()
		{
			this.PrintMethodInfo();
		}



		private void OnViewChanged()
		{
			this.PrintMethodInfo();
		}



		private void OnViewAdd()
		{
			this.PrintMethodInfo();


			view.changeViewButton.OnClickAsObservable()
				.Subscribe(_ => {
					dispatcher.MoveAction<SampleRedirectAction>();
					});

			view.openPopupButton.OnClickAsObservable()
				.Subscribe(_ => {
					dispatcher.AddPopupAction<SamplePopupAction>(
						null,
						null,
						r => 
						{
							var result = r as SamplePopupAction.Result;
							Debug.Log(result.text);
						},
						true,
						new Color(1, 1, 1, 1)
					);
					});

			view.changeIconButton.OnClickAsObservable()
				.Subscribe(_ => {
					var charaIds = new int[] {
						10110001,
						10110002,
						10110003,
						10120001,
						10120002,
					};
					// Ordering by fresh Guids shuffles the five ids, so First picks one at random,
					// possibly the one already shown.
					var charaId = charaIds.OrderBy(i => System.Guid.NewGuid()).First();
					view.lazyLoadIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath(charaId));
				});

			var renderer = Container.Get<RenderService>();
			var tex = renderer.GetTexture(view.paletteSprite.gameObject, new Vector2(360,270));
			// The sprite's rect spans the whole rendered texture, and its pivot is the centre.
			var spr = Sprite.Create(
				tex, 
				new Rect (0, 0, tex.width, tex.height),
				Vector2.one * 0.5f);
			view.sprite.material.mainTexture = tex;
			view.sprite.material.shader = Shader.Find("Sprites/Default");
			view.sprite.sprite = spr;
		}



		private void OnViewRemove()
		{
			this.PrintMethodInfo();
		}
	}
}
