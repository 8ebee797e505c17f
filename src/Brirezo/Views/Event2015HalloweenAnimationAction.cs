/*
 * Plays the crafting animation popup. It preloads three sound effects, picks one of three finish
 * effects from Args.effectType, and follows the character movie frame by frame to time the sounds.
 * CompleteEvent fires once: either when the finish effect ends after the movie's last frame, or on
 * a tap once skipping is allowed. The owner removes the popup when it fires.
 */
using Brirezo.Core;
using System.Collections;
using Brirezo.Types;
using UnityEngine;
using LWF;
using Brirezo.Components.UI;
using UniRx;

namespace Brirezo.Views
{
    public class Event2015HalloweenAnimationAction : Action<Event2015HalloweenAnimationView>
    {
        private const string SE_ID_CONE = "_25010901";
        private const string SE_ID_BAT = "_45000015";
        private const string SE_ID_SUCCESS = "_30910021";

        public event System.Action CompleteEvent;

        private UILWFObject m_targetEffect;
        private int m_enterFrameEventId;
        private bool m_canSkip;
        private bool m_completed;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            yield return engine.sound.Se.LoadWait(new[] { SE_ID_CONE, SE_ID_BAT, SE_ID_SUCCESS });

            var args = (Args)eventData.args;

            // Any value other than 0, 1 or 2 leaves m_targetEffect null.
            switch (args.effectType)
            {
                case 0:
                    m_targetEffect = view.effect1;
                    break;
                case 1:
                    m_targetEffect = view.effect2;
                    break;
                case 2:
                    m_targetEffect = view.effect3;
                    break;
            }
        }

        private void OnViewAdd()
        {
            var movie = view.charaLwf.Play();

            // The handler ID is kept so OnEnterFrame can detach itself when the movie ends.
            m_enterFrameEventId = movie.AddEventHandler("enterFrame", OnEnterFrame);

            engine.sound.Se.Play(SystemSoundType.Codes.PRODUCT_FIRE);
        }

        private void OnEnterFrame(Movie movie)
        {
            var frame = movie.currentFrame;

            // This is tested first, so the end branch wins on the last frame.
            if (frame >= movie.totalFrames - 1)
            {
                movie.RemoveEventHandler("enterFrame", m_enterFrameEventId);
                movie.Stop();

                engine.sound.Se.Play(SE_ID_BAT);
                engine.sound.Se.Play(SE_ID_SUCCESS);

                m_targetEffect.PlayOnce(1, () =>
                {
                    if (m_completed) return;
                    m_completed = true;
                    CompleteEvent();
                });
            }
            else if (frame < 108 && (frame + 4) % 16 == 0)
            {
                // The cone sound plays on frames below 108 where frame + 4 is a multiple of 16,
                // that is frames 12, 28, 44, 60, 76 and 92, and skipping is allowed from frame 12
                // on.
                m_canSkip = true;
                engine.sound.Se.Play(SE_ID_CONE);
            }
            else if (frame == 100)
            {
                // Stops the cone sound eight frames after its last start at frame 92.
                engine.sound.Se.Stop(SE_ID_CONE);
            }
        }

        private void Update()
        {
            // A release of the primary mouse button completes the popup only after frame 12 has
            // allowed skipping.
            if (!m_completed && m_canSkip && Input.GetMouseButtonUp(0))
            {
                // CompleteEvent fires only once, whether from a tap here or when the movie ends.
                m_completed = true;
                CompleteEvent();
                engine.sound.Se.Stop(SE_ID_CONE);
            }
        }

        public class Args : ActionArgs
        {
            /// <summary>
            /// 0, 1 or 2, matching effect1 to effect3.
            /// </summary>
            public readonly int effectType;

            public Args(int effectType)
            {
                this.effectType = effectType;
            }
        }
    }
}
