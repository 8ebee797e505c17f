/*
 * Queues scenario assets (unit motion sprite sheets, the president's sheets and skill data
 * bundles) and plays sound effects and voices, loading each sound only once. Every Add call
 * records a uri in two maps. m_loadedInfos holds everything queued since the last Cleanup; it is
 * used to skip duplicates and to find frame and loop data when a texture arrives. m_loadableInfos
 * holds the pending batch. Load or LoadWait turns that batch into one ParallelRequest and empties
 * it, so Add calls made afterwards start a new batch. Each arriving texture is mapped back to its
 * key and stored in SpriteCacheService together with its frames, loop and unloadable flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Or;
using Or.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Battle;
using Brirezo.Battle.Extensions;
using Brirezo.SpriteCache;
using Brirezo.Components.Battle;

namespace Brirezo.Scenario
{
    public class ScenarioResourceLoader : MonoBehaviour
    {
        /// <summary>
        /// Chooses how CreateRequest fetches an entry: BUNDLE loads the asset bundle named by the
        /// uri up to its last slash, EXTERNAL loads a Texture2D, and EXTERNAL_PALETTE loads a
        /// PaletteImageTexture.
        /// </summary>
        protected enum LoadType
        {
            BUNDLE,
            EXTERNAL,
            EXTERNAL_PALETTE,
        }

        protected class LoadInfo
        {
            public readonly LoadType type;
            public readonly int frames;
            public readonly int loop;
            public readonly bool unloadable;

            /// <summary>
            /// Used for bundles, which get no sprite cache entry, so frames and loop stay at 0.
            /// </summary>
            public LoadInfo(LoadType type, bool unloadable)
            {
                this.type = type;
                this.unloadable = unloadable;
            }

            public LoadInfo(LoadType type, int frames, int loop, bool unloadable)
            {
                this.type = type;
                this.frames = frames;
                this.loop = loop;
                this.unloadable = unloadable;
            }
        }

        public BattleUnit unitPrefab;
        public UnitNameShower unitNameShowerPrefab;
        public LWFPlayer effectPrefab;

        /// <summary>
        /// Skill domains registered through AddSkillDomain; its return value decides whether the
        /// skill's data bundle is queued.
        /// </summary>
        public BattleDomainFactory domains = new BattleDomainFactory();

        /// <summary>
        /// Once a mute or zero volume is seen, these flags turn all later play calls on this loader
        /// into no-ops, and nothing in this class clears them.
        /// </summary>
        private bool isSeMute;
        private bool isVoiceMute;
        private List<string> m_loadedSoundKeys = new List<string>();
        private List<string> m_loadedVoiceKeys = new List<string>();

        /// <summary>
        /// Pending batch only; Load and LoadWait empty it after building their request.
        /// </summary>
        protected Dictionary<string, LoadInfo> m_loadableInfos = new Dictionary<string, LoadInfo>();

        /// <summary>
        /// Every uri queued since the last Cleanup, whether or not its load has finished. The
        /// texture callbacks read frames, loop and unloadable from here, so an entry must still be
        /// present when its load completes, or the indexer throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, LoadInfo> m_loadedInfos = new Dictionary<string, LoadInfo>();

        /// <summary>
        /// True while Add calls have queued uris that no Load or LoadWait has requested yet.
        /// </summary>
        public bool existsAsyncLoadInfo
        {
            get
            {
                return m_loadableInfos.Count > 0;
            }
        }

        public void Cleanup()
        {
            var scs = Container.Get<SpriteCacheService>();

            // Empties the whole sprite cache, but only unloadable keys are forgotten below; the
            // kept keys go on being skipped by the Add methods.
            scs.RemoveAll();

            // Keys are gathered first because removing from a Dictionary while enumerating its
            // Keys throws InvalidOperationException.
            var removes = new List<string>();

            foreach (var i in m_loadedInfos.Keys)
            {
                if (m_loadedInfos[i].unloadable)
                {
                    removes.Add(i);
                }
            }

            removes.ForEach((i) =>
            {
                m_loadedInfos.Remove(i);
            });
        }
        
        public void AddLoadUri(Models.Unit unit, string side, string motionName)
        {
            AddLoadUri(unit, side, new[]{motionName});
        }

        /// <summary>
        /// The master data must contain a job animation row for the unit's jobId and an entry for
        /// each motion key, since frames and loop are read straight from the Find results. A motion
        /// is skipped when its uri is already queued or already in the sprite cache, so calling
        /// this again for the same unit adds nothing.
        /// </summary>
        public virtual void AddLoadUri(Models.Unit unit, string side, string[] motionNames)
        {
            var jobAnimation = Container.Get<MasterService>().Get<Queries.JobAnimations>().rows.Find((i) => i.jobId == unit.jobId);
            var scs = Container.Get<SpriteCacheService>();
            
            var motionUris = MotionFactory.GetMotionImageUris(unit, side, motionNames);

            foreach (var key in motionUris.Keys)
            {
                var uri = motionUris[key];

                if (m_loadedInfos.ContainsKey(uri) || scs.Contains(uri))
                {
                    continue;
                }

                var jobAnimationKey = MotionFactory.MotionNameToJobAnimationKey(key); 
                var animationInfo = jobAnimation.animations.Find((i) => i.key == jobAnimationKey);
                var isNotPaletteUnit = Rules.IsNotPaletteUnit(unit.cardId);
                var type = isNotPaletteUnit ? LoadType.EXTERNAL : LoadType.EXTERNAL_PALETTE;
                // Sheets for the "left" side become unloadable and are forgotten by Cleanup;
                // sheets for "right" stay registered.
                var unloadable = side == "left";
                var loadInfo = new LoadInfo(type, animationInfo.frames, animationInfo.loop, unloadable);

                m_loadedInfos.Add(uri, loadInfo);
                m_loadableInfos.Add(uri, loadInfo);
            }
        }

        public void AddLoadUriPresidentImages()
        {
            var scs = Container.Get<SpriteCacheService>();
            // Two fixed sheets: idle has 12 frames and run has 8, both with loop 1. They always
            // use the palette type and are never unloadable.
            var infos = new Hashtable{
                {
                    "idle", new Hashtable{
                        {"uri", "/img/battle/president_idle.png"},
                        {"frames", 12},
                        {"loop", 1},
                    }
                },
                {
                    "run", new Hashtable{
                        {"uri", "/img/battle/president_run.png"},
                        {"frames", 8},
                        {"loop", 1},
                    }
                },
            };

            foreach (var key in infos.Keys)
            {
                var info = (Hashtable)infos[key];
                var uri = (string)info["uri"];

                if (m_loadedInfos.ContainsKey(uri) || scs.Contains(uri))
                {
                    continue;
                }

                var loadInfo = new LoadInfo(LoadType.EXTERNAL_PALETTE, (int)info["frames"], (int)info["loop"], false);
                var assetUri = URIHelper.GetExternalAssetURI("sp" + uri);

                // The duplicate check and the LoadInfo lookup use the /img path, but the request
                // is made with the external asset uri. OnLoadedPaletteImageTexture recovers the
                // key by cutting the returned path at "/img".
                m_loadedInfos.Add(uri, loadInfo);
                m_loadableInfos.Add(assetUri, loadInfo);
            }
        }

        /// <summary>
        /// Queues a bundle-backed uri. Only m_loadedInfos is checked here, not the sprite cache,
        /// because bundles are not stored there.
        /// </summary>
        public void AddLoadUri(string uri, bool unloadable)
        {
            if (m_loadedInfos.ContainsKey(uri))
            {
                return;
            }

            var loadInfo = new LoadInfo(LoadType.BUNDLE, unloadable);

            m_loadedInfos.Add(uri, loadInfo);
            m_loadableInfos.Add(uri, loadInfo);
        }

        public void Load(ParallelRequest.OnDone onDone = null)
        {
            // CreateRequest reads the dictionary at once, so clearing it right after does not lose
            // entries.
            var request = CreateRequest(m_loadableInfos);

            m_loadableInfos.Clear();

            request.Request(() => {
                if (onDone != null)
                {
                    onDone();
                }
            });
        }

        public Coroutine LoadWait()
        {
            var request = CreateRequest(m_loadableInfos);
            
            m_loadableInfos.Clear();
            
            // The returned Coroutine can be yielded on to wait until every queued load has
            // finished.
            return request.RequestWait();
        }

        /// <summary>
        /// Only reads the cache; the motion must have been queued and loaded through AddLoadUri
        /// first.
        /// </summary>
        public SpritePack GetSpritePack(Models.Unit model, string side, string motionName)
        {
            var uri = MotionFactory.GetMotionImageUri(model, side, motionName);

            return Container.Get<SpriteCacheService>().Get(uri);
        }

        private ParallelRequest CreateRequest(Dictionary<string, LoadInfo> infos)
        {
            var request = new ParallelRequest();

            foreach (var key in infos.Keys)
            {
                var info = infos[key];

                switch (info.type)
                {
                    case LoadType.BUNDLE:
                        // For example "SkillLwfdatas/fire.lwfdata/fire.bytes" loads the bundle
                        // "SkillLwfdatas/fire.lwfdata". A key with no slash makes Substring throw,
                        // because LastIndexOf returns -1.
                        request.LoadBundleAsync(key.Substring(0, key.LastIndexOf("/")));
                        break;
                    case LoadType.EXTERNAL:
                        request.LoadExternal<Texture2D>(key, (path, texture) => {
                            OnLoadedTexture2D(path, texture);
                        });
                        break;
                    case LoadType.EXTERNAL_PALETTE:
                        request.LoadExternal<PaletteImageTexture>(key, (path, texture) => {
                            OnLoadedPaletteImageTexture(path, texture);
                        });
                        break;
                }
            }

            return request;
        }

        private void OnLoadedPaletteImageTexture(string path, PaletteImageTexture asset)
        {
            // Keeps the path from its first "/img" onward, so a path ending in
            // "sp/img/battle/president_idle.png" yields the key "/img/battle/president_idle.png".
            var uri = path.Substring(path.IndexOf("/img"));
            var loadInfo = m_loadedInfos[uri];

            Container.Get<SpriteCacheService>().Add(uri, loadInfo.frames, loadInfo.loop, loadInfo.unloadable, asset);
        }
        
        private void OnLoadedTexture2D(string path, Texture2D asset)
        {
            var uri = path.Substring(path.IndexOf("/img"));
            var loadInfo = m_loadedInfos[uri];

            Container.Get<SpriteCacheService>().Add(uri, loadInfo.frames, loadInfo.loop, loadInfo.unloadable, asset);
        }

        public void AddSkillDomain(string key, bool unloadable)
        {
            // For key "fire" this gives "SkillLwfdatas/fire.lwfdata/fire", and the bundle entry
            // becomes "SkillLwfdatas/fire.lwfdata/fire.bytes".
            var root = string.Format("SkillLwfdatas/{0}.lwfdata/{0}", key);
            var added = domains.AddSkillDomain(key, root, unloadable);

            if (added)
            {
                AddLoadUri(string.Format("{0}.bytes", root), unloadable);
            }
        }

        public void LoadAndPlaySound(string key)
        {
            if (isSeMute)
            {
                return;
            }

            // Settings are read once. The result is kept in isSeMute, so raising the volume later
            // does not re-enable effects for this loader.
            var service = Container.Get<UserSettingsService>();

            if(service.mute || service.seVolume <= 0)
            {
                isSeMute = true;
                return;
            }
            
            LoadSound(key, () => {
                Container.Get<SoundService>().Se.Play(key, true);
            });
        }
        
        public void LoadAndPlayVoice(int cardId, string key)
        {
            if (isVoiceMute)
            {
                return;
            }

            var service = Container.Get<UserSettingsService>();

            if(service.mute || service.voiceVolume <= 0)
            {
                isVoiceMute = true;
                return;
            }

            LoadVoice(cardId, key, () => {
                Container.Get<SoundService>().Voice.Play(cardId, key, true);
            });
        }

        /// <summary>
        /// Removes every sound and voice this loader loaded and clears the key lists, so the next
        /// play call loads the clip again.
        /// </summary>
        public void UnloadAllBattleSounds()
        {
            var se = Container.Get<SoundService>().Se;
            
            m_loadedSoundKeys.ForEach((i) =>
            {
                se.Remove(i);
            });
            m_loadedSoundKeys.Clear();

            var voice = Container.Get<SoundService>().Voice;
            m_loadedVoiceKeys.ForEach((i) =>
            {
                voice.Remove(i);
            });
            m_loadedVoiceKeys.Clear();
        }

        private void LoadSound(string key, Action callback = null)
        {
            // The first request for a key loads it and plays it from the load callback. Later
            // requests call back at once.
            if (!m_loadedSoundKeys.Contains(key))
            {
                m_loadedSoundKeys.Add(key);
                Container.Get<SoundService>().Se.Load(key, callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }
        
        private void LoadVoice(int cardId, string voiceName, Action callback = null)
        {
            // Voices are tracked by their resolved path, so the same voice name for two cards
            // counts as two entries.
            var path = Brirezo.Helpers.SoundHelper.GetCharaVoicePath(cardId, voiceName);
            
            if (!m_loadedVoiceKeys.Contains(path))
            {
                m_loadedVoiceKeys.Add(path);
                Container.Get<SoundService>().Voice.LoadAtPath(path, callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }
    }
}
