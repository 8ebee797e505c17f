/*
 * Renders a SpriteRenderer through the palette shader. Awake gives the renderer a new palette
 * material, and the setters write the cropped sprite, palette and colour matrix straight into that
 * material, so they only take effect once Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
    using Brirezo.Components.UI;

	[RequireComponent(typeof(SpriteRenderer))]
	public class PaletteSprite : MonoBehaviour
	{
		[SerializeField] float m_Width = 100;
		[SerializeField] float m_Height = 100;
		[SerializeField] float m_OffsetX;
		[SerializeField] float m_OffsetY;

		/// <summary>
		/// This is only the starting value; the material receives a matrix only when colorMatrix is
		/// set.
		/// </summary>
		Matrix4x4 _colorMatrix = ColorMatrix.normal;

		public PaletteImageTexture paletteImageTexture {
			set {
				var sr = GetComponent<SpriteRenderer>();

				sr.sprite = value.CreateSprite(m_OffsetX, m_OffsetY, m_Width, m_Height);

				// ARGB textures have no palette, so the material keeps its previous _PaletteTex.
				if (value.palette != null) {
					sr.material.SetTexture("_PaletteTex", value.palette);
				}
			}
		}

		public ColorMatrixPreset colorMatrixPreset {
			set {
				colorMatrix = ColorMatrix.Preset(value);
			}
		}

		public Matrix4x4 colorMatrix {
			set {
				_colorMatrix = value;

				var sr = GetComponent<SpriteRenderer>();
				sr.material.SetMatrix("_ColorMatrix", _colorMatrix);
			}
		}

		protected virtual void Awake()
		{
			var sr = GetComponent<SpriteRenderer>();
			
			sr.material = PaletteShader.CreateSpritesMaterial();
		}
	}
}
