/*
 * Captures a camera's view into a CPU-readable Texture2D. Render points a camera at a temporary
 * RenderTexture, renders one frame and copies a centred size.x by size.y window into a new
 * Texture2D. The GetTexture overloads build on it. A texture region becomes a sprite, and the
 * sprite is placed on a new GameObject. That object is then cloned under this component, at the
 * world origin and on this object's layer, so the component's own camera can capture it. That
 * camera is disabled from Awake onward and is switched on only for the capture.
 */
namespace Brirezo.Services
{
    using UnityEngine;

    // *** クラスの説明 ***
    // レンダリングサービスを提供するクラスです。
    //
    [AddComponentMenuAttribute("")]
    public sealed class RenderService : MonoBehaviour, Brirezo.Core.IService
    {
        /// <summary>
        /// The Camera on this same GameObject. Awake needs one to be present, because it disables
        /// the camera straight after fetching it.
        /// </summary>
        private Camera m_camera;

        public RenderService()
        {
        }
    	
        // *** サービスの使用準備処理 ***
        private void Awake()
        {
            m_camera = GetComponent<Camera>();
            m_camera.enabled = false;
        }

        // *** メソッドの説明 ***
        // GPUからTexture2Dを取得して返します。
        //
        // - num0:指定カメラ
        // - num1:取得したいサイズ
        public Texture2D Render(Camera camera, Vector2 size, TextureFormat format = TextureFormat.ARGB32)
        {
            // A null camera returns null before any texture is allocated.
            if(null == camera)
            {
                return null;
            }

            // The render target width follows the camera aspect, at least size.x; a 100x100 request on
            // a 16:9 camera renders 177x100 with a 24-bit depth buffer.
            RenderTexture texture = new RenderTexture(Mathf.Max((int)(size.y * camera.aspect), Mathf.CeilToInt(size.x)), (int)size.y, 24);
            Texture2D result = new Texture2D((int)size.x, (int)size.y, format, false);
            // The camera renders once into the temporary target, then targetTexture is cleared so
            // it no longer draws into it.
            camera.targetTexture = texture;
            camera.Render();
            camera.targetTexture = null;

            // ReadPixels copies from the active RenderTexture, so the target must be active before
            // the read and is reset afterwards.
            RenderTexture.active = texture;
            // The read window starts at half the extra width, so the wider render is cropped to
            // its centre. In the 177x100 case the window starts at x 38.5 and copies 100x100 into
            // the result at its origin.
            result.ReadPixels(new Rect((texture.width - size.x) * 0.5f, 0, size.x, size.y), 0, 0);
            result.Apply();
            RenderTexture.active = null;
            // The temporary target is released and destroyed here. Only the returned Texture2D
            // outlives the call, and it belongs to the caller.
            texture.Release();
            Destroy(texture);
            return result;
        }

        // *** メソッドの説明 ***
        // GPUからTexture2Dを取得して返します。
        //
        // - num0:表示したいゲームオブジェクト
        // - num1:取得したいサイズ
        public Texture2D GetTexture(GameObject target, Vector2 size)
        {
            // The argument is replaced by a clone, so the caller's object is never reparented or
            // moved. The clone takes this object's layer and sits at the world origin.
            target = Instantiate<GameObject>(target);
            target.layer = gameObject.layer;
            target.transform.SetParent(transform);
            target.transform.position = Vector3.zero;

            m_camera.enabled = true;
            // For an orthographic camera this is half the view height in world units. A 64-high
            // request gives 33, which is 64 units plus one unit of margin above and one below.
            m_camera.orthographicSize = size.y * 0.5f + 1;
            Texture2D result = Render(m_camera, size);
            m_camera.enabled = false;
            // Only the clone is destroyed here; the object that was passed in stays as it was.
            DestroyImmediate(target);

            return result;
        }

        // *** メソッドの説明 ***
        // GPUからTexture2Dを取得して返します。
        //
        // - num0:表示したいスプライト
        public Texture2D GetTexture(Sprite sprite)
        {
            GameObject target = new GameObject();
            target.layer = gameObject.layer;
            target.transform.SetParent(transform);
            target.transform.position = Vector3.zero;

            SpriteRenderer renderer = target.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;

            // The sprite's pixel rect sets the capture size. GetTexture renders a clone of this
            // helper object, and the helper itself is destroyed on the next line.
            Texture2D result = GetTexture(target, new Vector2(sprite.rect.width, sprite.rect.height));
            DestroyImmediate(target);
            return result;
        }

        // *** メソッドの説明 ***
        // GPUからTexture2Dを取得して返します。
        //
        // - num0:元のテクスチャ
        // - num1:切り出したい範囲
        public Texture2D GetTexture(Texture2D tex, Rect rect)
        {
            // The region becomes a centre-pivoted sprite at one pixel per unit. Its world size
            // therefore equals rect's pixel size, which is the scale GetTexture's orthographic
            // size assumes.
            return GetTexture(Sprite.Create(tex, rect, Vector2.one * 0.5f, 1f, 1, SpriteMeshType.FullRect));
        }
    }
}
