/*
 * Holds one image source, either a PaletteImageTexture or a Texture2D, with the frames, loop and
 * unloadable values. Each constructor sets the other source to null.
 */
using Brirezo.Components;

namespace Brirezo.SpriteCache
{
	public struct SpritePack
	{
		public readonly PaletteImageTexture texture;
		/// <summary>
		/// Texture2D
		/// </summary>
		public readonly UnityEngine.Texture2D texture2D;
		public readonly int frames;
		public readonly int loop;
		public readonly bool unloadable;

		/// <summary>
		/// Callers can tell which source is present by which field is non-null. default(SpritePack)
		/// has both null.
		/// </summary>
		public SpritePack(PaletteImageTexture texture, int frames, int loop, bool unloadable)
		{
			this.texture = texture;
			this.texture2D = null;
			this.frames = frames;
			this.loop = loop;
			this.unloadable = unloadable;
		}
		public SpritePack(UnityEngine.Texture2D texture2D, int frames, int loop, bool unloadable)
		{
			this.texture = null;
			this.texture2D = texture2D;
			this.frames = frames;
			this.loop = loop;
			this.unloadable = unloadable;
		}
	}
}
