/*
 * Gives a short pop effect. The scale jumps to ScalingSize, 1.2 by default, and returns to 1 after
 * 0.05 seconds.
 */
using UnityEngine;
using System.Collections;
using Or.Serialization;

public class SpliteScaling : MonoBehaviour {
	public float ScalingSize = 1.2f;

	public void ButtonScalingInit(){
		transform.localScale = new Vector3 (1.0f, 1.0f);
		transform.localScale = new Vector3 (ScalingSize, ScalingSize);

		StartCoroutine ("scaling");

	}

	private IEnumerator scaling(){

		yield return new WaitForSeconds (0.05f);

		scalingFinalize ();

		yield break;
	}

	public void scalingFinalize(){
		transform.localScale = new Vector3 (1.0f, 1.0f);
	}

}
