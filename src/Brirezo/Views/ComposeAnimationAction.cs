/*
 * Plays the synthesis animation after the server has answered a compose request. OnViewLoad loads
 * the target card's full sprite and a cropped 3D idle texture, then each material's icon and full
 * sprite. It swaps those into four LWF players that all load the same movie data. Once the view is
 * shown, StartComposeAnimation polls two of those movies every frame: the compose movie hands off
 * to the material movie at frame 8, the material movie cycles material portraits and sounds, and
 * the compose movie finishes at frame 210. Skip jumps the compose movie ahead by frame range, and
 * next carries the card and server reply on to ComposeResultAction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Or.Serialization;

namespace Brirezo.Views
{
    using Core;
    using Helpers;
    using Models;
    using Net;
    using Queries;
    using Services;
    using Types;

    public class ComposeAnimationAction : Core.Action<ComposeAnimationView>
    {
        /// <summary>
        /// Sizes the two material sprite arrays. They are indexed by position in the unfiltered
        /// sackCards array, so that array can hold at most six entries.
        /// </summary>
        const int SET_CARDS_LIMIT = 6;
        /// <summary>
        /// Movie data loaded into all four players; each player later attaches a different movie
        /// from it.
        /// </summary>
        const string LWF_PATH = "lwf/sp_compose_new.lwfdata/sp_compose_new";
        /// <summary>
        /// Prefix of the texture names inside the movie data; each ChangeTexture call appends a
        /// slot name such as /charaimg_main or /material01.
        /// </summary>
        const string LWF_IMAGE_PATH = "sp_compose/lwf/sp_compose_new.lwfdata";

        /// <summary>遷移時の引数クラス</summary>
        public class Args : ActionArgs
        {
            public readonly Card            composeCard;
            /// <summary>
            /// May contain null slots; their positions are kept for texture names, while only the
            /// non-null count drives the animation.
            /// </summary>
            public readonly Card[]          sackCards;
            /// <summary>
            /// Server reply to the synthesize call; OnViewLoad reads card.synthesis_message from
            /// it, and it is passed unchanged to the result screen.
            /// </summary>
            public readonly JsonDictionary  synthesizeInfo;

            // コンストラクタ
            public Args(
                Card            composeCard,
                Card[]          sackCards,
                JsonDictionary  synthesizeInfo
            )
            {
                this.composeCard    = composeCard;
                this.sackCards      = sackCards;
                this.synthesizeInfo = synthesizeInfo;
            }
        }

        ComposeAnimationAction.Args m_args;
        /// <summary>
        /// Set by the load callback in setCharaFullPath and swapped in as the charaimg_main
        /// texture.
        /// </summary>
        Sprite   m_charaTexture;
        /// <summary>
        /// The loaded idle image cut by RenderService to ImageHelper.CHARA_3D_CELL_RECT, swapped in
        /// as idle_01.
        /// </summary>
        Texture2D m_chara3D;
        /// <summary>
        /// Number of non-null materials; it picks the material movie name, the sound frame table
        /// and how many portraits are cycled.
        /// </summary>
        int m_sackCount;

        /// <summary>
        /// Icon per material slot, shown on the material player as material0N.
        /// </summary>
        Sprite[] m_sackIcons = new Sprite[SET_CARDS_LIMIT];
        /// <summary>
        /// Full sprite per material slot, swapped into charaimg_01 as the material movie advances.
        /// </summary>
        Sprite[] m_sackChara = new Sprite[SET_CARDS_LIMIT];


        ///////////////////////////////////////////////////////
        // コンストラクタ.
        public ComposeAnimationAction()
        {
        }



        /// <summary>
        /// 起動イベント.
        /// </summary>
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            // A different args type would leave m_args null and the next line would throw.
            m_args = eventData.args as ComposeAnimationAction.Args;
            // Empty slots are dropped only for counting; for example, slots [A, null, B] give
            // m_sackCount 2.
            Card[] sackCards = m_args.sackCards.Where(i => i != null).ToArray();
            m_sackCount      = sackCards.Length;
            // Both loaders must finish before the movies load, because the texture swaps below
            // read the sprites they store.
            yield return StartCoroutine(setCharaFullPath());
            yield return StartCoroutine(setAssetBundle());

            // LWF Movie Load
            view.composePlayer.Load(LWF_PATH);
            // StartComposeAnimation later attaches sp_compose to the compose player and
            // materialChara0N to the material player from this same data.
            view.materialPlayer.Load(LWF_PATH);
            view.chara2DPlayer.Load(LWF_PATH);
            view.brenderPlayer.Load(LWF_PATH);

            // Texture Change
            view.composePlayer.ChangeTexture(m_chara3D, LWF_IMAGE_PATH + "/idle_01");
            view.composePlayer.ChangeTexture(m_charaTexture.texture, LWF_IMAGE_PATH + "/charaimg_main");

            // Slots keep their original positions: slot i gets texture material0(i+1), so the
            // first slot uses material01.
            for (int i = 0; i < m_args.sackCards.Length; i++)
            {
                    if (m_args.sackCards[i] != null)
                    {
                        view.materialPlayer.ChangeTexture(m_sackIcons[i].texture, LWF_IMAGE_PATH + "/material0" + (i + 1));
                    }
            }

            // テキスト
            view.message.text = (string)m_args.synthesizeInfo["card"]["synthesis_message"];
        }

        /// <summary>
        /// Set Chara Texture
        /// </summary>
        IEnumerator setCharaFullPath()
        {
            // The 3D idle image is fetched with LoadExternal rather than from a bundle.
            var url = ImageHelper.GetChara3DPath(m_args.composeCard, "idle", "enemy");
            var request = new ParallelRequest();

            // Both loads share one ParallelRequest, and the coroutine then yields RequestWait on
            // it, so OnViewLoad resumes only after that wait.
            yield return request.LoadBundleAssetAsync<Sprite>(
                ImageHelper.GetCharaFullPath((int)m_args.composeCard.cardId),
                (string p, Sprite s) =>
                {
                    m_charaTexture = s;
                }, false);

            yield return request.LoadExternal<Texture2D>(url, (string path, Texture2D tex) =>
            {
                // Only the cell that RenderService cuts out is kept, not the whole loaded texture.
                m_chara3D = Or.DI.Container.Get<RenderService>().GetTexture(tex, ImageHelper.CHARA_3D_CELL_RECT);
            });

            yield return request.RequestWait();

        }

        /// <summary>
        /// Set Asset Bundle
        /// </summary>
        IEnumerator setAssetBundle()
        {
            var assetCount = 0;
            // Walks indices 0 to m_sackCount - 1 of the unfiltered array, one index per pass, and
            // yields a frame between passes.
            while (assetCount < m_sackCount)
            {
                if (m_args.sackCards[assetCount] != null)
                {
                    var request = new ParallelRequest();

                    // Resource
                    yield return request.LoadBundleAssetAsync<Sprite>(
                    ImageHelper.GetCharaIconPath((int)m_args.sackCards[assetCount].cardId),
                    (string p, Sprite s) =>
                    {
                        // The callbacks capture assetCount itself rather than a copy, so they
                        // store into whichever slot it names when they run.
                        m_sackIcons[assetCount] = s;
                    }, false);

                    yield return request.LoadBundleAssetAsync<Sprite>(
                    ImageHelper.GetCharaFullPath((int)m_args.sackCards[assetCount].cardId),
                    (string p, Sprite s) =>
                    {
                        m_sackChara[assetCount] = s;
                    }, false);

                    

                    // assetCount advances only after this wait, which keeps the captured index on
                    // the slot being loaded.
                    yield return request.RequestWait();
                }

                if (assetCount < m_sackCount)
                {
                    assetCount += 1;
                }
                yield return null;
            }
        }

        /// <summary>
        /// 表示時.
        /// </summary>
        void OnViewAdd()
        {
            // Listeners are added before the animation starts, so skip responds from its first
            // frame; each call adds them again.
            SetListener();
            StartCoroutine(StartComposeAnimation());
        }

        /// <summary>
        /// 合成アニメーション
        /// </summary>
        IEnumerator StartComposeAnimation()
        {
            // Compose Animation
            var composeMovie = view.composePlayer.AttachMovie("sp_compose");    // LWF Movie Attach
            // The start label begins the intro; the loop below watches this movie's frame numbers.
            composeMovie.GotoAndPlay("start");

            // Synthesis Material Se
            engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_DROPDOWN, true);

            // Material Animation
            var materialMovie = view.materialPlayer.AttachMovie("materialChara0" + m_sackCount);    // LWF Movie Attach
            // The movie name carries the material count, so three materials attach
            // materialChara03. It is held stopped until the compose movie reaches frame 8.
            materialMovie.Stop();

            // step indexes m_sackChara for the portrait on screen. changeFrame remembers the frame
            // of the last swap, so a frame seen on several updates swaps only once.
            var end = false;
            var step = 0;
            var changeFrame = 0;

            // The first material's portrait is in place before the material movie starts.
            view.materialPlayer.ChangeTexture(m_sackChara[step].texture, LWF_IMAGE_PATH + "/charaimg_01");

            // Runs once per rendered frame; every handoff between the two movies is driven by the
            // frame numbers checked here.
            while (!end)
            {
                if (composeMovie.playing)
                {
                    // At frame 8 the compose movie pauses and the material movie plays from its
                    // first frame.
                    if (composeMovie.currentFrame == 8)
                    {

                        composeMovie.Stop();

                        // Synthesis Material Se
                        engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_DROPDOWN, true);

                        // Material Animation
                        materialMovie.GotoAndPlay(1);

                    }
                }

                // step stops at the last material, so at most m_sackCount - 1 swaps happen.
                if (step < m_sackCount - 1)
                {
                    // Swaps on every 80th material frame, skipping frame 0. With three materials,
                    // frame 80 shows the second portrait and frame 160 the third.
                    if (materialMovie.currentFrame > 0 && materialMovie.currentFrame % 80 == 0 && changeFrame != materialMovie.currentFrame)
                    {
                        step += 1;

                        changeFrame = materialMovie.currentFrame;
                        view.materialPlayer.ChangeTexture(m_sackChara[step].texture, LWF_IMAGE_PATH + "/charaimg_01");
                    }
                }

                // Material sounds are checked on every pass, including before the material movie
                // starts.
                CheckMaterialMovieSEFrame(materialMovie.currentFrame);

                if (materialMovie.playing)
                {
                    // 終了時の処理
                    if (materialMovie.currentFrame == materialMovie.totalFrames)
                    {
                        // On its last frame the material movie is stopped and hidden, and the
                        // compose movie resumes from its result label.
                        materialMovie.Stop();       // Material Animation Stop
                        view.materialPlayer.gameObject.SetActive(false);    // Material Animation Hide
                        composeMovie.GotoAndPlay("result");         // Compose Animation
                    }
                }

                if (composeMovie.currentFrame == 106)
                {
                    // Synthesisl Absorb Se
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESISL_ABSORB, true);
                }

                // Frame 210 of a playing compose movie ends the loop: the end label plays and,
                // after the loop, the next button and message appear.
                if (composeMovie.playing)
                {
                    // 終了時の処理
                    if (composeMovie.currentFrame == 210)
                    {
                        composeMovie.Stop();
                        composeMovie.GotoAndPlay("end");
                        end = true;
                    }
                }

                yield return null;
            }

            view.button.gameObject.SetActive(true);
            view.messageObj.SetActive(true);
        }

        /// <summary>
        /// Frame table per material count. Each count plays an open sound at a start frame and a
        /// spark sound 36 frames later, repeating every 84 frames once per material. For example,
        /// two materials give open at 18 and 102 and spark at 54 and 138. A count of 0 or above 6
        /// plays nothing.
        /// </summary>
        void CheckMaterialMovieSEFrame(int _Frame)
        {
            // Only the start frame differs by count: 16, 18, 24, 30, 33 or 38 for one to six
            // materials.
            if (m_sackCount == 1)
            {
                // Synthesis Material Open
                if (_Frame == 16)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 52)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
            else if (m_sackCount == 2)
            {
                // Synthesis Material Open
                if (_Frame == 18 || _Frame == 102)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 54 || _Frame == 138)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
            else if (m_sackCount == 3)
            {
                // Synthesis Material Open
                if (_Frame == 24 || _Frame == 108 || _Frame == 192)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 60 || _Frame == 144 || _Frame == 228)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
            else if (m_sackCount == 4)
            {
                // Synthesis Material Open
                if (_Frame == 30 || _Frame == 114 || _Frame == 198 || _Frame == 282)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 66 || _Frame == 150 || _Frame == 234 || _Frame == 318)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
            else if (m_sackCount == 5)
            {
                // Synthesis Material Open
                if (_Frame == 33 || _Frame == 117 || _Frame == 201 || _Frame == 285 || _Frame == 369)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 69 || _Frame == 153 || _Frame == 237 || _Frame == 321 || _Frame == 405)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
            else if (m_sackCount == 6)
            {
                // Synthesis Material Open
                if (_Frame == 38 || _Frame == 122 || _Frame == 206 || _Frame == 290 || _Frame == 374 || _Frame == 458)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_OPEN, true);
                }
                // Synthesis Spark
                if (_Frame == 74 || _Frame == 158 || _Frame == 242 || _Frame == 326 || _Frame == 410 || _Frame == 494)
                {
                    engine.sound.Se.Play(SystemSoundType.Codes.SYNTHESIS_SPARK, true);
                }
            }
        }

        /// <summary>
        /// Set Button Listener
        /// </summary>
        void SetListener()
        {
            // Listeners are added, not replaced; each lambda only forwards to a handler on this
            // action.
            view.button.onClick.AddListener(() =>
            {
                OnClickNextButton();
            });

            view.skipButton.onClick.AddListener(() =>
            {
                OnClickSkipButton();
            });
        }

        /// <summary>
        /// Next Button Tapped.
        /// </summary>
        void OnClickNextButton()
        {
            // Disabled first so repeated taps do not issue a second move.
            view.button.interactable = false;
            // The result screen reads diff and card from the same server reply.
            var args = new ComposeResultAction.Args(m_args.composeCard, m_args.synthesizeInfo);
            dispatcher.MoveAction<ComposeResultAction>(args);
        }

        /// <summary>
        /// Skip Button Tapped.
        /// </summary>
        void OnClickSkipButton()
        {
            // From frame 209 on, the movie is already closing, so skip does nothing.
            if (view.composePlayer.currentMovie.currentFrame >= 209)
            {
                return;
            }

            // メリアルが輝くまで
            if (view.composePlayer.currentMovie.currentFrame < 91)
            {
                // Before frame 91 the material movie is stopped and hidden, and the compose movie
                // jumps to its result label, the same handoff the loop makes when the materials
                // finish.
                view.materialPlayer.currentMovie.Stop();    // Material Animation Stop
                view.materialPlayer.gameObject.SetActive(false);    // Material Animation Hide
                view.composePlayer.currentMovie.Stop();
                view.composePlayer.currentMovie.GotoAndPlay("result");
            }
            // メリアルが輝いてから
            else if (view.composePlayer.currentMovie.currentFrame >= 91 && view.composePlayer.currentMovie.currentFrame < 164)
            {
                // Frames 91 to 163 hide the materials and jump straight to frame 165.
                view.materialPlayer.currentMovie.Stop();    // Material Animation Stop
                view.materialPlayer.gameObject.SetActive(false);    // Material Animation Hide
                view.composePlayer.currentMovie.Stop();
                view.composePlayer.currentMovie.GotoAndPlay(165);
            }
            // 寝てるときから
            else if (view.composePlayer.currentMovie.currentFrame >= 164 && view.composePlayer.currentMovie.currentFrame < 209)
            {
                // Frames 164 to 208 jump to the end label and show the button and message at once,
                // as the loop does after frame 210.
                view.materialPlayer.currentMovie.Stop();    // Material Animation Stop
                view.materialPlayer.gameObject.SetActive(false);    // Material Animation Hide
                view.composePlayer.currentMovie.Stop();
                view.composePlayer.currentMovie.GotoAndPlay("end");

                // button & Message Show
                view.button.gameObject.SetActive(true);
                view.messageObj.SetActive(true);
            }
        }
    }
}
