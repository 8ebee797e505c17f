using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Or;
using Or.DI;
using Or.Net;
using MimeTia;
using Or.Serialization;
using Brirezo;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Security;
using Brirezo.Helpers;
using Brirezo.Components;
using DI = Or.DI;

namespace Brirezo.Services
{
	public class AssetLoadService : MonoBehaviour
	{
		/// <summary>
		/// One downloadable part of a bundle path as listed in the index: its full URL, the Hash128
		/// parsed from the entry's hash string, and its position among the parts of the same path.
		/// </summary>
		public struct BundleInfo
		{
			public string url;
			public Hash128 hash;
			public int order;
		}

		/// <summary>
		/// Factories that the request classes call from OnRequest, so the underlying Unity or
		/// download operation starts when the coroutine runs rather than when the request object is
		/// built.
		/// </summary>
		protected delegate ResourceRequest ResourceRequestDelegate(string assetPath);
		protected delegate AssetBundleRequest AssetBundleRequestDelegate(string assetPath);
		protected delegate BundleDownloadRequest BundleDownloadRequestDelegate(string bundlePath);

		/// <summary>
		/// Fetches the bundle index over HTTP and hands the parsed dictionary to the callback;
		/// completion comes from the HTTP callback, not from the coroutine.
		/// </summary>
		protected class IndexLoadRequest : LoadRequest
		{
			protected string m_url;
			protected Brirezo.Net.HttpRequest m_request;
			protected bool m_isDone;
			protected OnLoadedIndexDelegate m_onLoadedIndex;

			public IndexLoadRequest(string url, OnLoadedIndexDelegate onLoadedIndex)
			{
				m_url = url;
				m_onLoadedIndex = onLoadedIndex;
			}

			~IndexLoadRequest()
			{
				m_request = null;
				m_onLoadedIndex = null;
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override void OnEnd()
			{
				// OnEnd runs from OnDone after a response and can also be called from outside to
				// cancel; only the second case finds the HTTP request unfinished and stops it.
				if(m_request != null && !m_request.isDone)
				{
					m_request.Stop();
				}
				m_request = null;
				m_onLoadedIndex = null;
				m_isDone = true;
			}

			/// <summary>
			/// The coroutine ends at once; isDone stays false until OnDone runs, because both the
			/// success and the failure callback point at it.
			/// </summary>
			public override IEnumerator OnRequest()
			{
				m_request = new Brirezo.Net.HttpRequest();

				HttpResponseDelegate onSucceeded = this.OnDone;
				HttpResponseDelegate onFailed = this.OnDone;
				m_request.Get(m_url, null, null, onSucceeded, onFailed);
				m_request.Request();

				yield break;
			}

			/// <summary>
			/// Response bytes are decrypted with CryptAes.Decrypt using the configured password and
			/// client version, then deserialized. If there is no body or deserializing yields null,
			/// NetworkFailed is reported and the callback is skipped; otherwise the result is cast
			/// to JsonDictionary and passed on.
			/// </summary>
			protected virtual void OnDone(Or.Net.HttpRequest request, Or.Net.HttpResponse response)
			{
				JsonObject jo = null;
				if(response.bytes != null)
				{
                    ConfigService config = DI.Container.Get<ConfigService>();
					string str = CryptAes.Decrypt(response.bytes, config.general.ENCRYPT_PASSWORD, config.general.CLIENT_VERSION);
					jo = Json.Deserialize(str);
				}

                if(jo == null)
                {
                    ErrorService error = DI.Container.Get<ErrorService>();
                    error.NetworkFailed();
                }
                else if(m_onLoadedIndex != null)
				{
                    m_onLoadedIndex((JsonDictionary)jo);
				}

				OnEnd();
			}
		}

		/// <summary>
		/// Used when bundles are disabled: it waits one frame and passes null to the callback, so
		/// m_index ends up null and every index lookup returns null.
		/// </summary>
		protected class IndexLoadRequestEditor : IndexLoadRequest
		{
			public IndexLoadRequestEditor(string url, OnLoadedIndexDelegate onLoadedIndex) : base(url, onLoadedIndex)
			{
			}

			public override IEnumerator OnRequest()
			{
				yield return null;

				if(m_onLoadedIndex != null)
				{
					m_onLoadedIndex(null);
				}

				OnEnd();
			}
		}

		protected class ViewLoadRequest : LoadRequest
		{
			protected string m_viewName;
			protected OnLoadedAssetDelegate<GameObject> m_onLoadedAsset;
			protected AsyncOperation m_request;
			protected bool m_isDone;

			public ViewLoadRequest(string viewName, OnLoadedAssetDelegate<GameObject> onLoadedAsset)
			{
				m_viewName = viewName;
				m_onLoadedAsset = onLoadedAsset;
			}

