/*
 * Keeps a black overlay opaque for one second, then lowers its alpha by 0.1 per frame to zero,
 * about ten frames. FadeOutInit stops the coroutine by name before starting it, so a repeated call
 * starts over.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Or.Serialization;

public class OverLayerFadeOut : MonoBehaviour {
	[SerializeField] public Image thisImage;

	public void FadeOutInit(){
		StopCoroutine ("FadeOut");
		StartCoroutine ("FadeOut");
	}

	private IEnumerator FadeOut(){
		float alpha = 1f;
		thisImage.color = new Color (0f, 0f, 0f, alpha);

		yield return new WaitForSeconds (1.0f);

		bool isFadeOut = true;
		while (isFadeOut) {		
			alpha -= 0.1f;
			if (alpha <= 0f) {
				alpha = 0f;
				isFadeOut = false;
			}
			thisImage.color = new Color (0f, 0f, 0f, alpha);
			yield return null;
		}

		FadeOutFinalize ();

		yield break;

	}

	public void FadeOutFinalize(){
		StopCoroutine ("FadeOut");

	}

}
