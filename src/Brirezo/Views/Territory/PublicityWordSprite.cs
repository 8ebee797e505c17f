/*
 * Sets this object's Image sprite to the sprite paired with a given image id in the list set in
 * the inspector.
 */
using UnityEngine;
using System;
using UniLinq;
using UniRx;
using UniRx.Triggers;
using Or.Serialization;
using Or.DI;
using Brirezo.Helpers;
using Brirezo.Types;

namespace Brirezo.Views.Territory {
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class PublicityWordSprite : MonoBehaviour {

	    [Serializable]
	    public class WordSpritePair {
	        public int imageId;
	        public Sprite sprite;
	    }

	    [SerializeField]
	    private WordSpritePair[] wordSprites;

	    public void Initialize(int imageId) {
	        var sprite = this.wordSprites.Where(i => i.imageId == imageId)
	            .FirstOrDefault();
	        // An id with no pair returns early and keeps the current sprite; when ids are
	        // duplicated, the first pair wins.
	        if (sprite == null) return;

	        this.GetComponent<UnityEngine.UI.Image>().sprite = sprite.sprite;
	    }

	}
}
