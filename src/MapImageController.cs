/*
 * Builds the dungeon map images at runtime from a map sheet texture. setMapSheetTexture cuts the
 * sheet into square chips and stores each in the sprite cache under the sheet name plus chip
 * index; MakeBgTexture then composes one full-map sprite per background layer from chip ids. The
 * mask methods compose a fog overlay and a selection overlay from per-cell codes and flags, with
 * cells laid out row by row from the top-left. Chip size and map width and height come from
 * DungeonMap_Controller, and later calls clear fog around a cell, blink the selection overlay and
 * fade the fog out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Or;
using Or.Serialization;
using Or.UI;

using Brirezo;
using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Components;
using Brirezo.Components.UI;


public class MapImageController : MonoBehaviour {

	/// <summary>
	/// Prefab instantiated for each background layer and for both mask objects; it needs a
	/// SpriteRenderer on its root and a RectTransform on it or a child.
	/// </summary>
	[SerializeField] GameObject fieldchipObj;
	[SerializeField] Brirezo.Components.DungeonMapController DungeonMap_Controller;
	[SerializeField] UnityEngine.Sprite[] maskSprites;
	[SerializeField] UnityEngine.Texture2D[] maskTextures;

	/// <summary>
	/// One object per background layer, created on first use and reused; MakeBgTexture indexes it
	/// by list position, so it holds at most four layers.
	/// </summary>
	private GameObject[] m_BGlayers = new GameObject[4];

	/// <summary>
	/// Prefix of the chip cache keys, set by setMapSheetTexture and read by getchip, so a sheet
	/// must be set before chips are fetched.
	/// </summary>
	private string m_textureName = ""; 
	/// <summary>
	/// This and the other helper textures below are built on first use at chip size, or three chips
	/// for m_clearimage2, and then reused.
	/// </summary>
	private Texture2D m_clearimage = null;
	private Texture2D[] m_AreaMaskImages = null;
	private Texture2D m_blackImage = null;
	private Texture2D m_selectmaskImage = null;
	private Texture2D m_clearimage2 = null;

	/// <summary>
	/// Fog texture written by MakeMaskTexture and then edited in place by RedrawMaskTexture.
	/// </summary>
	private Texture2D m_masktexture = null;
	private SpriteRenderer m_MaskSpriteRenderer = null;
	private GameObject m_mask = null;

	private Texture2D m_select_masktexture = null;
	private SpriteRenderer m_select_MaskSpriteRenderer = null;
	private GameObject m_select_mask = null;

	private Color mask1Color = new Color( 0.0f, 0.6f, 0.4f, 1.0f );
	private Color mask2Color = new Color( 0.0f, 0.0f, 0.0f, 0.9f );
	private Color selectmaskColor = new Color( 0.0f, 0.5f, 0.8f, 0.5f );
	private Color selectmaskColor2 = new Color( 0.0f, 0.4f, 0.7f, 0.5f );


	/// <summary>
	/// Set when the completion fade reaches zero alpha; it also ends the fade loop, and
	/// MakeMaskTexture resets it.
	/// </summary>
	private bool isMaskCompletedChange = false;


	public void setMapSheetTexture( string _texture_name )
	{

		m_textureName = _texture_name;

		string mapsheetName = ImageHelper.GetDungeonMapSheetPath( m_textureName );

		UnityEngine.Sprite cacheSprite = null;

		cacheSprite = Or.DI.Container.Get<SpriteCacheService>().getDungeonImageCache( mapsheetName );

		// A cache hit on the sheet path skips all work, so chips are only cut the first time a
		// sheet name is loaded.
		if( cacheSprite == null )
		{
		
			Sprite mapsheet_sprite = null;

			AssetLoadService assetLoadService = Or.DI.Container.Get<AssetLoadService>();
         
			mapsheet_sprite = (UnityEngine.Sprite)assetLoadService.LoadBundleAsset<Sprite>( mapsheetName );

			// Caching the sheet before cutting is what sends the next call for the same name down
			// the early path.
			Or.DI.Container.Get<SpriteCacheService>().DungeonImageCache( mapsheetName, mapsheet_sprite);

			Texture2D tex = mapsheet_sprite.texture;

			if (tex == null)
				return;

			// tex.height / chip size is integer division, so the rounding changes nothing: height
			// 1000 and chip 48 give 20. The same count is used for columns, so the sheet is cut as
			// a square grid of chips.
			int division = Mathf.RoundToInt ((float)(tex.height / DungeonMap_Controller.getChipSize ()));

			// Height left over beyond the chip grid, passed on as a vertical origin offset.
			// Example: height 1000, chip 48, division 20 gives 1000 - 960 = 40.
			int base_offset_height = (tex.height - (DungeonMap_Controller.getChipSize () * division));

			//チップテクスチャをコピー
			Color[] co = tex.GetPixels (0, 0, tex.width, tex.height);

			// Chips are sliced from this copy rather than from the loaded sheet texture.
			Texture2D newTex = new Texture2D (tex.width, tex.height);
			newTex.SetPixels (0, 0, tex.width, tex.height, co, 0);
			newTex.Apply ();

			//チップを分割
			SetchipSprites (newTex , division  , base_offset_height);
		}
	}


	/// <summary>
	/// Chips are numbered row by row from the top: with 20 per side, chip 21 is column 1 of the
	/// second row, cached as textureName_21.
	/// </summary>
	private void SetchipSprites(Texture2D _baseTexture , int _divideSize , int _base_offset_height )
	{
		int chip_id = 0;

		for (int y = 0; y < _divideSize; y++)
		{
			for (int x = 0; x < _divideSize; x++)
			{
				Or.DI.Container.Get<SpriteCacheService>().DungeonImageCache( m_textureName + "_" + chip_id, MakeSprite ( _baseTexture , chip_id , x , y , _divideSize , _base_offset_height));

				chip_id++;
			}
		}
	}


	/// <summary>
	/// Texture rows count from the bottom, so grid row y is read top down. With chip 48, 20 per
	/// side and offset 40, row 0 starts at y = 40 + 912 = 952 and row 19 at y = 40.
	/// </summary>
	private Sprite MakeSprite(Texture2D _baseTexture , int _chipID , int _offsetX , int _offsetY , int _divideSize , int _base_offset_height){

		int size = DungeonMap_Controller.getChipSize ();

		int originX = size * _offsetX;
		int originY = _base_offset_height + size * (_divideSize - 1) - size * _offsetY;

		Texture2D texture = new Texture2D(size, size);
		Color[] co = _baseTexture.GetPixels(originX, originY, size, size);
		texture.SetPixels(0, 0, size , size , co, 0);
		texture.Apply();

		// Top-left pivot and one pixel per unit, the same settings used for the full-map sprites
		// built later.
		Sprite newSprite = Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.0f,1.0f) , 1);
		// Point filtering keeps chip edges hard when the sprite is scaled.
		newSprite.texture.filterMode = FilterMode.Point;

		newSprite.name = "chipID_" + _chipID;

		return newSprite;
	}


	public Sprite getchip(int _chipID){

		// Callers pass a 1-based map id minus one, so a map value of 0 ends here as -1 and yields
		// no chip.
		if(0 > _chipID)return null;
		return Or.DI.Container.Get<SpriteCacheService>().getDungeonImageCache( m_textureName + "_" + (_chipID));
	}
		
	// ====== bg ======

	public void MakeBgTexture( List<JsonCollection> _layersInfo )
	{
		if(null != _layersInfo)
		{
			// Game time runs at double speed while the layers are built.
			Time.timeScale = 2.0f;
			int layer_cnt = 0;
			int div_width_cnt = 0;
			int div_height_cnt = 0;

			foreach (JsonCollection layer_col in _layersInfo)
			{

				// Each layer object is created once and placed at the origin of its layer parent
				// from DungeonMap_Controller.
				if (null == m_BGlayers [layer_cnt])
				{
					m_BGlayers [layer_cnt] = GameObject.Instantiate (fieldchipObj);
					m_BGlayers [layer_cnt].transform.SetParent (DungeonMap_Controller.getBGlayer (layer_cnt));
					m_BGlayers [layer_cnt].name = "layer_" + layer_cnt;

					RectTransform rect_t = m_BGlayers [layer_cnt].GetComponentInChildren<RectTransform> ();
					rect_t.anchoredPosition3D = Vector3.zero;

				}
					
				int size = DungeonMap_Controller.getChipSize ();
				int divideW = DungeonMap_Controller.getMapWidth ();
				int divideH = DungeonMap_Controller.getMapHeight ();

				int width = size * divideW;
				int heigt = size * divideH;

				Texture2D texture = new Texture2D (width, heigt);

				// Each entry is a chip id read as a long; an id with no cached chip, including 0,
				// leaves its cell transparent.
				foreach( long chipid in layer_col )
				{
					int chip_id = (int)chipid;

					int start_x = size * div_width_cnt;
					// Texture rows run from the bottom: with chip 48 and a map 10 cells high
					// (480), row 0 is drawn at y = 480 - 0 - 48 = 432.
					int start_y = heigt - size * div_height_cnt - size;

					// Map ids are 1-based while chip cache keys start at 0, hence the minus one.
					Sprite map_chip_sprite = getchip(chip_id-1);
					Color[] co = null;

					if(null != map_chip_sprite)
					{
						co = map_chip_sprite.texture.GetPixels (0, 0, size, size);
						texture.SetPixels (start_x, start_y, size, size, co, 0);
					}
					else
					{
						co = getClearTexture().GetPixels (0, 0, size, size);
						texture.SetPixels (start_x, start_y, size, size, co, 0);
					}

					// Cells advance left to right and wrap after divideW: with width 10, entry 12
					// lands in column 2 of row 1.
					div_width_cnt++;
					if(div_width_cnt >= divideW)
					{
						div_width_cnt = 0;
						div_height_cnt ++;
					}
				}

				texture.Apply ();

				Sprite newSpr = Sprite.Create (texture, new Rect(0f, 0f, width, heigt), new Vector2(0.0f,1.0f) , 1);
				newSpr.texture.filterMode = FilterMode.Point;

				SpriteRenderer spriteRenderer = m_BGlayers [layer_cnt].GetComponent<SpriteRenderer> ();
				spriteRenderer.sprite = newSpr;

				// A full layer of width × height entries ends with the column counter back at 0,
				// so only the row counter is reset here.
				div_height_cnt = 0;

				layer_cnt ++;
			}
		}

		// This runs whether or not the list was null, so whatever time scale was set before is
		// replaced by 1.
		Time.timeScale = 1.0f;
	}




	private Texture2D getClearTexture()
	{
		// The loop writes Color.clear into every slot, giving one fully transparent chip.
		if (null == m_clearimage) {
			int size = DungeonMap_Controller.getChipSize ();
			m_clearimage = new Texture2D (size, size);
			Color32[] resetColorArray = new Color32[size * size];
			int cnt = 0;

			foreach (Color32 reset in resetColorArray) {
				resetColorArray[cnt] = Color.clear;
				cnt++;
			}

			m_clearimage.SetPixels32 (resetColorArray);
			m_clearimage.Apply ();
		}

		return m_clearimage;
	}

	private Texture2D getAreaTexture( int _dungeon_id )
	{
		// Copies mask textures 5 to 7, the AREA_1 to AREA_3 positions in textureNames, once;
		// dungeon ids 1101, 1201 and 1301 pick them, and any other id falls back to the first.
		if (m_AreaMaskImages == null) {
			m_AreaMaskImages = new Texture2D[3];

			int size = DungeonMap_Controller.getChipSize ();

			m_AreaMaskImages[0] = new Texture2D (size, size);
			Color[] co01 = maskTextures [5].GetPixels (0, 0, size, size);
			m_AreaMaskImages[0].SetPixels (0, 0, size, size, co01, 0);
			m_AreaMaskImages [0].Apply ();


			m_AreaMaskImages[1] = new Texture2D (size, size);
			Color[] co02 = maskTextures [6].GetPixels (0, 0, size, size);
			m_AreaMaskImages[1].SetPixels (0, 0, size, size, co02, 0);
			m_AreaMaskImages [1].Apply ();

			m_AreaMaskImages[2] = new Texture2D (size, size);
			Color[] co03 = maskTextures [7].GetPixels (0, 0, size, size);
			m_AreaMaskImages[2].SetPixels (0, 0, size, size, co03, 0);
			m_AreaMaskImages [2].Apply ();
		}

		switch (_dungeon_id) {
		case 1101:
			return m_AreaMaskImages [0];
		case 1201:
			return m_AreaMaskImages [1];
		case 1301:
			return m_AreaMaskImages [2];
		default:
			return m_AreaMaskImages [0];
		}
	}

	/// <summary>
	/// Positions in maskTextures; the getters use the raw numbers, for example 4 (TAP) in
	/// getSelectMaskTexture.
	/// </summary>
	enum textureNames
	{
		TRANS = 0,
		BLACK,
		WHITE,
		GRAYOUT,
		TAP,
		AREA_1,
		AREA_2,
		AREA_3
	}


	private Texture2D getBlackTexture()
	{
		if (null == m_blackImage) {
			int size = DungeonMap_Controller.getChipSize ();
			m_blackImage = new Texture2D (size, size);

			Color[] co = maskTextures [3].GetPixels (0, 0, size, size);
			m_blackImage.SetPixels (0, 0, size, size, co, 0);
			m_blackImage.Apply ();
		}

		return m_blackImage;
	}

	private Texture2D getSelectMaskTexture()
	{
		if (null == m_selectmaskImage) {
			int size = DungeonMap_Controller.getChipSize ();
			m_selectmaskImage = new Texture2D (size, size);

			Color[] co = maskTextures [4].GetPixels (0, 0, size, size);
			m_selectmaskImage.SetPixels (0, 0, size, size, co, 0);
			m_selectmaskImage.Apply ();
		
		}

		return m_selectmaskImage;
	}

	private Texture2D getClearTexture2()
	{
		// A transparent block three chips wide and high, the largest area RedrawMaskTexture clears
		// in one call.
		if (null == m_clearimage2) {
			int size = DungeonMap_Controller.getChipSize ();
			m_clearimage2 = new Texture2D (size*3, size*3);
			Color32[] resetColorArray = new Color32[(size*3) * (size*3)];
			int cnt = 0;

			foreach (Color32 reset in resetColorArray) {
				resetColorArray[cnt] = Color.clear;
				cnt++;
			}

			m_clearimage2.SetPixels32 (resetColorArray);
			m_clearimage2.Apply ();
		}

		return m_clearimage2;
	}



	// ====== mask ======

	public void MakeMaskTexture( JsonCollection _MaskInfo  , int _dungeon_id )
	{
		
		// The completion flag is reset first, even for null input, so a later fade can run again.
		isMaskCompletedChange = false;

		if(null != _MaskInfo)
		{
			int size = DungeonMap_Controller.getChipSize ();
			int divideW = DungeonMap_Controller.getMapWidth ();
			int divideH = DungeonMap_Controller.getMapHeight ();

			int width = size * divideW;
			int heigt = size * divideH;

			int div_width_cnt = 0;
			int div_height_cnt = 0;

			if (null == m_mask)
			{
				m_mask = GameObject.Instantiate (fieldchipObj);
				m_mask.transform.SetParent (DungeonMap_Controller.getMasklayer());
				m_mask.name = "mask";
				RectTransform rect_t = m_mask.GetComponentInChildren<RectTransform> ();
				rect_t.anchoredPosition3D = Vector3.zero;
			}
				
			// A new full-map texture replaces the old one, so cells cleared by RedrawMaskTexture
			// are drawn again from the codes.
			m_masktexture =  null;
			m_masktexture = new Texture2D (width, heigt);

			Time.timeScale = 2.0f;

			// Per-cell codes: 1 draws the dungeon's area texture, 2 the black texture, and any
			// other value leaves the cell transparent.
			foreach( long mask_id in _MaskInfo )
			{
				int start_x = size * div_width_cnt;
				int start_y = heigt - size * div_height_cnt - size;

				Color[] co = null;

				if(mask_id == 1)
				{
					co = getAreaTexture(_dungeon_id).GetPixels (0, 0, size, size);
					m_masktexture.SetPixels (start_x, start_y, size, size, co, 0);
				}
				else if(mask_id == 2)
				{
					co = getBlackTexture().GetPixels(0, 0, size, size);
					m_masktexture.SetPixels (start_x, start_y, size, size, co, 0);
				}
				else
				{
					co = getClearTexture().GetPixels(0, 0, size, size);
					m_masktexture.SetPixels (start_x, start_y, size, size, co, 0);
				}

				div_width_cnt++;
				if(div_width_cnt >= divideW)
				{
					div_width_cnt = 0;
					div_height_cnt ++;
				}

			}

			Time.timeScale = 1.0f;

			m_masktexture.Apply ();

			Sprite newSpr = Sprite.Create (m_masktexture, new Rect(0f, 0f, width, heigt), new Vector2(0.0f,1.0f) , 1);
			newSpr.texture.filterMode = FilterMode.Point;

			SpriteRenderer spriteRenderer = m_mask.GetComponent<SpriteRenderer> ();
			spriteRenderer.sprite = newSpr;

			m_MaskSpriteRenderer = spriteRenderer;
			// Full opacity undoes any earlier completion fade on the shared renderer.
			m_MaskSpriteRenderer.color = new Color(1f,1f,1f,1f);
		}
	}


	public void MakeSelectMaskTexture( JsonCollection _mapcollisions )
	{


		// Cells whose flag is true stay transparent; all other cells get the select mask texture.
		if(null != _mapcollisions)
		{
			int size = DungeonMap_Controller.getChipSize ();
			int divideW = DungeonMap_Controller.getMapWidth ();
			int divideH = DungeonMap_Controller.getMapHeight ();

			int width = size * divideW;
			int heigt = size * divideH;

			int div_width_cnt = 0;
			int div_height_cnt = 0;

			if (null == m_select_mask)
			{
				m_select_mask = GameObject.Instantiate (fieldchipObj);
				m_select_mask.transform.SetParent ( DungeonMap_Controller.getMasklayer() );
				m_select_mask.name = "select_mask";
				RectTransform rect_t = m_select_mask.GetComponentInChildren<RectTransform> ();
				rect_t.anchoredPosition3D = Vector3.zero;
			}

			m_select_masktexture =  null;
			m_select_masktexture = new Texture2D (width, heigt);
				


			foreach( bool iswarp in _mapcollisions )
			{
				int start_x = size * div_width_cnt;
				int start_y = heigt - size * div_height_cnt - size;

				Color[] co = null;

				if(iswarp == true)
				{
					co = getClearTexture().GetPixels (0, 0, size, size);
					m_select_masktexture.SetPixels (start_x, start_y, size, size, co, 0);
				}
				else
				{
					co = getSelectMaskTexture().GetPixels(0, 0, size, size);
					m_select_masktexture.SetPixels (start_x, start_y, size, size, co, 0);
				}

				div_width_cnt++;
				if(div_width_cnt >= divideW)
				{
					div_width_cnt = 0;
					div_height_cnt ++;
				}

			}

			m_select_masktexture.Apply ();

			Sprite newSpr = Sprite.Create (m_select_masktexture, new Rect(0f, 0f, width, heigt), new Vector2(0.0f,1.0f) , 1);
			newSpr.texture.filterMode = FilterMode.Point;

			SpriteRenderer spriteRenderer = m_select_mask.GetComponent<SpriteRenderer> ();
			spriteRenderer.sprite = newSpr;

			m_select_MaskSpriteRenderer = spriteRenderer;
			// The overlay starts fully transparent; selectmaskblinker sets its alpha once
			// SelectMaskSetActive(true) is called.
			m_select_MaskSpriteRenderer.color = new Color( 1f , 1f , 1f , 0f );
		}
	}


	public void SelectMaskSetActive( bool _isActive )
	{
		if (null != m_select_mask)
		{
			m_select_mask.SetActive (_isActive);

			if( _isActive == true )
			{
				// Stopping by name first keeps a single blinker running; StopCoroutine with a
				// string only stops coroutines started with that same string.
				StopCoroutine ("selectmaskblinker");
				StartCoroutine ("selectmaskblinker");
			}
		}
	}


	/// <summary>
	/// Alpha rises 0.02 per frame to 0.8, then falls 0.01 per frame to 0: about 40 frames up and 80
	/// down. The loop has no exit of its own and ends only when stopped by name or when this
	/// component's object is disabled.
	/// </summary>
	private IEnumerator selectmaskblinker( )
	{
		bool isblink = true;
		float alp = 0.0f;
		bool isup = false;

		while (isblink)
		{
			if (null != m_select_MaskSpriteRenderer)
			{
				if (isup == true) {
					alp += 0.02f;
					if (alp >= 0.8f) {
						alp = 0.8f;
						isup = false;
					}
				} else {
					alp -= 0.01f;
					if (alp <= 0.0f) {
						alp = 0.0f;
						isup = true;
					}
				}

				m_select_MaskSpriteRenderer.color = new Color( 1f , 1f , 1f , alp);
			}

			yield return null;
		}

		yield break;
	}

	//プレイヤー座標再描画
	public void RedrawMaskTexture(int _offsetX, int _offsetY)
	{
		// Clears a 3×3-cell block centred on the given cell, clipped at the texture edges, and
		// needs MakeMaskTexture to have run. With chip 48 on a 10×10 map, cell (0,0) starts at
		// (0,432) and clears x 0 to 96 and y 384 to 480, a 96×96 area.
		int size = DungeonMap_Controller.getChipSize ();
		int divideW = DungeonMap_Controller.getMapWidth ();
		int divideH = DungeonMap_Controller.getMapHeight ();

		int width = size * divideW;
		int heigt = size * divideH;

		int start_x = size * _offsetX;
		int start_y = heigt - size * _offsetY - size;

		Color[] co = null;

		int clear_x = Mathf.Max (0, start_x - size);
		int clear_y = Mathf.Max (0, start_y - size);
		int clear_w = Mathf.Min (width, start_x + size*2) - clear_x;
		int clear_h = Mathf.Min (heigt, start_y + size*2) - clear_y;

		// The clipped block is at most three chips per side, so reading it from the corner of the
		// 3-chip clear texture fits.
		co = getClearTexture2().GetPixels (0, 0, clear_w, clear_h);
		m_masktexture.SetPixels (clear_x , clear_y , clear_w, clear_h, co, 0);

		m_masktexture.Apply ();
	}



	//クエスト完了演出開始
	public void RedrawMaskCompletedInit()
	{

		// Does nothing until MakeMaskTexture has built the fog texture and its renderer.
		if(null == m_masktexture || null == m_MaskSpriteRenderer)return;

		StopCoroutine ("RedrawMaskCompleted");
		StartCoroutine ("RedrawMaskCompleted");
	}


	//クエスト完了演出（マスク画像を透明にしていく）
	public IEnumerator RedrawMaskCompleted()
	{
		// Fades the fog from alpha 1 by 0.05 per frame, reaching 0 after about 20 frames, then
		// sets isMaskCompletedChange. The flag stays set until MakeMaskTexture runs, so a second
		// call before that returns at once without changing the colour.
		if(null == m_masktexture || null == m_MaskSpriteRenderer)yield break;

		float alpha = 1.0f;

		while(isMaskCompletedChange == false){

			alpha -= 0.05f;
			if(alpha <= 0.0f)
			{
				alpha = 0.0f;
				isMaskCompletedChange = true;
			}

			m_MaskSpriteRenderer.color = new Color(1f,1f,1f,alpha);

			yield return null;
		}
		yield break;
	}

}
