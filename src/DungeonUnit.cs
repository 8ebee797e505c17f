/*
 * Cuts a character sheet into walking frames and animates them. setMapSheetTexture loads the sheet
 * through AssetLoadService, copies a 256-pixel square and slices a 4 by 4 grid of 36-pixel chips
 * into sprites, with each row holding one direction. AnimationWalking steps the frame index every
 * 0.2 seconds and setMotion picks the row, so the chip shown is the row's base id plus the frame.
 */
using UnityEngine;
using System.Collections;
using Brirezo.Helpers;
using Brirezo.Services;
using Or.DI;

public class DungeonUnit : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer mySprite;
    Texture2D m_baseTexture;
    Sprite[] m_chipSprites;
    Texture2D m_clearimage;

    int motionId;

    int ANIMATION_FRAMES = 4;

    AnimationPaterns nowMotion = AnimationPaterns.DOWN_WALK;

    int chipSize = 36;
    int baseImageSize = 256;

    /// <summary>
    /// Values are the chip ids of each row's first frame: row 0 up, 1 right, 2 down, 3 left.
    /// </summary>
    public enum AnimationPaterns
    {
        UP_WALK = 0,
        RIGHT_WALK = 4,
        DOWN_WALK = 8,
        LEFT_WALK = 12,
    }

    public void Init(string _texture_name)
    {
        setMapSheetTexture(_texture_name);
        // The texture must come first: setMotion reads chips at once, and without them getchip
        // returns null and the sprite is cleared.
        setMotion(AnimationPaterns.DOWN_WALK);
        AnimationWalkingInit();
    }


    public void setMapSheetTexture(string _texture_name)
    {
        //キャラImageサイズは256

        string playerImageRootStrings = ImageHelper.GetDungeonCharacterPath(_texture_name);
        AssetLoadService assetLoadService = Container.Get<AssetLoadService>();
        Sprite sprite = assetLoadService.LoadBundleAsset<Sprite>(playerImageRootStrings);
        Texture2D tex2D = sprite.texture;

        // On a missing texture the previous chips are kept.
        if (tex2D == null)
        {
            return;
        }

        if (m_baseTexture != null)
        {
            m_baseTexture = null;
        }
        // GetPixels on the bundle texture requires it to be readable.
        Color[] src_pixels = tex2D.GetPixels(0, 0, baseImageSize, baseImageSize);
        m_baseTexture = new Texture2D(baseImageSize, baseImageSize);
        m_baseTexture.SetPixels(0, 0, baseImageSize, baseImageSize, src_pixels);
        m_baseTexture.Apply();

        SetchipSprites();
    }

    void SetchipSprites()
    {
        if (m_chipSprites != null) { m_chipSprites = null; }
        // Chip id is row * 4 + column, filling each row left to right.
        m_chipSprites = new Sprite[ANIMATION_FRAMES * ANIMATION_FRAMES];
        int chipID = 0;

        for (int offsetSGyou = 0; offsetSGyou < ANIMATION_FRAMES; offsetSGyou++)
        {
            for (int offsetXretsu = 0; offsetXretsu < ANIMATION_FRAMES; offsetXretsu++)
            {
                m_chipSprites[chipID] = MakeSprite(chipID, offsetXretsu, offsetSGyou);
                chipID++;
            }
        }
    }

    Sprite MakeSprite(int _chipID, int _offsetX, int _offsetY)
    {
        // Unity textures count y from the bottom, so the grid sits in the top 144 pixels:
        // offsetHeight is 256 - 144 = 112, and chip 10 (row 2, column 2) is read at x = 72, y =
        // 112 + 108 - 72 = 148.
        int offsetHeight = baseImageSize - (chipSize) * ANIMATION_FRAMES;
        int x = (chipSize) * _offsetX;
        int y = offsetHeight + (chipSize) * (ANIMATION_FRAMES - 1) - (chipSize) * _offsetY;

        Texture2D tex2D = new Texture2D(chipSize, chipSize);
        Color[] src_pixels = m_baseTexture.GetPixels(x, y, chipSize, chipSize);
        tex2D.SetPixels(0, 0, chipSize, chipSize, src_pixels);
        tex2D.Apply();

        // Pivot at the top-left corner, one pixel per unit, and point filtering to keep the pixel
        // art sharp.
        Sprite sprite = Sprite.Create(tex2D, new Rect(0f, 0f, (float)chipSize, (float)chipSize), new Vector2(0f, 1f), 1.0f);
        sprite.texture.filterMode = FilterMode.Point;
        sprite.name = ("chipID_" + _chipID);
        return sprite;
    }

    public Sprite getchip(int _chipID)
    {
        // Negative ids or an unsliced sheet yield null; valid ids run 0 to 15.
        if (_chipID < 0)
        {
            return null;
        }
        if (m_chipSprites == null)
        {
            return null;
        }
        if (m_chipSprites[_chipID] == null)
        {
            return null;
        }
        return m_chipSprites[_chipID];
    }

    Texture2D getClearTexture()
    {
        if (m_clearimage == null)
        {
            m_clearimage = new Texture2D(chipSize, chipSize);
            Color32[] src_pixels = new Color32[chipSize * chipSize];
            int i = 0;
            foreach (Color32 col in src_pixels)
            {
                src_pixels[i] = Color.clear;
                i++;
            }
            m_clearimage.SetPixels32(src_pixels);
            m_clearimage.Apply();
        }
        return m_clearimage;
    }


    public void AnimationWalkingInit()
    {
        AnimationWalkingStop();
        StartCoroutine("AnimationWalking");
    }

    IEnumerator AnimationWalking()
    {
        bool isWalkingAnimation = true;
        float waitframe = 0;
        float ANIMATION_INTERVAL = 0.2f;
        while (isWalkingAnimation)
        {
            waitframe += Time.deltaTime;
            if (waitframe >= ANIMATION_INTERVAL)
            {
                waitframe = 0;
            }
            if (waitframe <= 0)
            {
                motionId++;
                // Frames cycle 0 to 3 within the current row, changing every 0.2 seconds.
                if (motionId >= ANIMATION_FRAMES) { motionId = 0; }
                setSpriteMotion(motionId);
            }
            yield return 0;
        }
    }

    public void AnimationWalkingStop()
    {
        StopCoroutine("AnimationWalking");
    }

    public void setMotion(AnimationPaterns _patern)
    {
        // The row changes at once while the frame index is kept, so turning mid-step continues the
        // walk cycle.
        nowMotion = _patern;
        setSpriteMotion(motionId);
    }

    private void setSpriteMotion(int _motionId)
    {
        setSprite((int)nowMotion + _motionId);
    }

    private void setSprite(int _id)
    {
        mySprite.sprite = getchip(_id);
    }
}
