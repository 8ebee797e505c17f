/*
 * One row of the stat-bonus list: a title sprite for the stat, the bonus value, and an optional
 * animated up-arrow with a change value. Init maps the stat's JSON key to a sprite index and fills
 * the row, and ColorValueChange later sets the text alpha, using cyan or red depending on the
 * direction passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
public class Event17072801efTextVal : MonoBehaviour
{


	/// <summary>
	/// The enum order is the index into paramSprites, so the sprites must follow this order. ERROR
	/// marks an unknown key.
	/// </summary>
	public enum ParamNames
	{
		STR,
		VIT,
		DEX,
		AGI,
		INT,
		PIE,
		LUK,
		HP,
		ERROR
	}


	public Text value;
	public Text up_value;
	public GameObject lwfUp;
	public LWFPX upArrow;
	public Sprite[] paramSprites;
	public Image TitleImage;
	public RectTransform TitleImageRectT;

	private const int SizeX = 64;
	private const int SizeY = 15;

	bool m_isGrowth = false;
	bool m_isUp = true;
	Color up_Val_Color = new Color(0.4f,0.975f,1f,1f);
	Color down_Val_Color = new Color(1f,0.4f,0.4f,1f);

	Color Val_Color = new Color(1f,1f,1f,1f);

	public bool getIsGrowth(){
		return m_isGrowth;
	}
	// Use this for initialization

	public void Init (string _key, int _val, int _up_val, bool _isUp, bool isEffect = false)
	{
		Event17072801efTextVal.ParamNames m_index = ParamNames.ERROR;

		up_value.gameObject.SetActive(false);

		// An unrecognized key leaves m_index at ERROR. The row then gets only the flags and a
		// hidden change value, with no title or value.
		switch (_key) {
		case "str":
			m_index = ParamNames.STR;
			break;
		case "inte":
			m_index = ParamNames.INT;
			break;
		case "vit":
			m_index = ParamNames.VIT;
			break;
		case "pie":
			m_index = ParamNames.PIE;
			break;
		case "agi":
			m_index = ParamNames.AGI;
			break;
		case "dex":
			m_index = ParamNames.DEX;
			break;
		case "luk":
			m_index = ParamNames.LUK;
			break;
		case "max_hp":
			m_index = ParamNames.HP;
			break;
		}

		m_isGrowth = isEffect;
		m_isUp = _isUp;

		if (m_index != ParamNames.ERROR) {
			setTitleImage (m_index);
			setValue (_val);

			if (isEffect) {
				lwfUp.SetActive(true);
				// The change value is shown only when it is positive; the arrow animation runs
				// whenever isEffect is true.
				if (_up_val > 0) {
					up_value.gameObject.SetActive (true);
					up_value.text = _up_val.ToString ();
				}
				ArrowEffectInit();
			} else {
				lwfUp.SetActive(false);
			}
		}
	}

	void setTitleImage (ParamNames _index)
	{
		TitleImage.sprite = paramSprites [(int)_index];
		TitleImageRectT.sizeDelta = new Vector2(SizeX,SizeY);
	}

	void setValue (int _val)
	{
		// The value is always prefixed with a plus sign, e.g. 12 shows as "+12".
		value.text = "+" + _val.ToString ();
	}

	void ArrowEffectInit ()
	{
		upArrow.Init ();
	}

	#region Effect Value

	public void ColorValueChange (float Val_alpha, float upVal_alpha)
	{
		// m_isUp picks between the cyan and red tints, keeping the tint's RGB and taking alpha
		// from the caller.
		if (m_isUp) {
			up_value.color = new Color (up_Val_Color.r, up_Val_Color.g, up_Val_Color.b, upVal_alpha);
		} else {
			up_value.color = new Color (down_Val_Color.r, down_Val_Color.g, down_Val_Color.b, upVal_alpha);
		}
		value.color = new Color (Val_Color.r, Val_Color.g, Val_Color.b, Val_alpha);
	}
	#endregion
}
