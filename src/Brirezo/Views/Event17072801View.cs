/*
 * Inspector references for the main grill event screen: grill and charcoal images, the fuel count
 * and add-fuel controls, hint balloons, and the grill item prefab with its root transforms. It
 * also holds LWF animations for the background, ignition and extinguishing, the top buttons, and
 * the header with the magic gauge.
 */
using UnityEngine.UI;
using Or.UI;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Helpers;
using UnityEngine;
using Brirezo.Models;
using Brirezo.Types;

namespace Brirezo.Views
{
    public class Event17072801View : Brirezo.Core.View
    {
    	public ImageLazyLoader titleImage;
    	//炭火
    	public GrillAmi GrillAmiImage;
    	public GrillBase GrillBaseImage;
    	public OverLayerFadeOut OverLayerImage;
    	public Text	 text_fuel_Count;
    	public AddFuelButton AddFuel_Button;
    	public Button AddFuel_Button_active;
    	public GameObject AddFuel_Button_inactive;
    	public BaloonHintMessage BaloonHintUI;
    	public OpenHintMessage OpenHintUI;
    	
    	public GameObject GrillItemObj;
    	
    	
    	public RectTransform[] GrillItemRoots; //焼き台のルートオブジェクト
    	public LWFPX LWF_BG;//背景ex
    	
    	//焼き台着火LWF
    	public LWFPX LWF_FIRE_BG;//焼き台を横幅いっぱいにして。コレを上にする。
    	public RectTransform LWF_FIRE_EFFECT_RectT;
    	public GameObject LWF_FIRE_EFFECT_Obj;
    	
    	//焼き台鎮火LWF
    	public LWFPX LWF_SUMI_FAST;
    	public RectTransform LWF_SUMI_EFFECT_RectT;
    	public GameObject LWF_SUMI_EFFECT_Obj;
    	
    	//Top Buttons
    	public Button HowToButton;
    	public Button QuestButton;
    	
    	//TopBarUI
    	public PopupHeader header;
    	public ResourceGauge magicUI;
    	public Button magicButton;
    }
}
