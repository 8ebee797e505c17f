/*
 * Cycles an Image through a sprite sequence as a frame animation. AnimationPack holds several
 * sequences, and setAnimationIndex picks one of them. LoopAnimationInit restarts the LoopAnimation
 * coroutine, which swaps the sprite each time the accumulated frame time reaches AnimationWait and
 * wraps back to the first frame at the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

//アニメーション連続再生機能
//使用上のアドバイス
//Unity側の描画準備が整っていない状態でアニメーションを開始すると、
//Time.deltaTimeが永遠に0になって、アニメーションが止まるので、Start()やAwake()で開始しないように

public class Event16122801DotAnimation : MonoBehaviour {

	/// <summary>
	/// アニメーションに使用するSpriteを定義した構造体
	/// </summary>
	[System.Serializable]
	public struct Dots{

		//連続したアニメーション画像
		public Sprite[] spriteImages;
	}

	//インスペクターからdot成分を定義
	//インスペクターでwaitTimeを設定
	public bool isAutoStart;
	public Image myImg;
	public float AnimationWait;
	public Dots[] AnimationPack;
	
	//dot成分の構造体配列から再生可能なアニメーション一覧ができる

	private bool isAnimation;
	
	private int AnimationFrameLimit;
	
	private int AnimationIndex;

	/// <summary>
	/// アニメーションの添字を操作に使用するsetter
	/// </summary>
	/// <param name="index">Animation pack index.</param>
	public void setAnimationIndex(int index)
	{
		// Takes effect only at the next LoopAnimationInit, because the coroutine copies the index
		// when it starts.
		AnimationIndex = index;
	}

	//Awakeはオブジェクトがアクティブになっていなくても動いてしまう
	//Startはアクティブにならないと動かない
	void Start () {
	
		if (isAutoStart) {
			LoopAnimationInit ();
		}
	}

	public void LoopAnimationInit()
	{
		// The coroutine is started by name so that this string-based stop can end a previous run;
		// each restart begins again at frame 0.
		StopCoroutine ("LoopAnimation");
		StartCoroutine ("LoopAnimation");
	}

	/// <summary>
	/// アニメーション連続再生のループ
	/// </summary>
	private IEnumerator LoopAnimation()
	{
		isAnimation = true;

		int packIndex = AnimationIndex;
		AnimationFrameLimit = AnimationPack[packIndex].spriteImages.Length;

		int AnimationFrame = 0;

		float waitTimer = 0.0f;

		// Nothing in this class sets isAnimation to false, so the loop runs until the coroutine is
		// stopped.
		while (isAnimation) {
			waitTimer += Time.deltaTime;
			if (waitTimer >= AnimationWait) {
				myImg.sprite = AnimationPack [packIndex].spriteImages [AnimationFrame];

				//再生フレームをカウントアップ
				AnimationFrame++;

				//ループ
				if (AnimationFrame >= AnimationFrameLimit) {
					AnimationFrame = 0;
				}

				// The timer resets to 0 instead of keeping the overshoot, so with AnimationWait
				// 0.1 and 0.06-second frames each sprite shows for 0.12 seconds.
				waitTimer = 0.0f;
			}

			yield return null;
		}
	}
}
