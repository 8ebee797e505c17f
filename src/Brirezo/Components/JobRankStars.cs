/*
 * Shows a job rank as a row of star objects made from the base prefab. Layout builds m_max stars,
 * and Refresh then updates those existing children in place rather than creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Brirezo.Components
{
	[RequireComponent(typeof(HorizontalLayoutGroup))]
	public class JobRankStars : PrefabLayout
	{
		[SerializeField]
		private int		m_max   = 7;

		public bool showEmpty = false;

		/// <summary>レイアウトを更新する.</summary>
		public override void Layout()
		{
			if(prefab != null)
				Initialize(layoutCount, m_max);
		}

		/// <summary>ランクを表示する.</summary>
		public void Refresh(long current, long max)
		{
			// int.Parse throws OverflowException for values outside the int range.
			Refresh(int.Parse(current.ToString()), int.Parse(max.ToString()));
		}
		public void Refresh(int current, int max)
		{
			layoutCount	= current;

			List<Transform>	stars	= GetComponentsInChildren<Transform>().ToList();

			if( stars.Count == 0 )
				return;

			// 自分自身をとってしまうのでRemove
			stars.Remove(transform);

			// This loop needs at least m_max child stars, which Layout creates.
			for (int i = 0; i < m_max; i++)
			{
				RefreshStar(stars[i], i, current, max);
			}
		}

		private void Initialize(int current, int max)
		{
			layoutCount	= current;
			m_max		= max;

			Clear();

			for( int i = 0; i < max ; i++ )
			{
				Transform	star	= InnerInstantiateObject(prefab).transform;

				RefreshStar(star, i, current, max);
			}
		}

		private void RefreshStar(Transform star, int index, int current, int max)
		{
			// Example with current 3, max 5 and showEmpty set: stars 0–2 show "on", stars 3–4 show
			// "off", and stars 5 and 6 are hidden.
			bool	enabled	= (index < current) || (showEmpty && (index < max));

			star.GetComponent<Image>().enabled	= enabled;

			var	image	= star.GetComponent<Or.UI.StateImage>();

			if( image != null )
			{
				image.visible	= enabled;
				image.state		= index >= current ? "off" : "on";
			}
		}
	}
}
