/*
 * Sets the sibling Image's sprite from a serialized table, choosing the row by job id and the
 * sprite by icon type. Both property setters and the editor's OnValidate rerun Validate, so a
 * change made in code or in the Inspector shows at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Brirezo.Components
{
	[RequireComponent(typeof(Image))]
	public class JobIconImage : MonoBehaviour
	{
		public enum IconType
		{
			Small,
			Large,
			Label
		}

		[Serializable]
		public class JobIconGroup
		{
			public int		jobId;
			public Sprite	spriteSmall;
			public Sprite	spriteLarge;
			public Sprite	spriteLabel;
		}

		[SerializeField]
		private int m_jobId = 0;

		[SerializeField]
		private IconType		m_iconSize;

		[SerializeField]
		private JobIconGroup[]	jobIcons;

		public int jobId
		{
			get { return m_jobId; }
			set
			{
				m_jobId	= value;
				Validate();
			}
		}

		public IconType iconSize
		{
			get { return m_iconSize; }
			set
			{
				m_iconSize	= value;
				Validate();
			}
		}

		/// <summary>
		/// The first row with a matching jobId wins. If no row matches, or the chosen size has a
		/// null sprite, the current sprite stays in place.
		/// </summary>
		private void Validate()
		{
			JobIconGroup	group	= jobIcons
										.Where(i => i.jobId == jobId)
										.FirstOrDefault()
										;

			if( group == null )
				return;

			Sprite	sprite	= null;

			switch( iconSize )
			{
			case IconType.Small:
				sprite	= group.spriteSmall;
				break;

			case IconType.Large:
				sprite	= group.spriteLarge;
				break;

			case IconType.Label:
				sprite	= group.spriteLabel;
				break;
			}

			if( sprite != null )
				GetComponent<Image>().sprite	= sprite;
		}

		void OnValidate()
		{
			Validate();
		}
	}
}
