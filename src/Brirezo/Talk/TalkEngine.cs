/*
 * Runs a talk script. Initialize builds the command list of the JSON's first scene. Update then
 * advances TalkCommandManager each frame, but only after both Activate and Play have been called
 * and while no resource load is in progress. Next switches scenes by hiding the chat and
 * rebuilding commands once the resource loader has finished waiting. StartEvent and FinishEvent
 * report the run's start and end to the owner.
 */
using System.Collections;
using UnityEngine;
using Or.DI;
using Brirezo.AS;
using Brirezo.Components.Battle;
using Brirezo.Services;

namespace Brirezo.Talk
{
    public class TalkEngine : MonoBehaviour
    {
        public Brirezo.AS.Sprite background;
        public TalkChatUI chat;
        public ImageFader screenOverlay;

        protected bool m_isActivate = false;
        protected bool m_isPlay = false;
        protected bool m_isResourceLoading = false;
        private TalkResourceLoader m_resources = null;

        private System.Action<float> m_currentState = null;
        private Or.Serialization.JsonDictionary m_talkJson;

        public event System.Action FinishEvent;
        public event System.Action StartEvent;

        public TalkResourceLoader resources
        {
            get { return m_resources != null ? m_resources : m_resources = gameObject.GetComponent<TalkResourceLoader>(); }
        }

        public TalkCommandManager talkCommandManager { get; protected set; }

        public void Initialize(Or.Serialization.JsonDictionary raw)
        {
            talkCommandManager = new TalkCommandManager();
            m_talkJson = raw;
            var builder = new TalkCommandBuilder();
            // Scenes are keyed by string id, and first_scene_id selects which scene's command
            // collection is built.
            var command = builder.BuildCommands(raw["scenes"].dictionary[(string)raw["first_scene_id"]].collection, 0);
            talkCommandManager.Entry(command);
        }

        protected virtual void Update()
        {
            if (!m_isActivate) return;

            // While the loader reports pending async info, a load coroutine is started and the
            // frame returns without advancing; this repeats on every frame in which the flag stays
            // set.
            if (resources.existsAsyncLoadInfo)
            {
                StartCoroutine(LoadAsyncResource());
                return;
            }

            if (m_isPlay)
            {
                if (m_isResourceLoading)
                {
                    // ロード中は挙動を止める
                    return;
                }
                talkCommandManager.Update();
            }
        }

        public virtual void Activate()
        {
            m_isActivate = true;
        }

        public virtual void Play()
        {
            m_isPlay = true;
        }

        public void Pause()
        {
            m_isPlay = false;
        }

        public IEnumerator LoadAsyncResource()
        {
            m_isResourceLoading = true;
            yield return resources.LoadWait();
            m_isResourceLoading = false;
        }

        /// <summary>
        /// Scene ids are looked up as strings, so 3 becomes the key "3".
        /// </summary>
        public void Next(int next)
        {
            chat.Hide();
            StartCoroutine(LoadAsyncResourceReload(next));
        }

        public IEnumerator LoadAsyncResourceReload(int next)
        {
            m_isResourceLoading = true;
            yield return resources.LoadWait();
            // Old commands are cleared only after loading finishes. m_isResourceLoading stays true
            // until the new scene is built, so Update cannot tick a half-replaced list.
            talkCommandManager.Clear();
            talkCommandManager.Build(m_talkJson["scenes"].dictionary[next.ToString()].collection);
            m_isResourceLoading = false;
        }

        public void ChangeBackground(string backgroundName)
        {
            AssetLoadService assetLoad = Container.Get<AssetLoadService>();
            // For example, "sky" yields the path "BattleBg/sky/sky.png".
            background.sprite = assetLoad.LoadBundleAsset<UnityEngine.Sprite>(string.Format("BattleBg/{0}/{0}.png", backgroundName));
        }

        public void Finish()
        {
            FinishEvent();
        }

        public void CommandStart()
        {
            if (StartEvent != null)
                StartEvent();
        }

        /// <summary>
        /// Cleans up the loader and its battle sounds before asking the asset service to unload
        /// unused assets.
        /// </summary>
        public void FinishBattle()
        {
            resources.Cleanup();
            resources.UnloadAllBattleSounds();

            AssetLoadService assetLoad = Container.Get<AssetLoadService>();
            assetLoad.UnloadUnusedAssets();
        }
    }
}
