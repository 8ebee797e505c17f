/*
 * Hands out materials for the palette shaders. Each shader is loaded from Resources on first use
 * and cached in a static field, while each Create call returns a new Material; the current
 * properties simply forward to the palette variants.
 */
using UnityEngine;

namespace Brirezo.Components
{
	public class PaletteShader
	{
		static Shader _spritesPaletteShader;
		static Shader _uiPaletteShader;
		public static Material CreateSpritesMaterial()
		{
			return new Material(currentSpritesShader);
		}

		public static Shader currentSpritesShader {
			get {
				return spritesPaletteShader;
			}
		}

		public static Shader spritesPaletteShader {
			get {
				if (_spritesPaletteShader == null) {
					_spritesPaletteShader = Resources.Load<Shader>("shaders/Sprites-Palette");
				}

				return _spritesPaletteShader;
			}
		}

		public static Material CreateUIMaterial()
		{
			return new Material(currentUIShader);
		}

		public static Shader currentUIShader {
			get {
				return uiPaletteShader;
			}
		}

		public static Shader uiPaletteShader {
			get {
				if (_uiPaletteShader == null) {
					_uiPaletteShader = Resources.Load<Shader>("shaders/UI-Palette");
				}
				
				return _uiPaletteShader;
			}
		}
	}
}
