/*
 * Plays the class-up animation. It loads the next card's voice, four character textures and an LWF
 * movie, swaps the textures into the movie, and starts it. A frame handler on the "root" movie
 * plays sounds in set frame windows, fades in the job icons and names at frame 90, and stops the
 * movie at frame 100. The button skips ahead to frame 90, and once frame 100 is reached it moves
 * to AllUnitAction for the previous card's seq id.
 */
namespace Brirezo.Views
{
    using System.Collections;
    using UnityEngine;
    using UniRx;
    using Brirezo.Core;
    using Brirezo.Services;
    using Brirezo.Helpers;
    using Brirezo.Types;
    using Brirezo.Models;
    using Or;

    public class AllUnitClassupEffectAction : Action<AllUnitClassupEffectView>
    {
        #region Public Classes
        public class Args : ActionArgs
        {
            public Card prevCard;
            public Card nextCard;
            public Args(Card prevCard, Card nextCard)
            {
                this.prevCard = prevCard;
                this.nextCard = nextCard;
            }
        }
        #endregion

        #region Enum

        /// <summary>
        /// Indices into the eventEnable flags; each flag marks a frame event that has already
        /// fired.
        /// </summary>
        private enum EventParams
        {
            EVENT_1 = 0,
            EVENT_2,
            EVENT_3,
            EVENT_END
        }

        /// <summary>
        /// Slots in m_LwfTex; END is the array's length.
        /// </summary>
        private enum LwfTexParams
        {
            FULL_CHARA_1,
            PREV_CHARA_1,
            NEXT_CHARA_1,
            NEXT_CHARA_2,
            END
        }
        #endregion

        #region Private members

        private const string LWF_PATH = "lwf/sp_class_up.lwfdata/sp_class_up";
        private Card m_prevCard;
        private Card m_nextCard;
        private Texture2D[] m_LwfTex;
        /// <summary>
        /// Set by the first skip, so later presses before frame 90 do not jump again.
        /// </summary>
        private bool isSkip = false;
        #endregion

        #region Action Callbacks

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            var args = eventData.args as Args;
            m_prevCard = args.prevCard;
            m_nextCard = args.nextCard;

            // The v013 voice is loaded up front so it can play when the frame handler reaches
            // frame 90.
            yield return Or.DI.Container.Get<SoundService>().Voice.LoadVoiceWait(new int[] { (int)m_nextCard.cardId }, new string[] { "v013" });
            m_LwfTex = new Texture2D[(int)LwfTexParams.END];

            // The previous card supplies the full art and one idle texture. NEXT_CHARA_1 and
            // NEXT_CHARA_2 both come from the same loader and path for the next card.
            yield return StartCoroutine(LoadAsset(m_prevCard, LwfTexParams.FULL_CHARA_1));
            yield return StartCoroutine(SetTexture(m_prevCard, LwfTexParams.PREV_CHARA_1));
            yield return StartCoroutine(SetTexture(m_nextCard, LwfTexParams.NEXT_CHARA_1));
            yield return StartCoroutine(SetTexture(m_nextCard, LwfTexParams.NEXT_CHARA_2));

            // The movie is loaded after every texture slot is filled, so ChangeTexture below never
            // receives an unloaded slot.
            yield return StartCoroutine(LoadMovie());
            
            view.classup.ChangeTexture(m_LwfTex[(int)LwfTexParams.FULL_CHARA_1], "sp_class_up/lwf/sp_class_up.lwfdata/chr_full");
            view.classup.ChangeTexture(m_LwfTex[(int)LwfTexParams.PREV_CHARA_1], "sp_class_up/lwf/sp_class_up.lwfdata/RoyalGuard_idle_01");
            view.classup.ChangeTexture(m_LwfTex[(int)LwfTexParams.NEXT_CHARA_1], "sp_class_up/lwf/sp_class_up.lwfdata/idle_01");
            view.classup.ChangeTexture(m_LwfTex[(int)LwfTexParams.NEXT_CHARA_2], "sp_class_up/lwf/sp_class_up.lwfdata/attack01_01");
            
            // The frame handler is attached before GotoAndPlay, so the early frame windows cannot
            // pass unseen.
            setMovieEvent();
            view.button.OnClickAsObservable().Subscribe(_ =>
            {
                OnClickNextButton();
            });
            view.classup.lwf.rootMovie.GotoAndPlay(1);
        }

        /// <summary>
        /// Stops the root movie straight after Load so it does not play before the textures are
        /// swapped in, then yields each frame until postLoad fires.
        /// </summary>
        private IEnumerator LoadMovie()
        {
            var isDone = false;
            view.classup.Load(LWF_PATH);

            view.classup.lwf.rootMovie.Stop();

            view.classup.lwf.rootMovie.AddEventHandler("postLoad", (LWF.Movie m) =>
            {
                isDone = true;
            });

            while (!isDone)
            {
                yield return null;
            }
        }

