/*
 * Turns a child instance of an LWF movie into a button. On Start it registers press, roll-over and
 * roll-out handlers for the instance named hitInstanceName. Each handler plays the matching label
 * on the player's auto-attached movie, and a press also raises onClick. When an LWFGraphicCast is
 * on the same object, its raycast result gates press and roll-over, and roll-over and roll-out
 * switch whether it accepts raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using LWF;

namespace Or.UI
{
	//LWFボタン
	//※GameObjectにLWFPlayerコンポーネントを追加しておくこと
	[RequireComponent(typeof(LWFPlayer))]
	public class LWFButton : MonoBehaviour
	{
		LWFPlayer m_player;                                     //Player
        LWFGraphicCast m_graphicCast;                           //Graphicキャスタ
        public string hitInstanceName = "hit";					//操作対象子インスタンス名
		public string labelDown = "down";						//タッチ時ラベル
		public string labelRollOver = "on";						//ロールオーバー時ラベル
		public string labelRollOut = "out";						//ロールアウト時ラベル
        
		//ボタンイベント登録
		UnityEngine.UI.Button.ButtonClickedEvent m_onClick = new UnityEngine.UI.Button.ButtonClickedEvent();

		//ボタンイベント取得
		public UnityEngine.UI.Button.ButtonClickedEvent onClick {
			get { return m_onClick; }
		}
		
		//生成
		void Start()
		{
			//プレイヤー
			m_player = GetComponent<LWFPlayer>();
			//LWF
			var lwf = m_player.lwf;
			//イベントハンドラ追加
			lwf.AddButtonEventHandler(hitInstanceName, null, null, null, null, null, OnPress, null, OnRollOver, OnRollOut, null);
            //Graphicキャスト
            m_graphicCast = GetComponent<LWFGraphicCast>();
        }

		//ボタン押下
		void OnPress(LWF.Button btn)
		{
            // A press is ignored unless this object is the topmost UI raycast hit, so a graphic
            // covering the button blocks it; without a cast component every press counts.
            if (m_graphicCast != null && !m_graphicCast.IsCast)
            {
                return;
            }
            // autoAttachedMovie is set only when the player's autoAttachMovie option is on.
            m_player.autoAttachedMovie.GotoAndPlay(labelDown);
			m_onClick.Invoke();
		}

		//ロールオーバー
		void OnRollOver(LWF.Button btn)
		{
            if (m_graphicCast != null)
            {
                // Enabling raycasts must come before IsCast, because the cast's Raycast returns
                // raycastValid and this graphic cannot be hit otherwise.
                m_graphicCast.raycastValid = true;
                if(!m_graphicCast.IsCast)
                {
                    return;
                }
            }
            m_player.autoAttachedMovie.GotoAndPlay(labelRollOver);
		}

		//ロールアウト
		void OnRollOut(LWF.Button btn)
		{
            // Roll-out always plays its label, then stops the graphic from catching raycasts while
            // the pointer is away.
            m_player.autoAttachedMovie.GotoAndPlay(labelRollOut);
            if (m_graphicCast != null)
            {
                m_graphicCast.raycastValid = false;
            }
		}
	}
}
