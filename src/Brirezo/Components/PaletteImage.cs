/*
 * Draws a UI image through a palette shader. Awake gives the Image its own material, and the
 * setters store a cropped sprite, a palette and a colour matrix; Update then pushes the palette,
 * the optional alpha mask and the matrix into that material every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
	using Brirezo.Components.UI;
	
	[RequireComponent(typeof(Brirezo.Components.UI.Image))]
	public class PaletteImage : MonoBehaviour
	{
		[SerializeField] float m_Width = 100;
		[SerializeField] float m_Height = 100;
		[SerializeField] float m_OffsetX;
		[SerializeField] float m_OffsetY;
		[SerializeField] Texture2D m_AlphaMask;

		Texture2D _palette;
		/// <summary>
		/// A zero matrix counts as unset, so Update leaves the material's _ColorMatrix untouched
		/// until one is assigned.
		/// </summary>
		Matrix4x4 _colorMatrix = Matrix4x4.zero;
		UnityEngine.UI.Image _image;

		public PaletteImageTexture paletteImageTexture {
			set {
				image.sprite = value.CreateSprite(m_OffsetX, m_OffsetY, m_Width, m_Height);
				_palette = value.palette;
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
			}
		}

		void Awake()
		{
			image.material = PaletteShader.CreateUIMaterial();
		}
		
		void Update ()
		{
			if (_palette != null) {
				image.material.SetTexture("_PaletteTex", _palette);
			}

			if (m_AlphaMask != null) {
				image.material.SetTexture("_AlphaTex", m_AlphaMask);
			}

			if (_colorMatrix != Matrix4x4.zero) {
				image.material.SetMatrix("_ColorMatrix", _colorMatrix);
			}
		}

		public UnityEngine.UI.Image image {
			get {
				if (_image == null) {
					// The component is cached after the first lookup, so later Update calls reuse
					// it instead of calling GetComponent again.
					_image = GetComponent<Brirezo.Components.UI.Image>();
				}

				return _image;
			}
		}
	}
}