			~ViewLoadRequest()
			{
				m_request = null;
				m_onLoadedAsset = null;
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			public override void OnEnd()
			{
				m_request = null;
				m_onLoadedAsset = null;
				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				// The scene is loaded additively, so scenes that are already loaded stay in place.
				m_request = Application.LoadLevelAdditiveAsync(m_viewName);
				if(m_request != null)
				{
					while(!m_request.isDone)
					{
						yield return null;
					}
				}

				// GameObject.Find only finds active objects, so the loaded scene must contain an
				// active object named exactly like the view; otherwise ViewLoadFailed is reported
				// and the callback is skipped.
				GameObject view = GameObject.Find(m_viewName);
				if(null != view)
				{
					if(m_onLoadedAsset != null)
					{
						m_onLoadedAsset(m_viewName, view);
					}
				}
				else
				{
                    ErrorService error = DI.Container.Get<ErrorService>();
                    error.ViewLoadFailed();
				}

				OnEnd();
			}
		}

		/// <summary>
		/// Loads an asset from Resources through the supplied delegate. When nullable is true the
		/// callback runs even if the asset comes back null; otherwise a null asset is reported
		/// through AssetLoadFailed and the callback is skipped.
		/// </summary>
		protected class EmbedAssetLoadRequest<T> : LoadRequest where T : UnityEngine.Object
		{
			protected string m_assetPath;
			protected ResourceRequest m_request;
			protected ResourceRequestDelegate m_requestDelegate;
			protected OnLoadedAssetDelegate<T> m_onLoadedAsset;
			protected bool m_isDone;
			protected bool m_nullable;

			public EmbedAssetLoadRequest(string assetPath, ResourceRequestDelegate requestDelegate, OnLoadedAssetDelegate<T> onLoadedAsset, bool nullable)
			{
				m_assetPath = assetPath;
				m_requestDelegate = requestDelegate;
				m_onLoadedAsset = onLoadedAsset;
				m_nullable = nullable;
			}

			~EmbedAssetLoadRequest()
			{
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedAsset = null;
			}

			public string assetPath
			{
				get
				{
					return m_assetPath;
				}
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override void OnEnd()
			{
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedAsset = null;
				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				if(m_requestDelegate != null)
				{
					m_request = m_requestDelegate(m_assetPath);
				}
				// The delegate is dropped once used. m_request must be set by this point, because
				// the wait below reads it without a null check.
				m_requestDelegate = null;

				while(!m_request.isDone)
				{
					yield return null;
				}

				OnDone();
			}

			protected virtual void OnDone()
			{
				if(m_nullable ? true : null != m_request.asset)
				{
					if(m_onLoadedAsset != null)
					{
						m_onLoadedAsset(assetPath, m_request.asset as T);
					}
				}
				else
				{
					ErrorService error = DI.Container.Get<ErrorService>();
					error.AssetLoadFailed(m_assetPath);
				}

				OnEnd();
			}
		}

		/// <summary>
		/// Downloads bytes from a URL and decodes them into TAssetType. Only PaletteImageTexture
		/// and Texture2D are decoded, so any other type ends with a null asset and AssetLoadFailed.
		/// </summary>
		protected class ExternalLoadRequest<TAssetType> : LoadRequest where TAssetType : class
		{
			protected string m_url;
			protected bool m_isDone;
			protected OnLoadedAssetDelegate<TAssetType> m_onLoadedAsset;
			protected Brirezo.Net.HttpRequest m_request;

			public ExternalLoadRequest(string url, OnLoadedAssetDelegate<TAssetType> onLoadedAsset)
			{
				m_url = url;
				m_onLoadedAsset = onLoadedAsset;
			}

			~ExternalLoadRequest()
			{
				m_onLoadedAsset = null;
				m_request = null;
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override void OnEnd()
			{
				if(m_request != null && !m_request.isDone)
				{
					m_request.Stop();
				}
				m_onLoadedAsset = null;
				m_request = null;
				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				Brirezo.Net.HttpRequest request = new Brirezo.Net.HttpRequest();
				m_request = request;

				HttpResponseDelegate onSuccess = this.OnDone;
				HttpResponseDelegate onFailed = this.OnDone;
				request.Get(m_url, null, null, onSuccess, onFailed).Request();

				// As with the index request, completion happens in OnDone, which serves as both
				// the success and the failure callback.
				yield break;
			}

			protected void OnDone(Or.Net.HttpRequest request, Or.Net.HttpResponse response)
			{
				TAssetType asset = null;

				System.Type type = typeof(TAssetType);
				if(response.bytes != null)
				{
					if(typeof(PaletteImageTexture) == type)
					{
						asset = LoadPaletteImageTexture(response.bytes) as TAssetType;
					}
					else if(typeof(Texture2D) == type)
					{
						asset = LoadTexture2D(response.bytes) as TAssetType;
					}
				}

				if(asset != null)
				{
					if(m_onLoadedAsset != null)
					{
						m_onLoadedAsset(m_url, asset);
					}
				}
				else
				{
					ErrorService error = DI.Container.Get<ErrorService>();
					error.AssetLoadFailed(m_url);
				}

				OnEnd();
			}

			protected Texture2D LoadTexture2D(byte[] bytes)
			{
				// The 0x0 size is only a starting value; LoadImage replaces the size and contents
				// from the PNG or JPG bytes. Apply with makeNoLongerReadable true uploads the
				// texture and frees the CPU copy, so pixel reads such as GetPixels fail on the
				// result.
				Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				tex.LoadImage(bytes);
				tex.Apply(true, true);

				return tex;
			}

			protected PaletteImageTexture LoadPaletteImageTexture(byte[] bytes)
			{
				return PaletteImageTexture.Create(bytes);
			}
		}

