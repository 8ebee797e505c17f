/*
 * A UI Graphic sized to the LWF movie that answers raycasts only while raycastValid is set,
 * remembering the last screen point tested. IsCast reruns a full EventSystem raycast at that point
 * and reports whether this object is the first hit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Or.UI
{
    //LWF GraphicRayCast
    //WebPlayerビルドしないならコンポーネント追加して使えばよし
    [RequireComponent(typeof(LWFPlayer))]
    public class LWFGraphicCast : Graphic
    {
        [HideInInspector]
        public bool raycastValid = false;
        Vector2 m_point = Vector2.zero;

        //Castチェック
        public bool IsCast
        {
            get
            {
                PointerEventData ed = new PointerEventData(EventSystem.current);
                ed.position = m_point;
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(ed, results);
                // The EventSystem sorts RaycastAll results front-most first; an empty result gives
                // false.
                return (0 < results.Count && results[0].gameObject == this.gameObject);
            }
        }

        //CanvasScaler.pixelPerfectを有効にしたとき
        public override bool Raycast(Vector2 sp, Camera eventCamera)
        {
            m_point = sp;
            return raycastValid;
        }

        //開始
        protected override void Start()
        {
            LWFPlayer lwfplayer = GetComponent<LWFPlayer>();
            LWF.LWF lwf = lwfplayer.lwf;
            RectTransform t = GetComponent<RectTransform>();
            // Sizing the RectTransform to the LWF width and height makes the hit area match the
            // movie.
            t.sizeDelta = new Vector2(lwf.width, lwf.height);
        }
    }
}
