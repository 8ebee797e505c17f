/*
 * Writes the given quest name into the title text and sets nothing else.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Components;
using UnityEngine.UI;

namespace Brirezo.Views.QuestDeckPopup
{
	
	public class Title : MonoBehaviour {

        public Text titletext;

		public void Initialize(string questName)
		{
			titletext.text = questName;
		}
	}
}
