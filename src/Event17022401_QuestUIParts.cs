/*
 * Drives the widgets of one event quest screen: an enter button that follows a three-way state, a
 * background-or-illustration pair of which at most one is shown, three lazily loaded item icons,
 * food and money counters, a resource group toggle and an optional time-limit counter. Background
 * paths are built from a page number and an ImageType, and the sprite comes from the
 * SpriteCacheService resolved through Container. Item slots are addressed by an int cast to
 * ItemIconType. Each public method acts on its own, and no call order is required.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Components.UI;

public class Event17022401_QuestUIParts : MonoBehaviour
{
    /// <summary>
    /// CLEAR hides the button entirely, DESABLED shows it but blocks clicks, and ENABLED shows it
    /// and accepts clicks.
    /// </summary>
    public enum EnterButtonStates
    {
        CLEAR,
        DESABLED,
        ENABLED,
    }

    //背景などのType
    public enum ImageType
    {
        NONE,
        BG_BEGINNER,
        BG_ADVANCE,
        BG_SPECIAL,
        BG_EPILOGUE,
        ILLUST_SPECIAL,
        ILLUST_EPILOGUE,
    }

    /// <summary>
    /// The icon methods take ints 0, 1 and 2, which map to these members in order. Any other int
    /// matches no case and changes nothing.
    /// </summary>
    public enum ItemIconType
    {
        Item_1,
        Item_2,
        Item_3,
    }

    [SerializeField]
    private Button  enterButton;

    [SerializeField]
    private UnityEngine.UI.Image   bgImage;

    //背景などのファイル名
    private string[] ImageTypeNames = new string[]
    {
        string.Empty,
        "beginner",
        "advance",
        "special",
        "epilogue",
        "special_illust",
        "epilogue_illust",
    };

    [SerializeField]
    private UnityEngine.UI.Image IllustImage;


    #region Resouce

    [SerializeField]
    private ImageLazyLoader itemIcon_1;

    [SerializeField]
    private ImageLazyLoader itemIcon_2;

    [SerializeField]
    private ImageLazyLoader itemIcon_3;

    [SerializeField]
    private NumericText txt_food;

    [SerializeField]
    private NumericText txt_money;

    [SerializeField]
    private GameObject  resouce_items;

    [SerializeField]
    private Event17022401_LimitTimeCounter timeCounter;
    #endregion 



    #region 周回状態に合わせて更新するボタン
    public void setEnterButtonState(EnterButtonStates _state)
    {
        EnterButtonStates updateState = _state;

        switch (updateState)
        {
            case EnterButtonStates.CLEAR:
                enterButton.gameObject.SetActive(false);
                break;

            case EnterButtonStates.DESABLED:
                enterButton.gameObject.SetActive(true);
                enterButton.interactable = false;
                break;

            case EnterButtonStates.ENABLED:
                enterButton.gameObject.SetActive(true);
                enterButton.interactable = true;
                break;

        }
    }
    #endregion

    //イメージのURLを取得
    public string getBGImageURL(int _page, ImageType _type)
    {
        // ImageTypeNames is indexed by the enum's integer value, so its entries must stay in the
        // same order as ImageType. NONE maps to an empty name.
        string getImageName = string.Empty;

        //画像名の取得
        getImageName = ImageTypeNames[(int)_type];

        // The page fills {0}, and the name is appended before formatting, so page 3 with
        // BG_ADVANCE gives "EventImages/17022401/page_3/advance.png".
        string fileName = string.Format("EventImages/17022401/page_{0}/"+ getImageName + ".png", _page);

        return fileName;
    }

    #region 背景に関する情報更新
    public void setBGImage(int _page, ImageType _type)
    {
        // NONE hides both images and drops their sprites, so nothing from a previous page stays on
        // screen.
        if(_type == ImageType.NONE)
        {
            //消す
            bgImage.gameObject.SetActive(false);
            IllustImage.gameObject.SetActive(false);

            IllustImage.sprite = null;
            bgImage.sprite = null;
        }
        else
        {
            string path = getBGImageURL(_page,_type);
            Sprite cacheSprite = Container.Get<SpriteCacheService>(null).getEventImageCache(path);

            // This test relies on enum order. ILLUST_SPECIAL and ILLUST_EPILOGUE come after every
            // BG_ value, so they go to IllustImage and all other types go to bgImage. The unused
            // image is hidden and its sprite cleared.
            if ((int)_type >= (int)ImageType.ILLUST_SPECIAL)
            {
                bgImage.gameObject.SetActive(false);
                IllustImage.gameObject.SetActive(true);

                IllustImage.sprite = cacheSprite;
                bgImage.sprite = null;
            }
            else
            {
                bgImage.gameObject.SetActive(true);
                IllustImage.gameObject.SetActive(false);

                IllustImage.sprite = null;
                bgImage.sprite = cacheSprite;
            }
        }
    }
    #endregion




    #region アイテム関連

    //アイテムアイコンの更新
    public void setItemIconImage(int _type,int _item_image_id)
    {
        // The path is resolved once from the image id and given to whichever slot _type selects.
        // That slot is stopped before the new load starts.
        string filepath = ImageHelper.GetItemIconPath(_item_image_id);

        switch((ItemIconType)_type)
        {
            case ItemIconType.Item_1:
                itemIcon_1.Stop();
                itemIcon_1.Load(filepath, -1f, false);
                itemIcon_1.white();
                break;

            case ItemIconType.Item_2:
                itemIcon_2.Stop();
                itemIcon_2.Load(filepath, -1f, false);
                itemIcon_2.white();
                break;

            case ItemIconType.Item_3:
                itemIcon_3.Stop();
                itemIcon_3.Load(filepath, -1f, false);
                itemIcon_3.white();
                break;
        }
    }


    //アイテムアイコンのクリア
    public void clearItemIconImage(int _type)
    {
        // Uses the same slot mapping as setItemIconImage, and each slot is stopped before it is
        // cleared.
        switch ((ItemIconType)_type)
        {
            case ItemIconType.Item_1:
                itemIcon_1.Stop();
                itemIcon_1.clear();
                break;

            case ItemIconType.Item_2:
                itemIcon_2.Stop();
                itemIcon_2.clear();
                break;

            case ItemIconType.Item_3:
                itemIcon_3.Stop();
                itemIcon_3.clear();
                break;
        }
    }


    //リソースセットのアクティブ状態の制御
    public void resouceAllSetActive(bool _isActive)
    {
        resouce_items.SetActive(_isActive);
    }

    //食料のセット
    public void setFoodText(int _count)
    {
        txt_food.text = _count.ToString();
    }

    //ゴールドのセット
    public void setMoneyText(int _count)
    {
        txt_money.text = _count.ToString();
    }


    //制限時間の更新
    public void setTimeCounter(int _time)
    {
        // The counter field is optional, and without it both time methods do nothing.
        if(timeCounter == null)
        {
            return;
        }

        // Negative times are clamped, so -5 resets the counter to 0. The counter is made visible
        // before the reset.
        if(_time < 0)
        {
            _time = 0;
        }

        timeCountersetActive(true);

        timeCounter.Reset(_time);
    }

    //制限時間のアクティブ状態
    public void timeCountersetActive(bool _isActive)
    {
        if (timeCounter == null)
        {
            return;
        }

        timeCounter.timeCountersetActive(_isActive);
    }

    #endregion

}
