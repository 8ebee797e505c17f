/*
 * Holds the inspector references for the review-prompt popup: the header with its close button,
 * the caution image selector, and the rate, decline and contact buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Views
{
    public class EvaluationInductionView : Brirezo.Core.View
    {
        public PopupHeader header;
        public ImageSelector caution;
        public Button ratingButton;
        public Button notRatingButton;
        public Button contactButton;
    }
}
