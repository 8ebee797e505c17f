/*
 * Points an arrow image in one of four directions and makes it pulse by stepping its alpha between
 * 1 and 0.14. Start applies the direction through Init, and Update advances the pulse each frame.
 * setEnable hides the arrow without stopping the cycle. Init and OnArrowSpriteTimingReset restart
 * it from full opacity.
 */
using UnityEngine;

namespace Brirezo.Components.UI
{
    public class ArrowSprite : MonoBehaviour
    {
        [SerializeField]
        RotateValue m_rotate;

        [SerializeField]
        RectTransform rectT;

        [SerializeField]
        UnityEngine.UI.Image ArrowImage;

        private float waitTimer = 0;
        private bool isUp = false;
        private float ColorAlpha = 1;
        private bool isEnable = true;
        /// <summary>
        /// Seconds between alpha steps. waitTimer resets to 0 rather than carrying the remainder,
        /// so at most one step happens per frame.
        /// </summary>
        private float wait = 0.033333335f;
        private bool isAnimation = true;
        /// <summary>
        /// Alpha change per step. 0.86 / 0.057333335 gives 15 steps each way, so about 0.5 s down
        /// and 0.5 s up when a step lands every 0.033 s.
        /// </summary>
        private float OneFrame = 0.057333335f;

        public enum RotateValue
        {
            DOWN,
            UP,
            LEFT,
            RIGHT
        }
        public RotateValue getRotate()
        {
            return m_rotate;
        }

        void Start()
        {
            Init();
        }
        void Update()
        {
            AutoAnimation();
        }

        /// <summary>
        /// LEFT and RIGHT set the rotation outright, so calling Init again leaves the arrow as it is.
        /// </summary>
        void setRotate()
        {
            switch (m_rotate)
            {
                case RotateValue.DOWN:
                    rectT.localScale = new Vector3(1, 1, 1);
                    rectT.Rotate(new Vector3(0, 0, 0));
                    break;
                case RotateValue.UP:
                    // UP mirrors the arrow vertically with a negative Y scale instead of rotating.
                    rectT.localScale = new Vector3(1, -1, 1);
                    rectT.Rotate(new Vector3(0, 0, 0));
                    break;
                case RotateValue.LEFT:
                    rectT.localScale = new Vector3(1, 1, 1);
                    rectT.localEulerAngles = new Vector3(0, 0, -90);
                    break;
                case RotateValue.RIGHT:
                    rectT.localScale = new Vector3(1, 1, 1);
                    rectT.localEulerAngles = new Vector3(0, 0, 90);
                    break;
            }
        }

        public void Init()
        {
            isEnable = true;
            setRotate();
            isAnimation = true;
            isUp = false;
            ColorAlpha = 1f;
            // waitTimer is not reset, so the first step may come early.
            ArrowImage.color = new Color(1, 1, 1, ColorAlpha);
        }
        void AutoAnimation()
        {
            if (isAnimation)
            {
                waitTimer += Time.deltaTime;
                if (waitTimer >= wait)
                {
                    waitTimer = 0;
                    if (!isUp)
                    {
                        ColorAlpha -= OneFrame;
                        // Clamped so float drift cannot push alpha below the floor.
                        if (ColorAlpha <= 0.14f)
                        {
                            ColorAlpha = 0.14f;
                            isUp = true;
                        }
                    }
                    else
                    {
                        ColorAlpha += OneFrame;
                        if (ColorAlpha >= 1)
                        {
                            ColorAlpha = 1;
                            isUp = false;
                        }
                    }
                }
                // While disabled, the alpha keeps cycling but is drawn as 0, so re-enabling
                // resumes mid-cycle on the next Update.
                if (isEnable)
                {
                    ArrowImage.color = new Color(1, 1, 1, ColorAlpha);
                }
                else
                {
                    ArrowImage.color = new Color(1, 1, 1, 0);
                }
            }
        }

        public void setEnable(bool _isEnable)
        {
            isEnable = _isEnable;
            if (!isEnable)
            {
                // Hides at once; enabling again only shows the arrow on the next Update.
                ArrowImage.color = new Color(1, 1, 1, 0);
            }
        }

        public void OnArrowSpriteTimingReset()
        {
            Init();
        }

    }
}
