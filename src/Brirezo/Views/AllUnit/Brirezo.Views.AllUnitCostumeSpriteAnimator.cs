/*
 * Plays frame animations from a sprite sheet on the attached SpriteRenderer, either from a
 * palette-indexed texture through a palette shader or from a plain Texture2D through a loaded
 * material. SetTexture builds a new material and records the sheet grid. Play shows the start
 * frame, and each outside call to UpdateFrame swaps in a newly created sprite cut from the sheet.
 * Materials and sprites it creates are destroyed on each texture change and on destroy. The color
 * matrix is kept in a field so it carries over when the texture changes.
 */
using System;
using UnityEngine;
using Brirezo.Components;
using Brirezo.Services;
using Or.DI;
using UniRx;

namespace Brirezo.Views.AllUnit
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class AllUnitCostumeSpriteAnimator : MonoBehaviour
	{
		public bool isPlaying { get; private set; }

		private SpriteRenderer m_spriteRenderer;

		private int m_xnum;
		private float m_width;
		private float m_height;
		private int m_currentFrame;
		private int m_totalFrame;
		private bool m_loop;
		private PaletteImageTexture m_paletteImageTexture;
		private Texture2D m_texture2D;

		[SerializeField]
		private Texture2D m_AlphaMask;

		public SpriteRenderer spriteRenderer
		{
			get
			{
				// Caches the component on first use; Unity's null check also fetches it again if
				// the cached reference was destroyed.
				return (!(m_spriteRenderer != null)) ? (m_spriteRenderer = GetComponent<SpriteRenderer>()) : m_spriteRenderer;
			}
		}

		public void SetTexture(PaletteImageTexture texture, int totalFrame, Vector2 frameSize)
		{
			// The old materials and the current sprite are destroyed first, so a texture change
			// does not leave the previous ones alive.
			RemoveMaterials();
			RemoveSprite();
			this.m_paletteImageTexture = texture;
			Material material_ = AllUnitPaletteShader.CreateSpritesMaterial();
			material_.SetTexture("_MainTex", texture.image);
			material_.SetTexture("_PaletteTex", texture.palette);
			// The matrix comes from the stored field, so one set before this call still applies.
			material_.SetMatrix("_ColorMatrix", this.m_colorMatrix);
			material_.SetTexture("_AlphaTex", m_AlphaMask);
			this.spriteRenderer.material = material_;
			this.CalcFrameData(texture.width, texture.height, totalFrame, frameSize);
		}

		public void SetTexture(Texture2D texture, int totalFrame, Vector2 frameSize)
		{
			RemoveMaterials();
			RemoveSprite();
			this.m_texture2D = texture;
			this.m_paletteImageTexture = null;
			// A copy of the loaded material asset is changed here, so other users of that asset
			// keep their own texture.
			Material material = new Material(Resources.Load<Material>("materials/PaletteSpriteCostumeMaterial"));
			material.mainTexture = texture;
			material.SetMatrix("_ColorMatrix", this.m_colorMatrix);
			this.spriteRenderer.material = material;
			this.CalcFrameData(texture.width, texture.height, totalFrame, frameSize);
		}

		private void CalcFrameData(int textureWidth, int textureHeight, int totalFrame, Vector2 frameSize)
		{
			this.m_totalFrame = totalFrame;
			// Columns per row come from integer division: a 512-wide sheet with 128-wide frames
			// gives 4. A frame width below 1 makes the division throw.
			this.m_xnum = textureWidth / (int)frameSize.x;
			this.m_width = frameSize.x;
			this.m_height = frameSize.y;
		}

		/// <summary>
		/// startFrame is 1-based. The start frame is drawn at once, and because m_currentFrame
		/// stays at startFrame, the next UpdateFrame draws that same frame again before advancing.
		/// </summary>
		public void Play(bool loop = true, int startFrame = 1)
		{
			this.isPlaying = true;
			this.m_loop = loop;
			this.m_currentFrame = startFrame;
			Vector2 offset = this.GetOffset(startFrame - 1);
			this.spriteRenderer.sprite = this.GetSprite(offset);
		}

		public void Stop()
		{
			this.isPlaying = false;
		}

		/// <summary>
		/// Returns true on the call that draws the last frame. With 3 frames and looping, calls
		/// draw 1, 2, 3; the third returns true and resets to 1. Without looping it stays on frame
		/// 3 and stops. It returns false while not playing.
		/// </summary>
		public bool UpdateFrame()
		{
			if (!this.isPlaying)
			{
				return false;
			}
			// The previous sprite is destroyed because GetSprite creates a new one on every call.
			RemoveSprite();
			Vector2 offset = this.GetOffset(this.m_currentFrame - 1);
			this.spriteRenderer.sprite = this.GetSprite(offset);
			this.m_currentFrame++;
			bool result;
			if (this.m_currentFrame > this.m_totalFrame)
			{
				if (this.m_loop)
				{
					this.m_currentFrame = 1;
					result = true;
				}
				else
				{
					this.m_currentFrame = this.m_totalFrame;
					this.isPlaying = false;
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void SetAdditiveColor(Color color)
		{
			this.spriteRenderer.material.SetColor("_AdditiveColor", color);
		}

		public void SetLightness(float lightness)
		{
			this.spriteRenderer.material.SetFloat("_Lightness", lightness);
		}

		public void SetLuminance(float luminance)
		{
			this.spriteRenderer.material.SetFloat("_Luminance", luminance);
		}

		private Matrix4x4 m_colorMatrix = Matrix4x4.identity;

		public void SetColorMatrix(Matrix4x4 matrix)
		{
			this.m_colorMatrix = matrix;
			this.spriteRenderer.material.SetMatrix("_ColorMatrix", this.m_colorMatrix);
		}

		private Vector2 GetOffset(int index)
		{
			// index is 0-based, and frames run left to right and then row by row: with 4 columns,
			// index 5 gives x = 1 × width and y = 1 × height.
			float x = (float)(index % this.m_xnum) * this.m_width;
			float y = (float)(index / this.m_xnum) * this.m_height;
			return new Vector2(x, y);
		}

		private Sprite GetSprite(Vector2 offset)
		{
			Vector2 frameSize = new Vector2(this.m_width, this.m_height);
			Sprite result;
			if (this.m_paletteImageTexture != null)
			{
				result = this.m_paletteImageTexture.CreateSprite(offset, frameSize);
			}
			else
			{
				// The rect is in texture pixels, the pivot is the frame center, and one pixel maps
				// to one unit.
				result = Sprite.Create(this.m_texture2D, new Rect(offset.x, offset.y, frameSize.x, frameSize.y), Vector2.one * 0.5f, 1f);
			}
			return result;
		}

		private void OnDestroy()
		{
			RemoveMaterials();
			RemoveSprite();
		}

		private void RemoveSprite()
		{
			UnityEngine.Object.Destroy(spriteRenderer.sprite);
		}

		private void RemoveMaterials()
		{
			Array.ForEach<Material>(spriteRenderer.materials, delegate (Material i)
			{
				UnityEngine.Object.Destroy(i);
			});
		}
	}
}
