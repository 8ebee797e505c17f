/*
 * Animates one monster sprite on a UI panel and reports its clicks and death to listeners, tagged
 * with the type and id given through setType and setId. Walking is a coroutine that sways the
 * object's own RectTransform left and right around its starting position and turns back near the
 * parent's edges. The Ruka variant also cycles sprites and runs a separate vertical bob. Each
 * death start method stops the walk, then a coroutine plays a frame-by-frame scale and fade
 * animation and finally raises DestroyEvent. The walk Init methods read the parent's
 * RectTransform, so the object must already be parented when they run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;

public class MonsterMove : MonoBehaviour
{
    /// <summary>
    /// Anchored position captured when a walk starts; the walk offsets x from it and the bob
    /// offsets y from it.
    /// </summary>
    Vector3 defaultRectTPos;
    /// <summary>
    /// The parent's RectTransform, whose width sets the right-hand turning point for the walk.
    /// </summary>
    RectTransform parentRectT;
    public Image _img;
    public RectTransform _imgRectT;
    public Sprite[] AnmationSprites;
    public Sprite DeathSprite;
    public GameObject efItem;

    private MonsterController.MonsterTypes m_type;
    private int m_id;
    public Button ClickButton;

    private Coroutine jumpingCoroutine;

    /// <summary>
    /// Private backing delegate; the public event only forwards add and remove, so only this class
    /// can raise it.
    /// </summary>
    private event Action<MonsterController.MonsterTypes,int> clickHandler;
    public event Action<MonsterController.MonsterTypes,int> ClickEvent
    {
        add { this.clickHandler += value; }
        remove { this.clickHandler -= value; }
    }

    private event Action<MonsterController.MonsterTypes,int> destroyHandler;
    public event Action<MonsterController.MonsterTypes,int> DestroyEvent
    {
        add { this.destroyHandler += value; }
        remove { this.destroyHandler -= value; }
    }

    public void setType(MonsterController.MonsterTypes _type)
    {
        this.m_type = _type;
    }

    public void setId(int _id)
    {
        this.m_id = _id;
    }

    /// <summary>
    /// AddListener appends, so every call adds another OnClick per click; call this once per
    /// instance.
    /// </summary>
    public void setButtonListener()
    {
        ClickButton.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Raises ClickEvent with the type and id last set; nothing happens when no listener is
    /// attached.
    /// </summary>
    public void OnClick()
    {
        if (this.clickHandler != null)
        {
            this.clickHandler(this.m_type,this.m_id);
        }
    }



    public void SlimeWalk1_Init()
    {
        // GetComponentInChildren searches the object itself first, so this is the monster's own
        // RectTransform when it has one.
        defaultRectTPos = this.gameObject.GetComponentInChildren<RectTransform>().anchoredPosition3D;
        parentRectT = this.transform.parent.gameObject.GetComponentInChildren<RectTransform>();
        // The string overload of StopCoroutine only stops coroutines started by name, which is how
        // this one starts, so re-initialising never leaves two walk loops running.
        StopCoroutine("SlimeWalk1");
        StartCoroutine("SlimeWalk1");
    }

    /// <summary>
    /// Mirrors the image horizontally through its x scale: 1 faces right, -1 faces left.
    /// </summary>
    void ImageFlipX(bool _isRight)
    {
        if (_isRight)
        {
            _imgRectT.localScale = new Vector3(1f,1f,1f);
        }
        else
        {
            _imgRectT.localScale = new Vector3(-1f,1f,1f);
        }
    }

    /// <summary>
    /// Every 0.05 s of accumulated frame time, moves one step of moveSpeed between -limitX and
    /// +limitX. For example, with speed 0.5 and limit 50 it takes 100 steps, about 5 s, to go from
    /// the centre to the right end. Both values are drawn once per start, so each monster walks
    /// differently.
    /// </summary>
    IEnumerator SlimeWalk1()
    {
        bool isMove = true;
        float moveX = 0f;
        float moveSpeed = UnityEngine.Random.Range(0.3f,1.0f); 
        float limitX = UnityEngine.Random.Range(30f,80f);
        float refreshTime = 0.05f;
        float updateTimer = 0f;

        bool isRightMove = true;

        while(isMove)
        {
            updateTimer += Time.deltaTime;

            if (updateTimer >= refreshTime)
            {
                // Reset to zero rather than reduced by refreshTime, so leftover time is dropped
                // and at most one step happens per frame.
                updateTimer = 0f;

                if (isRightMove)
                {
                    moveX += moveSpeed;
                    if (moveX >= limitX)
                    {
                        moveX = limitX;
                        isRightMove = false;
                    }
                }
                else
                {
                    moveX -= moveSpeed;
                    if (moveX <= -limitX)
                    {
                        moveX = -limitX;
                        isRightMove = true;
                    }
                }

                RectTransform r = this.gameObject.GetComponentInChildren<RectTransform>();
                r.anchoredPosition3D = new Vector3(defaultRectTPos.x + moveX,defaultRectTPos.y,defaultRectTPos.z);
                // Besides the swing limit, the walker turns back within 32 units of either edge of
                // the parent. moveX is not clamped here, so the walker simply heads the other way
                // from where it stopped.
                if (isRightMove)
                {
                    if (r.anchoredPosition3D.x >= parentRectT.sizeDelta.x - 32f)
                    {
                        isRightMove = false;
                    }
                }
                else
                {
                    if (r.anchoredPosition3D.x <= 32f)
                    {
                        isRightMove = true;  
                    }
                }

                ImageFlipX(isRightMove);
            }

            yield return null;
        }

        yield break;
    }


    /// <summary>
    /// Stops the walk so it no longer moves the object during the death animation, and stops any
    /// earlier death run before starting a new one.
    /// </summary>
    public void SlimeDestroyInit(bool _isGold)
    {
        StopCoroutine("SlimeWalk1");
        StopCoroutine("SlimeDestroy");
        StartCoroutine("SlimeDestroy",_isGold);
    }
    /// <summary>
    /// Works per frame, not per second. The scale drops by 0.1 to 0.9, then grows by 0.1 each
    /// frame; from 1.3 the death sprite shows, and at 1.8 the loop ends, about 10 frames in all.
    /// Alpha drops by 0.01 per growing frame and is forced to zero at the end; it is applied to the
    /// image only for gold kills.
    /// </summary>
    IEnumerator SlimeDestroy(bool _isGold)
    {
        bool isDeathAnmation = true;

        float minscale = 0.9f;
        float maxscale1 = 1.3f;
        float maxscale2 = 1.8f;
        float scalingval = 1.0f;
        bool isDownScale = true;
        bool isScalingmode = true;
        bool isEffect = false;

        float alpha = 1f;


        while(isDeathAnmation)
        {
            // The scale is written before this frame's step, so each frame shows the value
            // computed on the previous one.
            RectTransform r = this.gameObject.GetComponent<RectTransform>();
            r.localScale = new Vector3(scalingval,scalingval,1f);

            if (isScalingmode)
            {
                if (isDownScale)
                {
                    scalingval -= 0.1f;
                    if (scalingval <= minscale)
                    {
                        isDownScale = false;
                    }
                }
                else
                {
                    scalingval += 0.1f;

                    if (scalingval >= maxscale1 && scalingval < maxscale2)
                    {
                        _img.sprite = DeathSprite;

                        // isEffect limits this to one effect, even though several growing frames
                        // fall inside the 1.3 to 1.8 band.
                        if (_isGold && !isEffect)
                        {
                            GameObject _obj = (GameObject)Instantiate(efItem);
                            // Parented beside the monster and placed at its anchored position, so
                            // the effect appears where the monster stands.
                            _obj.transform.SetParent(this.gameObject.transform.parent);
                            RectTransform efR = _obj.GetComponent<RectTransform>();
                            efR.anchoredPosition3D = r.anchoredPosition3D;
                            MonsterEffect mEF = _obj.GetComponent<MonsterEffect>();
                            mEF.Init();
                            isEffect = true;
                        }
                    }

                    if (scalingval >= maxscale2)
                    {
                        alpha = 0f;
                        isScalingmode = false;
                        isDeathAnmation = false;
                    }

                    alpha -= 0.01f;
                    if (alpha <= 0f)
                    {
                        alpha = 0f;
                        isDeathAnmation = false;
                    }
                }

                if (_isGold)
                {
                    _img.color = new Color(1f,1f,1f,alpha);
                }
            }

            yield return null;
        }

        // Runs only after the loop ends, so listeners learn of the death once the animation has
        // finished.
        SlimeDestroyFinalize();

        yield break;
    }

    /// <summary>
    /// Public, so callers can also raise DestroyEvent directly without the animation.
    /// </summary>
    public void SlimeDestroyFinalize()
    {
        if (destroyHandler != null)
        {
            destroyHandler(m_type,m_id);
        }
    }

    public void RukaWalk1_Init()
    {
        defaultRectTPos = this.gameObject.GetComponentInChildren<RectTransform>().anchoredPosition3D;
        parentRectT = this.transform.parent.gameObject.GetComponentInChildren<RectTransform>();
        StopCoroutine("RukaWalk1");
        StartCoroutine("RukaWalk1");
        // Starts the bob alongside the walk. The walk writes only x and the bob writes only y, so
        // both can drive the same RectTransform at once.
        CharaIconJumpingInit();
    }

    /// <summary>
    /// Same swing as SlimeWalk1, but with a fixed step of 3 and a wider random limit of 100 to 260.
    /// It also shows the next sprite every 0.1 s and wraps back to the first one, so
    /// AnmationSprites must not be empty.
    /// </summary>
    IEnumerator RukaWalk1()
    {
        bool isMove = true;
        float moveX = 0f;
        float moveSpeed = 3f; 
        float limitX = UnityEngine.Random.Range(100f,260f);
        float refreshTime = 0.05f;
        float updateTimer = 0f;

        bool isRightMove = true;

        int animationID = 0;
        float animationrefreshTime = 0.1f;
        float animationupdateTimer = 0f;

        while(isMove)
        {
            animationupdateTimer += Time.deltaTime;

            if (animationupdateTimer >= animationrefreshTime)
            {
                animationupdateTimer = 0f;

                _img.sprite = AnmationSprites[animationID];
                animationID ++;
                if (animationID >= AnmationSprites.Length)
                {
                    animationID = 0;
                }

            }


            updateTimer += Time.deltaTime;

            if (updateTimer >= refreshTime)
            {
                updateTimer = 0f;

                if (isRightMove)
                {
                    moveX += moveSpeed;
                    if (moveX >= limitX)
                    {
                        moveX = limitX;
                        isRightMove = false;
                    }
                }
                else
                {
                    moveX -= moveSpeed;
                    if (moveX <= -limitX)
                    {
                        moveX = -limitX;
                        isRightMove = true;
                    }
                }

                RectTransform r = this.gameObject.GetComponentInChildren<RectTransform>();
                // Keeps the current y and z so the bob set by CharaIconJumping is not overwritten.
                r.anchoredPosition3D = new Vector3(defaultRectTPos.x + moveX,r.anchoredPosition3D.y,r.anchoredPosition3D.z);
                if (isRightMove)
                {
                    if (r.anchoredPosition3D.x >= parentRectT.sizeDelta.x - 32f)
                    {
                        isRightMove = false;
                    }
                }
                else
                {
                    if (r.anchoredPosition3D.x <= 32f)
                    {
                        isRightMove = true;  
                    }
                }

                ImageFlipX(isRightMove);
            }

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Keeps the Coroutine handle because this coroutine is started by reference, and the
    /// name-based StopCoroutine calls would not stop it.
    /// </summary>
    void CharaIconJumpingInit()
    {
        if (jumpingCoroutine != null) StopCoroutine(jumpingCoroutine);
        jumpingCoroutine = StartCoroutine(CharaIconJumping());
    }

    /// <summary>
    /// Height rises by jumpPow per second while jumpPow grows 5% a frame, up to 80. Past 10 the
    /// height is clamped and the direction reversed; below 0 it restarts at speed 10. The offset is
    /// scaled by 1.5, so the sprite rises at most 15 units above its start.
    /// </summary>
    IEnumerator CharaIconJumping()
    {
        bool isAnimation = true;

        float jump = 0f;
        float jumpPow = 10f;
        float jumpPowLimit = 80f;
        float jumprate = 1.5f;

        while(isAnimation)
        {
            jump += jumpPow * Time.deltaTime;
            jumpPow *= 1.05f;
            if (jumpPow > jumpPowLimit)
            {
                jumpPow = jumpPowLimit;
            }

            if (jump > 10f)
            {
                jump = 10f;
                jumpPow = -jumpPow;
            }
            else if (jump < 0f)
            {
                jump = 0f;
                jumpPow = 10f;
            }
            
            RectTransform r = this.gameObject.GetComponentInChildren<RectTransform>();
            r.anchoredPosition3D = new Vector3(r.anchoredPosition3D.x, defaultRectTPos.y + (jump*jumprate), r.anchoredPosition3D.z);

            yield return null;
        }

        yield break;
    }








    /// <summary>
    /// Stops both the bob and the walk before the fade, and any earlier fade.
    /// </summary>
    public void FairyDestroyInit()
    {
        if (jumpingCoroutine != null) StopCoroutine(jumpingCoroutine);
        StopCoroutine("RukaWalk1");
        StopCoroutine("FairyDestroy");
        StartCoroutine("FairyDestroy");
    }
    /// <summary>
    /// Shrinks by 0.1 a frame to 0.9, then fades alpha by 0.03 a frame. scalingval does not grow in
    /// that phase, so the loop ends when alpha reaches zero, after about 34 fade frames.
    /// </summary>
    IEnumerator FairyDestroy()
    {
        bool isDeathAnmation = true;

        float minscale = 0.9f;
        float maxscale2 = 1.8f;
        float scalingval = 1.0f;
        bool isDownScale = true;
        bool isScalingmode = true;

        float alpha = 1f;


        while(isDeathAnmation)
        {
            if (isScalingmode)
            {
                if (isDownScale)
                {
                    scalingval -= 0.1f;
                    if (scalingval <= minscale)
                    {
                        isDownScale = false;
                    }
                }
                else
                {
                    alpha -= 0.03f;
                    if (alpha <= 0f)
                    {
                        alpha = 0f;
                        isDeathAnmation = false;
                    }

                    if (scalingval >= maxscale2)
                    {
                        alpha = 0f;
                        isScalingmode = false;
                        isDeathAnmation = false;
                    }
                }
                _img.color = new Color(1f,1f,1f,alpha);

                RectTransform r = this.gameObject.GetComponent<RectTransform>();
                r.localScale = new Vector3(scalingval,scalingval,1f);
            }

            yield return null;
        }

        FairyDestroyFinalize();

        yield break;
    }

    public void FairyDestroyFinalize()
    {
        if (destroyHandler != null)
        {
            destroyHandler(m_type,m_id);
        }
    }
}
