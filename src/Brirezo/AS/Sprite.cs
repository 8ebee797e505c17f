/*
 * Base display object that keeps a blend-mode name and passes each assignment to the overridable
 * OnSetBlendMode hook, and exposes the SpriteRenderer on the same game object, fetched once and
 * cached, for setting the rendered sprite.
 */
using UnityEngine;

namespace Brirezo.AS {
    public class Sprite : DisplayObject {
        private SpriteRenderer m_spriteRenderer;
        /// <summary>
        /// The default "normal" reaches OnSetBlendMode only if the setter is called.
        /// </summary>
        private string m_blendMode = "normal";

        public string blendMode {
            get {
                return m_blendMode;
            }
            set {
                m_blendMode = value;
                OnSetBlendMode(value);
            }
        }

        public SpriteRenderer spriteRenderer {
            get {
                if (m_spriteRenderer == null) {
                    m_spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return m_spriteRenderer;
            }
        }

        public UnityEngine.Sprite sprite {
            set {
                spriteRenderer.sprite = value;
            }
        }

        protected virtual void OnSetBlendMode(string blendMode) {}
    }
}
