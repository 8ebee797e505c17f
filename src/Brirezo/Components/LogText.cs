/*
 * Fills a log entry's name and text labels from a dictionary that must hold the "card_name" and
 * "text" keys.
 */
namespace Brirezo.Components {
	using System.Collections.Generic;
	using UnityEngine.UI;
	using UnityEngine;

	public class LogText : MonoBehaviour {
		public Text chara;
		public Text text;

		public void Initialize(Dictionary<string, string> info) {
			chara.text = info["card_name"];
			text.text = info["text"];
		}
	}
}
