/*
 * Delays loading a sprite from an asset bundle until this object's RectTransform overlaps the UI
 * camera's viewport, and can show a loading prefab centred over it in the meantime. Load hides the
 * renderer, creates the placeholder and sets m_isReady; Start calls it with the serialized path
 * unless a load is already running. Update checks visibility each frame and, once the rect is on
 * screen, sends one ParallelRequest and clears m_isReady. OnLoadedAsset assigns the sprite, shows
 * the renderer and calls Release. Release either fades the sprite in through FadeRelease first or
 * goes straight to Stop, which destroys the placeholder and clears the state, and it may also
 * destroy this component.
 */
using System.Collections;
using UnityEngine;
using Brirezo.Services;
using Or.DI;
using MimeTia;

namespace Brirezo.Helpers
{
    [RequireComponent(typeof(UnityEngine.SpriteRenderer))]
    public class spriteLazyLoader : MonoBehaviour 
    {
        /// <summary>
        /// Fraction of the renderer rect's shorter side used to size the loading placeholder; Load
        /// replaces it only when it is passed a scale of zero or more.
        /// </summary>
        [SerializeField]
        protected float m_scale = 0.5f;
        
		[SerializeField]
		protected GameObject m_loadingPrefab;
		
        [SerializeField]
        protected string m_assetPath;

        /// <summary>
        /// When set, Release destroys this component, not its GameObject, once a load ends without
        /// a fade.
        /// </summary>
        [SerializeField]
        protected bool m_autoDestroy;
        
        /// <summary>
        /// Set by Load and consumed by Update, so each Load call produces at most one request.
        /// </summary>
        protected bool m_isReady = false;
        /// <summary>
        /// Keeps loads from overlapping: Start does nothing if Load already ran, and Load stops the
        /// previous load before starting a new one.
        /// </summary>
        protected bool m_isLoading = false;
    
        protected GameObject m_loading = null;
        protected SpriteRenderer m_spriteRender = null;
        protected ParallelRequest m_request = null;

        /// <summary>
        /// Chosen on each Load call; it sends Release through FadeRelease before the final cleanup.
        /// </summary>
        private bool m_isImageFade = false;

        protected void OnDestroy() {
            this.Stop();
        }

        protected void Start() {
            // A Load that ran before Start takes precedence over the serialized m_assetPath.
            if(this.m_isLoading) {
                return;
            }
            
            if(string.IsNullOrEmpty(this.m_assetPath)) {
                return;
            }
            
            this.Load(this.m_assetPath);
        }
        
        protected void Update() {
            if(this.m_isReady == false) {
                return;
            }
            
            if(this.inScreen == false) {
                return;
            }
            
            this.Request();
            // Cleared right after the request so later frames do not send it again while it is
            // still pending.
            this.m_isReady = false;
        }
        
        /// <summary>
        /// インスタンス破棄
        /// </summary>
        public void Release() {

            if (m_isImageFade)
            {
                // The fade ends by clearing m_isImageFade and calling Release again, which then
                // takes the else branch.
                base.StartCoroutine(FadeRelease());
            }
            else
            {
                base.StopCoroutine(FadeRelease());
                this.Stop();

                if (m_autoDestroy)
                {
                    UnityEngine.Object.Destroy(this);
                }
            }
        }

        private IEnumerator FadeRelease()
        {
            // Uses m_spriteRender every frame, so Stop ends this loop before clearing the
            // renderer.
            bool isFadeIn = true;
            // Alpha rises by 0.05 each frame, so full opacity takes about 20 frames whatever the
            // frame rate.
            float bannerAlpha = 0f;
            while (isFadeIn)
            {
                bannerAlpha += 0.05f;
                if (bannerAlpha >= 1f)
                {
                    bannerAlpha = 1f;
                    isFadeIn = false;
                }
                m_spriteRender.color = new Color(1, 1, 1, bannerAlpha);
                yield return null;
            }

            m_isImageFade = false;
            Release();
            yield break;
        }


