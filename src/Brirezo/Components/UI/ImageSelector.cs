/*
 * Swaps the sprite of the attached Image according to a string key chosen from a serialized list
 * of key and sprite pairs. Awake copies the list into a dictionary, and setting selectedKey looks
 * the key up there; an unknown key clears the sprite. OnValidate repeats the lookup over the raw
 * list, so the Inspector preview follows edits in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Brirezo.Components.UI
{
  [RequireComponent(typeof(Image))]
  public class ImageSelector : MonoBehaviour
  {
    [Serializable]
    public class ImageKeyValuePair
    {
      [SerializeField]
      public string key;

      [SerializeField]
      public Sprite value;
    }

    [SerializeField]
    private string _selectedKey;

    [SerializeField]
    ImageKeyValuePair[] _imageSelection = new ImageKeyValuePair[0];

    /// <summary>
    /// Filled only in Awake, so pairs changed at run time are not seen; Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    Dictionary<string, Sprite> _imageDictionary = new Dictionary<string, Sprite>();

    [SerializeField]
    private bool isOriginalSize = false; // 本来のサイズにフィットさせるか

    public string selectedKey
    {
      get { return _selectedKey; }

      set {
        _selectedKey = value;
        // _imageDictionaryからSpriteを取得し、表示させる
        this.UpdateImageSprite();
      }
    }

    void Awake()
    {
      foreach (ImageKeyValuePair pair in _imageSelection) {
        _imageDictionary.Add(pair.key, pair.value);
      }
      // Spriteを判定させて表示する
      this.UpdateImageSprite();
    }

    void UpdateImageSprite()
    {
      // Precondition: _selectedKey must not be null, because Dictionary.ContainsKey rejects a null
      // key.
      if (_imageDictionary.ContainsKey(_selectedKey)) {
        var image = GetComponent<Image>();
        image.sprite = _imageDictionary[_selectedKey];
        // When set, the rect is resized to the sprite's native pixel size after assignment.
        if (this.isOriginalSize) {
          image.SetNativeSize();
        }
      } else {
        GetComponent<Image>().sprite = null;
      }
    }

    // Log出力とかをやると同じログが増殖する問題があるので
    // 表示崩しだけ行います
    void OnValidate()
    {
      // Uses the first pair whose key matches, so with duplicate keys the earliest entry wins
      // here.
      foreach (ImageKeyValuePair pair in _imageSelection) {
        if (pair.key == _selectedKey) {
          var image = GetComponent<Image>();
          image.sprite = pair.value;
          if (this.isOriginalSize) {
            image.SetNativeSize();
          }
          return;
        }
      }
      GetComponent<Image>().sprite = null;
    }
  }
}
