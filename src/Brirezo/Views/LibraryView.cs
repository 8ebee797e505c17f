/*
 * Holds the header and the collection and quest book buttons for the library menu.
 */
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Components;
using UnityEngine.UI;
using UnityEngine;

namespace Brirezo.Views
{
    public class LibraryView : Brirezo.Core.View
    {
        public PopupHeader header;

        public Button CollectionButton;

        public Button QuestBookButton;

    }
}
