/*
 * Holds the widgets of a placeholder cell for a card number with no loaded data.
 */
using UnityEngine;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
	public class CollectionListEmptyItem : MonoBehaviour
	{
		public NumericText cardNumber;
		public GameObject cardExNumber;
        public GameObject numberGroup;
	}
}
