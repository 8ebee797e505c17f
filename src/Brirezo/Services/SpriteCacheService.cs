/*
 * Holds two kinds of cache. m_cash maps URIs to SpritePack entries, each with an unloadable flag
 * that RemoveAll uses to decide what to drop. Three sprite caches, for icons, event images and
 * dungeon images, follow one pattern. A store accepts a path once, replacing an entry whose sprite
 * is now null, and adds an empty child GameObject named after the path under this component. The
 * matching clear destroys those children and sets both collections to null, which the next store
 * recreates. Callers set the event and dungeon flags, and their clears reset them.
 */
namespace Brirezo.Services
{
    using System;
    using System.Collections.Generic;
    using Brirezo.Core;
    using Brirezo.Components;
    using Brirezo.SpriteCache;
    using Or.DI;
    using UnityEngine;

	[AddComponentMenuAttribute("")]
    public sealed class SpriteCacheService : MonoBehaviour, IService
    {
        /// <summary>
        /// Set only through setIsEventImageCache and reset to false by EventImageCacheClear.
        /// </summary>
        private bool isEventImageCache;
        private bool isDungeonImageCache;
        /// <summary>
        /// URI-keyed sprite packs; the Add, Get and Remove methods all work on this dictionary.
        /// </summary>
        private Dictionary<string, SpritePack> m_cash = new Dictionary<string, SpritePack>();
        
        /// <summary>
        /// IconCacheClear sets this to null. The lookups check for null, and IconCache recreates
        /// it.
        /// </summary>
        private Dictionary<string, Sprite> IconCacheList = new Dictionary<string, Sprite>();
        /// <summary>
        /// One marker GameObject per cached icon path, parented to this component.
        /// </summary>
        private List<GameObject> IconCacheListObj = new List<GameObject>();

        private Dictionary<string, Sprite> EventImageCacheList = new Dictionary<string, Sprite>();
        private List<GameObject> EventImageCacheListObj = new List<GameObject>();

        private Dictionary<string, Sprite> DungeonImageCacheList = new Dictionary<string, Sprite>();
        private List<GameObject> DungeonImageCacheListObj = new List<GameObject>();

		// *** メソッドの説明 ***
		// キャッシュされているかどうか調べる。
		//
		// - key  : キャッシュのキー
		// - 戻り値：キャッシュされていれば true
		public bool Contains(string key)
		{
			return m_cash.ContainsKey(key);
        }

        // *** メソッドの説明 ***
        // キャッシュする。
        //
        // - uri      : データを取得したい URI
        // - frames   : スプライトパックに含まれるスプライトの数
        // - loop     : スプライトをループ再生したいなら真
        // - unloadable:データを開放したいなら真
        // - texture  : キャッシュするパレットイメージ
        public void Add(string uri, int frames, int loop, bool unloadable, PaletteImageTexture texture)
        {
            // Dictionary.Add throws ArgumentException when the uri is already cached, so callers
            // check Contains first.
            m_cash.Add(uri, new SpritePack(texture, frames, loop, unloadable));
        }

        // *** メソッドの説明 ***
        // キャッシュする。
        //
        // - uri      : データを取得したい URI
        // - frames   : スプライトパックに含まれるスプライトの数
        // - loop     : スプライトをループ再生したいなら真
        // - unloadable:データを開放したいなら真
        // - texture  : キャッシュするテクスチャ
        public void Add(string uri, int frames, int loop, bool unloadable, Texture2D texture)
        {
            m_cash.Add(uri, new SpritePack(texture, frames, loop, unloadable));
        }

		// *** メソッドの説明 ***
		// 解放可能とされているキャッシュを破棄する。
		//
		// - force :強制解放するなら真
		public void RemoveAll(bool force = false)
		{
			if(force)
			{
				// A forced clear drops every entry whatever its unloadable flag.
				m_cash.Clear();
			}
			else
			{
				// Keys are collected first because removing from a Dictionary while enumerating it
				// throws InvalidOperationException.
				var removables = new List<string>();
                foreach(var item in m_cash)
                {
					if(item.Value.unloadable)
					{
						removables.Add(item.Key);
					}
				}
				removables.ForEach(i => m_cash.Remove(i));
			}
		}

