/*
 * Plays LWF animation data inside UI, loading it on first use and sorting through ISortingElement.
 * Play and PlayOnce call Load lazily. Load picks the renderer set in the inspector, loads data
 * from m_path through the bundle loaders, and can shift the root to the top-left. Each Play
 * attaches a movie with the linkage name under the root and applies the blend mode. OnViewAdd can
 * start playback automatically.
 */
using UnityEngine;
using Or.UI;
using System;
using Brirezo.Helpers;
using Brirezo.Types;
using Or.Display;

namespace Brirezo.Components.UI
{
	[RequireComponent(typeof(SortingElement))]
	public class UILWFObject : LWFObject, ISortingElement
	{
		#region インスペクタ
		// ディレクトリへのパス
		[SerializeField]
		private string m_path = "lwf/";

		// レンダラーの種類
		[SerializeField]
		private LWFRendererType m_useRendererType;

		// 追加色を使わないかどうか
		[SerializeField]
		private bool m_unuseAdditionalColor;

		// UIの左上に合わせるかどうか
		[SerializeField]
		private bool m_lefttop;
		
		// タイムラインを自動で再生する
		[SerializeField]
		private bool m_autoPlay;
		
		// 再生するフレーム
		[SerializeField]
		private int m_playFrame;
		
		// 止まるフレーム
		[SerializeField]
		private int m_stopFrame;

		// 使用するタイムラインのリンケージ名
		[SerializeField]
		private string m_linkageName = "root";

		// 合成の種類
		[SerializeField]
		private LWFBlendMode m_blendMode;
		
		#endregion

		#region フィールド
		bool m_isLoaded;

		int m_currentFrame;
		#endregion

		#region MonoBehaviorライフサイクル
		
		void OnViewAdd()
		{
			// m_playFrame takes precedence over m_stopFrame. With both at zero, the movie plays
			// from wherever Play leaves it.
			if(m_autoPlay){
				var movie = Play();
				if(m_playFrame > 0){
					movie.GotoAndPlay(m_playFrame);
				}else if(m_stopFrame > 0){
					movie.GotoAndStop(m_stopFrame);
				}
			}
		}

		#endregion

		// 外部から読み込む場合
		void Load()
		{
			m_isLoaded = true;

			switch(m_useRendererType){
				case LWFRendererType.CombinedMeshRenderer:
					UseCombinedMeshRenderer();
					break;
				case LWFRendererType.DrawMeshRenderer:
					UseDrawMeshRenderer();
					break;
				case LWFRendererType.UIVertexRenderer:
					UseUIVertexRenderer();
					break;
			}
			
			var useAdditionalColor = !m_unuseAdditionalColor;

			Load(m_path,
			     null,
			     string.Empty,
			     0f,
			     0.0001f,
			     0,
			     null,
			     null,
			     true,
			     useAdditionalColor,
			     null,
			     null,
			     null,
			     LWFBundleLoader.DataLoader,
			     LWFBundleLoader.TextureLoader,
			     null,
			     "LWF");

			// The move is applied once during Load, so changing m_lefttop afterwards does not
			// affect an object that is already loaded.
			if (m_lefttop)
			{
				// 中央に置いてある状態。左上に表示されたいならこの値になる
				lwf._root.MoveTo(-528, -297);
			}
		}

		/// <summary>
		/// 指定したリンケージ名で再生
		/// </summary>
		public LWF.Movie Play()
		{
			return Play(m_linkageName);
		}

		/// <summary>
		/// 指定したリンケージ名で再生
		/// </summary>
		public LWF.Movie Play(string linkageName)
		{
			if(!m_isLoaded){
				Load();
			}
			
			// A movie is attached on every call, using the linkage name as its attach name.
			var movie = lwf._root.AttachMovie(linkageName, linkageName, -1, false, null, null, null, null, null, null);
			
			// ブレンドモードを設定
			movie.blendMode = (int)m_blendMode;

			return movie;
		}

		/// <summary>
		/// 1度だけ再生する
		/// </summary>
		public LWF.Movie PlayOnce(int frame = 1, Action onComplete = null)
		{
			// m_currentFrame is a single field shared by every PlayOnce handler on this object,
			// and it is reset here.
			m_currentFrame = 0;
			
			var movie = Play();
			movie.GotoAndPlay(frame);
			
			movie.AddEventHandler("enterFrame", (LWF.Movie m) =>
			{
				m_currentFrame++;
				
				// Ends when the movie stops playing or after totalFrames enterFrame events counted
				// from this call, whatever the start frame. Example: with totalFrames 30, the clip
				// is removed on the 30th event and then onComplete runs.
				if(!m.playing || m_currentFrame >= m.totalFrames)
				{
					m.RemoveMovieClip();

					if(onComplete != null){
						onComplete();
					}
				}
			});
			
			return movie;
		}
		
		/// <summary>
		/// アニメーションのクリップ名をセット
		/// </summary>
		/// <param name="_LinkageName"></param>
		public void setLinlageName(string _LinkageName){
			// Affects only later Play() calls; movies that are already attached keep their
			// linkage.
			this.m_linkageName=_LinkageName;
		}
		

		int ISortingElement.sortingOrder
		{
			// Explicit interface members that forward to the sorting properties inherited from
			// LWFObject.
			get { return this.sortingOrder; }
			set { this.sortingOrder = value; }
		}

		string ISortingElement.sortingLayerName
		{
			get { return this.sortingLayerName; }
			set { this.sortingLayerName = value; }
		}
	}
}
