/*
 * Plays a sprite-sheet animation on a SpriteRenderer, using either a palette texture with a
 * palette shader material or a plain Texture2D with a copied color-matrix material. SetTexture
 * must run first to set the material and frame grid; Play shows the start frame, and UpdateFrame,
 * called by the owner, advances one frame per call. Each frame creates a new Sprite, and the old
 * sprite and materials are destroyed on the next texture change, frame step or OnDestroy. The
 * color matrix is kept in a field so that a later SetTexture applies it to the new material.
 */
using System;
using UnityEngine;
using Or.IO;

namespace Brirezo.Components
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteAnimator : MonoBehaviour
    {
        SpriteRenderer m_spriteRenderer;

        int     m_xnum;
        float   m_width;
        float   m_height;

        int m_currentFrame;
        int m_totalFrame;
        bool m_loop;

        Matrix4x4 m_colorMatrix = Matrix4x4.identity;

        PaletteImageTexture m_paletteImageTexture;
        Texture2D m_texture2D;

        public bool isPlaying { get; private set; }

        public SpriteRenderer spriteRenderer
        {
            // Looks up the SpriteRenderer on first use and caches it.
            get { return (m_spriteRenderer != null) ? m_spriteRenderer : (m_spriteRenderer = GetComponent<SpriteRenderer>()); }
        }

        public void SetTexture(PaletteImageTexture texture, int totalFrame, Vector2 frameSize)
        {
            RemoveMaterials();
            RemoveSprite();
            m_paletteImageTexture = texture;
            Material material = PaletteShader.CreateSpritesMaterial();
                material.SetTexture("_MainTex", texture.image);
                material.SetTexture("_PaletteTex", texture.palette);
                material.SetMatrix("_ColorMatrix", m_colorMatrix);
            spriteRenderer.material = material;
            CalcFrameData(texture.width, texture.height, totalFrame, frameSize);
        }

        public void SetTexture(Texture2D texture, int totalFrame, Vector2 frameSize)
        {
            RemoveMaterials();
            RemoveSprite();
            m_texture2D = texture;
            m_paletteImageTexture = null;
            // A copy of the loaded material asset is changed here, so other users of that asset
            // keep their own texture.
            Material material = new Material(Resources.Load<Material>("materials/Sprites-ColorMatrix"));
                material.mainTexture = texture;
                material.SetMatrix("_ColorMatrix", m_colorMatrix);
            spriteRenderer.material = material;
            CalcFrameData(texture.width, texture.height, totalFrame, frameSize);
        }

        void CalcFrameData(int textureWidth, int textureHeight, int totalFrame, Vector2 frameSize)
        {
            m_totalFrame = totalFrame;
            // Frames per row are the texture width divided by the frame width, rounded down; a
            // 512-wide texture with 128-wide frames gives 4 columns.
            m_xnum = (textureWidth / (int)frameSize.x);
            m_width = frameSize.x;
            m_height = frameSize.y;
        }

        /// <summary>
        /// Frames are numbered from 1, so startFrame 1 shows the first cell of the sheet.
        /// </summary>
        public void Play(bool loop = true, int startFrame = 1)
        {
            isPlaying = true;
            m_loop = loop;
            m_currentFrame = startFrame;
            Vector2 offset = GetOffset(startFrame - 1);
            spriteRenderer.sprite  = GetSprite(offset);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Returns true on the step that shows the last frame. A looping animation then restarts at
        /// frame 1; otherwise it stays on the last frame and stops.
        /// </summary>
        public bool UpdateFrame()
        {
            if (!isPlaying)
            {
                return false;
            }

            // The sprite from the previous step is destroyed before the new one replaces it.
            RemoveSprite();
            Vector2 offset = GetOffset(m_currentFrame - 1);
            spriteRenderer.sprite = GetSprite(offset);
            ++m_currentFrame;
            if (m_currentFrame > m_totalFrame)
            {
                if (m_loop)
                {
                    m_currentFrame = 1;
                }
                else
                {
                    m_currentFrame = m_totalFrame;
                    isPlaying = false;
                }
                return true;
            }
            return false;
        }

        public void SetAdditiveColor(Color color)
        {
            // These setters act on the current material only; of these values, only the color
            // matrix carries over to a material made by a later SetTexture.
            spriteRenderer.material.SetColor("_AdditiveColor", color); 
        }

        public void SetLightness(float lightness)
        {
            spriteRenderer.material.SetFloat("_Lightness", lightness); 
        }

        public void SetLuminance(float luminance)
        {
            spriteRenderer.material.SetFloat("_Luminance", luminance); 
        }

        public void SetColorMatrix(Matrix4x4 matrix)
        {
            m_colorMatrix = matrix;
            spriteRenderer.material.SetMatrix("_ColorMatrix", m_colorMatrix); 
        }

        Vector2 GetOffset(int index)
        {
            // index is zero-based and read row by row; with 4 columns of 128 by 64 frames, index 5
            // is column 1, row 1, at offset (128, 64).
            float x = (index % m_xnum) * m_width;
            float y = (index / m_xnum) * m_height;
            return new Vector2(x, y);
        }

        Sprite GetSprite(Vector2 offset)
        {
            Vector2 size = new Vector2(m_width, m_height);
            return (m_paletteImageTexture != null) ?
                m_paletteImageTexture.CreateSprite(offset, size) :
                Sprite.Create(m_texture2D, new Rect(offset.x, offset.y, size.x, size.y), Vector2.one * .5f, 1f);
        }

        void OnDestroy()
        {
            RemoveMaterials();
            RemoveSprite();
        }

        void RemoveSprite()
        {
            Destroy(spriteRenderer.sprite);
        }

        void RemoveMaterials()
        {
            // Destroys each material in the renderer's list before a new one is assigned or the
            // component goes away.
            Array.ForEach(spriteRenderer.materials, i => Destroy(i));
        }
    }
}
