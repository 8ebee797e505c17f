/*
 * Plays a SpritePack as a frame animation on the attached SpriteAnimator and advances it from
 * LateUpdate at about fifteen steps per second, whatever the render frame rate. Play loads the
 * pack's texture and frames, then starts the animator; PlayCut does the same and then stops it, so
 * LateUpdate never advances past the start frame.
 */
using UnityEngine;
using Brirezo.SpriteCache;

namespace Brirezo.Components.Scenario
{
    /// <summary>
    /// キャラ吹き出し
    /// </summary>
    [RequireComponent(typeof(SpriteAnimator))]
    public class CharaBoard : AS.DisplayObject
    {
        private SpriteAnimator m_animator;
        /// <summary>
        /// Time accumulator in animation steps; a frame advance happens when it reaches 1.
        /// </summary>
        private float m_limitter;

        /* events declaration */
        public event System.Action CompleteAnimationEvent;

        /* properties */
        public SpriteAnimator animator { get { return m_animator ?? (m_animator = GetComponent<SpriteAnimator>()); } }

        /* UnityGUI events handler */
        private void LateUpdate()
        {
            if (!this.animator.isPlaying) return;
            // At 60 fps smoothDeltaTime is about 0.0167, so this adds 0.25 and one frame advances
            // every four render frames; at most one step is taken per LateUpdate.
            m_limitter += 15 * Time.smoothDeltaTime;
            if (m_limitter < 1) return;
            m_limitter -= 1;
            // UpdateFrame returning true is treated as the end of the animation and raised to
            // subscribers.
            if (this.animator.UpdateFrame()) CompleteAnimationEvent();
        }

        /* public methods */
        /// <summary>
        /// spritepackをアニメーションで再生する
        /// </summary>
        public void Play(SpritePack pack, int startOffset, Vector3 size)
        {
            // Cleared so a new pack waits a full step before its first advance.
            m_limitter = 0;
            if (pack.texture != null) {
                this.animator.SetTexture(pack.texture, pack.frames, size);
            }
            else {
                this.animator.SetTexture(pack.texture2D, pack.frames, size);
            }
            // A pack loops when its loop value is above zero; the start offset is passed shifted
            // by one.
            this.animator.Play(pack.loop > 0, startOffset + 1);
        }
        public void PlayCut(SpritePack pack, int startOffset, Vector3 size)
        {
            this.Play(pack, startOffset, size);
            // Stopping right after Play leaves the start frame shown, and the isPlaying check in
            // LateUpdate keeps it there.
            this.animator.Stop();
        }
    }
}
