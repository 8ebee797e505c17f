/*
 * Shows one stat row: a title sprite chosen from a stat key, the current value and, when an up
 * effect is asked for, an animated arrow and a bonus value. Init maps the key to ParamNames, and
 * only a known key sets the title, value and arrow. setTitleImage sizes and nudges the title image
 * depending on the stat. ColorValueChange later fades the two texts by changing only their alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Or.Serialization;

public class efTextVal : MonoBehaviour
{
    #region 定数
    private const int SizeX = 64;
    private const int SizeY = 15;
    #endregion

    #region Variable
    /// <summary>
    /// 右横の値を表示するテキスト
    /// </summary>
    public Text value;
    /// <summary>
    /// 左横のアップ時の値を表示するテキスト
    /// </summary>
    public Text  up_value;
    /// <summary>
    /// アップ矢印付きのLWFオブジェクト
    /// </summary>
    public GameObject lwfUp;
    public LWFPX upArrow;

    /// <summary>
    /// Indexed by ParamNames value, so the entries must follow the enum order STR, VIT, DEX, AGI,
    /// INT, PIE, LUK, HP rather than the order of the key switch.
    /// </summary>
    public Sprite[] paramSprites;
    public Image TitleImage;
    public RectTransform TitleImageRectT;
    private Color up_Val_Color = new Color(0.4f , 0.975f , 1.0f , 1f);
    private Color Val_Color = new Color(1f , 1f , 1f , 1f);
    #endregion

    private bool m_isGrowth;
    public bool getIsGrowth() { return m_isGrowth; }

    public void Init(string _key, int _val, int _up_val, bool isUpEffect = false)
    {
        // An unknown key leaves ERROR, so all that happens is hiding up_value and storing the
        // growth flag.
        ParamNames index = ParamNames.ERROR;
        up_value.gameObject.SetActive(false);   // 開始時はアップ表示オブジェクトを非表示に
        switch (_key) {
        case "str":
            index = ParamNames.STR;
            break;
        case "inte":
            index = ParamNames.INT;
            break;
        case "vit":
            index = ParamNames.VIT;
            break;
        case "pie":
            index = ParamNames.PIE;
            break;
        case "agi":
            index = ParamNames.AGI;
            break;
        case "dex":
            index = ParamNames.DEX;
            break;
        case "luk":
            index = ParamNames.LUK;
            break;
        case "max_hp":
            index = ParamNames.HP;
            break;
        }

        m_isGrowth = isUpEffect;
        if (index != ParamNames.ERROR) {
            setTitleImage(index);
            setValue(_val);
            if (isUpEffect) {
                lwfUp.SetActive(true);
                //上昇値
                if (_up_val > 0) {
                    up_value.gameObject.SetActive(true);
                    up_value.text = _up_val.ToString();
                }
                UpArrowInit();
            } else  {
               lwfUp.SetActive(false);
            }
        }
    }

    private void setTitleImage(ParamNames _index)
    {
        TitleImage.sprite = paramSprites[(int)_index];

        float _x = 0f;
        float _y = 0f;

        switch (_index) {
            case ParamNames.HP:
                _y = 5f;
                // The HP title is 24 tall instead of 15 and is shifted 5 up.
                TitleImageRectT.sizeDelta = new Vector2(64, 24f);   // HPの時はサイズを変える
                break;
            default:
                TitleImageRectT.sizeDelta = new Vector2(64, 15f);
                break;
        }
        TitleImageRectT.anchoredPosition3D =  new Vector3(TitleImageRectT.anchoredPosition3D.x + _x , TitleImageRectT.anchoredPosition3D.y + _y , TitleImageRectT.anchoredPosition3D.z );
    }

    private void setValue(int _val)
    {
        value.text = _val.ToString();
    }

    private void UpArrowInit()
    {
        upArrow.Init();
    }

    public void UpArrowEnable(bool _isEnable)
    {
        lwfUp.SetActive(_isEnable);
    }

    public void ColorValueChange(float Val_alpha , float upVal_alpha)
    {
        // Only alpha comes from the arguments and red, green and blue stay the fixed colours, so 0
        // hides a text and 1 shows it fully.
        up_value.color = new Color(up_Val_Color.r, up_Val_Color.g, up_Val_Color.b, upVal_alpha);
        value.color = new Color(Val_Color.r , Val_Color.g , Val_Color.b , Val_alpha);
    }

    /// <summary>
    /// ERROR is 8 and marks an unmatched key; Init never uses it as a sprite index.
    /// </summary>
    public enum ParamNames
    {
        STR = 0,
        VIT,
        DEX,
        AGI,
        INT,
        PIE,
        LUK,
        HP,
        ERROR
    }
}
