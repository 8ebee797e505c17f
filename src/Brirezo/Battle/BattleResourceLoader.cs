/*
 * Queues battle assets for loading and loads them in batches: unit motion sprite sheets, two fixed
 * motion images and bundle files such as skill animation data. The AddLoadUri overloads put each
 * new key into both dictionaries. Load or LoadWait turns the pending set into one ParallelRequest
 * and empties it. When a texture arrives, its callback looks up frames, loop and unloadable in
 * m_loadedInfos and adds the texture to SpriteCacheService. The class also loads and plays sound
 * effects and voices on demand, and records their keys so the battle can remove them afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Sound;
using Brirezo.SpriteCache;
using Brirezo.Components;
using Brirezo.Helpers;
using DI = Or.DI;

namespace Brirezo.Battle
{
    public class BattleResourceLoader : MonoBehaviour
    {
        public BattleUnit unitPrefab;
        public Components.Battle.UnitNameShower unitNameShowerPrefab;
        public Or.UI.LWFPlayer effectPrefab;

        /// <summary>
        /// Chooses which ParallelRequest method CreateRequest uses for an entry.
        /// </summary>
        protected enum LoadType
        {
            BUNDLE,
            EXTERNAL,
            EXTERNAL_PALETTE
        }

        /// <summary>
        /// Only the four-argument constructor sets frames and loop, so bundle entries keep both at
        /// 0.
        /// </summary>
        protected class LoadInfo
        {
            public readonly LoadType type;
            public readonly int frames;
            public readonly int loop;
            /// <summary>
            /// Cleanup drops entries marked true, and the sprite cache receives the same flag when
            /// a texture is added.
            /// </summary>
            public readonly bool unloadable;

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


        public BattleDomainFactory domains = new BattleDomainFactory();
        /// <summary>
        /// Entries waiting for the next Load or LoadWait; both methods empty it once they have
        /// built a request.
        /// </summary>
        protected Dictionary<string, LoadInfo> m_loadableInfos = new Dictionary<string, LoadInfo>();
        /// <summary>
        /// Every key queued so far, used to skip duplicates and read by the texture callbacks under
        /// the path that starts at "/img".
        /// </summary>
        protected Dictionary<string, LoadInfo> m_loadedInfos = new Dictionary<string, LoadInfo>();
        private List<string> m_loadedSoundKeys = new List<string>();
        private List<string> m_loadedVoiceKeys = new List<string>();
        /// <summary>
        /// Once set, neither flag is reset here, so this loader skips all later sounds of that kind
        /// even if the settings change.
        /// </summary>
        private bool isSeMute = false;
        private bool isVoiceMute = false;

        public bool existsAsyncLoadInfo
        {
            get
            {
                return m_loadableInfos.Count > 0;
            }
        }

        /// <summary>
        /// Removing keys during the foreach would invalidate the dictionary enumerator, so they are
        /// gathered first and removed afterwards. Once removed, a key can be queued again.
        /// </summary>
        public void Cleanup()
        {
            SpriteCacheService service = DI.Container.Get<SpriteCacheService>();
            service.RemoveAll(false);

            List<string> removeKeys = new List<string>();
            foreach (var key in m_loadedInfos.Keys)
            {
                if (m_loadedInfos[key].unloadable)
                {
                    removeKeys.Add(key);
                }
            }

            removeKeys.ForEach(i =>
            {
                m_loadedInfos.Remove(i);
            });
        }
        

        public void AddLoadUri(Brirezo.Models.Unit unit, string side, string motionName)
        {
            AddLoadUri(unit, side, new string[] { motionName });
        }
        
        /// <summary>
        /// Looks up the unit's job animation row once, then adds each motion image whose uri is
        /// neither queued nor cached. The matching animation entry supplies frames and loop. Units
        /// that pass Rules.IsNotPaletteUnit load as plain textures and all others as palette
        /// textures. Only left-side units are unloadable, so Cleanup lets their images be queued
        /// again while right-side images stay recorded.
        /// </summary>
        public virtual void AddLoadUri(Brirezo.Models.Unit unit, string side, params string[] motionNames)
        {
            var jobAnimations = DI.Container.Get<MasterService>().Get<Queries.JobAnimations>();
            var animation = jobAnimations.rows.Find(i => i.jobId == (int)unit.jobId);
            SpriteCacheService spriteCacheService = DI.Container.Get<SpriteCacheService>();

            var motionUris = MotionFactory.GetMotionImageUris(unit, side, motionNames);
            foreach (var motionName in motionUris.Keys)
            {
                string uri = motionUris[motionName];
                if (m_loadedInfos.ContainsKey(uri) ||
                    spriteCacheService.Contains(uri)) {
                    continue;
                }

                var jobAnimationKey = MotionFactory.MotionNameToJobAnimationKey(motionName);
                var animationInfo = animation.animations.Find(i => i.key == jobAnimationKey);
                bool isPalettable = (Rules.IsNotPaletteUnit(unit.cardId) == false);
                LoadType type = (isPalettable == true) ? LoadType.EXTERNAL_PALETTE : LoadType.EXTERNAL;
                bool isLeftSide = (side == "left");
                var info = new LoadInfo(type, animationInfo.frames, animationInfo.loop, isLeftSide);

                m_loadedInfos.Add(uri, info);
                m_loadableInfos.Add(uri, info);
            }
        }

        public void AddLoadUriPresidentImages()
        {
            SpriteCacheService spriteCacheService = DI.Container.Get<SpriteCacheService>();

            // Each motion carries its image path and the frame and loop counts its LoadInfo needs.
            var motions = new Hashtable
            {
                { "idle", new Hashtable{
                        { "uri", "/img/battle/president_idle.png" },
                        { "frames", 12 },
                        { "loop", 1 }
                    }
                },
                { "run", new Hashtable{
                        { "uri", "/img/battle/president_run.png" },
                        { "frames", 8 },
                        { "loop", 1 }
                    }
                },
            };
            foreach (string motionName in motions.Keys)
            {
                var motion = (Hashtable)motions[motionName];
                string path = (string)motion["uri"];
                if (m_loadedInfos.ContainsKey(path) ||
                    spriteCacheService.Contains(path)) {
                    continue;
                }

                var info = new LoadInfo(LoadType.EXTERNAL_PALETTE, (int)motion["frames"], (int)motion["loop"], false);

                // The pending dictionary is keyed by the full external URL, while m_loadedInfos
                // uses the bare path. The texture callback recovers the bare key by cutting the
                // loaded path at its first "/img".
                var url = URIHelper.GetExternalAssetURI("sp" + path);
                m_loadedInfos.Add(path, info);
                m_loadableInfos.Add(url, info);
            }
        }

        /// <summary>
        /// Only m_loadedInfos is checked here, not the sprite cache; bundle entries carry no frame
        /// data.
        /// </summary>
        public void AddLoadUri(string uri, bool unloadable = false)
        {
            if (m_loadedInfos.ContainsKey(uri))
                return;

            var info = new LoadInfo(LoadType.BUNDLE, unloadable);

            m_loadedInfos.Add(uri, info);
            m_loadableInfos.Add(uri, info);
        }

        /// <summary>
        /// Emptying the pending set right after building the request means uris added while this
        /// batch loads go to the next call.
        /// </summary>
        public void Load(ParallelRequest.OnDone onDone = null)
        {
            var request = CreateRequest(m_loadableInfos);
            m_loadableInfos.Clear();

            request.Request(() => 
            {
                if (onDone != null)
                {
                    onDone();
                }
            });
        }

        /// <summary>
        /// Works like Load, but returns a Coroutine that a caller can yield on until the batch
        /// finishes.
        /// </summary>
        public Coroutine LoadWait()
        {
            var request = CreateRequest(m_loadableInfos);
            m_loadableInfos.Clear();

            return request.RequestWait();
        }

        /// <summary>
        /// Reads only from the sprite cache, so the motion must already have been loaded through
        /// AddLoadUri and Load.
        /// </summary>
        public SpritePack GetSpritePack(Brirezo.Models.Unit model, string side, string motionName)
        {
            string uri = MotionFactory.GetMotionImageUri(model, side, motionName);
            
            return DI.Container.Get<SpriteCacheService>().Get(uri);
        }

        private ParallelRequest CreateRequest(Dictionary<string, LoadInfo> infos)
        {
            ParallelRequest request = new ParallelRequest();

            foreach (var uri in infos.Keys)
            {
                LoadInfo info = infos[uri];
                switch (info.type)
                {
                // BUNDLE
                case LoadType.BUNDLE:
                    // Only the directory is loaded, for example
                    // "SkillLwfdatas/abc.lwfdata/abc.bytes" becomes "SkillLwfdatas/abc.lwfdata".
                    // The uri must contain "/", or Substring receives -1 and throws.
                    request.LoadBundleAsync(uri.Substring(0, uri.LastIndexOf("/")));
                    break;
                // EXTERNAL
                case LoadType.EXTERNAL:
                    request.LoadExternal<Texture2D>(uri, (path, texture) =>
                    {
                        OnLoadedTexture2D(path, texture);
                    });
                    break;
                // EXTERNAL_PALETTE
                case LoadType.EXTERNAL_PALETTE:
                    request.LoadExternal<Components.PaletteImageTexture>(uri, (path, texture) =>
                    {
                        OnLoadedPaletteImageTexture(path, texture);
                    });
                    break;
                }
            }
            return request;
        }

        private void OnLoadedPaletteImageTexture(string path, PaletteImageTexture asset)
        {
            // The path must contain "/img", and the trimmed key must be in m_loadedInfos;
            // otherwise Substring or the dictionary lookup throws.
            string uri = path.Substring(path.IndexOf("/img"));
            var info = m_loadedInfos[uri];

            DI.Container.Get<SpriteCacheService>().Add(uri, info.frames, info.loop, info.unloadable, asset);
        }

        /// <summary>
        /// Does the same as the palette callback, for plain textures.
        /// </summary>
        private void OnLoadedTexture2D(string path, Texture2D asset)
        {
            string uri = path.Substring(path.IndexOf("/img"));
            var info = m_loadedInfos[uri];

            DI.Container.Get<SpriteCacheService>().Add(uri, info.frames, info.loop, info.unloadable, asset);
        }

        /// <summary>
        /// For key "abc" the path is "SkillLwfdatas/abc.lwfdata/abc", and
        /// "SkillLwfdatas/abc.lwfdata/abc.bytes" is queued only when the domain factory reports the
        /// domain as newly added.
        /// </summary>
        public void AddSkillDomain(string key, bool unloadable)
        {
            string path = string.Format("SkillLwfdatas/{0}.lwfdata/{0}", key);
            if (domains.AddSkillDomain(key, path, unloadable))
            {
                AddLoadUri(string.Format("{0}.bytes", path), unloadable);
            }
        }

        public void LoadAndPlaySound(string key)
        {
            if (isSeMute == true)
            {
                return;
            }

            // A global mute or an effect volume of 0 latches isSeMute, so the settings service is
            // not queried again.
            if (DI.Container.Get<UserSettingsService>().mute == true ||
                DI.Container.Get<UserSettingsService>().seVolume == 0)
            {
                isSeMute = true;
                return;
            }

            LoadSound(key, () =>
            {
                DI.Container.Get<SoundService>().Se.Play(key);
            });
        }

        public void LoadAndPlayVoice(int cardId, string key)
        {
            if (isVoiceMute == true)
            {
                return;
            }

            if (DI.Container.Get<UserSettingsService>().mute == true ||
                DI.Container.Get<UserSettingsService>().voiceVolume == 0)
            {
                isVoiceMute = true;
                return;
            }

            LoadVoice(cardId, key, () =>
            {
                DI.Container.Get<SoundService>().Voice.Play(cardId, key);
            });
        }

        /// <summary>
        /// Removes voices as well as sound effects, so UnloadAllBattleVoices is only needed when
        /// effects should stay loaded.
        /// </summary>
        public void UnloadAllBattleSounds()
        {
            var soundService = DI.Container.Get<SoundService>().Se;
            m_loadedSoundKeys.ForEach(i =>
            {
                soundService.Remove(i);
            });
            m_loadedSoundKeys.Clear();

            var voiceService = DI.Container.Get<SoundService>().Voice;
            m_loadedVoiceKeys.ForEach(i =>
            {
                voiceService.Remove(i);
            });
            m_loadedVoiceKeys.Clear();
        }

        public void UnloadAllBattleVoices()
        {
            var service = DI.Container.Get<SoundService>().Voice;
            m_loadedVoiceKeys.ForEach(i =>
            {
                service.Remove(i);
            });
            m_loadedVoiceKeys.Clear();
        }

        /// <summary>
        /// The key is recorded before loading finishes, so a second call during the load runs its
        /// callback at once without waiting for the sound.
        /// </summary>
        private void LoadSound(string key, System.Action callback = null)
        {
            if (m_loadedSoundKeys.Contains(key) == false)
            {
                m_loadedSoundKeys.Add(key);
                DI.Container.Get<SoundService>().Se.Load(key, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void LoadVoice(int cardId, string voiceName, System.Action callback = null)
        {
            // Voices are tracked by resolved path, so the same voice name for two cards counts as
            // two entries.
            string path = SoundHelper.GetCharaVoicePath(cardId, voiceName);
            
            if (m_loadedVoiceKeys.Contains(path) == false)
            {
                m_loadedVoiceKeys.Add(path);
                DI.Container.Get<SoundService>().Voice.LoadAtPath(path, callback);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
