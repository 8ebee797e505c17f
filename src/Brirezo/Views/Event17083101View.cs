/*
 * Declares the scene references for an event screen: header, two canvas groups, an effect object,
 * a birthday popup, a background selector, title and menu images, four LWF animation players, and
 * vote, ranking, quest and detail buttons. It has no behaviour of its own, so whatever uses it
 * reads or drives these fields.
 */
using Brirezo.Core;
using Or.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using Or.UI;
using Brirezo.Types;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Views
{
    public class Event17083101View : Brirezo.Core.View
    {

        public PopupHeader header;
        /// <summary>
        /// mainUI and mainCanvas are two separate CanvasGroup references.
        /// </summary>
        public CanvasGroup mainUI;
        public GameObject effectUI;
        public BirthDayPopup birthdayPopup;

        public Brirezo.Components.UI.ImageSelector bg;

        public UnityEngine.UI.Image titleImage;

        public UnityEngine.UI.Image updateImage;

        public UnityEngine.UI.Image voteImage;

        /// <summary>
        /// A separate image reference is kept next to voteImage.
        /// </summary>
        public UnityEngine.UI.Image voteDisableImage;

        public UnityEngine.UI.Image rankingImage;

        public UnityEngine.UI.Image questImage;

        /// <summary>
        /// カウントダウン
        /// </summary>
        public LWFPlayer lwf_CountDown;
        /// <summary>
        /// 落書き
        /// </summary>
        public LWFPlayer lwf_Rakugaki;
        /// <summary>
        /// 背景ハート
        /// </summary>
        public LWFPlayer lwf_Bg;

        /// <summary>
        /// 背景エフェクト
        /// </summary>
        public LWFPlayer lwf_BgEffect;

        public Button voteButton;

        public Button rankingButton;

        public Button questButton;

        public Button detailButton;

        public CanvasGroup mainCanvas;
    }
}
