/*
 * Sizes the mask of a horizontal Gauge. Both rects are anchored at x 1 for ToLeft or x 0 for
 * ToRight. The mask is offset by the leading padding, and its width is the padded width times the
 * value.
 */
using System;
using UnityEngine;

namespace Brirezo.Components
{
	[Obsolete]
	public class GaugeHorizontal : Gauge
	{
		public enum Direction
		{
			ToLeft,
			ToRight,
		}

		[SerializeField]
		public Direction direction;
		public float paddingLeft;
		public float paddingRight;

		private bool m_toLeft
		{
			get
			{
				return direction == Direction.ToLeft;
			}
		}

		protected override void CalcGaugeValue(float value)
		{
			var revLead = m_toLeft ? paddingRight : paddingLeft;
			var revTrail = m_toLeft ? paddingLeft : paddingRight;
			var mask = gaugeMaskUI;
			var gauge = gaugeValueUI;

			mask.anchorMin = GetAnchor(mask.anchorMin);
			mask.anchorMax = GetAnchor(mask.anchorMax);
			gauge.anchorMin = GetAnchor(gauge.anchorMin);
			gauge.anchorMax = GetAnchor(gauge.anchorMax);

			var anchoredPosition = mask.anchoredPosition;
			anchoredPosition.x = revLead;
			mask.anchoredPosition = anchoredPosition;
			// For example, width 200, left padding 10, right padding 20 and value 0.5 give a mask
			// 85 wide in either direction.
			var applicableWidth = width - (revLead + revTrail);
			mask.sizeDelta = new Vector2(applicableWidth * value, height);

			Vector2 localPosition = gauge.localPosition;
			localPosition.x = -paddingLeft;
			gauge.localPosition = localPosition;
		}

		private Vector2 GetAnchor(Vector2 anchor)
		{
			anchor.x = m_toLeft ? 1 : 0;
			return anchor;
		}
	}
}
