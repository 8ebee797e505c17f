/*
 * Shows one word-plus-suffix phrase, with an icon chosen by the word's category from the pairs set
 * in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using Or.Serialization;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Types;

namespace Brirezo.Views.Territory {
public class PhraseButton : MonoBehaviour {

    [Serializable]
    public class IconPair {

        public int category;

        public Sprite sprite;
    }

    [SerializeField]
    private IconPair[] m_icons;

    public Image icon;

    public Text phrase;

    /// <summary>
    /// Kept so that a listener can read which word and suffix this button stands for.
    /// </summary>
    public JsonDictionary wordInfo { get; private set; }

    public JsonDictionary wordSuffixInfo { get; private set; }

    public void Initialize(JsonDictionary wordInfo, JsonDictionary wordSuffix) {
        this.wordInfo = wordInfo;
        this.wordSuffixInfo = wordSuffix;
        var sprite = m_icons.Where(i => i.category == (int)this.wordInfo["category"]).FirstOrDefault();
        // When no pair matches the category, the method returns before setting the icon or the
        // text, leaving both as they were. The dictionaries are still stored.
        if (sprite == null) return;
        icon.sprite = sprite.sprite;
        phrase.text = (string)this.wordInfo["face"] + "" + (string)wordSuffixInfo["face"];
    }

}
}
