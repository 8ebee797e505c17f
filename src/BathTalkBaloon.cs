/*
 * Animates a chat balloon that slides in from the right and then steps up and to the left on each
 * later Move call, fading in over the first four moves and fading out from the fifth. Callers set
 * the frame, text, icon and position type, then call Move, which works out start and end positions
 * from the balloon's current anchored position and starts the Moving coroutine to step toward the
 * end each frame. Move and Moving share MoveCount, the position fields and alpha. The arrow is set
 * up on the first move and hidden on every later one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Brirezo.Services;
using Brirezo.Helpers;


public class BathTalkBaloon : MonoBehaviour {
	public RectTransform myRect;
	int MoveCount;
	public BathCharaScaler scaler;
	public GameObject[] Frames;
	int frameID;
	public Text message_text;
	public Image icon;
	public CanvasGroup UIgroup;
	int posType;
	bool isInitMove = true;
	bool isInitMoving = true;
	float offsetX;
	Vector3 InitPos;
	Vector3 StartPosition = Vector3.zero;
	Vector3 EndPosition = Vector3.zero;
	public BathArrow arrow;
	bool isMove;
	float alpha;
	

	/// <summary>
	/// Only turns the chosen frame on and leaves the others as they are; _id must index Frames. A
	/// frame of 1 later starts the scaler when the first slide ends.
	/// </summary>
	public void setFrame(int _id){
		frameID = _id;
		Frames[_id].SetActive(true);
	}


	
	public void setText(string _message){
		message_text.text = _message;
	}

	/// <summary>
	/// Loads the sprite from a bundle through the AssetLoadService taken from the DI container.
	/// </summary>
	public void setIcon(int carsIds, string faceType){
		AssetLoadService asset = Or.DI.Container.Get<AssetLoadService>();

		icon.sprite = asset.LoadBundleAsset<Sprite>(ImageHelper.GetCharaChatIconPath(carsIds, faceType));
	}

	public void BaloonDestroy(){
		Object.Destroy(gameObject);
	}

	public void setPosType(int _type){
		posType = _type;
	}

	public void Move(){
		// MoveCount holds how many times Move has already run, so this branch picks between the
		// first call and all later calls.
		if(MoveCount >= 1){
			arrow.IconMoveFinalize();
			arrow.gameObject.SetActive(false);
		}else{
			arrow.gameObject.SetActive(true);
			arrow.Init(true);
		}

		// On the first call with anchored x of 0, the balloon jumps to x=200 and will slide to
		// x=-50; InitPos keeps -50 as the x base for every later move. An even posType gives a
		// side step of 150, an odd one 200.
		if(isInitMove){
			isInitMove = false;

			Vector3 temp = myRect.anchoredPosition3D;
			EndPosition = new Vector3(temp.x - 50.0f, temp.y, temp.z);
			StartPosition = new Vector3(temp.x + 200.0f, temp.y, temp.z);
			myRect.anchoredPosition3D = StartPosition;
			InitPos = EndPosition;
			if(posType%2 == 0){
				offsetX = 150.0f;
			}else{
				offsetX = 200.0f;
			}
	
		}else{
			// On later calls the balloon snaps to the last target, then heads to InitPos.x -
			// offsetX and 80 higher. For example, with a base of -50 and an offset of 150 the
			// target x is -200 every time, so after the second move only y changes.
			Vector3 temp = myRect.anchoredPosition3D;

			StartPosition = EndPosition;
			myRect.anchoredPosition3D = EndPosition;
			EndPosition = new Vector3(InitPos.x - offsetX, temp.y + 80.0f, InitPos.z);
		}

		// The count goes up before Moving starts, so Moving's fade-out test (MoveCount > 4)
		// applies from the fifth call.
		MoveCount++;

		StopCoroutine(Moving());
		StartCoroutine(Moving());
	}

	//画面外から出現
	public IEnumerator Moving()
	{
		isMove = true;
		float motionV = 8.0f;
		// Each frame covers one eighth of the distance, so a first slide of 250 units moves 31.25
		// per frame and arrives in 8 frames. moveY is negative on upward moves, so subtracting it
		// raises y.
		float moveX = (StartPosition.x-EndPosition.x)/motionV;
		float moveY = (StartPosition.y-EndPosition.y)/motionV;

		float alpha_limit = 0.0f;

		while(isMove){
			if(MoveCount > 4){
				// The shared alpha changes by 1/8 per frame and is clamped to the 0..1 range.
				// alpha_limit is then forced on arrival, so the group ends fully hidden or fully
				// shown.
				if(UIgroup.alpha >= 0.0f){
					alpha_limit = 0.0f;
					alpha = alpha - 1.0f/motionV;
					if(alpha <= 0.0f){
						alpha = 0.0f;
					}
					UIgroup.alpha = alpha;
				}
			}else{
				if(UIgroup.alpha <= 1.0f){
					alpha_limit = 1.0f;
					alpha = alpha + 1.0f/motionV;
					if(alpha >= 1.0f){
						alpha = 1.0f;
					}
					UIgroup.alpha = alpha;
				}
			}

			Vector3 NowPos = myRect.anchoredPosition3D;

			float nowPosX = NowPos.x - moveX;
			// These clamps assume x moves left or not at all and y moves up or not at all, which
			// holds for both kinds of target that Move sets.
			if(nowPosX <= EndPosition.x){
				nowPosX = EndPosition.x;
			}

			float nowPosY = NowPos.y - moveY;
			if(nowPosY >= EndPosition.y){
				nowPosY = EndPosition.y;
			}
			myRect.anchoredPosition3D = new Vector3(nowPosX,nowPosY,NowPos.z);

			// On arrival the balloon snaps exactly to the target. Only the first arrival, and only
			// with frame 1, starts the button scaling.
			if(nowPosY >= EndPosition.y && nowPosX <= EndPosition.x){
				myRect.anchoredPosition3D = EndPosition;
				UIgroup.alpha = alpha_limit;
				if(isInitMoving){
					isInitMoving = false;
					if(frameID == 1)
					{
						scaler.ButtonScalingInit();
					}
				}
				isMove = false;
			}
			
			yield return null;
		}
	}
}
