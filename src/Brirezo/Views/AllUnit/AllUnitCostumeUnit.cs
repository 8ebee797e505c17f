/*
 * Plays a looping sprite-sheet animation for a unit costume. An Initialize overload stores the
 * card and the textures, keyed by animation name. Play then hands one texture and its frame data
 * to a child sprite animator and starts it. After that, Update steps the animator forward only
 * while playing, and only when the frame controller built in Start from FRAME_COUNT reports that a
 * frame is due. Stop clears the playing flag, so Update goes idle again.
 */
using UnityEngine;
using System.Collections.Generic;

using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitCostumeUnit : MonoBehaviour 
	{
		private const float FRAME_COUNT = 15f;

        private AllUnitCostumeSpriteAnimator m_animator;
        /// <summary>
        /// Looks up the first AllUnitCostumeSpriteAnimator on this object or its children and
        /// caches it, so the lookup runs again only while none has been found.
        /// </summary>
        public AllUnitCostumeSpriteAnimator animator
        {
			get
			{
				return (m_animator != null) ? m_animator : m_animator = GetComponentInChildren<AllUnitCostumeSpriteAnimator>();
			}
		}

        private bool m_isPlay = false;
		private Brirezo.Battle.Helpers.FrameController m_frameController;

        private Dictionary<string, PaletteImageTexture> m_textures = null;

		private AnimationInfo m_animationInfo = new AnimationInfo((Or.Serialization.JsonDictionary)Or.Serialization.Json.Deserialize(@"{""key"":""idle"", ""frames"":12, ""loop"":1}}"));
        public Card model { get; private set; }
		/// <summary>
		/// Reads through model, so it throws until an Initialize overload that takes a card has
		/// run.
		/// </summary>
		public long slot { get { return model.slot; } }
		public AllUnit3DChara chara { get; private set; }
		public virtual void Initialize()
		{
        }

		/// <summary>
		/// The single texture is stored under "idle", which is the default name used by
		/// Play(string), so a bare Play() works after this overload.
		/// </summary>
		public void Initialize(Card model, PaletteImageTexture texture, AllUnit3DChara chara)
		{
            this.chara = chara;
			m_textures = new Dictionary<string, PaletteImageTexture>() { { "idle", texture} };

            this.model = model;
        }

		public void Initialize(Card model, Dictionary<string, PaletteImageTexture> textures)
		{
			// Copies the caller's dictionary, so later changes to it do not affect the lookups in
			// Play.
			m_textures = new Dictionary<string, PaletteImageTexture>(textures);
			this.model = model;
		}

		public void Play(string animationName = "idle")
		{
			m_isPlay = true;
			// The frame count always comes from m_animationInfo, whatever the animation name, and
			// a name with no texture throws a KeyNotFoundException.
			animator.SetTexture (m_textures[animationName], m_animationInfo.frames, ImageHelper.CHARA_3D_CELL_SIZE);
			animator.Play (true, 1);
		}

        public void Play(SpriteCache.SpritePack pack)
        {
            m_isPlay = true;
            animator.SetTexture(pack.texture, pack.frames, ImageHelper.CHARA_3D_CELL_SIZE);
            // A pack loops only when its loop value is positive.
            animator.Play(pack.loop > 0, 1);
        }

		public void Stop()
		{
			m_isPlay = false;
			animator.Stop ();
		}

		void Start()
		{
			m_frameController = new Brirezo.Battle.Helpers.FrameController (FRAME_COUNT);
		}

		void Update()
		{
			if(!m_isPlay) return;
			// Skips animator work on Update calls where the frame controller does not report a
			// step for this frame's smoothed delta time.
			if (!m_frameController.AdvanceFrame(Time.smoothDeltaTime)) return;

			animator.UpdateFrame();
		}
    }
}