        // *** メソッドの説明 ***
        // キャッシュを破棄する。
        //
        // - key      : データを取得したい URI
        public void Remove(string key)
        {
            // Dictionary.Remove ignores a key that is not present.
            m_cash.Remove(key);
        }

        // *** メソッドの説明 ***
        // キャッシュを破棄する。
        //
        // - keys     : データを取得したい URI のリスト
        public void Remove(string[] keys)
        {
            // Each key is removed in turn, and keys that are not cached are ignored.
            Array.ForEach(keys, key => m_cash.Remove(key));
        }

        // *** メソッドの説明 ***
        // スプライトパックを取得する。
        //
        // - key      : データを取得したい URI
        // - 戻り値：キャッシュしたデータを返す
        public SpritePack Get(string key)
        {
            // The indexer throws KeyNotFoundException for an uncached key, so Contains should be
            // checked first.
            return m_cash[key];
        }

       public void IconCache(string path, Sprite _sprite)
       {
            // Only paths containing result.png, icon.png, Shared or GachaImages are cached; a
            // store for any other path is ignored.
            if (!isIconCacheTarget(path))
            {
                return;
            }
            
            bool isAdded = false;
            if (IconCacheList != null)
            {
                if (IconCacheList.ContainsKey(path))
                {
                    // Unity's overloaded equality makes a destroyed Sprite compare equal to null,
                    // so a stale entry is removed and the new sprite is stored.
                    if(IconCacheList[path] != null)
                    {
                        isAdded = true;
                    }
                    else
                    {
                        IconCacheList.Remove(path);
                    }
                }
            }

            if (isAdded)
            {
                return;
            }

            if (IconCacheList == null)
            {
                IconCacheList = new Dictionary<string, Sprite>();
            }

            if(IconCacheListObj == null)
            {
                IconCacheListObj = new List<GameObject>();
            }

            // The marker object has no components and only records the path in the hierarchy.
            // IconCacheClear destroys it.
            GameObject tmpObj = new GameObject(path);
            tmpObj.transform.parent = this.transform;
            IconCacheListObj.Add(tmpObj);

            // The sprite is stored as given, so a null argument creates an entry that the next
            // store will replace.
            IconCacheList.Add(path, _sprite);

        }

        public Sprite getIconCache(string path)
        {
            Sprite rt = null;

            if(IconCacheList != null)
            {
                if (IconCacheList.ContainsKey(path))
                {
                    // Returns null for a missing path and also after a clear.
                    rt = IconCacheList[path];
                }
            }

            return rt;
        }

        public void IconCacheClear()
        {
            if (IconCacheList != null)
            {
                // The keys are copied into a list so that entries can be removed while iterating.
                List<string> KeyList = new List<string>(IconCacheList.Keys);

                foreach (string key in KeyList)
                {
                    IconCacheList.Remove(key);
                }

                // The null dictionary marks the cache as cleared; getIconCache then returns null
                // until IconCache recreates it.
                IconCacheList = null;

                if (IconCacheListObj != null)
                {
                    foreach (GameObject tmpObj in IconCacheListObj)
                    {
                        // Destroy is deferred to the end of the frame, so the marker objects
                        // vanish after this call returns.
                        Destroy(tmpObj);
                    }

                    // Markers are destroyed only when the dictionary is non-null, because both are
                    // cleared and recreated together.
                    IconCacheListObj = null;
                }
            }
        }

        private bool isIconCacheTarget(string _path)
        {
            bool isCacheTarget = false;

            if (0 <= _path.IndexOf("result.png") 
                || 0 <= _path.IndexOf("icon.png")
                || 0 <= _path.IndexOf("Shared")
				|| 0 <= _path.IndexOf("GachaImages"))
            {
                isCacheTarget = true;
            }

            return isCacheTarget;
        }