		/// <summary>
		/// Downloads every part listed in the index for one bundle path in parallel and collects
		/// the AssetBundles that arrive. Instances are cached in the service's m_bundles and shared
		/// by every BundleLoadRequest for the same path.
		/// </summary>
		protected class BundleDownloadRequest : LoadRequest
		{
			protected string m_bundlePath;
			protected List<HttpAssetRequest> m_requests = new List<HttpAssetRequest>();
			protected List<AssetBundle> m_bundles = new List<AssetBundle>();
			protected bool m_isDone;
			protected int m_partCount;

			public BundleDownloadRequest(string bundlePath)
			{
				// The constructor starts its own request, so creating the object begins the
				// download; DownloadBundleAsync never calls Request on it.
				m_bundlePath = PathHelper.TrimSlash(bundlePath);
				Request();
			}

			~BundleDownloadRequest()
			{
				m_requests.Clear();
				m_bundles.Clear();
			}

			public string bundlePath
			{
				get
				{
					return m_bundlePath;
                }
            }

            /// <summary>
            /// Returns the first bundle to finish successfully. The order follows arrival in
            /// OnDoneRequest, not the index order, and the result is null while no bundle has
            /// arrived.
            /// </summary>
            public AssetBundle bundle
            {
                get
                {
                    return m_bundles.FirstOrDefault();
                }
            }

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_requests.Count > 0)
					{
						// The average of per-part progress; for example, three parts at 1, 0.5 and
						// 0 give 0.5.
						return (float)m_requests.Sum(i => i.progress) / m_requests.Count;
					}
					return 0f;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public bool success
			{
				get
				{
					return m_partCount == m_bundles.Count;
				}
			}

			/// <summary>
			/// Unloads every collected bundle and empties the list, so bundle returns null
			/// afterward and success turns false if any parts were recorded; m_isDone is left
			/// unchanged.
			/// </summary>
			public void Unload(bool unloadAllLoadedObjects)
			{
				foreach(AssetBundle bundle in m_bundles)
				{
					bundle.Unload(unloadAllLoadedObjects);
				}
				m_bundles.Clear();
			}

			public override void OnEnd()
			{
				foreach(HttpAssetRequest request in m_requests)
				{
					if(!request.isDone)
					{
						request.Stop();
					}
				}
				// Requests are cleared here. success compares against the part count recorded when
				// the parts were created, so it stays valid after OnEnd. BundleLoadRequest reads
				// success after isDone.
				m_requests.Clear();

				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				AssetLoadService loader = DI.Container.Get<AssetLoadService>();
                // Null infos, meaning no index is loaded, skip straight to OnEnd with nothing
                // downloaded.
                AssetLoadService.BundleInfo[] infos = loader.GetBundleInfo(m_bundlePath);
				if(infos != null)
				{
                    foreach(AssetLoadService.BundleInfo info in infos)
					{
						m_requests.Add(HttpAssetRequest.Create(info.url, info.hash, OnDoneRequest, OnDoneRequest));
					}
					// The count is recorded before any part starts, so success has a fixed target
					// to compare against.
					m_partCount = m_requests.Count;

					foreach(HttpAssetRequest request in m_requests)
					{
						request.Request();
					}
					// Waits until every part has finished, whether it succeeded or failed.
					while(!m_requests.All(i => i.isDone))
					{
						yield return null;
					}
				}
				OnEnd();
			}

			/// <summary>
			/// Handles both success and failure. Only a successful response with a non-null
			/// assetBundle is kept, so a failed part leaves m_bundles short of m_partCount.
			/// </summary>
			protected void OnDoneRequest(Or.Net.HttpRequest request, Or.Net.HttpResponse response)
			{
				HttpAssetResponse bundleResponse = response as HttpAssetResponse;

				AssetBundle bundle = bundleResponse.success ? bundleResponse.assetBundle : null;
				if(null != bundle)
				{
					m_bundles.Add(bundle);
				}
			}
		}

		protected class BundleDownloadRequestEditor : BundleDownloadRequest
		{
			public BundleDownloadRequestEditor(string bundlePath) : base(bundlePath)
			{
			}

			public override IEnumerator OnRequest()
			{
				yield return null;
				OnEnd();
			}
		}

