/*
 * Gathers the character story screen's parts as fields for inspector wiring: the book, the list
 * boxes and the detail panel, plus the header, name labels, title, receive button and filter
 * button. It declares no methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

using Or.Serialization;

using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Types;

namespace Brirezo.Views
{
    public class CharaStoryView : Brirezo.Core.View
    {
        public CharaStory.Books books;
        public CharaStory.Boxes boxes;
        public CharaStory.Details details;
        public PopupHeader header;
        public GameObject nameGroup;
        public Text honorName;
        public Text cardName;
        public Text staffNumber;
        public Text titleText;
        public Image titleImg;
        public Button recieveButton;
        public JobFilterButton filterButton;
    }
}