        private void setMovieEvent()
        {
            // Sized EVENT_END + 1, so all four flags fit with one spare entry.
            var eventEnable = new bool[(int)EventParams.EVENT_END + 1];

            for (int i = 0; i < (int)EventParams.EVENT_3; i++)
            {
                eventEnable[i] = false;
            }

            // Keeps the job icons and names invisible until FadeInUIGroup fades them in.
            view.group.alpha = 0;

            // Each window spans three frames so its event still fires if a frame is skipped, and
            // its flag stops it from firing twice. For example, reaching frame 28 plays CLASSUP_1
            // and sets EVENT_1, so frame 29 plays nothing.
            view.classup.lwf.rootMovie.GetAttachedMovie("root").AddEventHandler("enterFrame", (LWF.Movie m) =>
            {
                /* SE */
                if (m.currentFrame >= 27 && m.currentFrame <= 29 && !eventEnable[(int)EventParams.EVENT_1])
                {
                    eventEnable[(int)EventParams.EVENT_1] = true;

                    /* クラスアップ開始SE */
                    Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLASSUP_1);
                }

                if (m.currentFrame >= 63 && m.currentFrame <= 65 && !eventEnable[(int)EventParams.EVENT_2])
                {
                    eventEnable[(int)EventParams.EVENT_2] = true;

                    /* ジャマダハル装着SE */
                    Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLASSUP_2);
                }

                if (m.currentFrame >= 90 && m.currentFrame <= 92 && !eventEnable[(int)EventParams.EVENT_3])
                {
                    eventEnable[(int)EventParams.EVENT_3] = true;

                    /* クラスアップ完了SE */
                    Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLASSUP_RESULT);
                    /* 武器変更ボイス */
                    Or.DI.Container.Get<SoundService>().Voice.Play((int)m_nextCard.cardId, "v013");

                    FadeInUIGroup();
                }
                // From frame 100 the movie stops and holds, and the next button then moves on
                // instead of skipping.
                if (m.currentFrame >= 100 && !eventEnable[(int)EventParams.EVENT_END])
                {
                    eventEnable[(int)EventParams.EVENT_END] = true;

                    /* ループポイント */
                    m.Stop();
                }
            });
        }

        private void setLwfTexture(LwfTexParams _id, Texture2D _tex)
        {
            m_LwfTex[(int)_id] = _tex;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Loads the card's full-size art from an asset bundle and polls until the request is done;
        /// the callback stores the texture in the given slot.
        /// </summary>
        private IEnumerator LoadAsset(Card _card, LwfTexParams _id)
        {
            var r = new ParallelRequest();
            r.LoadBundleAssetAsync<Texture2D>(ImageHelper.GetCharaFullPath((int)_card.cardId), (path, tex) =>
            {
                setLwfTexture(_id, tex);
            }, false);
            while (!r.isDone)
            {
                yield return r.RequestWait();
            }
        }

        /// <summary>
        /// Loads the card's "idle" 3D sheet and has RenderService cut out the CHARA_3D_CELL_RECT
        /// cell before storing it in the slot.
        /// </summary>
        private IEnumerator SetTexture(Card _card, LwfTexParams _id)
        {
            var render = Or.DI.Container.Get<RenderService>();

            var r = new ParallelRequest();
            r.LoadExternal<Texture2D>(ImageHelper.GetChara3DPath(_card, "idle", "enemy"), (p, t) =>
            {
                setLwfTexture(_id, render.GetTexture(t, ImageHelper.CHARA_3D_CELL_RECT));
            });

            while (!r.isDone)
            {
                yield return r.RequestWait();
            }
        }

        /// <summary>
        /// [ボタン挙動]アニメーション停止orボタン遷移
        /// </summary>
        private void OnClickNextButton()
        {
            // Before frame 90, the first press jumps to frame 90, which falls inside the EVENT_3
            // window, so the result sound, voice and fade still run. Between frames 90 and 99 a
            // press does nothing. At frame 100 or later it plays a click and moves on.
            if (view.classup.lwf.rootMovie.GetAttachedMovie("root").currentFrame < 90 && !isSkip)
            {
                view.classup.lwf.rootMovie.GetAttachedMovie("root").GotoAndPlay(90);
                isSkip = true;
            }
            if (view.classup.lwf.rootMovie.GetAttachedMovie("root").currentFrame >= 100)
            {
                Or.DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.CLICK);

                var args = new AllUnitAction.Args(m_prevCard.cardSeqId);
                dispatcher.MoveAction<AllUnitAction>(args);
            }
        }

        /// <summary>
        /// クラスアップ完了時の各Text、アイコン更新演出
        /// </summary>
        private void FadeInUIGroup()
        {
            view.prevIcon.Initialize((int)m_prevCard.jobId);
            view.nextIcon.Initialize((int)m_nextCard.jobId);
            view.prevName.text = m_prevCard.GetJob().jobName;
            view.nextName.text = m_nextCard.GetJob().jobName;
            view.group.alpha = 0f;
            // iTween tweens a value from 0 to 1 over 0.5 seconds and passes each step to
            // OnUpdateFadeInUIGroup on this object.
            iTween.ValueTo(
                view.gameObject,
                iTween.Hash(
                    "from", 0.0f,
                    "to", 1.0f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeOutQuart,
                    "onupdatetarget", this.gameObject,
                    "onupdate", "OnUpdateFadeInUIGroup"
                )
            );
        }

        /// <summary>
        /// iTween calls this by its name string, so renaming it silently stops the fade.
        /// </summary>
        private void OnUpdateFadeInUIGroup(float alpha)
        {
            view.group.alpha = alpha;
        }
        #endregion
    }
}
