/*
 * Cycles an Image's sprite through one frame set in AnimationPack, advancing a frame each time
 * AnimationWait seconds pass and wrapping to the first frame. The set is read from AnimationIndex
 * when LoopAnimationInit restarts the coroutine by name, so setAnimationIndex alone does not
 * change a running loop. With isAutoStart the loop starts in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DotAnimation : MonoBehaviour {
	public bool isAutoStart;
	public Image myImg;

	public float AnimationWait;

	public Dots[] AnimationPack;

	private bool isAnimation;
	private int AnimationFrameLimit;
	private int AnimationIndex = 0;

	public void setAnimationIndex(int index){
		AnimationIndex = index;
	}

	// Use this for initialization
	void Start () {
		if(isAutoStart){
			LoopAnimationInit();
		}
	}

	public void LoopAnimationInit(){
		StopCoroutine("LoopAnimation");
		StartCoroutine("LoopAnimation");
	}

	IEnumerator LoopAnimation(){
		isAnimation = true;
		int packIndex = AnimationIndex;
		AnimationFrameLimit = AnimationPack [packIndex].spriteImages.Length;
		int AnimationFrame = 0;
		float waitTimer = 0.0f;

		while (isAnimation) {
			waitTimer += Time.deltaTime;

			if(waitTimer >= AnimationWait){
				myImg.sprite = AnimationPack [packIndex].spriteImages[AnimationFrame];
				AnimationFrame++;
				if(AnimationFrame >= AnimationFrameLimit){
					AnimationFrame = 0;
				}
				// The timer resets to zero instead of subtracting, so leftover time is dropped,
				// e.g. wait 0.1 reached at 0.12 restarts from 0, not 0.02.
				waitTimer = 0.0f;
			}

			yield return null;
		}

		yield break;
	}

	[System.Serializable]
	public struct Dots{
		public Sprite[] spriteImages;
	}
}
