/*
 * Puts the string passed to Initialize into the title Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.BattlefieldResult {
	public class BattlefieldResultTitle : MonoBehaviour {

		[SerializeField]
		private Text m_titleUI;

		public void Initialize(string areaName) {
			
			m_titleUI.text = areaName;
		}
	}
}
