/*
 * An LWFObject subclass that loads an LWF file with a chosen renderer and bundle loaders, and can
 * offset the root and attach a "root" movie. It can also auto-attach a linkage and exposes
 * attached movies by name. Loading runs on Start when path is set, or on demand from callers such
 * as LWFPX. AttachMovie records the latest movie in currentMovie, and the ISortingElement members
 * forward to the inherited sorting fields.
 */
using UnityEngine;
using Or.Display;
using LWF;
using Brirezo.Helpers;

namespace Or.UI
{
	//LWFのプレイヤー
	//Extension Methods の MC名使ってアニメを制御する時はこちら

	[ExecuteInEditMode]
	public class LWFPlayer : LWFObject, ISortingElement
	{
		public bool autoAttachMovie = false;                        //自動的に指定した名前ムービーをアタッチする
		public LWFRendererType useRendererType;                     //使用するレンダラータイプ
		public bool unuseAdditionalColor = false;                   //追加色設定
        public string path = string.Empty;                          //ファイルパス
        public string autoAttachLinkageName = "movie";              //アタッチするムービーかリンケージ名

        public bool useRoot = false;
		public bool lefttop = false;

		//取得用 -------------------------------------------------------
		public Movie currentMovie { get; private set; }             //直近にアタッチしたムービー
        public Movie autoAttachedMovie { get; private set; }        //自動的にアタッチしたムービー
        /// <summary>
        /// Looks up a movie attached to the root under that instance name; AttachMovie uses the
        /// linkage name as the instance name, so linkage names work as keys.
        /// </summary>
        public Movie this[string key] { get { return lwf._root.GetAttachedMovie(key); } }
		
		//初期化関数 ----------------------------------------------------
		//開始
		void Start()
		{
			//パスが指定されている場合ロード
			if(path.Length > 0)
			{
				// With an empty path nothing loads here, and loading is left to callers.
				Load(path);
			}
		}
		
		//ロード
		public void Load(string path)
		{
			Load(path, useRendererType);
		}
		
		//ロード
		public void Load(string path, LWFRendererType useRendererType, string shaderName="")
		{
			//レンダラーの設定
			switch(useRendererType)
			{
				// The renderer is selected before base.Load builds the movie; a type not listed
				// here selects none.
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

			//追加色設定
			var uac = (!unuseAdditionalColor) ? true : false;
			
			//ファイルロード
			base.Load(
				path,
				null,
				string.Empty,
				0f,
				0.0001f,
				0,
				null,
				null,
				true,
				uac,
				null,
				null,
				null,
				LWFBundleLoader.DataLoader,
				LWFBundleLoader.TextureLoader,
				null,
				!string.IsNullOrEmpty(shaderName) ? shaderName : "LWF"
			);
		
			//Root生成
			if(lefttop) {
				// When lefttop is set, the root moves to fixed coordinates after every Load.
				lwf._root.MoveTo(-528,-297);
			}
			
			//Rootムービー生成
			if(useRoot) {
				// Attaches linkage "root" as instance "root", reachable as this["root"].
				lwf._root.AttachMovie("root","root");
			}
            
            //自動追加
            if(autoAttachMovie)
            {
                // Going through AttachMovie also records this movie as currentMovie; LWFButton
                // plays its labels on it.
                autoAttachedMovie = AttachMovie(autoAttachLinkageName);
            }
		}
		
		//特定のムービークリップアタッチ
		//名前を付けて reg.AttachMovie("A", "aaa"); です
		public Movie AttachMovie(string linkageName, System.Action<Movie> onLoad = null)
		{
			// The linkage name doubles as the instance name, and currentMovie always tracks the
			// most recent attach.
			var ret = lwf._root.AttachMovie(linkageName, linkageName, -1, false, onLoad);
			currentMovie = ret;
			return ret;
		}
		
		//テクスチャを直接差し替え
		//LWF.UnityRenderer._CreateTexture()の実装参考に差し替え
		public void ChangeTexture(Texture2D newTexture, string targetTextureName)
		{
			//移動元のeixstsを確認
			var cache = LWF.UnityRenderer.ResourceCache.SharedInstance().textureCache;
			// Only an entry already present in the texture cache is changed; a missing cache or
			// unknown name does nothing.
			if(cache != null) {
				//存在スタア
				if(cache.ContainsKey(targetTextureName)) {
					//差し替える
					var item = cache[targetTextureName];
					var context = item.Entity();
					context.material.mainTexture = newTexture;
				}
			}
		}

        //リンケージ名一覧取得
        public static string[] GetMovieLinkageNames(string path)
        {
            LWF.UnityRenderer.ResourceCache sharedInstance = LWF.UnityRenderer.ResourceCache.SharedInstance();
            Data data = sharedInstance.LoadLWFData(path, LWFBundleLoader.DataLoader);
            // Returns null when the data fails to load or fails its check; otherwise one name per
            // movie linkage, in linkage order, resolved through the string table.
            if (data == null || !data.Check())
            {
                return null;
            }
            return System.Array.ConvertAll<LWF.Format.MovieLinkage, string>(
                data.movieLinkages, (LWF.Format.MovieLinkage movieLinkage)=>{
                return data.strings[data.movieLinkageNameMap[movieLinkage.movieId]];
            });
        }


		//ソーティングProperty
		int ISortingElement.sortingOrder { 
			// Explicit interface members forward to the inherited sorting fields, so sorting code
			// can treat this player like other sortable elements.
			get { return sortingOrder; }
			set { sortingOrder = value; }
		}
		
		//ソーティングレイヤー名
		string ISortingElement.sortingLayerName {
			get { return sortingLayerName; }
			set { sortingLayerName = value; }
		}
	}
}
