/*
 * Builds the textures behind palette images. An indexed PNG is split into a one-byte-per-pixel
 * index texture and a 256-colour palette texture for the palette shader, while the ARGB factories
 * hold only an image and leave palette null. CreateSprite then cuts sprites from the image, with
 * offsets measured from the top edge.
 */
using System.IO;
using UnityEngine;

namespace Brirezo.Components
{
	public class PaletteImageTexture
	{
		PaletteImageTexture (Texture2D image, Texture2D palette)
		{
			this.image = image;
			this.palette = palette;
		}

		public Texture2D image { get; private set; }
		public Texture2D palette { get; private set; }

		public int width {
			get {
				return image.width;
			}
		}

		public int height {
			get {
				return image.height;
			}
		}

        public static PaletteImageTexture Create( byte[] data ) 
		{
			return CreateWithPalette(data);
		}

		public static PaletteImageTexture CreateWithPalette(byte[] data)
		{
			var pngObject = ORPNGObject.Open(data);
			// Data that is not indexed yields null, so callers of Create must handle a null
			// result.
			if ( ! pngObject.isPalette ) 
			{
				pngObject.Close();
				return null;
			}

			int width = pngObject.width;
			int height = pngObject.height;

			var palette = pngObject.ReadPalette();
			var pixels = pngObject.ReadPixels();
			pngObject.Close();

			var imageTexture = MakeImageTexture(pixels, width, height);
			var paletteTexture = MakePaletteTexture(palette);

			return new PaletteImageTexture(imageTexture, paletteTexture);
		}

		static Texture2D MakeImageTexture(byte[] pixels, int width, int height)
		{
			var texture = new Texture2D(width, height, TextureFormat.Alpha8, false);
			// Point filtering stops neighbouring palette indices from being blended into indices
			// that stand for other colours.
			texture.filterMode = FilterMode.Point;
			texture.LoadRawTextureData(pixels);
			texture.Apply();

			return texture;
		}

		static Texture2D MakePaletteTexture(byte[] palette)
		{
			// 16 × 16 gives 256 entries of four bytes each, so the raw palette data is expected to
			// hold 1024 bytes.
			var _palette = new Texture2D(16, 16, TextureFormat.ARGB32, false);
			_palette.filterMode = FilterMode.Point;
			_palette.LoadRawTextureData(palette);
			_palette.Apply();

			return _palette;
		}

		public static PaletteImageTexture CreateWithARGB32(byte[] data)
		{
			var texture = new Texture2D(0, 0, TextureFormat.ARGB32, false, false);
			texture.LoadImage(data);
			// The second argument discards the CPU-side copy, so the pixels cannot be read back
			// from this texture afterwards.
			texture.Apply(true, true);

			return new PaletteImageTexture(texture, null);
		}

		public static PaletteImageTexture CreateWithARGB32(Texture2D imageTexture)
		{
			return new PaletteImageTexture(imageTexture, null);
		}

		public static PaletteImageTexture CreateWithARGB16(byte[] data)
		{
			var pngObject = ORPNGObject.Open(data);
			// Still requires an indexed PNG, but reads its pixels as 16-bit ARGB4444 colour
			// instead of splitting out the palette.
			if ( ! pngObject.isPalette ) 
			{
				pngObject.Close();
				return null;
			}
			int width = pngObject.width;
			int height = pngObject.height;
			
			var pixels = pngObject.ReadPixelsARGB16();
			pngObject.Close();
			
			var imageTexture = MakeImageTextureARGB16(pixels, width, height);
			
			return new PaletteImageTexture(imageTexture, null);
		}

		static Texture2D MakeImageTextureARGB16(byte[] pixels, int width, int height)
		{
			var texture = new Texture2D(width, height, TextureFormat.ARGB4444, false);
			texture.LoadRawTextureData(pixels);
			texture.Apply();
			
			return texture;
		}

        public Sprite CreateSprite() 
		{
			return CreateSprite (new Rect (0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f), 1f);
		}

		public Sprite CreateSprite(float width, float height)
		{
			return CreateSprite(0f, 0f, width, height);
		}

		public Sprite CreateSprite(float x, float y, float width, float height)
		{
			return CreateSprite(new Rect(x, y , width, height), new Vector2(0.5f, 0.5f), 1f);
		}

		public Sprite CreateSprite(Vector2 offset, Vector2 size)
		{
			return CreateSprite(new Rect(offset.x, offset.y , size.x, size.y), new Vector2(0.5f, 0.5f), 1f);
		}

		public Sprite CreateSprite (Rect rect, Vector2 pivot, float pixelsToUnits = 1.0f)
		{
			// Unity textures start at the bottom, so y is flipped: on a 512-pixel-high image, a
			// rect at y 0 with height 100 becomes y 412.
			rect.y = height - rect.height - rect.y;
			return Sprite.Create(image, rect, pivot, pixelsToUnits);
		}
	}
}
