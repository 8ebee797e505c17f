/*
 * Shows a sprite in the attached Image, fetching it from an asset bundle only once the image
 * overlaps the main UI camera's viewport. Load resets state and either applies a sprite already
 * held by SpriteCacheService, or shows a loading prefab and sets m_isReady. Update then polls
 * visibility and issues one ParallelRequest, whose callback OnLoadedAsset applies and caches the
 * sprite. Release, reached from either path, can fade the image in first and then calls Stop,
 * which drops the loading object and request state and may destroy the component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Brirezo.Services;
using MimeTia;
using Or.DI;

namespace Brirezo.Helpers
{
    /// <summary>
    /// 遅延イメージローダー
    /// </summary>
    [RequireComponent (typeof (Image))]
    public class ImageLazyLoader : MonoBehaviour
    {
        /// <summary>
        /// ローディングPrefab
        /// </summary>
        [SerializeField]
        protected GameObject m_loadingPrefab;

        /// <summary>
        /// スプライトパス
        /// </summary>
        [SerializeField]
        protected string m_assetPath;

        /// <summary>
        /// 自動で消えるかどうか
        /// </summary>
        [SerializeField]
        protected bool m_autoDestroy;

        /// <summary>
        /// 見える範囲にきたかどうか
        /// </summary>
        protected bool m_isReady;

        /// <summary>
        /// ロード中かどうか
        /// </summary>
        protected bool m_isLoading;
		
        /// <summary>
        /// ローディング
        /// </summary>
        protected GameObject m_loading;

        /// <summary>
        /// イメージ
        /// </summary>
        protected Image m_image;

        /// <summary>
        /// ParallelRequest
        /// </summary>
        protected ParallelRequest m_request;

        /// <summary>
        /// ローディングパーツのサイズ調整値
        /// </summary>
        [SerializeField]
        protected float m_scale = 0.5f;

        /// <summary>
        /// Set by Load; when true, Release runs FadeRelease before tearing down, and FadeRelease
        /// clears it so that its final Release call takes the teardown branch.
        /// </summary>
        private bool m_isImageFade = false;

        /// <summary>
        /// 終了処理
        /// </summary>
        protected void OnDestroy()
        {
            Stop ();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected void Start()
        {
            // Another script may already have called Load before Start runs; returning here keeps
            // Start from restarting that load.
            if (m_isLoading) {
                return;
            }
            if (string.IsNullOrEmpty (m_assetPath)) {
                return;
            }

            Load (m_assetPath);
        }

        /// <summary>
        /// 更新
        /// </summary>
        protected void Update()
        {
            if (m_isReady && this.inScreen) {
                this.Request ();
                // Clearing the flag makes each Load issue at most one request, however many frames
                // the image stays visible.
                m_isReady = false;
            }
        }

        /// <summary>
        /// リリース
        /// </summary>
        public void Release ()
        {
            if( true == m_isImageFade)
            {
                StartCoroutine (FadeRelease ());
            }
            else
            {
                StopCoroutine (FadeRelease ());
                Stop ();
                if (m_autoDestroy) {
                    Destroy (this);
                }
            }
        }

        /// <summary>
        /// The fade release.
        /// </summary>
        private IEnumerator FadeRelease()
        {
            bool isFadeIn = true;
            float bannerAlpha = 0;
            
            while( isFadeIn == true )
            {
                // Alpha rises by 0.05 per frame, so the fade takes about twenty frames to become
                // fully opaque.
                bannerAlpha += 0.05f;
                
                if ( 1.0f <= bannerAlpha)
                {
                    bannerAlpha = 1;
                    isFadeIn = false;
                }
                m_image.color = new Color(1.0f, 1.0f, 1.0f, bannerAlpha);
                yield return null;
            }
            
            m_isImageFade = false;
            
            Release ();

            yield break;
		}
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop ()
        {
            if (null != m_loading) {
                GameObject.Destroy (m_loading);
            }
            m_isLoading = false;
            m_loading = null;
            m_image = null;
            m_request = null;
        }

        public void black()
        {
            m_image = this.GetComponent<Image>();
            m_image.color = new Color(0,0,0,1);
            m_image= null;
        }

        public void white()
        {
            m_image = this.GetComponent<Image>();
            m_image.color = new Color(1.0f,1.0f,1.0f, 1);
        }

        public void clear()
        {
            m_image = this.GetComponent<Image>();
            m_image.color = new Color(0,0,0,0);
            m_image= null;
        }


        /// <summary>
        /// For Prefab
        /// イメージの読み込み
        /// </summary>
        /// <param name="assetPath">Asset path.</param>
        /// <param name="scale">Scale.</param>
        public void Load (string assetPath, float scale = -1f, bool isImageFade = false)
        {
            // Stopping coroutines first cancels a fade still running from an earlier Load, and an
            // unfinished load is torn down before the new one starts.
            StopAllCoroutines ();
            if (m_isLoading) {
                Stop ();
            }

            m_isLoading = true;
            m_assetPath = assetPath;
            m_isImageFade = isImageFade;
            // A negative scale, which is the default, keeps the current m_scale.
            if (0f <= scale) {
                m_scale = scale;
            }

            m_image = this.GetComponent<Image>();
            // The image stays hidden until a sprite is assigned.
            m_image.enabled = false;
            
            Sprite sprite = Container.Get<SpriteCacheService>().getIconCache(assetPath);
            if (sprite != null)
            {
                m_image.sprite = sprite;
                m_image.enabled = true;
                this.Release();
            }
            else
            {
                if (null != m_loadingPrefab)
                {
                    m_loading = Instantiate (m_loadingPrefab) as GameObject;

                    RectTransform image = this.transform as RectTransform;
                    RectTransform loading = m_loading.transform as RectTransform;

                    // This is the offset from the pivot to the rect's centre; e.g. a 200x100 rect
                    // at scale 1 with pivot (0,0) gives (100,50), so the spinner sits in the
                    // middle.
                    Vector2 middle = new Vector2(
                        image.sizeDelta.x * image.localScale.x * -(image.pivot.x - 0.5f),
                        image.sizeDelta.y * image.localScale.y * -(image.pivot.y - 0.5f));
                    float min = Mathf.Min(image.sizeDelta.x, image.sizeDelta.y) * image.localScale.x * m_scale;
                    Vector2 prefabSize = m_loadingPrefab.GetComponent<RectTransform>().sizeDelta;

                    loading.SetParent(this.transform);
                    loading.localPosition = middle;
                    // The spinner becomes a square whose side is the shorter side times m_scale,
                    // unless that exceeds the prefab's own width. With a 200x100 rect and m_scale
                    // 0.5, min is 50, so an 80-wide prefab becomes 50x50 while a 40-wide one keeps
                    // its own size.
                    loading.sizeDelta =  (min <= prefabSize.x) ? (Vector2.one * min) : prefabSize;
                }

                m_isReady = true;
            }
        }

        /// <summary>
        /// 画像取得リクエスト
        /// </summary>
        protected void Request ()
        {
            m_request = new ParallelRequest()
                .LoadBundleAssetAsync<Sprite>(m_assetPath, OnLoadedAsset, true)
                .Request(null);
        }

        /// <summary>
        /// 画像を取得時に呼ばれる
        /// </summary>
        /// <param name="assetPath">アセットパス</param>
        /// <param name="sprite">スプライト</param>
        protected void OnLoadedAsset(string assetPath, Sprite sprite)
        {
            // A null image means Stop has run since the request, and a different path means a
            // newer Load replaced this one; a null sprite is ignored, which leaves any loading
            // object in place.
            if (null == m_image) {
                return;
            }
            if (assetPath != m_assetPath) {
                return;
            }
            if (null == sprite) {
                return;
            }
            
            m_image.sprite = sprite;
            m_image.enabled = true;

            // The sprite is cached under its asset path so a later Load of the same path skips the
            // bundle request.
            Container.Get<SpriteCacheService>().IconCache(assetPath, sprite);
            
            this.Release();
	    }

        /// <summary>
        /// 見える領域にあるかどうか
        /// </summary>
        /// <returns>あるかどうか</returns>
        private bool inScreen
        {
            get
            {
                Camera main = Container.Get<UICamera>().mainCamera;
                RectTransform rect = this.GetComponent<RectTransform>();
                Vector3[] corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                
                // corners[0] and corners[2] are the bottom-left and top-right world corners; they
                // are converted to viewport space, where the visible screen is the unit square
                // tested below.
                Vector3 min = main.WorldToViewportPoint(corners[0]);
                Vector3 max = main.WorldToViewportPoint(corners[2]);
                
                Rect isShowArea = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
                Rect viewport = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
                
                return isShowArea.Overlaps(viewport);
            }
        }
    }
}