        /// <summary>
        /// リクエストキャンセル
        /// </summary>
        public void Stop() {
            // Stops a running fade, and any other coroutine on this behaviour, before the
            // references they use are cleared.
            base.StopAllCoroutines();
            if(null != this.m_loading) {
				GameObject.Destroy(this.m_loading);
            }
            
            if(null != this.m_request) {
            }
            
            this.m_isLoading     = false;
            this.m_loading       = null;
            // With the renderer reference gone, a late OnLoadedAsset callback returns without
            // changing the sprite.
            this.m_spriteRender  = null;
            this.m_request       = null;
        }
        
        public void Load(string assetPath, float scale = -1f, bool isImageFade = false) {
            if (m_isLoading)
            {
                Stop();
            }

            m_isLoading = true;
            m_assetPath = assetPath;
            m_isImageFade = isImageFade;
            // A negative scale, such as the default -1, keeps the serialized m_scale.
            if (scale >= 0f)
            {
                m_scale = scale;
            }

            m_spriteRender = GetComponent<SpriteRenderer>();
            // Kept hidden until OnLoadedAsset assigns a sprite, so only the placeholder shows
            // while loading.
            m_spriteRender.enabled = false;
            if (null != m_loadingPrefab)
            {
                m_loading = Instantiate<GameObject>(m_loadingPrefab);

                // The layout math below needs both the renderer and the prefab instance to carry
                // RectTransforms.
                RectTransform parentRect = m_spriteRender.transform as RectTransform;
                RectTransform loadingRect = m_loading.transform as RectTransform;

                //中央表示へ位置補正
                Vector2 centerPos = new Vector2(
                      parentRect.sizeDelta.x * parentRect.localScale.x * -(parentRect.pivot.x - 0.5f)
                    , parentRect.sizeDelta.y * parentRect.localScale.y * -(parentRect.pivot.y - 0.5f)
                );
                // Offset example: width 200, localScale 1 and pivot.x 0 give 200 × -(0 − 0.5) =
                // 100, the centre of the rect. Size example: a 200×100 rect with localScale.x 1
                // and m_scale 0.5 gives min(200,100) × 0.5 = 50.
                float loadingSize = Mathf.Min(parentRect.sizeDelta.x, parentRect.sizeDelta.y) * parentRect.localScale.x * m_scale;
                Vector2 prefabSize = m_loadingPrefab.GetComponent<RectTransform>().sizeDelta;

                // Parented to this object so the placeholder moves with the renderer and the
                // offset applies in its local space.
                loadingRect.SetParent(transform);
                loadingRect.localPosition = centerPos;
                // The placeholder becomes a loadingSize square unless that is larger than the
                // prefab's own width, in which case it keeps the prefab's sizeDelta; for example
                // 50 against a 64-wide prefab gives 50×50.
                loadingRect.sizeDelta = !(loadingSize > prefabSize.x) ? Vector2.one * loadingSize : prefabSize;
            }
            m_isReady = true;
        }
        
        protected void Request() {
            // The request is kept so Stop can drop it, and OnLoadedAsset runs as its completion
            // callback.
            m_request = new ParallelRequest().LoadBundleAssetAsync<Sprite>(m_assetPath, OnLoadedAsset, true).Request();
        }
        
        protected void OnLoadedAsset(string assetPath, Sprite sprite) {
            // Returns early if Stop ran before the asset arrived, or if no sprite was loaded; in
            // the second case the renderer stays hidden and the placeholder stays up.
            if(null == m_spriteRender) {
                return;
            }
            
            if(null == sprite) {
                return;
            }
            
            m_spriteRender.sprite = sprite;
            m_spriteRender.enabled = true;

            Release();
        }
        
        /// <summary>
        /// Converts the rect's bottom-left and top-right world corners into the UI camera's
        /// viewport, where the screen spans 0–1 on both axes, and reports any overlap; for example,
        /// a rect covering viewport x 0.9–1.2 still counts as on screen.
        /// </summary>
        private bool inScreen { 
            get {
                var mainCamera = Container.Get<UICamera>().mainCamera;
                var rect = GetComponent<RectTransform>();
                
                Vector3[] corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                var min = mainCamera.WorldToViewportPoint(corners[0]);
                var max = mainCamera.WorldToViewportPoint(corners[2]);
                Rect rtRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
                var mainRect = new Rect(0, 0, 1, 1);
                return rtRect.Overlaps(mainRect);
            }
        }

    }
}
