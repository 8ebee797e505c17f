/*
 * Holds the scene references the shooting action drives: three target players and their item
 * images, the two bow buttons and bow movies, the shootBowBase and shootBowTarget effect players,
 * and the header, top button, glass counter, select prompt and blur overlay.
 */
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using Or.UI;
using Button = UnityEngine.UI.Button;

namespace Brirezo.Views
{
    public class SummerFes2015ShootingView : Brirezo.Core.View
    {
        /// <summary>
        /// The left, center, right order matches the bowTarget index the action uses.
        /// </summary>
        public LWFPlayer leftTarget;
        public LWFPlayer centerTarget;
        public LWFPlayer rightTarget;
        public Button shortBowButton;
        public Button oowashiBowButton;
        public UnityEngine.UI.Image selectTextImage;
        public Brirezo.Components.UI.NumericText glassQuantity;
        public ImageLazyLoader leftImage;
        public ImageLazyLoader centerImage;
        public ImageLazyLoader rightImage;
        public LWFPlayer shootBowTarget;
        public LWFPlayer shootBowBase;
        public Button topButton;
        public UnityEngine.UI.Image blurBackground;
        public Brirezo.Components.PopupHeader popupHeader;
        public LWFPlayer shortBowLwf;
        public LWFPlayer oowashiBowLwf;
    }
}
