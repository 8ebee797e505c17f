/*
 * Holds the scene references that TitleAction drives: download progress text and slider, start,
 * data select and cache clear buttons, the world panel and name, platform id, loading banner, and
 * the title sound controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Or.UI;

namespace Brirezo.Views
{
    public class TitleView : Brirezo.Core.View
    {
        public GameObject download;
        public GameObject start;
        public GameObject world;

        public Text downloadMessage;
        public Text progressValue;
        public Slider progressBar;
        public Image startMessage;
        public Text worldName;
        public Button dataSelectButton;
        public Button clickArea;
        public Text platformId;
        public Image loading_banner;
        public Button CacheClearButton;
        public LWFPX lwfpx_lights;
        public TitleSoundController titleSound;
    }
}
