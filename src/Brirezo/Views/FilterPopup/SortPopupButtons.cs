/*
 * Maps sort types to their buttons. Initialize activates the button of each offered type that has
 * a pair.
 */
using System;
using System.Linq;
using Brirezo.Types;
using UnityEngine;

namespace Brirezo.Views.FilterPopup
{
	public class SortPopupButtons : MonoBehaviour 
	{
		[Serializable]
		public class SortPair
		{
			public FilterPopupButton sortButton;
			public SortType sortType;
		}

		public SortPair[] sortPairs;

		public void Initialize(SortType[] sortTypes)
		{
			foreach (var sortType in sortTypes)
			{
				// Uses the first pair with that type. Types without a pair are ignored.
				var sortPair = sortPairs
					.Where(sP => sP.sortType == sortType)
					.FirstOrDefault();

				if (sortPair != null)
				{
					sortPair.sortButton.gameObject.SetActive(true);
				}
			}
		}
	}
}