        public void EventImageCache(string path, Sprite _sprite)
        {
            // Unlike IconCache there is no path filter, so every path is accepted.
            bool isAdded = false;
            if (EventImageCacheList != null)
            {
                if (EventImageCacheList.ContainsKey(path))
                {
                    if (EventImageCacheList[path] != null)
                    {
                        isAdded = true;
                    }
                    else
                    {
                        EventImageCacheList.Remove(path);
                    }
                }
            }

            if (isAdded)
            {
                return;
            }

            if (EventImageCacheList == null)
            {
                EventImageCacheList = new Dictionary<string, Sprite>();
            }

            if (EventImageCacheListObj == null)
            {
                EventImageCacheListObj = new List<GameObject>();
            }

            GameObject tmpObj = new GameObject(path);
            tmpObj.transform.parent = this.transform;
            EventImageCacheListObj.Add(tmpObj);

            EventImageCacheList.Add(path, _sprite);
        }

        public Sprite getEventImageCache(string path)
        {
            Sprite rt = null;

            if (EventImageCacheList != null)
            {
                if (EventImageCacheList.ContainsKey(path))
                {
                    // Returns null for a path that was never stored and also after
                    // EventImageCacheClear.
                    rt = EventImageCacheList[path];
                }
            }

            return rt;
        }

        public void setIsEventImageCache(bool _isCached)
        {
            isEventImageCache = _isCached;
        }

        public bool getIsEventImageCache()
        {
            return isEventImageCache;
        }

        public void EventImageCacheClear()
        {
            if(EventImageCacheList != null)
            {
                List<string> KeyList = new List<string>(EventImageCacheList.Keys);

                foreach(string key in KeyList)
                {
                    EventImageCacheList.Remove(key);
                }

                EventImageCacheList = null;

                if (EventImageCacheListObj != null)
                {
                    foreach (GameObject tmpObj in EventImageCacheListObj)
                    {
                        Destroy(tmpObj);
                    }

                    EventImageCacheListObj = null;
                }

                // The flag is reset only when the cache existed; clearing an already-cleared cache
                // leaves the flag as it was.
                setIsEventImageCache(false);
            }
        }

        public void DungeonImageCache(string path, Sprite _sprite)
        {
            // Follows the same store rules as EventImageCache, with no path filter and replacement
            // of entries whose sprite is now null.
            bool isAdded = false;
            if (DungeonImageCacheList != null)
            {
                if (DungeonImageCacheList.ContainsKey(path))
                {
                    if (DungeonImageCacheList[path] != null)
                    {
                        isAdded = true;
                    }
                    else
                    {
                        DungeonImageCacheList.Remove(path);
                    }
                }
            }

            if (isAdded)
            {
                return;
            }

            if (DungeonImageCacheList == null)
            {
                DungeonImageCacheList = new Dictionary<string, Sprite>();
            }

            if (DungeonImageCacheListObj == null)
            {
                DungeonImageCacheListObj = new List<GameObject>();
            }

            GameObject tmpObj = new GameObject(path);
            tmpObj.transform.parent = this.transform;
            DungeonImageCacheListObj.Add(tmpObj);

            DungeonImageCacheList.Add(path, _sprite);
        }

        public Sprite getDungeonImageCache(string path)
        {
            Sprite rt = null;

            if (DungeonImageCacheList != null)
            {
                if (DungeonImageCacheList.ContainsKey(path))
                {
                    // Returns null for unknown paths and after DungeonImageCacheClear.
                    rt = DungeonImageCacheList[path];
                }
            }

            return rt;
        }

        public void setIsDungeonImageCache(bool _isCached)
        {
            isDungeonImageCache = _isCached;
        }

        public bool getIsDungeonImageCache()
        {
            return isDungeonImageCache;
        }

        public void DungeonImageCacheClear()
        {
            if (DungeonImageCacheList != null)
            {
                List<string> KeyList = new List<string>(DungeonImageCacheList.Keys);

                foreach (string key in KeyList)
                {
                    DungeonImageCacheList.Remove(key);
                }

                DungeonImageCacheList = null;

                if (DungeonImageCacheListObj != null)
                {
                    foreach (GameObject tmpObj in DungeonImageCacheListObj)
                    {
                        // Each marker GameObject created by DungeonImageCache is destroyed before
                        // the list is set to null.
                        Destroy(tmpObj);
                    }

                    DungeonImageCacheListObj = null;
                }

                // As with the event cache, the flag is reset only when the dictionary was
                // non-null.
                setIsDungeonImageCache(false);
            }
        }

    }
}
