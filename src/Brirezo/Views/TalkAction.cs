/*
 * Opens a talk scene as a view action. OnViewLoad stores the shared effect domains, preloads every
 * effect bundle and BGM referenced by any scene, and puts the chat box in non-battle mode, hidden.
 * It then initializes the TalkEngine, wires its events and the end button, makes the screen
 * overlay opaque, and activates the engine only after the resource loader finishes. OnViewAdd
 * starts playback. Finishing, whether from the engine or the end button, hides the chat,
 * optionally stops BGM and removes the action. OnViewRemove restores the time scale and frees
 * sounds and cached sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;
using Or.DI;
using Or.Serialization;
using Brirezo;
using Brirezo.AS;
using Brirezo.Core;
using Brirezo.Battle;
using Brirezo.Components.UI;
using Brirezo.Services;
using Brirezo.Talk;

namespace Brirezo.Views
{
    public class TalkAction : Brirezo.Core.Action<TalkView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary talkData;
            /// <summary>
            /// True enables the end button, which OnStartEvent also reveals.
            /// </summary>
            public readonly bool viewed;
            public readonly Dictionary<string, ApplicationDomain> domains;
            /// <summary>
            /// When true, finishing the talk stops the current BGM.
            /// </summary>
            public readonly bool isBGMstop;

            public Args(JsonDictionary talkData, bool viewed, Dictionary<string, ApplicationDomain> domains = null, bool _isBGMstop = true)
            {
                this.talkData = talkData;
                this.viewed = viewed;
                this.domains = domains;
                this.isBGMstop = _isBGMstop;
            }
        }

        private Args m_args;
        private JsonDictionary m_talkData;
        private TalkEngine m_talkEngine;
        private TalkResourceLoader m_resources;

        /// <summary>
        /// アニメ表示に必要なアセット情報
        /// </summary>
        static private Dictionary<string, ApplicationDomain> m_domains = new Dictionary<string, ApplicationDomain>();
        public TalkEngine talkEngine
        {
            // Caches the first TalkEngine found in the scene.
            get { return m_talkEngine != null ? m_talkEngine : (m_talkEngine = FindObjectOfType<TalkEngine>()); }
        }
        public TalkResourceLoader resources
        {
            get
            {
                return m_resources != null ? m_resources : (m_resources = FindObjectOfType<TalkResourceLoader>());
            }
        }
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = (eventData.args as Args);
            m_talkData = m_args.talkData;
            // Must come before LoadEffect, which resolves effect names through this table; a null
            // argument leaves the table null.
            SetDomain(m_args.domains);

            yield return StartCoroutine(LoadEffect());
            yield return StartCoroutine(LoadBgms());
            

            // Outside battle, so showing and hiding the chat send no messages upwards.
            view.chatUI.setIsBattle(false);
            view.chatUI.fader.HideImmediate();

            talkEngine.Initialize(m_talkData);

            talkEngine.FinishEvent += OnBattleFinish;
            talkEngine.StartEvent += OnStartEvent;

            // The end button stays disabled unless the talk was already viewed.
            view.endButton.interactable = m_args.viewed;
            view.endButton.OnClickAsObservable().Subscribe(_ =>
            {
                OnBattleFinish();
            });
            
            var c = talkEngine.screenOverlay.image.color;
            // Keeps the overlay's RGB and sets its alpha to 1, fully covering the screen.
            talkEngine.screenOverlay.image.color = new Color(c.r, c.g, c.b, 1);

            yield return resources.LoadWait();

            // Activation comes last so that Update cannot start loading or ticking commands before
            // setup is done; Play in OnViewAdd is still needed before commands run.
            talkEngine.Activate();
        }

        private IEnumerator LoadBgms()
        {
            var sounds = Container.Get<SoundService>();
            List<string> bgmList = new List<string>();
            // Collects bgm_name from commands of type "bgm" across all scenes. Duplicates stay in
            // the list, nothing is loaded when none are found, and the same array is loaded and
            // then initialized.
            foreach (var scene in m_talkData["scenes"].dictionary)
            {
                var commands = m_talkData["scenes"].dictionary[scene.Key].collection.Where(i => i.dictionary.ContainsKey("command_type") && (string)i.dictionary["command_type"] == "bgm" && i.dictionary.ContainsKey("bgm_name")).ToList();

                if (commands.Count > 0)
                {
                    foreach (var item in commands)
                    {
                        bgmList.Add(item.dictionary["bgm_name"].ToString());
                    }
                }
            }
            if (bgmList.Count > 0)
            {
                yield return StartCoroutine(sounds.loadBGMs(bgmList.ToArray()));
                yield return StartCoroutine(sounds.InitializeBGMList(bgmList.ToArray()));
            }
        }

        private IEnumerator LoadEffect()
        {
            List<string> effectPathList = new List<string>();
            foreach (var scene in m_talkData["scenes"].dictionary)
            {
                var commands = m_talkData["scenes"].dictionary[scene.Key].collection.Where(i => i.dictionary.ContainsKey("command_type") && (string)i.dictionary["command_type"] == "effect" && i.dictionary.ContainsKey("effect_name")).ToList();

                if (commands.Count > 0)
                {
                    foreach (var item in commands)
                    {
                        // The domain path is cut at ".lwfdata" and then at its last slash, leaving
                        // the folder: "a/b/c.lwfdata" becomes "a/b/c" and then "a/b". A path
                        // missing either marker makes IndexOf return -1, and Remove throws.
                        var str = GetDomain(item.dictionary["effect_name"].ToString()).path;
                        str = str.Remove(str.IndexOf(".lwfdata"), str.Length - str.IndexOf(".lwfdata"));
                        str = str.Remove(str.LastIndexOf("/"), str.Length - str.LastIndexOf("/"));
                        effectPathList.Add(str);
                    }
                }
            }
            
            if (effectPathList.Count > 0)
            {
                // Each path queues LoadIndex, LoadBundleAsync and Request on one ParallelRequest,
                // and a single RequestWait waits for all of them.
                var parallel = new ParallelRequest();
                foreach (var item in effectPathList)
                {
                    parallel.LoadIndex(null);
                    parallel.LoadBundleAsync(item, null, false);
                    parallel.Request(null);
                }

                yield return parallel.RequestWait(null);
            }
        }
        private void OnViewAdd()
        {
            talkEngine.Play();
        }
        private void OnStartEvent()
        {
            // The end button appears once the engine raises StartEvent, and only for a talk that
            // was already viewed.
            if (m_args.viewed)
            {
                view.endButton.gameObject.SetActive(true);
            }
        }
        private void OnViewRemove()
        {
            // 倍速ボタンを0倍速にすると、戦闘から抜けることができなくなる為、Action終了時に1倍速にする
            Time.timeScale = 1;

            resources.UnloadAllBattleSounds();

            engine.spriteCache.RemoveAll(false);
        }
        /// <summary>
        /// Reached both from the engine's FinishEvent and from an end button click.
        /// </summary>
        private void OnBattleFinish()
        {
            talkEngine.chat.Hide();
            if (m_args.isBGMstop) { engine.sound.Bgm.Stop(); }
            RemoveSelf(null);
        }

        public static Brirezo.Battle.Effect CreateEffect(string domainName, string linkageName, bool lefttop = false, string sortingLayerName = "UI", string blendMode = "none")
        {
            // A blendMode of "add" selects the "LWF Add" engine; any other value uses "LWF".
            string engine = (blendMode == "add")? "LWF Add": "LWF";
            Brirezo.AS.MovieClass cls = GetDefinition(domainName, linkageName);
            // The clip is created hidden and stopped, then placed beside the talk background under
            // the same parent.
            var clip = cls.Instantiate(lefttop, sortingLayerName, (movie) => {
                movie.SetVisible(false);
                movie.Stop();
            }, engine);
            clip.transform.SetParent(Brirezo.Talk.Core.Command.engine.background.transform.parent.gameObject.transform);
            return new Brirezo.Battle.Effect(clip);
        }

        private static MovieClass GetDefinition(string domainName, string linkageName, string extraKey = "")
        {
            // Indexing throws KeyNotFoundException for an unknown domain name; a known name with a
            // null domain or a missing linkage returns null.
            ApplicationDomain app_domain = m_domains[domainName];

            if (app_domain == null || !app_domain.Contains(linkageName))
                return null;

            return app_domain.GetDefinition(linkageName);
        }
        private static ApplicationDomain GetDomain(string domainName)
        {
            return m_domains[domainName];
        }
        private static void SetDomain(Dictionary<string, ApplicationDomain> domain_data)
        {
            // Replaces the static table by reference, so CreateEffect and every TalkAction share
            // it until the next load.
            m_domains = domain_data;
        }
    }
}
