/*
 * Normalises slash-separated paths and loads a batch of AudioClips from Resources asynchronously.
 * ResourceLoader.Load starts one coroutine per key. Each coroutine records its result in a shared
 * status dictionary and decrements a shared counter. The last one to finish passes the dictionary
 * to OnComplete and destroys the game object.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Brirezo.Helpers
{
public static class PathHelper
{
	public static string GetPathWithoutExtension(string path)
	{
		return Path.ChangeExtension(path, null);
	}

	public static string TrimSlash(string path)
	{
		// Removes slash runs at both ends, so "//a/b//" becomes "a/b".
		path = Regex.Replace(path, "^/+", string.Empty);
		path = Regex.Replace(path, "/+$", string.Empty);
		return path;
	}

	public static string AssetPathToBundlePath(string assetPath)
	{
		assetPath = TrimSlash(assetPath);
		// Only the first two segments survive, so "/Sounds/BGM/x.mp3" becomes "Sounds/BGM".
		var elements = assetPath.Split('/')
			.Take (2).ToArray();
		var path = string.Join("/", elements);
		return path;
	}

	public static string Combine(params string[] paths)
	{
		// With zero arguments this returns null, and a single path is returned untrimmed.
		if (paths.Length <= 1) {
			return paths.FirstOrDefault();
		}

		Func<string,string> strim = (path) => Regex.Replace(path, "^/+", string.Empty);
		Func<string,string> etrim = (path) => Regex.Replace(path, "/+$", string.Empty);
		Func<string,string> rtrim = (path) => etrim(strim(path));

		var list = new List<string> ();
		for (var i = 0; i < paths.Length; i++) {
			Func<string,string> trim = null;
			// The first part keeps its leading slashes, the last keeps its trailing ones, and
			// middle parts lose both, so ("/a/", "/b/", "c") joins to "/a/b/c".
			if (i == 0) {
				trim = etrim;
			}
			else if (i == paths.Length - 1) {
				trim = strim;
			}
			else {
				trim = rtrim;
			}
			var p = trim(paths[i]);
			// Parts that trim to empty, such as "/", are skipped.
			if (!string.IsNullOrEmpty(p)) {
				list.Add(p);
			}
		}
	
		return string.Join("/", list.ToArray());
	}
}

    public class ResourceLoader : MonoBehaviour
    {
        public delegate void OnLoadedDelegete(object result);

        int m_remain;
        Dictionary<string, bool> m_status;
        OnLoadedDelegete m_OnComplete;

        public ResourceLoader()
        {
            m_remain = 0;
            m_status = new Dictionary<string, bool>();
        }

        public void Load(
            string dir,
            string[] keys,
            OnLoadedDelegete OnSucceed = null,
            OnLoadedDelegete OnFailed = null,
            OnLoadedDelegete OnComplete = null
        )
        {
            m_OnComplete = OnComplete;
            m_remain = keys.Length;
            foreach( string key in keys )
            {
                // dir is concatenated directly, so it needs its own trailing slash.
                var path = dir + key;
                var request = Resources.LoadAsync<AudioClip>(path);
                this.StartCoroutine(LoadAsync(request, key, OnSucceed, OnFailed));
            }
        }

        IEnumerator LoadAsync(ResourceRequest req, string key, OnLoadedDelegete onSucceed, OnLoadedDelegete onFailed)
        {
            while (!req.isDone) { yield return 0; }

            if( req.asset != null )
            {
                // Keys must be distinct, since Dictionary.Add throws on a repeated key.
                m_status.Add (key, true);
                if (onSucceed != null)
                {
                    onSucceed (new Hashtable()
                    {
                        { "key", key },
                        { "asset", req.asset },
                    });
                }
            }
            else
            {
                m_status.Add (key, false);
                if (onFailed != null)
                {
                    onFailed (key);
                }
            }

            m_remain--;
            // With an empty keys array no coroutine runs, so this is never reached and OnComplete
            // never fires.
            if( m_remain == 0 )
            {
                if (m_OnComplete != null) {
                    m_OnComplete (m_status);
                }
                Destroy (this.gameObject);
            }
        }
    }
}
