/*
 * Holds the widgets of one filled collection cell; CollectionListPage fills them from a card's
 * JSON and connects the button to its click event.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;
using Brirezo.Components;
using Brirezo.Helpers;

namespace Brirezo.Views
{
	public class CollectionListItem : MonoBehaviour
	{
		public NumericText cardNumber;
		public GameObject cardExNumber;
        public GameObject numberGroup;
		public Text honorName;
		public Text cardName;
		public GameObject newIcon;
        public ImageLazyLoader iconImageLoader;
        public JobIcon jobIcon;
        public JobRankStars jobRankStars;
        public Button button;
        public GameObject hasVoiceStone;
        public ImageSelector hasGift;
	}
}
