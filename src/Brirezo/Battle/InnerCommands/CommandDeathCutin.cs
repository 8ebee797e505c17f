/*
 * Plays a character knockout cut-in for one card. The constructor creates the "MC_chra_KO" movie
 * clip on the battle canvas, hidden and stopped, and queues the card's KO image path. OnInitialize
 * loads that image and swaps it into the clip. It plays the clip once, finishes when playback
 * ends, and starts either the special voice or the card's "v010" voice.
 */
using Brirezo.AS;
using Brirezo.Battle.Core;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;
using MovieClass = Brirezo.AS.MovieClass;

namespace Brirezo.Battle.InnerCommands
{
	public class CommandDeathCutin : Core.Command
	{
		private readonly int m_cardId;
		private Effect m_effect;

		public CommandDeathCutin(int cardId) : base()
		{
			m_cardId = cardId;
            MovieClass mcPrefab = engine.resources.domains.GetDefinition("ko", "MC_chra_KO", string.Empty);
			// The instantiate callback hides and stops the movie, so nothing shows until
			// OnInitialize calls PlayOnce.
			m_effect = new Effect(mcPrefab.Instantiate(true, "Overlay", delegate (LWF.Movie movie)
			{
				movie.SetVisible(false);
				movie.Stop();
			}, string.Empty));
			m_effect.SetParent(engine.battleCanvas.transform);

			// This is the same path that OnInitialize later passes to LoadBundleAsset.
			engine.resources.AddLoadUri(ImageHelper.GetCharaKoPath(cardId), unloadable: true);
		}

		protected override void OnInitialize()
		{
			var assetLoadService = Container.Get<AssetLoadService>();
			var charaKoTexture = assetLoadService.LoadBundleAsset<UnityEngine.Texture2D>(ImageHelper.GetCharaKoPath(m_cardId));
			m_effect.m_mc.player.ChangeTexture(charaKoTexture, "sp_chara_KO/lwf/sp_chara_KO.lwfdata/chara_damaged");
			// Finish waits for the clip's completion callback, while the voice below starts right
			// away without being awaited.
			m_effect.PlayOnce(delegate {
				Finish();
			});

            // 特殊ボイスあるやつはそっちを再生する
            if ((SpecialVoiceHelper.CheckSpecialVoice10749001(engine, m_cardId)))
			{
				SpecialVoiceHelper.LoadAndPlaySpecialVoice10749001(engine);
            } else
			{
                engine.resources.LoadAndPlayVoice(m_cardId, "v010");
            }
		}
	}
}
