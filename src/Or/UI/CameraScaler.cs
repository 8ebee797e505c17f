/*
 * Letterboxes or pillarboxes an orthographic camera so a fixed reference area fits the screen's
 * aspect ratio, rerunning on Start and whenever inspector values change in the editor.
 */
using UnityEngine;

namespace Or.UI
{
	//カメラスケーラー
	[ExecuteInEditMode]
	public class CameraScaler : MonoBehaviour
	{
		//画面サイズ
		public float referenceWidth = 950f;
		public float referenceHeight = 590f;

		//サイズプロパティ
		public float size
		{
			get { return GetComponent<Camera>().orthographicSize; }
			set { GetComponent<Camera>().orthographicSize = value; }
		}
		
		//開始
		void Start()
		{	
			AdjustScreen();
		}
		
		//バリデート
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		void OnValidate()
		{
			AdjustScreen();
		}
		
		//スクリーンサイズの再調整
		//※再生開始時とバリデート時しか再調整しない
		public void AdjustScreen()
		{
			//調整要素
			float wratio = referenceWidth * Screen.height / (referenceHeight * Screen.width);
			// The two ratios are reciprocals, and the one below 1 sets a centred viewport width or
			// height. A 950x590 reference on 1920x1080 gives wratio ≈0.906, so the viewport is
			// 0.906 wide from x≈0.047 at full height.
			float hratio = referenceHeight * Screen.width / (referenceWidth * Screen.height);

			//矩形設定
			Rect rc = new Rect();
			if(wratio > 1.0f) {
				rc.x = 0.0f;
				rc.width = 1.0f;
			}
			else {
				rc.x = (1.0f - wratio) * 0.5f;
				rc.width = wratio;
			}
			if(hratio > 1.0f) {
				rc.y = 0.0f;
				rc.height = 1.0f;
			}
			else {
				rc.y = (1.0f - hratio) * 0.5f;
				rc.height = hratio;
			}
			
			//カメラ再設定
			GetComponent<Camera>().orthographic = true;
			// Half the reference height makes the reference height fill the viewport vertically,
			// one world unit per reference pixel.
			GetComponent<Camera>().orthographicSize = referenceHeight*0.5f;
			GetComponent<Camera>().rect = rc;
		}
	}
}
