/*
 * Sets the attached Image to the sprite paired with a sort type. The first matching pair wins, and
 * no match or a null sprite leaves the image unchanged.
 */
using UnityEngine;
using System;
using System.Linq;
using Brirezo.Types;

namespace Brirezo.Components
{
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class SortLabel : MonoBehaviour
	{
		[Serializable]
		public class SortLabelPair
		{
			public SortType	sortType;
			public Sprite	sprite;
		}
		
		[SerializeField]
		SortLabelPair[] m_pairs;

		public void Initialize(SortType sortType) {
			var sprite = Array.FindAll(m_pairs, i => i.sortType == sortType).FirstOrDefault();
			if(sprite == null) { return; }
			var       icon = sprite.sprite;
			if( icon == null ){ return;}

			GetComponent<UnityEngine.UI.Image>().sprite = icon;
		}
	}
}
