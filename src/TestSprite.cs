using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Components;

public class TestSprite : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start ()
	{
		var www = new WWW("http://sandbox.example/img/character/10130003_8252e9ea/enemy/5_308101_idle.png");
		yield return www;
		Debug.Log(ORPNGObject.GetVersion());
		// Needs a PaletteSprite on the same GameObject. The downloaded PNG bytes become its
		// palette texture.
		gameObject.GetComponent<PaletteSprite>().paletteImageTexture = PaletteImageTexture.Create(www.bytes);
	}

	// Update is called once per frame
	void Update () {

	}
}
