/*
 * Collects index, bundle and asset load requests from AssetLoadService into one batch and runs
 * them in phases on a coroutine hosted by the ParallelLoadService component. The Load methods
 * queue requests and return this, so calls can be chained; Request or RequestWait starts the
 * batch. The index loads first, then all bundles together, then all assets; after that the done
 * callback runs and the batch is cleared. Bundle paths are recorded so a dependency needed by
 * several views is queued once per batch by LoadView and LoadBundleAssetAsync.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Helpers;
using UnityEngine;
using UniRx;
using UniLinq;

namespace Brirezo.Services
{
  /// <summary>
  /// An empty component, used here only to start and stop the batch coroutines.
  /// </summary>
  public class ParallelLoadService : MonoBehaviour
  {
  }

  public class ParallelRequest : LoadProgress
  {
    public delegate void OnDone();

    /// <summary>
    /// Set by Request so that later calls do not start the batch again.
    /// </summary>
    protected bool  m_isLoading;
    protected OnDone m_onDone;

    protected Coroutine  m_coroutine;

    protected List<string>      m_bundlePaths = new List<string>();
    protected LoadRequest       m_index;
    protected List<LoadRequest> m_bundles = new List<LoadRequest>();
    protected List<LoadRequest> m_assets = new List<LoadRequest>();

    public AssetLoadService asset
    {
      get
      {
        return Or.DI.Container.Get<AssetLoadService>();
      }
    }

    public ParallelLoadService parallel
    {
      get
      {
        return Or.DI.Container.Get<ParallelLoadService>();
      }
    }

    /// <summary>
    /// Averages progress over bundles and assets, leaving out the index. Two bundles at 1.0 and one
    /// asset at 0.4 give 2.4 / 3 = 0.8.
    /// </summary>
    public override float progress
    {
      get
      {
        var reqs = m_bundles.Concat(m_assets);
        return reqs.Sum(i => i.progress) / reqs.Count();
      }
    }

    /// <summary>
    /// True only when every bundle and asset is done, and the index too if one was queued.
    /// </summary>
    public override bool isDone
    {
      get
      {
        return m_bundles.Concat(m_assets).All(i => i.isDone)
          && (m_index == null || m_index.isDone);
      }
    }

    /// <summary>
    /// The finalizer stops the coroutine and queued requests when the object is collected.
    /// </summary>
    ~ParallelRequest()
    {
      Stop();
    }

    public ParallelRequest LoadIndex(OnLoadedIndexDelegate onLoadedIndex = null)
    {
      m_index = asset.LoadIndex(onLoadedIndex) as LoadRequest;
      return this;
    }

    /// <summary>
    /// Queues the view's bundle dependencies before its own bundle, skipping paths already queued
    /// in this batch, then queues the view asset itself.
    /// </summary>
    public ParallelRequest LoadView(string viewName, OnLoadedAssetDelegate<GameObject> onLoadedAsset)
    {
      var bundlePath = asset.GetBundlePathByViewName(viewName);
      var depends = asset.GetBundleDependency(bundlePath);
      var paths = new List<string>();

      if (null != depends)
      {
        paths.AddRange(depends);
      }

      if (!string.IsNullOrEmpty(bundlePath))
      {
        paths.Add(bundlePath);
      }

      foreach (var path in paths)
      {
        if (!m_bundlePaths.Contains(path))
        {
          m_bundlePaths.Add(path);
          LoadBundleAsync(path, null);
        }
      }

      m_assets.Add(asset.LoadView(viewName, onLoadedAsset, false) as LoadRequest);
      return this;
    }

    public ParallelRequest LoadExternal<TAssetType>(string url, OnLoadedAssetDelegate<TAssetType> onLoadedAsset)
      where TAssetType : class
    {
      m_assets.Add(asset.LoadExternal<TAssetType>(url, onLoadedAsset) as LoadRequest);
      return this;
    }

    public ParallelRequest LoadBundleAsync(string bundlePath, OnLoadedBundleDelegate onLoadedBundle = null, bool error = false) {
      m_bundles.Add(asset.LoadBundleAsync(bundlePath, onLoadedBundle, false, error) as LoadRequest);
      return this;
    }

    public ParallelRequest LoadBundleAssetAsync<T>(string assetPath, OnLoadedAssetDelegate<T> onLoadedAsset, bool nullable = false)
      where T : Object
    {
      // The bundle derived from the asset path is queued once per batch, ahead of the asset.
      var bundlePath = PathHelper.AssetPathToBundlePath(assetPath);
      if (!m_bundlePaths.Contains(bundlePath))
      {
        m_bundlePaths.Add(bundlePath);
        LoadBundleAsync(bundlePath, null);
      }
      m_assets.Add(asset.LoadBundleAssetAsync<T>(assetPath, onLoadedAsset, false, nullable) as LoadRequest);
      return this;
    }

    public ParallelRequest LoadEmbedAssetAsync<T>(string assetPath, OnLoadedAssetDelegate<T> onLoadedAsset, bool nullable)
      where T : Object
    {
      m_assets.Add(asset.LoadEmbedAssetAsync<T>(assetPath, onLoadedAsset, nullable: nullable) as LoadRequest);
      return this;
    }

    /// <summary>
    /// Stops the driving coroutine, then stops each queued request and empties the batch.
    /// </summary>
    public void Stop()
    {
      if (null != m_coroutine)
      {
        parallel.StopCoroutine(m_coroutine);
      }

      Cleanup();
    }

    /// <summary>
    /// Clears the callback and every list, so new requests must be queued before running again.
    /// </summary>
    protected void Cleanup()
    {
      if (null != m_index)
      {
        m_index.Stop();
      }

      foreach (var bundle in m_bundles)
      {
        bundle.Stop();
      }

      foreach (var asset in m_assets)
      {
        asset.Stop();
      }

      m_coroutine = null;
      m_onDone    = null;
      m_index     = null;
      m_bundlePaths.Clear();
      m_bundles.Clear();
      m_assets.Clear();
    }

    /// <summary>
    /// Returns a coroutine the caller can yield on; it calls Request and ends once isDone is true.
    /// </summary>
    public Coroutine RequestWait(OnDone onDone = null)
    {
      return parallel.StartCoroutine(RequestWaitCoroutine(onDone));
    }

    private IEnumerator RequestWaitCoroutine(OnDone onDone = null)
    {
      Request(onDone);
      while(!isDone)
      {
        yield return null;
      }
    }

    /// <summary>
    /// Ignored while m_isLoading is set, so a second call does not replace the first callback.
    /// </summary>
    public ParallelRequest Request(OnDone onDone = null)
    {
      if (m_isLoading)
      {
        return this;
      }

      m_isLoading = true;
      m_onDone    = onDone;
      m_coroutine = parallel.StartCoroutine(OnRequest());

      return this;
    }

    public IEnumerator OnRequest()
    {
      // The index finishes before any bundle is requested.
      if (null != m_index)
      {
        m_index.Request();
        while(!m_index.isDone)
        {
          yield return null;
        }
      }

      foreach (var bundle in m_bundles)
      {
        bundle.Request();
      }

      // Assets are requested only after every bundle reports done.
      while(!m_bundles.All(i => i.isDone))
      {
        yield return null;
      }

      foreach (var asset in m_assets)
      {
        asset.Request();
      }

      while(!m_assets.All(i => i.isDone))
      {
        yield return null;
      }

      if (m_onDone != null) {
        m_onDone();
      }

      // Runs after the callback, so onDone still sees the queued requests.
      Cleanup();
    }
  }
}
