/*
 * Lazily loads the palette shaders for sprite and UI rendering from Resources and hands out new
 * materials built on them. Each shader is cached in a static field after the first successful
 * load; a failed load leaves it null, so the next access tries again.
 */
using UnityEngine;

namespace Brirezo.Views.AllUnit
{
	public class AllUnitPaletteShader
	{
		static Shader _spritesPaletteShader;
		static Shader _uiPaletteShader;

		public static Material CreateSpritesMaterial()
		{
			return new Material(currentSpritesShader);
		}
		
		public static Shader currentSpritesShader
		{
			get { return spritesPaletteShader; }
		}
		
		public static Shader spritesPaletteShader
		{
			get
			{
				if (_spritesPaletteShader == null)
				{
					_spritesPaletteShader = Resources.Load<Shader>("shaders/Sprites-Palette-Costume");
				}
				return _spritesPaletteShader;
			}
		}
		
		public static Material CreateUIMaterial()
		{
			return new Material(currentUIShader);
		}
		
		public static Shader currentUIShader
		{
			get { return uiPaletteShader; }
		}
		
		public static Shader uiPaletteShader
		{
			get
			{
				if (_uiPaletteShader == null)
				{
					_uiPaletteShader = Resources.Load<Shader>("shaders/UI-Palette");
				}
				return _uiPaletteShader;
			}
		}
	}
}