		/// <summary>
		/// Waits on the shared download for a bundle path, obtained through the delegate, then
		/// calls back with the path. With error set, a download missing any part reports
		/// NetworkFailed instead; without it, the callback runs even if the download failed.
		/// </summary>
		protected class BundleLoadRequest : LoadRequest
		{
			protected string m_bundlePath;
			protected BundleDownloadRequest m_request;
			protected BundleDownloadRequestDelegate m_requestDelegate;
			protected OnLoadedBundleDelegate m_onLoadedBundle;
			protected bool m_isDone;
			protected bool m_isError;
			protected bool m_error;

			public BundleLoadRequest(string bundlePath, BundleDownloadRequestDelegate requestDelegate, OnLoadedBundleDelegate onLoadedBundle, bool error)
			{
				m_bundlePath = bundlePath;
				m_requestDelegate = requestDelegate;
				m_onLoadedBundle = onLoadedBundle;
				m_error = error;
			}

			~BundleLoadRequest()
			{
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedBundle = null;
			}

			public string bundlePath
			{
				get
				{
					return m_bundlePath;
				}
			}

			public AssetBundle bundle
			{
				get
				{
					if(m_request == null)
					{
						return null;
					}
					return m_request.bundle;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			/// <summary>
			/// If this request ends before the download finishes, it ends the shared
			/// BundleDownloadRequest itself. That stops the HTTP parts for every other request
			/// waiting on the same path.
			/// </summary>
			public override void OnEnd()
			{
				if(m_request != null && !m_request.isDone)
				{
					m_request.OnEnd();
				}
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedBundle = null;
				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				if(m_requestDelegate != null)
				{
					m_request = m_requestDelegate(m_bundlePath);
				}
				m_requestDelegate = null;

				// The delegate must have produced a download here; unlike BundleAssetLoadRequest,
				// there is no null check.
				while(!m_request.isDone)
				{
					yield return null;
				}

				OnDone();
			}

			protected virtual void OnDone()
			{
				if(m_error && !m_request.success)
				{
					ErrorService error = DI.Container.Get<ErrorService>();
					error.NetworkFailed();
				}
				else if(m_onLoadedBundle != null)
				{
					m_onLoadedBundle(bundlePath);
				}

				OnEnd();
			}
		}

		/// <summary>
		/// Loads a typed asset from a bundle that is already downloaded. The delegate returns null
		/// when the asset's bundle is not cached. Then nullable decides the outcome: true calls
		/// back with null, false reports AssetLoadFailed.
		/// </summary>
		protected class BundleAssetLoadRequest<T> : LoadRequest where T : UnityEngine.Object
		{
			protected string m_assetPath;
			protected AssetBundleRequest m_request;
			protected AssetBundleRequestDelegate m_requestDelegate;
			protected OnLoadedAssetDelegate<T> m_onLoadedAsset;
			protected bool m_isDone;
			protected bool m_nullable;

			public BundleAssetLoadRequest(string assetPath, AssetBundleRequestDelegate requestDelegate, OnLoadedAssetDelegate<T> onLoadedAsset, bool nullable)
			{
				m_assetPath = assetPath;
				m_requestDelegate = requestDelegate;
				m_onLoadedAsset = onLoadedAsset;
				m_nullable = nullable;
			}

			~BundleAssetLoadRequest()
			{
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedAsset = null;
			}

			public string assetPath
			{
				get
				{
					return m_assetPath;
				}
			}

			public override float progress
			{
				get
				{
					if(m_isDone)
					{
						return 1f;
					}
					else if(m_request != null)
					{
						return m_request.progress;
					}
					return 0f;
				}
			}

			public override bool isDone
			{
				get
				{
					return m_isDone;
				}
			}

			public override void OnEnd()
			{
				m_request = null;
				m_requestDelegate = null;
				m_onLoadedAsset = null;
				m_isDone = true;
			}

			public override IEnumerator OnRequest()
			{
				if(m_requestDelegate != null)
				{
					m_request = m_requestDelegate(m_assetPath);
				}
				m_requestDelegate = null;

				if(m_request != null)
				{
					while(!m_request.isDone)
					{
						yield return null;
					}
				}

				OnDone();
			}

			protected virtual void OnDone()
			{
				// Logging is gated by OUTPUT_NETWORK_RESPONSE; result is true only when an asset
				// was found.
				if(ConfigService.instance.general.OUTPUT_NETWORK_RESPONSE)
				{
					Debug.Log(string.Format("BundleAssetLoadRequest.OnDone: path={0}, result={1}", m_assetPath, (m_request != null && null != m_request.asset)));
				}

				if(m_nullable || (m_request != null && null != m_request.asset))
				{
					T asset = (m_request != null) ? m_request.asset as T : null;
					if(m_onLoadedAsset != null)
					{
						m_onLoadedAsset(assetPath, asset);
					}
				}
				else
				{
					ErrorService error = DI.Container.Get<ErrorService>();
					error.AssetLoadFailed(m_assetPath);
				}

				OnEnd();
			}
		}

		protected class BundleAssetLoadRequestEditor<T> : BundleAssetLoadRequest<T> where T : UnityEngine.Object
		{
			public BundleAssetLoadRequestEditor(string assetPath, AssetBundleRequestDelegate requestDelegate, OnLoadedAssetDelegate<T> onLoadedAsset, bool nullable) : base(assetPath, requestDelegate, onLoadedAsset, nullable)
			{
			}

			public override IEnumerator OnRequest()
			{
				yield return null;

				T asset = null;
				if(ConfigService.instance.general.OUTPUT_NETWORK_RESPONSE)
				{
					Debug.Log(string.Format("BundleAssetLoadRequestEditor.OnRequest: path={0}, result={1}", m_assetPath, (null != asset)));
				}

				if(m_nullable || (null != asset))
				{
					if(m_onLoadedAsset != null)
					{
						m_onLoadedAsset(m_assetPath, asset);
					}
				}
				else
				{
					ErrorService error = DI.Container.Get<ErrorService>();
					error.AssetLoadFailed(m_assetPath);
				}

				OnEnd();
			}
		}

        /// <summary>
        /// The parsed bundle index. It is null until LoadIndex delivers a result, and stays null
        /// when the Editor index request is used.
        /// </summary>
        protected JsonDictionary m_index;

		/// <summary>
		/// Download cache keyed by bundle path after TrimSlash, so GetBundle and
		/// DownloadBundleAsync build matching keys.
		/// </summary>
		protected Dictionary<string, BundleDownloadRequest> m_bundles = new Dictionary<string, BundleDownloadRequest>();

        protected bool m_isEditor;
        /// <summary>
        /// Starts true; Awake turns it off only in the Editor when FORCE_ASSET_BUNDLES is not set.
        /// </summary>
        protected bool m_bundleEnabled = true;

		protected void Awake()
		{
            // Engine is fetched from the container, so it must be registered before this component
            // wakes.
            Brirezo.Core.Engine engine = DI.Container.Get<Brirezo.Core.Engine>();
            
			m_isEditor = Application.isEditor;

			if(m_isEditor && !engine.config.general.FORCE_ASSET_BUNDLES)
			{
				m_bundleEnabled = false;
			}
		}

		/// <summary>
		/// Lists the parts of a bundle path from the index, sorted by their order field, and builds
		/// each URL from the internal or external base depending on FORCE_STREAMING_ASSETS. For
		/// example, a path with entries of order 1 and 0 yields two infos, with order 0 first.
		/// Returns null when no index is loaded and an empty array when no entry matches.
		/// </summary>
		public BundleInfo[] GetBundleInfo(string bundlePath)
		{
            Brirezo.Core.Engine engine = DI.Container.Get<Brirezo.Core.Engine>();

			string platformDirectory = GetPlatformDirectory();

			if(m_index == null)
			{
				return null;
			}
		
			JsonCollection jc = (JsonCollection)m_index["bundles"];
            JsonObject[] bundles = jc.Where(i => (string)i["path"] == bundlePath).OrderBy(i => (int)i["order"]).ToArray();

			BundleInfo[] infos = new BundleInfo[bundles.Length];

            for(int i = 0; i < bundles.Length; i++)
            {
            	string bundleName = (string)bundles[i]["name"];
					
				string url = null;
				if(engine.config.general.FORCE_STREAMING_ASSETS)
				{
					url = PathHelper.Combine
					(
						engine.config.general.INTERNAL_ASSET_URI,
						engine.config.asset.BUNDLE_INTERNAL_PATH,
						platformDirectory,
						bundleName
					);
				}
				else
				{
					url = PathHelper.Combine
					(
						engine.config.general.EXTERNAL_ASSET_URI,
						engine.config.asset.BUNDLE_EXTERNAL_PATH,
						platformDirectory,
						bundleName
					);
				}

				infos[i].url = url;
				infos[i].hash = Hash128.Parse((string)bundles[i]["hash"]);
				infos[i].order = int.Parse((string)bundles[i]["order"]);
            }

			return infos;
		}

		/// <summary>
		/// Builds the index URL from the same base and platform directory choice as GetBundleInfo.
		/// </summary>
		protected string GetIndexUrl()
		{
            Brirezo.Core.Engine engine = DI.Container.Get<Brirezo.Core.Engine>();

			string platformDirectory = GetPlatformDirectory();

			if(engine.config.general.FORCE_STREAMING_ASSETS)
			{
				return PathHelper.Combine
				(
					engine.config.general.INTERNAL_ASSET_URI,
					engine.config.asset.BUNDLE_INTERNAL_PATH,
					platformDirectory,
					engine.config.asset.BUNDLE_INDEX_FILENAME
				);
			}
			else
			{
				// The external URL gets a time query taken from the current tick count, so each
				// call produces a different URL; the internal one does not.
				return PathHelper.Combine
				(
					engine.config.general.EXTERNAL_ASSET_URI,
					engine.config.asset.BUNDLE_EXTERNAL_PATH,
					platformDirectory,
					engine.config.asset.BUNDLE_INDEX_FILENAME + "?time=" + System.DateTime.Now.Ticks
				);
			}
		}

	    protected string GetExternalUrl(string url)
		{
            if(System.Text.RegularExpressions.Regex.IsMatch(url, @"^\w+://"))
            {
                return url;
            }

            return URIHelper.GetExternalAssetURI(url);
	    }

	    /// <summary>
	    /// Maps Application.platform through the configured table to the subdirectory used in every
	    /// bundle and index URL.
	    /// </summary>
	    protected string GetPlatformDirectory()
	    {
	    	RuntimePlatform platform = Application.platform;

			return ConfigService.instance.asset.BUNDLE_PLATFORM_DIRECTORY[platform];
	    }

	    /// <summary>
	    /// Reverse lookup from a bundle name to its path through the first matching index entry;
	    /// returns null when there is no index or no match.
	    /// </summary>
	    public string BundleName2Path(string bundleName)
	    {
            if(m_index == null)
            {
                return null;
            }

			JsonCollection jc = (JsonCollection)m_index["bundles"];
            JsonDictionary jd = (JsonDictionary)jc.Where(i => (string)i["name"] == bundleName).FirstOrDefault();
	    	if(jd == null)
	    	{
	    		return null;
	    	}

			return (string)jd["path"];
	    }

	    /// <summary>
	    /// Returns the path of the first index entry whose view field equals viewName, or null.
	    /// </summary>
	    public string GetBundlePathByViewName(string viewName)
	    {
            if(m_index == null)
            {
                return null;
            }

			JsonCollection jc = (JsonCollection)m_index["bundles"];
			if(jc == null)
			{
				return null;
			}

			JsonObject jo = jc.Where(i => (string)i["view"] == viewName).FirstOrDefault();
			if(jo == null)
			{
				return null;
			}

			return (string)jo["path"];
	    }

	    /// <summary>
	    /// Returns every bundle path reachable through deps entries, direct and indirect, each
	    /// listed once. The starting path is not added up front, so it appears only when a cycle
	    /// leads back to it: if A depends on B and B depends on A, the result is B then A.
	    /// </summary>
	    public string[] GetBundleDependency(string bundlePath)
	    {
	    	if(m_index == null)
	    	{
	    		return null;
	    	}

	    	List<string> bundlePaths = new List<string>();

	    	GetBundleDependency(bundlePath, bundlePaths);

	    	return bundlePaths.ToArray();
	    }

		/// <summary>
		/// All new paths from this level's entries are added to bundlePaths before any recursion.
		/// bundlePaths also acts as the visited set that stops cycles. A dep name missing from the
		/// index maps to null, which is added once like any other path.
		/// </summary>
		protected void GetBundleDependency(string bundlePath, List<string> bundlePaths)
		{
			JsonCollection jc = (JsonCollection)m_index["bundles"];
			if(jc == null)
			{
				return;
			}

			List<JsonObject> jds = jc.Where(i => (string)i["path"] == bundlePath).ToList();
			if(jds == null)
			{
				return;
			}

			List<string> subPaths = new List<string>();
			foreach(JsonObject jd in jds)
			{
				foreach(string bundleName in (JsonCollection)jd["deps"])
				{
					if(string.IsNullOrEmpty(bundleName))
					{
						continue;
					}

					string path = BundleName2Path(bundleName);
					if(!bundlePaths.Contains(path))
					{
						bundlePaths.Add(path);
						subPaths.Add(path);
					}
				}
			}

			foreach(string path in subPaths)
			{
	    		GetBundleDependency(path, bundlePaths);
			}
		}

        public LoadProgress LoadIndex(OnLoadedIndexDelegate onLoadedIndex, bool immediate = true)
        {
			string url = GetIndexUrl();

            if(onLoadedIndex != null)
            {
                OnLoadedIndexDelegate callbacks = (OnLoadedIndexDelegate)OnLoadedIndex + onLoadedIndex;
                onLoadedIndex = callbacks;
            }

            //if user callback null
            if(onLoadedIndex == null)
            {
                onLoadedIndex = OnLoadedIndex;
            }
            else
            {
                onLoadedIndex = (OnLoadedIndexDelegate)OnLoadedIndex + onLoadedIndex;
            }

			IndexLoadRequest request = null;
			if(m_bundleEnabled)
			{
				request = new IndexLoadRequest(url, onLoadedIndex);
			}
			else
			{
				request = new IndexLoadRequestEditor(url, onLoadedIndex);
			}

			if(immediate)
			{
				request.Request();
			}
            return request;
        }

        protected void OnLoadedIndex(JsonDictionary index)
        {
            m_index = index;
        }

        /// <summary>
        /// Starts additive scene loading by name; ViewLoadRequest finds the loaded view object by
        /// that same name.
        /// </summary>
        public IProgress LoadView(string viewName, OnLoadedAssetDelegate<GameObject> onLoadedAsset, bool immediate = true)
        {
        	ViewLoadRequest request = new ViewLoadRequest(viewName, onLoadedAsset);

        	if(immediate)
        	{
        		request.Request();
        	}
        	return request;
        }

	    /// <summary>
	    /// The url is normalized through GetExternalUrl before the request is created, and the
	    /// callback receives the normalized url.
	    /// </summary>
	    public IProgress LoadExternal<TAssetType>(string url, OnLoadedAssetDelegate<TAssetType> onLoadedAsset, bool immediate = true) where TAssetType : class
	    {
            url = GetExternalUrl(url);
            ExternalLoadRequest<TAssetType> request = new ExternalLoadRequest<TAssetType>(url, onLoadedAsset);

        	if(immediate)
        	{
        		request.Request();
        	}
        	return request;
	    }

	    public AsyncOperation UnloadUnusedAssets()
	    {
	    	return Resources.UnloadUnusedAssets();
	    }

		/// <summary>
		/// Stops and destroys all running loaders first, then unloads every cached download and
		/// empties the cache. Later bundle asset loads find nothing until bundles are loaded again.
		/// </summary>
		public void UnloadBundles(bool unloadAllLoadedObjects = false)
		{
			Terminate();

			foreach(var pair in m_bundles)
			{
				pair.Value.Unload(unloadAllLoadedObjects);
			}
			m_bundles.Clear();
		}

		/// <summary>
		/// Unloads and evicts only finished downloads and leaves in-flight ones cached. The entries
		/// are copied first because removing from a Dictionary while enumerating it throws
		/// InvalidOperationException.
		/// </summary>
		public void UnloadSafeBundles(bool unloadAllLoadedObjects = false)
		{
			Dictionary<string, BundleDownloadRequest> temp = new Dictionary<string, BundleDownloadRequest>();
			foreach(var pair in m_bundles)
			{
				if(pair.Value.isDone)
				{
					temp.Add(pair.Key, pair.Value);
				}
			}

			foreach(var pair in temp)
			{
				pair.Value.Unload(unloadAllLoadedObjects);
				m_bundles.Remove(pair.Key);
			}
		}

	    /// <summary>
	    /// Synchronous Resources load; the extension is stripped because Resources paths are given
	    /// without one.
	    /// </summary>
	    public T LoadEmbedAsset<T>(string assetPath) where T : UnityEngine.Object
	    {
            assetPath = PathHelper.GetPathWithoutExtension(assetPath);
	    	return Resources.Load<T>(assetPath);
	    }

	    /// <summary>
	    /// nullable decides whether a null result still reaches the callback; EmbedAssetLoadRequest
	    /// applies it.
	    /// </summary>
	    public LoadProgress LoadEmbedAssetAsync<T>(string assetPath, OnLoadedAssetDelegate<T> onLoadedAsset, bool immediate = true, bool nullable = false) where T : UnityEngine.Object
	    {
            assetPath = PathHelper.GetPathWithoutExtension(assetPath);
	    	ResourceRequestDelegate requestDelegate = this.BeginLoadEmbedAssetAsync<T>;
        	EmbedAssetLoadRequest<T> request = new EmbedAssetLoadRequest<T>(assetPath, requestDelegate, onLoadedAsset, nullable);

        	if(immediate)
        	{
        		request.Request();
        	}
        	return request;
	    }

		protected ResourceRequest BeginLoadEmbedAssetAsync<T>(string assetPath) where T : UnityEngine.Object
		{
	    	ResourceRequest request = Resources.LoadAsync<T>(assetPath);
	    	return request;
		}

		/// <summary>
		/// Asset names inside bundles are full paths under BUNDLE_ROOT_PATH; both the synchronous
		/// and the asynchronous bundle loads use this.
		/// </summary>
		protected string GetBundleAssetFullPath(string assetPath)
		{
			ConfigService config = DI.Container.Get<ConfigService>();
			return PathHelper.Combine(config.asset.BUNDLE_ROOT_PATH, assetPath);
		}

		/// <summary>
		/// Returns the cached bundle for a path, or null if the path was never requested or no part
		/// has produced a bundle yet; that covers downloads still running, unloaded or failed.
		/// </summary>
		protected AssetBundle GetBundle(string bundlePath)
		{
			bundlePath = PathHelper.TrimSlash(bundlePath);

			BundleDownloadRequest request = null;

			m_bundles.TryGetValue(bundlePath, out request);

			return (request == null) ? null : request.bundle;
		}

		/// <summary>
		/// Reuses the cached download for the path when present, so repeated loads of one bundle
		/// share one download; otherwise it creates one, which starts itself.
		/// </summary>
		protected BundleDownloadRequest DownloadBundleAsync(string bundlePath)
		{
			bundlePath = PathHelper.TrimSlash(bundlePath);

			if(!m_bundles.ContainsKey(bundlePath))
			{
				if(m_bundleEnabled)
				{
					m_bundles.Add(bundlePath, new BundleDownloadRequest(bundlePath));
				}
				else
				{
					m_bundles.Add(bundlePath, new BundleDownloadRequestEditor(bundlePath));
				}
			}

			return m_bundles[bundlePath];
		}

        /// <summary>
        /// Setting error to true makes an incomplete download report NetworkFailed instead of
        /// calling back.
        /// </summary>
        public LoadProgress LoadBundleAsync(string bundlePath, OnLoadedBundleDelegate onLoadedBundle, bool immediate = true, bool error = false)
	    {
	    	BundleDownloadRequestDelegate requestDelegate = BeginLoadBundleAsync;
	    	BundleLoadRequest request = new BundleLoadRequest(bundlePath, requestDelegate, onLoadedBundle, error);

        	if(immediate)
        	{
        		request.Request();
        	}
        	return request;
	    }

        protected BundleDownloadRequest BeginLoadBundleAsync(string bundlePath)
        {
            return DownloadBundleAsync(bundlePath);
        }

        /// <summary>
        /// Both branches bind the same delegate; the Editor variant simply never calls it. The
        /// bundle must already be loaded through LoadBundleAsync, because the delegate reads only
        /// the cache.
        /// </summary>
        public LoadProgress LoadBundleAssetAsync<T>(string assetPath, OnLoadedAssetDelegate<T> onLoadedAsset, bool immediate = true, bool nullable = false) where T : UnityEngine.Object
	    {
			BundleAssetLoadRequest<T> request = null;
			if(m_bundleEnabled)
			{
				AssetBundleRequestDelegate requestDelegate = this.BeginLoadBundleAssetAsync<T>;
	    		request = new BundleAssetLoadRequest<T>(assetPath, requestDelegate, onLoadedAsset, nullable);
			}
			else
			{
				AssetBundleRequestDelegate requestDelegate = this.BeginLoadBundleAssetAsync<T>;
	    		request = new BundleAssetLoadRequestEditor<T>(assetPath, requestDelegate, onLoadedAsset, nullable);
			}
	    	
        	if(immediate)
        	{
        		request.Request();
        	}
        	return request;
	    }

		/// <summary>
		/// Maps the asset path to its bundle path and asks the cached bundle. It returns null when
		/// the bundle is not cached, which BundleAssetLoadRequest treats as a missing asset.
		/// </summary>
		protected AssetBundleRequest BeginLoadBundleAssetAsync<T>(string assetPath) where T : UnityEngine.Object
		{
			string assetName = GetBundleAssetFullPath(assetPath);

			string bundlePath = PathHelper.AssetPathToBundlePath(assetPath);

			AssetBundle bundle = GetBundle(bundlePath);
			if(null != bundle)
			{
				return bundle.LoadAssetAsync<T>(assetName);
			}

			return null;
		}

	    /// <summary>
	    /// Synchronous counterpart of LoadBundleAssetAsync; returns null when bundles are disabled
	    /// or the bundle is not cached.
	    /// </summary>
	    public T LoadBundleAsset<T>(string assetPath) where T : UnityEngine.Object
	    {
			string assetName = GetBundleAssetFullPath(assetPath);

			if(m_bundleEnabled)
			{
		    	string bundlePath = PathHelper.AssetPathToBundlePath(assetPath);

				AssetBundle bundle = GetBundle(bundlePath);
				if(null == bundle)
				{
					return null;
				}

				return bundle.LoadAsset<T>(assetName);
			}

			return null;
	    }

		/// <summary>
		/// Each request gets its own child GameObject with an AssetLoader, so RemoveRequest and
		/// Terminate can find it among the children. The argument must be a LoadRequest; any other
		/// LoadProgress reaches Request as null.
		/// </summary>
		public void AddRequest(LoadProgress request)
		{
			GameObject go = new GameObject(typeof(AssetLoader).Name);
			go.transform.SetParent(transform);
			AssetLoader loader = go.AddComponent<AssetLoader>();

			loader.Request(request as LoadRequest);
		}
		
		/// <summary>
		/// Loaders are matched by reference against each loader's request, and an unknown request
		/// is ignored. StopAllCoroutines halts the coroutines running on that loader before its
		/// object is destroyed.
		/// </summary>
		public void RemoveRequest(LoadProgress request)
		{
			AssetLoader[] loaders = this.GetComponentsInChildren<AssetLoader>(true);
			AssetLoader loader = loaders.Where(i => i.request == request as LoadRequest).FirstOrDefault();
			if(null == loader)
			{
				return;
			}

			loader.StopAllCoroutines();

			//remove immediately
			Destroy(loader.gameObject);
		}

		/// <summary>
		/// Inactive children are included, so disabled loaders are removed too.
		/// </summary>
		public void Terminate()
		{
			AssetLoader[] loaders = this.GetComponentsInChildren<AssetLoader>(true);
            foreach(AssetLoader loader in loaders)
            {
            	RemoveRequest(loader.request);
            }
		}
	}
}
