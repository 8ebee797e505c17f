/*
 * MovieClass creates an LWF movie player from a prefab, taking it from whichever battle, talk or
 * scenario resource loader is in the scene, and returns the player's MovieClip component.
 * DisplayObject keeps its own copies of position, scale, visibility, color, alpha and color matrix
 * and writes them to the transform and to SpriteRenderers. Setting visibility, color, alpha or the
 * color matrix also sets the same property on every descendant DisplayObject, and each of those
 * then updates its own renderers. While an object is hidden, color, alpha and matrix changes are
 * stored but not written to its renderers.
 */
using UnityEngine;

namespace Brirezo.AS
{
	public class MovieClass
	{
		private readonly string m_path;
		private readonly string m_name;
		
		private MovieClass(){}
		public MovieClass(string path, string name){
			m_path = path;
			m_name = name;
		}
		
		/// <summary>
		/// Loaders are checked in the order battle, talk, scenario, and the first one found
		/// supplies effectPrefab. If none exists, null is returned before any player is configured.
		/// The frame rate is always set to 30.
		/// </summary>
		public MovieClip Instantiate(bool lefttop = false ,string sortingLayerName="", System.Action<LWF.Movie> onLoad = null, string shaderName = ""){
			Or.UI.LWFPlayer lwfPlayer;
			// All three scene-wide searches run on every call, even when the battle loader is
			// found first.
			Brirezo.Battle.BattleResourceLoader battleLoader = GameObject.FindObjectOfType<Brirezo.Battle.BattleResourceLoader>();
			Brirezo.Talk.TalkResourceLoader talkLoader =  GameObject.FindObjectOfType<Brirezo.Talk.TalkResourceLoader>();
			Brirezo.Scenario.ScenarioResourceLoader scenarioLoader = GameObject.FindObjectOfType<Brirezo.Scenario.ScenarioResourceLoader>();
			if (battleLoader != null) {
				lwfPlayer = GameObject.Instantiate( battleLoader.effectPrefab ) as Or.UI.LWFPlayer;
			}
			else if (talkLoader != null) {
				lwfPlayer = GameObject.Instantiate( talkLoader.effectPrefab ) as Or.UI.LWFPlayer;
			}
			else if (scenarioLoader != null) {
				lwfPlayer = GameObject.Instantiate( scenarioLoader.effectPrefab ) as Or.UI.LWFPlayer;
			}
			else {
				return null;
			}
			lwfPlayer.lefttop = lefttop;
			if(! string.IsNullOrEmpty(sortingLayerName)) {
				lwfPlayer.sortingLayerName = sortingLayerName;
				// The layer goes on both the player and its SortingElement component, so the
				// prefab must carry a SortingElement or this line throws.
				lwfPlayer.GetComponent<Or.Display.SortingElement>().sortingLayerName = sortingLayerName;
			}
			// Load comes before lwf is used and before AttachMovie, which passes onLoad on with
			// the movie name given to the constructor.
			lwfPlayer.Load (m_path, Or.UI.LWFRendererType.CombinedMeshRenderer, shaderName);
			lwfPlayer.lwf.SetFrameRate( 30 );
			lwfPlayer.AttachMovie(m_name, onLoad);
			
			// Unity's GetComponent returns null if the prefab has no MovieClip on the same object.
			return lwfPlayer.GetComponent<MovieClip>();
		}
	}
}

namespace Brirezo.AS
{
    public class DisplayObject : MonoBehaviour
    {
        // localXY(Pos).
        private Vector3 m_calculatedPosition = Vector3.zero;
        public Vector3 calculatedPosition3
        {
            // The getter returns the stored value, not the transform's value, and this field is
            // separate from m_localPosition, so setting one does not update the other.
            get { return m_calculatedPosition; }
            set
            {
                m_calculatedPosition = value;
                // The y axis is flipped and the origin moved. For example, (475, 295, 0) becomes
                // (0, 0, 0), and (0, 0, 0) becomes (-475, 295, 0).
                this.transform.localPosition = new Vector3(value.x - 475, (590 - value.y) - 295, value.z);
            }
        }

        public Vector2 calculatedPosition2
        {
            // The stored Vector3 converts implicitly to Vector2, dropping z.
            get { return m_calculatedPosition; }
            set
            {
                // z comes from the transform's current z, not from the stored value.
                var z = this.transform.localPosition.z;
                this.calculatedPosition3 = new Vector3(value.x, value.y, z);
            }
        }

