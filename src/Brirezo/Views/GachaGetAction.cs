/*
 * Shows the result of picking one envelope. OnViewLoad sends the Select call for the chosen index,
 * keeps any bonus from the reply, loads the character's full, sign and 3D idle images in parallel,
 * loads voice v002 and attaches the LWF root movie stopped, then SetupView swaps those images into
 * the movie and hides the name. OnViewAdd starts playback and EnterFrame fires sounds, the name
 * fade and the next button at fixed frames; taps on the main button skip ahead, and the next
 * button either advances the tutorial or moves to GachaResultAction.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views;
using UnityEngine;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Views
{
	/// <summary>
	/// ガチャ結果アクション
	/// </summary>
	public class GachaGetAction : Action<GachaGetView>
	{
		#region -------------------- Args --------------------

		public class Args : ActionArgs 
		{
			public int selectedIndex;
			public JsonObject envelope;
			public Sprite iconSprite;
			public PaletteImageTexture modelTexture;
			public bool is_redraw;

			public Args
			(
				int selectedIndex,
				JsonObject envelope,
				Sprite iconSprite,
				PaletteImageTexture modelTexture,
				bool _is_redraw
			)
			{
				this.selectedIndex = selectedIndex;
				this.envelope = envelope;
				this.iconSprite = iconSprite;
				this.modelTexture = modelTexture;
				is_redraw = _is_redraw;
			}
		}

		#endregion


		#region -------------------- Variables --------------------

		private Args _args;
		private Texture2D _characterTexture;
		private Texture2D _signTexture;
		private Texture2D _modelTexture;

		//スペシャルガチャボーナスフラグ
		JsonObject m_gacha_bonus;

		#endregion


		protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
		{
			RpcService.Response response = engine.rpc.ObtainResponse();

			_args = eventData.args as Args;

			yield return engine.rpc.CallWait(Commands.Gacha.Select(_args.selectedIndex), response);

			//特別ガチャボーナス受取フラグがあれば格納しておく
			//フラグがあれば、ガチャゲット画面でガチャボーナス画像を1枚表示したのち、ガチャ結果へ遷移する
			if (response.result.dictionary.ContainsKey("bonus"))
			{
				// Left null when the reply has no bonus key; the value is passed unchanged to
				// GachaResultAction in OnClickNext.
				m_gacha_bonus = response.result["bonus"];
			}

			// リソース読み込み
			yield return LoadResources(_args.envelope);

			// ボイス読み込み
			yield return Container.Get<SoundService> ().Voice.LoadVoiceWait (new[]{ (int)_args.envelope["card_id"] }, new[]{ "v002" });

			// LWF読み込み
			yield return LoadLWFWait();

			// ビュー設定
			SetupView(_args);
		}
			
		/// <summary>
		/// リソース読み込み
		/// </summary>
		private Coroutine LoadResources(JsonObject envelope)
		{
			ParallelRequest request = new ParallelRequest();

			PushLoadFullImage(request, envelope);
			PushLoadSignImage(request, envelope);
			PushLoadModelImage(request, envelope);
			// Yielding the returned coroutine waits for the three queued loads, so the texture
			// fields set in their callbacks are filled before SetupView uses them.
			return request.RequestWait();
		}

		private void PushLoadFullImage(ParallelRequest request, JsonObject envelope)
		{
			string path = ImageHelper.GetCharaFullPath((int)envelope["card_id"]);
			request.LoadBundleAssetAsync<Texture2D>(path, (string _path, Texture2D texture) =>
			{
				_characterTexture = texture;
			});
		}

		private void PushLoadSignImage(ParallelRequest request, JsonObject envelope)
		{
			string path = ImageHelper.GetCharaSignPath((int)envelope["card_id"]);
			request.LoadBundleAssetAsync<Texture2D>(path, (string _path, Texture2D texture) =>
			{
				_signTexture = texture;
			});
		}

		private void PushLoadModelImage(ParallelRequest request, JsonObject envelope)
		{
			string path = ImageHelper.GetChara3DPath(envelope, "idle");
			request.LoadExternal<Texture2D>(path, (string _path, Texture2D texture) =>
			{
				// The loaded image goes with CHARA_3D_CELL_RECT through RenderService.GetTexture,
				// and the texture that returns, not the loaded one, is what goes into the movie.
				_modelTexture = Container.Get<RenderService>().GetTexture(texture, ImageHelper.CHARA_3D_CELL_RECT);
			});
		}

		private Coroutine LoadLWFWait()
		{
			return StartCoroutine(LoadLWFWaitCoroutine());
		}

		private IEnumerator LoadLWFWaitCoroutine()
		{
			bool isDone = false;

			// Polls once per frame until the attach callback flips isDone; if the callback never
			// runs, this coroutine and OnViewLoad stay waiting.
			view.lwfPlayer.AttachMovie("root", (movie) => { isDone = true; });

			while (!isDone)
			{
				yield return null;
			}

			// Stopped here so the animation waits at its start until OnViewAdd registers the frame
			// handler and calls Play.
			view.lwfPlayer["root"].Stop();
		}

		private void SetupView(Args args)
		{
			view.button.onClick.AddListener(OnClick);
			view.nextButton.onClick.AddListener(OnClickNext);

			// The name starts fully transparent and is shown either by the fade at frame 116 or at
			// once by a skip tap.
			SetNameTextAlpha(0.0f);
			view.nameText.text = (string)args.envelope["fullname"];
			NameResize();

			// Each call replaces the texture the LWF data knows by that name with one loaded for
			// this card.
			view.lwfPlayer.ChangeTexture(args.iconSprite.texture, "sp_gacha/lwf/sp_gacha.lwfdata/10110001");
			view.lwfPlayer.ChangeTexture(_characterTexture, "sp_gacha/lwf/sp_gacha.lwfdata/chr_full");
			view.lwfPlayer.ChangeTexture(_signTexture, "sp_gacha/lwf/sp_gacha.lwfdata/sign_img");
			view.lwfPlayer.ChangeTexture(_modelTexture, "sp_gacha/lwf/sp_gacha.lwfdata/RoyalGuard_idle_01");
		}

		private void OnClick()
		{
			// Tap behaviour depends on the playhead: at frame 50 it jumps to the resultOpen label,
			// at frame 100 to the end label with the name shown at once, and from frame 120
			// onwards a tap does nothing.
			if (view.lwfPlayer["root"].currentFrame < 70)
			{
				view.lwfPlayer["root"].GotoAndPlay("resultOpen");
			}
			else if (view.lwfPlayer["root"].currentFrame < 120)
			{
				view.lwfPlayer["root"].GotoAndPlay("end");
				SetNameTextAlpha(1.0f);
			}
		}

		private void OnClickNext()
		{
			//つまり現在チュートリアルの段数が１に該当し、かつタップ操作を触発させた時、次の段階に移行する

			if (Container.Get<TutorialService>().currentStage == 1)
			{
				// In tutorial stage 1 the next button only reports the checkpoint and does not
				// move to the result screen.
				Container.Get<TutorialService>().OnCheckPoint();
				return;
			}

			GachaResultAction.Args args = new GachaResultAction.Args
			(
				_args.envelope,
				_args.iconSprite,
				_args.modelTexture,
				_args.is_redraw,
				m_gacha_bonus
			);
			engine.dispatcher.MoveAction<GachaResultAction>(args);
		}

		private void OnViewAdd()
		{
			// EnterFrame keeps running on each frame of root until the frame 121 case clears the
			// handler, which is the last point it acts.
			view.lwfPlayer ["root"].AddEventHandler("enterFrame", (movie) => EnterFrame(movie));
			view.lwfPlayer ["root"].Play();
		}

		private void EnterFrame(LWF.Movie movie)
		{
			int currentFrame = movie.currentFrame;

			//効果音
			SoundService soundService = Container.Get<SoundService>();

			switch (currentFrame)
			{
			case 1:
				soundService.Se.Play(SystemSoundType.Codes.GACHA_RESUME_START);
				break;
			case 7:
				soundService.Se.Play(SystemSoundType.Codes.GACHA_CHARA_SHOW);
				break;
			case 70:
				soundService.Voice.Play((int)_args.envelope["card_id"], "v002");

				soundService.Se.Play(SystemSoundType.Codes.GACHA_RESUME_OPEN);
				break;
			case 77:
				soundService.Se.Play(SystemSoundType.Codes.GACHA_SIGN);
				break;
			case 109:
				soundService.Se.Play(SystemSoundType.Codes.STAMP);
				break;
			case 116:
				// Fades over 0.4 / 3, about 0.133 seconds.
				iTween.FadeTo(view.nameText.gameObject, 1.0f, 0.4f / 3.0f);
				break;
			case 121:
				view.nextButton.gameObject.SetActive(true);
				view.lwfPlayer["root"].ClearEventHandler("enterFrame");
				break;
			default:
				break;
			}
		}

		private void OnViewRemove()
		{
		}

		private void SetNameTextAlpha(float alpha)
		{
			// Stopping any running iTween on the name first keeps an unfinished fade from
			// overwriting the alpha assigned here.
			iTween.Stop(view.nameText.gameObject);
			Color color = view.nameText.color;
			color.a = alpha;
			view.nameText.color = color;
		}

		private void NameResize()
		{
			
			string name = view.nameText.text;
			// Names of 18 characters or more are squeezed to 90 % width: a 20-character name gets
			// scale (0.9, 1, 1), while a 17-character name keeps its scale.
			if (name.Length >= 18)
			{
				var t = view.nameText.gameObject.GetComponentInChildren<RectTransform>();
				t.localScale = new Vector3( 0.9f, 1f, 1f );
			}
		}
	}
}
