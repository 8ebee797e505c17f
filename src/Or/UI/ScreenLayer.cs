/*
 * Configures the sibling Canvas, CanvasScaler and raycaster as a world-space UI layer with its own
 * sorting, and exposes the canvas sorting layer and order through ISortingElement. Setup reruns on
 * Reset, on inspector validation and on Start. Start also points the canvas at the UICamera from
 * the DI container when one is registered.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Display;
using Or.DI;
using MimeTia;


namespace Or.UI
{
	//スクリーンレイヤー
	[RequireComponent(typeof(SortingElement))]
	[RequireComponent(typeof(Canvas), typeof(CanvasScaler), typeof(ScreenRaycaster))]
	public sealed class ScreenLayer : MonoBehaviour, ISortingElement
	{
		//キャンバス参照
		Canvas m_canvas = null;
		
		//キャンバス取得
		public Canvas canvas {
			get {
                // Unity's overloaded null test treats a destroyed Canvas as missing, so the
                // reference is fetched again after destruction.
                if (!m_canvas) {
                    m_canvas = GetComponent<Canvas>();
                }
                return m_canvas;
            }
		}

		//ソーティングレイヤID取得
		public int sortingLayerId {
			get { return canvas.sortingLayerID; }
		}
		
		//ソーティングレイヤ名
		public string sortingLayerName {
			get { return canvas.sortingLayerName; }
			set { canvas.sortingLayerName = value; }
		}

		//ソーティングレイヤ
		public int sortingOrder {
			get { return canvas.sortingOrder; }
			set { canvas.sortingOrder = value; }
		}
		
		//バリデート
		void OnValidate()
		{
			SetupComponents();
		}
		
		//開始
		void Start()
		{
			SetupComponents();
            SetupCamera();
		}

		//初期化時
		void Reset()
		{
			SetupComponents();
		}
				
		//コンポーネントのセットアップ
		void SetupComponents()
		{
			//コンポーネント参照取得
			var cv = canvas;
			var cs = GetComponent<CanvasScaler>();
			var raycaster = GetComponent<GraphicRaycaster>();


			//インスペクター表示無し
			cv.hideFlags = cs.hideFlags = raycaster.hideFlags = HideFlags.HideInInspector;
			
			//キャンバス設定
			cv.renderMode = RenderMode.WorldSpace;
			cv.pixelPerfect = false;
			cv.planeDistance = 0f;
			// Lets this canvas's own sorting layer and order apply instead of a parent canvas's.
			cv.overrideSorting = true;	//SortingLayerを独自に使用する
			
			//キャンバススケーラー設定
			cs.referencePixelsPerUnit = 1f;
			// One reference pixel per world unit.
			cs.dynamicPixelsPerUnit = 1f;


			//グラフィックレイキューブ設定
			raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.All;
		}

		//カメラのセットアップ
		void SetupCamera()
		{
            UICamera cam = DI.Container.Get<UICamera>();
			// Without a registered UICamera the canvas keeps its current worldCamera.
			if (null == cam)
			{
				return;
			}
			canvas.worldCamera = cam.GetComponent<Camera>();
		}
	}
}
