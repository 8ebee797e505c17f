/*
 * Advances a sprite-sheet animation at a fixed pace that does not depend on frame rate, and raises
 * CompleteAnimationEvent when UpdateFrame reports the end. Play loads the pack's texture,
 * preferring texture over texture2D, and starts it; it loops when pack.loop is positive.
 */
using System;
using UnityEngine;
using Brirezo.AS;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(SpriteAnimator))]
	public class CharaBoard : DisplayObject
	{
		private SpriteAnimator m_animator;
		public SpriteAnimator animator
		{
			get
			{
				if (m_animator != null) return m_animator;
				return m_animator = GetComponent<SpriteAnimator>();
			}
		}

		private float m_limitter;

		public event Action CompleteAnimationEvent = delegate {};

		void LateUpdate()
		{
			if (!animator.isPlaying) return;

			// This gives roughly 15 frames per second, at most one per LateUpdate. At 60 fps each
			// call adds about 0.25, so a frame advances every fourth call.
			m_limitter += 15f * Time.smoothDeltaTime;

			if (m_limitter < 1f) return;
			m_limitter -= 1;

			if (animator.UpdateFrame()) CompleteAnimationEvent();
		}

		public void Play(Brirezo.SpriteCache.SpritePack pack, int startOffset, Vector3 size)
		{
			m_limitter = 0f;

			if(pack.texture != null) {
				animator.SetTexture(pack.texture, pack.frames, size);
			} else {
				animator.SetTexture(pack.texture2D, pack.frames, size);
			}
			animator.Play(pack.loop > 0, startOffset+1);
		}

		public void PlayCut(Brirezo.SpriteCache.SpritePack pack, int startOffset, Vector3 size)
		{
			Play(pack, startOffset, size);
			animator.Stop();
		}
	}
}
