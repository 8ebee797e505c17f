/*
 * Caches the required sprite component on first use so the background sprite can be swapped and
 * its color faded. FadeTo stores both end colors and has iTween tween 0 to 1; each update lerps
 * the color between them.
 */
using UnityEngine;
using Brirezo.AS;
using Sprite = Brirezo.AS.Sprite;

namespace Brirezo.Components.Battle
{
	[RequireComponent(typeof(Sprite))]
	public class BackgroundImage : MonoBehaviour
	{
		private Sprite m_sprite;

		public Sprite sprite
		{get{return (m_sprite != null) ? m_sprite : m_sprite = GetComponent<Sprite>();}}

		private Color m_colorFrom;
		private Color m_colorTo;

		public void SetSprite(UnityEngine.Sprite sprite)
		{
			this.sprite.sprite = sprite;
		}

		public void FadeTo(float time, Color colorFrom, Color colorTo)
		{
			m_colorFrom = colorFrom;
			m_colorTo = colorTo;

			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time, "onupdate", "OnUpdateFade"));
		}

		private void OnUpdateFade(float value)
		{
			sprite.color = Color.Lerp(m_colorFrom, m_colorTo, value);
		}
	}
}
