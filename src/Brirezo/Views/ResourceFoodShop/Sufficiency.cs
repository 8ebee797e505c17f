/*
 * Inspector references to a needed-magic count text and a button, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.ResourceFoodShop
{
	public class Sufficiency : MonoBehaviour {
		public Text needMagicCount;
		public Button button;
	}
}
