/*
 * Shows the details of one achievement: text fields and a rarity medal are filled from a JSON
 * dictionary, and a figure image is loaded from an asset bundle. ButtonInit wires the buttons and
 * the drag handler, setParam fills the texts and resets the figure to its default position, and
 * ImageLoad stores the id and loads the large sprite. Zooming swaps in an extra-large sprite when
 * one loads, otherwise it keeps the large sprite; it then switches layers and close buttons and
 * raises DataZoomEvent. The Next and Back buttons raise MoveEvent, and the figure can be dragged
 * only while it is zoomed with the large sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.UI;
using Or.Serialization;
using Or.DI;

using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Services;

using Button = UnityEngine.UI.Button;

using Brirezo.Helpers;

/// <summary>
/// AchievementDataItem -
/// </summary>
public class AchievementDataItem : AchievementUIbase
{

	/// <summary>
	/// Name_txt -
	/// </summary>
	[SerializeField]
	private Text Name_txt = default;

	/// <summary>
	/// message_txt -
	/// </summary>
	[SerializeField]
	private Text message_txt = default;


	/// <summary>
	/// condition_txt -
	/// </summary>
	[SerializeField]
	private Text condition_txt = default;

	/// <summary>
	/// attained_at_date_txt -
	/// </summary>
	[SerializeField]
	private Text attained_at_date_txt = default;


	/// <summary>
	/// iconImage -
	/// </summary>
	[SerializeField]
	private Brirezo.Components.UI.Image iconImage = default;

	/// <summary>
	/// medals -
	/// </summary>
	[SerializeField]
	private GameObject[] medals = default;

	/// <summary>
	/// BackButton -
	/// </summary>
	[SerializeField]
	private Button BackButton = default;

	/// <summary>
	/// NextButton -
	/// </summary>
	[SerializeField]
	private Button NextButton = default;

	/// <summary>
	/// ZoomButton -
	/// </summary>
	[SerializeField]
	private Button ZoomButton = default;

	/// <summary>
	/// ZoomCloseButton -
	/// </summary>
	[SerializeField]
	private Button ZoomCloseButton = default;

	/// <summary>
	/// ZoomCloseButton_xl -
	/// </summary>
	[SerializeField]
	private Button ZoomCloseButton_xl = default;

	/// <summary>
	/// ZoomCloseButtonItem -
	/// </summary>
	[SerializeField]
	private GameObject ZoomCloseButtonItem = default;

	/// <summary>
	/// DataItemsRoot -
	/// </summary>
	[SerializeField]
	private GameObject DataItemsRoot = default;
	/// <summary>キャラポジション</summary>
	[SerializeField]
	private Transform CharaPos_Default = default;
	/// <summary>キャラポジション</summary>
	[SerializeField]
	private Transform CharaPos_Zoom = default;

	/// <summary>
	/// ZoomLayerBG -
	/// </summary>
	[SerializeField]
	private GameObject ZoomLayerBG = default;

	/// <summary>ドラッグ部分</summary>
	[SerializeField]
	private FigureDrag FigureDragObj = default;
	/// <summary>ドラッグOK</summary>
	private bool isDragOK;
	/// <summary>
	/// Set by ImageLoad through setLargeSprite. It is put back on iconImage when zoom closes, is
	/// used while zoomed if no extra-large sprite loads, and is emptied by clear.
	/// </summary>
	private Sprite LargeImageSpr;

	/// <summary>ビューの矩形</summary>
	private Rect _viewRect;

	/// <summary>
	/// Raised with the string "Next" or "Back" by the navigation buttons, and only when something
	/// has subscribed.
	/// </summary>
	public event System.Action<string> MoveEvent;

	/// <summary>
	/// Raised with true when zoom opens and false when it closes, after the layers and close
	/// buttons have been switched.
	/// </summary>
	public event System.Action<bool> DataZoomEvent;

	/// <summary>
	/// ButtonInit -
	/// </summary>
	public void ButtonInit()
	{
		// Listeners and the drag handler are added only on the first call, so calling ButtonInit
		// again for each shown achievement does not stack duplicate handlers.
		if(this.isFirst)
		{
			this.isFirst = false;

			this.NextButton.onClick.AddListener(()=>{
				this.OnNextButton();
			});

			this.BackButton.onClick.AddListener(()=>{
				this.OnBackButton();
			});

			this.ZoomButton.onClick.AddListener(()=>{
				this.OnZoomButton();
			});

			this.ZoomCloseButton.onClick.AddListener(()=>{
				this.OnZoomCloseButton();
			});
			this.ZoomCloseButton_xl.onClick.AddListener(()=>{
				this.OnZoomCloseButton();
			});

			// Cached once from the drag area's own rect; OnDrag clamps the drag object's local
			// position to this rect, so a later resize of that area is not picked up.
			this._viewRect = this.FigureDragObj.gameObject.GetComponent<RectTransform>().rect;
			this.FigureDragObj.DragEvent += this.OnDrag;
		}

        // Runs on every call, so each newly shown item starts with dragging off until zoom opens
        // with the large sprite.
        this.isDragOK = false;
	}

	/// <summary>
	/// setParam -
	/// </summary>
	public void setParam(JsonDictionary _itemDic = null)
	{
		// A null dictionary leaves everything unchanged, including figure position and zoom
		// background. A missing key keeps the previous text, which is why clear runs between
		// items.
		if(_itemDic != null){
			//説明
			if (_itemDic.ContainsKey("description")) {
				this.message_txt.text = (string)_itemDic["description"];
			}

			//実績名
			if (_itemDic.ContainsKey("achievement_name")) {
				this.Name_txt.text = (string)_itemDic["achievement_name"];
			}

			//条件
			if (_itemDic.ContainsKey("conditions")) {
				this.condition_txt.text = (string)_itemDic["conditions"];
			}

			//日付
			if (_itemDic.ContainsKey("attained_at")) {
				this.attained_at_date_txt.text = (string)_itemDic["attained_at"];
			}

			//レアリティ
			if(_itemDic.ContainsKey("rarity")) {
				// The rarity value is used directly as the index into medals. Medals switched on
				// earlier are switched off only by clear.
				this.medals[(int)_itemDic["rarity"]].SetActive(true);
			}
            //立ち絵
            this.setCharaPos(false);

            this.ZoomLayerBG.SetActive(false);
        }
	}

	/// <summary>
	/// Icon -
	/// </summary>
	public void ImageLoad(string _achievement_id)
	{
		// An empty id leaves the stored id, LargeImageSpr and the icon as they were.
		if(string.IsNullOrEmpty(_achievement_id) == false)
		{
			this.m_achievement_id = _achievement_id;

			// Must run before the next line, because it sets the LargeImageSpr field that is then
			// shown.
			this.setLargeSprite(_achievement_id);
			
			this.iconImage.sprite = this.LargeImageSpr;
		}
		
	}


	/// <summary>顔パス取得</summary>
    private void setLargeSprite(string _achievement_id)
    {
		// The sprite is stored in LargeImageSpr rather than returned, so ImageLoad and OnDataZoom
		// read it from the field.
		var _path = ImageHelper.GetAchievementFigurePath( _achievement_id, "Large" );
		
		AssetLoadService _service = Or.DI.Container.Get<AssetLoadService>();
		LargeImageSpr = _service.LoadBundleAsset<Sprite>(_path);
    }

	/// <summary>顔パス取得</summary>
    private Sprite getXLargeSprite(string _achievement_id)
    {
		AssetLoadService _service = Or.DI.Container.Get<AssetLoadService>();
		Sprite outImageSpr = null;

		var _path = string.Empty;
		// The generic extra-large variant is tried first. If it does not load, the variant is
		// chosen by the configured age requirement: xlarge_ios for EVERYONE, xlarge_and otherwise.
		// A null result makes OnDataZoom fall back to the large sprite.
		_path = ImageHelper.GetAchievementSpecialFigurePath( _achievement_id, "Large", ImageHelper.AchievementSpecialFigureType.xlarge );

		outImageSpr = _service.LoadBundleAsset<Sprite>(_path);

		if(outImageSpr == null){
			Brirezo.Core.Engine _engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
			if( _engine.config.general.AGE_REQUIREMENTS == Brirezo.Types.AgeRequirements.EVERYONE ){
				_path = ImageHelper.GetAchievementSpecialFigurePath( _achievement_id, "Large", ImageHelper.AchievementSpecialFigureType.xlarge_ios );
				outImageSpr = _service.LoadBundleAsset<Sprite>(_path);
			}else{
				_path = ImageHelper.GetAchievementSpecialFigurePath( _achievement_id, "Large", ImageHelper.AchievementSpecialFigureType.xlarge_and );
				outImageSpr = _service.LoadBundleAsset<Sprite>(_path);
			}
		}

		return outImageSpr;
    }    

    /// <summary>キャラ位置</summary>
	private void setCharaPos(bool _isZoom = false)
    {
        if(_isZoom)
        {
            this.iconImage.gameObject.transform.SetParent(this.CharaPos_Zoom);
        }else{
            this.iconImage.gameObject.transform.SetParent(this.CharaPos_Default);
        }

        // GetComponentInChildren checks the icon object itself before its children. The figure
        // gets a fixed 750x600 size and is centred on its new parent.
        var _rect = this.iconImage.gameObject.GetComponentInChildren<RectTransform>();
        _rect.sizeDelta = new Vector2(750.0f, 600.0f);
        _rect.anchoredPosition3D = Vector3.zero;
    }

    /// <summary>キャラ位置 特別なもの</summary>
	private void setCharaPos_Xlarge(bool _isZoom = false)
    {
        if(_isZoom)
        {
            this.iconImage.gameObject.transform.SetParent(this.CharaPos_Zoom);

            var _rect = this.iconImage.gameObject.GetComponentInChildren<RectTransform>();
            // The extra-large figure uses a fixed 1056x594 size with a (2,-3) offset under the
            // zoom anchor. When not zoomed, this method passes straight to setCharaPos.
            _rect.sizeDelta = new Vector2(1056, 594);
            _rect.anchoredPosition3D = new Vector3(2,-3,0);
        }else{
            this.setCharaPos(_isZoom);
        }


    }

	public void OnNextButton()
	{
		
		// Raising an event that has no subscribers would throw, hence the null check.
		if(this.MoveEvent != null)
		{
			this.MoveEvent("Next");
		}
	}

	public void OnBackButton()
	{
		if(this.MoveEvent != null)
		{
			this.MoveEvent("Back");
		}
	}

	public void OnZoomButton()
	{
		this.OnDataZoom(true);
	}

	public void OnZoomCloseButton()
	{
		this.OnDataZoom(false);
	}

	/// <summary>クリア</summary>
	public void clear()
	{
		// Also empties the stored id, so a later zoom skips the extra-large lookup and uses the
		// now-null large sprite.
		this.message_txt.text = string.Empty;
		this.Name_txt.text = string.Empty;
		this.condition_txt.text = string.Empty;
		this.attained_at_date_txt.text = string.Empty;
		this.m_achievement_id = string.Empty;
		this.iconImage.sprite = null;
		this.LargeImageSpr = null;


		foreach(var medal in this.medals)
		{
			medal.SetActive(false);
		}

	}

	/// <summary>
	/// Dragging is enabled only for a zoom shown with the large sprite. With XL, only
	/// ZoomCloseButton_xl is shown; otherwise ZoomCloseButtonItem and ZoomCloseButton are shown.
	/// Closing hides all three.
	/// </summary>
	private void setZoomCloseButton(bool _isActive, bool _isXL = false)
	{
		if(!_isXL){
			this.isDragOK = _isActive;
		}else{
			this.isDragOK = false;
		}


		if(!_isXL){
			this.ZoomCloseButtonItem.SetActive(_isActive);
			this.ZoomCloseButton.gameObject.SetActive(_isActive);
			this.ZoomCloseButton_xl.gameObject.SetActive(false);
		}else{			
			this.ZoomCloseButton_xl.gameObject.SetActive(_isActive);
			this.ZoomCloseButtonItem.SetActive(false);
			this.ZoomCloseButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// OnDataZoom -
	/// </summary>
	private void OnDataZoom(bool _isActive)
	{
		// For example, opening zoom for id "a1": if getXLargeSprite returns a sprite, it is shown
		// with the XL layout and isXl is true, so only the xl close button appears and dragging
		// stays off. If it returns null, the large sprite is zoomed and dragging turns on.
		Sprite outImageSpr = null;

		var isXl = false;
		if(_isActive){//拡大するとき
			if(!string.IsNullOrEmpty(this.m_achievement_id)){
				outImageSpr = getXLargeSprite(this.m_achievement_id);
			}

			if(outImageSpr != null){
				this.iconImage.sprite = outImageSpr;
				this.setCharaPos_Xlarge(_isActive);

				isXl = true;
			}else{
				this.iconImage.sprite = this.LargeImageSpr;	
				this.setCharaPos(_isActive);
			}
		}else{//閉じるとき
			
			this.iconImage.sprite = this.LargeImageSpr;
			this.setCharaPos(_isActive);

		}
		

		// The zoom background and the detail panel are always shown opposite to each other.
		this.ZoomLayerBG.SetActive(_isActive);
		this.DataItemsRoot.SetActive(!_isActive);
		this.setZoomCloseButton(_isActive, isXl);

		if(this.DataZoomEvent != null)
		{
			this.DataZoomEvent(_isActive);
		}
	}

    /// <summary>DragMessage </summary>
    private void OnDrag(Vector2 delta)
    {
        if (!this.isDragOK)
        {
            return;
        }

        // The delta is in world units, so the moved point is taken into the parent's local space.
        var t = this.FigureDragObj.gameObject.transform;
        var pos = t.parent.InverseTransformPoint(t.position + (Vector3)delta);
        // The clamp uses the rect cached in ButtonInit, in parent-local units. For example, with
        // x=-375 and width 750, x is held within -375 to 375.
        pos.x = Mathf.Clamp(pos.x, this._viewRect.x, this._viewRect.x + this._viewRect.width);
        pos.y = Mathf.Clamp(pos.y, this._viewRect.y, this._viewRect.y + this._viewRect.height);
        t.localPosition = pos;

    }

	/// <summary>
	/// Cleared by the first ButtonInit call, so wiring happens once per instance.
	/// </summary>
	private bool isFirst = true;
	/// <summary>
	/// achievement_id -
	/// </summary>
	private string m_achievement_id = string.Empty;
}
