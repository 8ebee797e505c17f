/*
 * Holds the scene references that Event17022401Action drives: the header, the main canvas group
 * hidden during scenarios, the effect layer, the book, bookmark and quest controllers, the
 * buttons, and the food gauge and material counter.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Models;
using Brirezo.Types;
using Or.Events;
using UnityEngine;
using UnityEngine.UI;
using Or.UI;

namespace Brirezo.Views
{
    public class Event17022401View : Brirezo.Core.View
    {
        public PopupHeader header;
        public CanvasGroup mainUI;
        public GameObject effectUI;

        public UnityEngine.UI.Image titleImage;

        public LWFPX LWF_BG;

        public Event17022401_BookController BookController;
        public Event17022401_BookMarkController BookMarkController;
        public Event17022401_QuestUIController QuestUIController;

        public Button HowtoButton;
        public Button BookCloseButton;

        public ResourceFoodGauge foodGauge;
        public NumericText EventResourceCount_text;
    }
}
