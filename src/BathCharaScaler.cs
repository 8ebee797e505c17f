/*
 * Pops the object up to ScalingSize on a click and sets it back to unit scale 0.05 seconds later.
 * The two-argument Vector3 leaves the z scale at 0.
 */
using UnityEngine;
using System.Collections;

public class BathCharaScaler : MonoBehaviour {
	public float ScalingSize = 1.2f;

	public void ButtonScalingInit(){
		transform.localScale = new Vector3 (1f, 1f);
		transform.localScale = new Vector3 (ScalingSize, ScalingSize);
		StartCoroutine ("scaling");
	}

	private IEnumerator scaling(){
		yield return new WaitForSeconds(0.05f);
		scalingFinalize ();
	}

	public void scalingFinalize(){
		transform.localScale = new Vector3 (1f, 1f);
	}
}
