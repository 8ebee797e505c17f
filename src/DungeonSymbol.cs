/*
 * Animated map symbol: Init stores its type and cell id and starts a coroutine that loops through
 * the sprites array on a SpriteRenderer.
 */
using UnityEngine;
using System.Collections;

public class DungeonSymbol : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer mySprite;

    [SerializeField]
    private Sprite[] sprites;

    public float AnimationFrameInterval;

    string type = string.Empty;
    int cellID;

    public string getType()
    {
        return type;
    }

    public int getCellID()
    {
        return cellID;
    }

    public void Init(string _type, int _cellID = 0)
    {
        // Without a renderer or sprites, nothing is stored or animated.
        if (mySprite != null && sprites != null)
        {
            type = _type;
            cellID = _cellID;
            AnimationWalkingInit();
        }
    }

    public void AnimationWalkingInit()
    {
        AnimationWalkingStop();
        StartCoroutine("AnimationWalking");
    }

    IEnumerator AnimationWalking()
    {
        bool isWalkingAnimation = true;
        int motionId = 0;
        float waitframe = 0;
        if (AnimationFrameInterval < 0.1f)
        {
            AnimationFrameInterval = 0.1f;
        }
        while (isWalkingAnimation)
        {
            waitframe += Time.deltaTime;
            // The frame advances each time the accumulated time reaches the interval; at 0.1 s and
            // 60 fps that is about every sixth frame, and the first sprite shown is index 1
            // because motionId is bumped before use.
            if (waitframe >= AnimationFrameInterval)
            {
                waitframe = 0;
            }
            if (waitframe <= 0)
            {
                motionId++;
                if (motionId >= sprites.Length) { motionId = 0; }
                setSpriteMotion(motionId);
            }
            yield return 0;
        }
    }

    public void AnimationWalkingStop()
    {
        StopCoroutine("AnimationWalking");
    }


    private void setSpriteMotion(int _motionId)
    {
        setSprite(_motionId);
    }

    private void setSprite(int _id)
    {
        mySprite.sprite = sprites[_id];
    }


}
