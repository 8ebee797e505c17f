/*
 * MonoBehaviour for a row that takes a present's name and count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Event2015Xmas
{
	public class ItemText : MonoBehaviour
	{
		public Text itemName;
		public Text itemCount;
	}
}
