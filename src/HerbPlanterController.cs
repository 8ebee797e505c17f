/*
 * Applies a herb level to every planter. At full level it shows a bouncing, pulsing info icon and
 * has the herb machine ready its harvest animation. Harvesting plays that animation, stops the
 * icon and raises HervestEvent to listeners.
 */
using UnityEngine;
using System.Collections;
using System;

public class HerbPlanterController : MonoBehaviour
{
    public HerbPlanter[] planter;
    public GameObject infoIcon;
    public HerbMachineController herb_machine;

    public RectTransform infoIconRectT;
    private Vector3 IconDefaultPos = Vector3.zero;
    private bool isDefaultPosSet = false;

    private int MAX_LEVEL = 3;

    public event System.Action<bool> HervestEvent;

    public void setHerbParams(int _level,bool _isRare = false)
    {
        // The icon's first position is cached once, so the bounce is measured from a fixed base
        // rather than from a position it has already moved to.
        if (!isDefaultPosSet)
        {
            isDefaultPosSet = true;
            this.IconDefaultPos = infoIconRectT.anchoredPosition3D;
        }

        foreach (HerbPlanter image in planter)
        {
            image.setImage(_level, this.MAX_LEVEL, _isRare);
        }

        // The icon is hidden on every call. It comes back only when the level reaches MAX_LEVEL,
        // which also restarts its animation.
        this.infoIcon.SetActive(false);
        //アイコンアクティブ
        if(_level >= this.MAX_LEVEL)
        {
            this.infoIconAnimationInit();

            herb_machine.HerbGetReady(_isRare);
        }
    }

    public void HervestHerb()
    {
        herb_machine.HerbGetHervest();
        // This path always reports false.
        OnHervested(false);
    }

    public void OnHervested(bool _isHerb)
    {
        StopCoroutine("infoIconAnimation");
        this.infoIcon.SetActive(false);
        if (HervestEvent != null)
        {
            HervestEvent(_isHerb);
        }
    }

    public void infoIconAnimationInit()
    {
        StopCoroutine("infoIconAnimation");
        StartCoroutine("infoIconAnimation");
    }
    /// <summary>
    /// Runs until it is stopped by name in OnHervested or by a restart. Bounce: jump climbs at
    /// jumpPow per second, which grows 1% per frame up to 10. At 5 the speed is negated, at 0 it is
    /// reset to 5, and the icon rises by jump × 1.1, up to 5.5. Pulse: the timer starts at 2, so
    /// scaling begins at once, stepping 0.1 per frame up to 1.1. The timer then resets; 2 s later
    /// the scale steps down to 0.9 and back up to 1.1.
    /// </summary>
    IEnumerator infoIconAnimation()
    {
        this.infoIcon.SetActive(true);

        bool isAnimation = true;
        float jump = 0.0f;
        float jumpPow = 5.0f;
        float jumpPowLimit = 10.0f;
        float jumprate = 1.1f;

        float minscale = 0.9f;
        float maxscale = 1.1f;
        float scalingval = 1.0f;

        bool isDownScale = false;
        float scalingTimer = 2.0f;
        while (isAnimation)
        {
            jump += jumpPow * Time.deltaTime;
            jumpPow *= 1.01f;
            if (jumpPow > jumpPowLimit) jumpPow = jumpPowLimit;

            if (jump > 5.0f)
            {
                jump = 5.0f;
                // While falling, jumpPow is negative, so the limit check above never caps it and
                // the 1% growth keeps speeding up the descent until jump reaches 0.
                jumpPow = -jumpPow;
            }
            else if (jump < 0.0f)
            {
                jump = 0.0f;
                jumpPow = 5.0f;
            }

            scalingTimer += Time.deltaTime;
            if (scalingTimer >= 2.0f)
            {
                //scaling
                if (isDownScale)
                {
                    scalingval -= 0.1f;
                    if (scalingval <= minscale)
                    {
                        scalingval = minscale;
                        isDownScale = false;
                    }
                }
                else
                {
                    scalingval += 0.1f;
                    if (scalingval >= maxscale)
                    {
                        scalingval = maxscale;
                        isDownScale = true;
                        scalingTimer = 0.0f;
                    }
                }
                this.infoIconRectT.localScale = new Vector3(scalingval, scalingval, 1f);
            }

            infoIconRectT.anchoredPosition3D = new Vector3(IconDefaultPos.x, IconDefaultPos.y + (jump * jumprate), IconDefaultPos.z);
            yield return null;
        }
    }
}