        // localXYZ(Pos).
        private Vector3 m_localPosition = Vector3.zero;
        public Vector3 localPosition3
        {
            get { return m_localPosition; }
            set
            {
                m_localPosition = value;
                // Only y is negated: (10, 20, 5) becomes local position (10, -20, 5).
                this.transform.localPosition = new Vector3(value.x, -value.y, value.z);
            }
        }

        public Vector2 localPosition2
        {
            get { return m_localPosition; }
            set
            {
                var z = this.transform.localPosition.z;
                this.localPosition3 = new Vector3(value.x, value.y, z);
            }
        }

        // Scale.
        private float m_scale = 1;
        public float scale
        {
            get { return m_scale; }
            set
            {
                m_scale = value;
                var z = this.transform.localScale.z;
                // Only x and y are scaled uniformly. z keeps the transform's existing scale.
                this.transform.localScale = new Vector3(value, value, z);
            }
        }

        // Visible.
        private bool m_visible = true;
        public bool visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                this.OnSetVisible(value);
                // OnSetColor skips its work while hidden, so when the object is shown again the
                // stored color, including alpha, is written back to the renderers.
                if (value) this.OnSetColor(m_color);
                System.Array.ForEach(GetComponentsInChildren<DisplayObject>(), i =>
                {
                    // GetComponentsInChildren also returns this object, so skipping self stops the
                    // setter from calling itself forever.
                    if (i == this) return;
                    i.visible = value;
                }
                );
            }
        }

        // sprite color(r,g,b,a).
        private Color m_color = Color.white;
        public Color color
        {
            get { return m_color; }
            set
            {
                m_color = value;
                OnSetColor(value);
                System.Array.ForEach(GetComponentsInChildren<DisplayObject>(), i =>
                {
                    if (i == this) return;
                    i.color = value;
                }
                );
            }
        }

        // alpha value(0-1).
        public float alpha
        {
            // Reads the alpha channel of the stored color.
            get { return color.a; }
            set
            {
                // Only the alpha channel of m_color changes. The renderers keep their own rgb,
                // because OnSetAlpha writes just c.a.
                m_color = new Color(m_color.r, m_color.g, m_color.b, value);
                OnSetAlpha(value);
                System.Array.ForEach(GetComponentsInChildren<DisplayObject>(), i =>
                {
                    if (i == this) return;
                    i.alpha = value;
                }
                );
            }
        }

        // color filter matrix
        private Color m_colorFilter;
        private Matrix4x4 m_colorMatrix = Matrix4x4.identity;
        public Matrix4x4 colorMatrix
        {
            get { return m_colorMatrix; }
            set
            {
                m_colorMatrix = value;
                OnSetColorMatrix(value);
                System.Array.ForEach(GetComponentsInChildren<DisplayObject>(), i =>
                {
                    if (i == this) return;
                    i.colorMatrix = value;
                }
                );
            }
        }
        public void SetColorMatrix(Matrix4x4 matrix)
        {
            // Same as assigning colorMatrix, including the spread to descendants.
            colorMatrix = matrix;
        }

        //doc:ビジブル
        protected virtual void OnSetVisible(bool visible)
        {
            // This is not guarded by visible, so hiding always disables the renderers, including
            // those under descendant DisplayObjects.
            System.Array.ForEach(GetComponentsInChildren<SpriteRenderer>(), i =>
            {
                i.enabled = visible;
            }
            );
        }
        //doc:透明値
        protected virtual void OnSetAlpha(float alpha)
        {
            // While hidden, the renderers are left untouched, but m_color is already stored.
            // Showing the object again reapplies it.
            if (!this.visible) return;

            System.Array.ForEach(GetComponentsInChildren<SpriteRenderer>(), i =>
            {
                var c = i.color;
                c.a = alpha;
                i.color = c;
            }
            );
        }
        //doc:カラー
        protected virtual void OnSetColor(Color color)
        {
            // When hidden, the color stays only in m_color until visible is set to true.
            if (!this.visible) return;

            System.Array.ForEach(GetComponentsInChildren<SpriteRenderer>(), i =>
            {
                i.color = color;
            }
            );
        }
        //doc:カラーマトリックス
        protected virtual void OnSetColorMatrix(Matrix4x4 matrix)
        {
            if (!this.visible) return;

            System.Array.ForEach(GetComponentsInChildren<SpriteRenderer>(), i =>
            {
                // Using material rather than sharedMaterial sets the matrix on each renderer's own
                // material instance.
                i.material.SetMatrix("_ColorMatrix", matrix);
            }
            );
        }
    }
}
