using UnityEngine;
using UnityEngine.UI;

using Brirezo;
using Or.UI;

public class mapShop : MonoBehaviour {

	public	   GameObject shopNewItem;    // ショップのNew!!アイコン　New!!を表示するか
	public	   GameObject shopOpen;       // ショップオープンしているか　オープンしていたら通常のショップアイコン
	public	   GameObject shopLWFobj;     // ショップアイコンのLWF
	public	   GameObject shopOffImage;   // ショップオープンしてないときのアイコン
	public	   Button ShopButton;          // ショップボタン
	public	   LWFPX lwfpx;               // shopLWFobjにつけなきゃいけないやつ
	
	/// <summary>
	/// When enabled, shopOpen follows IsNew, the off image is hidden, the LWF object is shown and
	/// initialised. When disabled, the off image shows, the LWF object is hidden, the New item
	/// badge is cleared, and shopOpen keeps its previous state.
	/// </summary>
	public void Init( bool isEnable, bool IsNew = false){
		if(isEnable){
			if(IsNew){
				shopOpen.SetActive(true);
			}else{
				shopOpen.SetActive(false);
			}
			shopOffImage.SetActive(false);
			shopLWFobj.SetActive(true);
			lwfpx.Init();
		}else{
			shopOffImage.SetActive(true);
			shopLWFobj.SetActive(false);
			setNewItemIcon(false);
		}
	}

	/// <summary>
	/// Clip 1 is used for on and clip 0 for off.
	/// </summary>
	public void setShopMC(bool isOn){
		if(isOn){
			lwfpx.ChangeMC(1);
		}else{
			lwfpx.ChangeMC(0);
		}
	}

	public void setNewItemIcon(bool isNew){
		if(isNew){
			shopNewItem.SetActive(true);
		}else{
			shopNewItem.SetActive(false);
		}
	}
}
