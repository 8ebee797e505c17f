/*
 * Sets the attached Image's sprite from the first serialized entry whose looksLevel and
 * replacementName both match. With no match, or a match without a sprite, the current sprite
 * stays. SetBg applies again the pair stored by the last Initialize or set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Brirezo.Helpers;

namespace Brirezo.Components
{
	[RequireComponent(typeof(Image))]
	public class CompanyBg : MonoBehaviour
	{
		[SerializeField] CompanyBgPair[] CompanyBgs;
		[SerializeField] int    m_looksLevel;
		[SerializeField] string m_replacementName;

		public void Initialize(int looksLevel, string replacementName)
		{
			m_looksLevel = looksLevel;
			m_replacementName = replacementName;
			CompanyBgPair pair = CompanyBgs
				.Where(i => i.looksLevel == m_looksLevel && i.replacementName == m_replacementName)
				.FirstOrDefault();
			if (pair == null) { return; }
			Sprite sprite = pair.sprite;
            if(sprite != null) {
			    GetComponent<Image>().sprite = sprite;
            }
		}

		public void SetBg()
		{
			Initialize(m_looksLevel, m_replacementName);
		}

		[Serializable]
        public class CompanyBgPair
        {
           public int looksLevel;
		   public string replacementName;
           public Sprite sprite;
        }
    }

}
