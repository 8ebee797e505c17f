/*
 * Drives the caption area of a top window. Equipment captions go into a button's text and other
 * captions into a plain text, and only one of the two is visible at a time. A separate toggle
 * turns a background behind the equipment caption on and off. Setting a new caption always resets
 * that background to hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Core;

public class LargeBossTopWindow : MonoBehaviour
{
    public Text text_ItemName;		// アイテム名
    public Text text_ItemCaption;	// アイテムキャプション
    public Text text_ItemCount;		// アイテム数
    public GameObject ItemCountTitle;
    public GameObject ItemIcon;		// アイテムアイコン

    // 装備短キャプション
    public Button ButtonEqCaption;
    public Text Text_EqCaption;
    public GameObject EqCaptionBG;	// キャプションはみ出した時の背景
    private bool m_isCaptionMessage;

    public void TopWindowCaption(bool _isEquipment, string _text)
    {
        // Resetting here means the first toggle after a new caption shows the background.
        m_isCaptionMessage = false;
        EqCaptionBG.SetActive(false);
        if (_isEquipment) {
            ButtonEqCaption.gameObject.SetActive(true);
            text_ItemCaption.gameObject.SetActive(false);
            Text_EqCaption.text = _text;
        } else  {
            ButtonEqCaption.gameObject.SetActive(false);
            text_ItemCaption.gameObject.SetActive(true);
            text_ItemCaption.text = _text;
        }
    }

    public void TopWindowCaptionMessageActive() {
        if (m_isCaptionMessage) {
            m_isCaptionMessage = false;
        } else {
            m_isCaptionMessage = true;
        }
        EqCaptionBG.SetActive(m_isCaptionMessage);
    }
}
