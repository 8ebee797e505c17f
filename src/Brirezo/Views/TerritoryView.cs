/*
 * Declares the Unity view components for the territory buildings (atelier, office, workshop,
 * publicity, resource field) and for their popups and dialogs. Most classes only hold public,
 * serialized references to child UI parts for other code to fill in and wire up. The four building
 * views have a method that deactivates their child panels. Two of those views also cache their
 * CanvasGroup. TerritoryBuyResourceView switches its buttons between two states from a single
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Views.Item;
using Brirezo.Views.Territory;

namespace Brirezo.Views
{
	//-------------------------------------------
	// 建築物アトリエ
	//-------------------------------------------
	[RequireComponent (typeof(CanvasGroup))]
	public class AtelierBuildingView : Brirezo.Core.View
	{
		/// <summary>
		/// These four child panels are the ones DisabledObj deactivates; bg, title and closeButton
		/// are not in that set.
		/// </summary>
		public AtelierInfo atelierInfo;
		public ExpanderDetach expanderDetach;
		public ExpanderSet expanderSet;
		public ExpanderStrong expanderStrong;
		public GameObject bg;
		public Button closeButton;

		/// <summary>
		/// Backing cache for canvasGroup; it stays null until the property is first read.
		/// </summary>
		private CanvasGroup m_canvasGroup;

		//子パーツ  title
		public GameObject title;

		public CanvasGroup canvasGroup {
			get {
				// The first read calls GetComponent and stores the result, and later reads reuse
				// it. Unity's overloaded null check also treats a destroyed component as null,
				// which triggers a fresh lookup. RequireComponent on the class makes Unity add a
				// CanvasGroup when this component is added, so the lookup has something to find.
				return m_canvasGroup != null ? m_canvasGroup : m_canvasGroup = GetComponent<CanvasGroup> ();
			}
		}

		/// <summary>
		/// Deactivates all four atelier panels in one call, so none of them is visible afterwards.
		/// Other GameObjects on the view keep their active state.
		/// </summary>
		public void DisabledObj()
		{
			atelierInfo.gameObject.SetActive(false);
			expanderDetach.gameObject.SetActive(false);
			expanderSet.gameObject.SetActive (false);
			expanderStrong.gameObject.SetActive (false);

		}
	}

    public class AtelierEquipFilterPopupView : Brirezo.Core.View {
		// アトリエでの装備フィルタポップアップ
        public EquipFilterKindButton filterButtons;
        public SortSelectPanel sortSelectPanel;
		public JobFilterSelectPanel jobFilterSelectPanel;
        public EquipFilterSelectPanel equipFilterSelectPanel;
		public Button entryButton;
        public PopupHeader header;
    }

	//--------------------
	// アトリエのエキスパンダーに関する画面ポップアップ
	//--------------------

    public class AtelierExpanderFilterPopupView : Brirezo.Core.View {
		// アトリエでのエキスパンダーフィルタポップアップ
        public SortSelectPanel sortSelectPanel;
		public ExpanderFilterSelectPanel expanderFilterSelectPanel;
		public Button entryButton;
        public PopupHeader header;
    }

	/// <summary>
	/// 外すダイアログ view
	/// </summary>
	public class ExpanderDetachAnimationView : Brirezo.Core.View
	{
		public LWFPlayer charaPlayer;
	}

	/// <summary>
	/// 外すダイアログ view
	/// </summary>
	public class ExpanderDetachConfirmView : Brirezo.Core.View {
		
		/// <summary>
		/// The befor* and after* fields use the same part types, so the dialog can show one
		/// equipment and its expander icons in two states. Nothing here fixes the lengths of the
		/// two icon arrays.
		/// </summary>
		public EquipmentDetailPanel beforEquipment;
		public EquipmentDetailPanel afterEquipment;
		public ExpanderSetIcon[] beforExpanders;
		public ExpanderSetIcon[] afterExpanders;
		public Button closeButton;
		public Button returnButton;
		public Button confirmButton;

	}


	/// <summary>
	/// 外す確認ダイアログ view
	/// </summary>
	public class ExpanderDetachResultView : Brirezo.Core.View
	{

		public Button closeButton;
		public Button confirmButton;
	}

	/// <summary>
	/// 装着ダイアログ view
	/// </summary>
	public class ExpanderSetAnimationView : Brirezo.Core.View
	{
		public LWFPlayer charaPlayer;
		public ImageLazyLoader img;
	}

	/// <summary>
	/// 装着ダイアログ view
	/// </summary>
	public class ExpanderSetConfirmView : Brirezo.Core.View {
		
		/// <summary>
		/// Same field layout as ExpanderDetachConfirmView, so code that fills one can follow the
		/// same steps for the other.
		/// </summary>
		public EquipmentDetailPanel beforEquipment;
		public EquipmentDetailPanel afterEquipment;
		public ExpanderSetIcon[] beforExpanders;
		public ExpanderSetIcon[] afterExpanders;
		public Button closeButton;
		public Button returnButton;
		public Button confirmButton;

	}


	/// <summary>
	/// 装着確認ダイアログ view
	/// </summary>
	public class ExpanderSetResultView : Brirezo.Core.View
	{
		/// <summary>
		/// UI and player are separate references, so the result panel and the LWF animation can be
		/// shown or hidden independently.
		/// </summary>
		public GameObject UI;
		public LWFPlayer player;
		public Button closeButton;
		public Button confirmButton;
		public EquipmentDetailPanel equipment;
		public ExpanderSetIcon[] expanders;
	}

	/// <summary>
	/// 強化ダイアログ view
	/// </summary>
	public class ExpanderStrongAnimationView : Brirezo.Core.View
	{
		public LWFPlayer charaPlayer;
	}
	/// <summary>
	/// 強化確認ダイアログ view
	/// </summary>
	public class ExpanderStrongConfirmView : Brirezo.Core.View
	{
	    /// <summary>
	    /// The "before" side uses ExpanderDetailPanel and the "after" side uses
	    /// ExpanderStrongDetailPanel, so the two sides are filled through different component
	    /// types.
	    /// </summary>
	    public ExpanderDetailPanel beforExpander;
		public ExpanderStrongDetailPanel afterExpander;
		public GameObject runes;
		public ImageLazyLoader[] runeIcons;
		public GameObject[] kinkinTexts;
		public Text lostRateText;
		public Components.UI.ImageSelector ItemUseIcon;
		/// <summary>
		/// The low and high item options each come as a matching trio: an active-state object, a
		/// count text and a button.
		/// </summary>
		public GameObject itemUsePopup;
		public GameObject lowItemActive;
		public GameObject highItemActive;
		public Text lowItemCurrentText;
		public Text highItemCurrentText;
		public Button closeButton;
		public Button returnButton;
		public Button confirmButton;
		public Button itemUseButton;
		public Button lowItemButton;
		public Button highItemButton;
    }


	/// <summary>
	/// 強化確認ダイアログ view
	/// </summary>
	public class ExpanderStrongResultView : Brirezo.Core.View {

		public GameObject UI;
		public LWFPlayer player;
		public Button closeButton;
		public Button confirmButton;
		/// <summary>
		/// success, lost and keep are three separate GameObjects. lostIcon and keepIcon belong to
		/// the last two, so the code showing a result decides which of them are active.
		/// </summary>
		public ExpanderDetailPanel expander;
		public ImageLazyLoader lostIcon;
		public ImageLazyLoader keepIcon;
		public GameObject success;
		public GameObject lost;
		public GameObject keep;
	}

	//-------------------------------------------
	// 建築物事務所
	//-------------------------------------------
	[RequireComponent (typeof(CanvasGroup))]
	public class OfficeBuildingView : Brirezo.Core.View
	{
		/// <summary>
		/// The first five of these panels are the ones DisabledObj deactivates; background is a
		/// separate reference that the method does not touch.
		/// </summary>
		public OfficeInfo officeInfo;
		public PartyUp partyUp;
		public LevelUp levelUp;
		public CharaUp charaUp;
		public SkillInfo skill;
		public MypageBackground background;
		public Button closeButton;

		private CanvasGroup m_canvasGroup;

		//子パーツ  title
		public GameObject bg;
		/// <summary>
		/// bg and title are child parts that DisabledObj leaves untouched.
		/// </summary>
		public GameObject title;

		public CanvasGroup canvasGroup {
			get {
				// Same lazy cache as AtelierBuildingView.canvasGroup; this class also carries
				// RequireComponent for CanvasGroup.
				return m_canvasGroup != null ? m_canvasGroup : m_canvasGroup = GetComponent<CanvasGroup> ();
			}
		}

		/// <summary>
		/// Deactivates officeInfo, partyUp, levelUp, charaUp and skill. background, bg, title and
		/// closeButton keep their current state.
		/// </summary>
		public void DisabledObj()
		{
			officeInfo.gameObject.SetActive(false);
			partyUp.gameObject.SetActive(false);
			levelUp.gameObject.SetActive (false);
			charaUp.gameObject.SetActive(false);
			skill.gameObject.SetActive(false);



		}

	}

	//-------------------------------------------
	// 建築物 : 工房
	//-------------------------------------------
	public class ProductBuildingView : Brirezo.Core.View
	{
		public ProductInfo info;
		public LevelUp levelUp;
		public Assign assign;
		public EquipmentMake equipmentMake;
		public Button closeButton;
		public Button allRemoveButton;
		/// <summary>
		/// Spelled DisableObj here, while the atelier, office and publicity views use DisabledObj,
		/// so callers must use the name of the matching view. It deactivates info, levelUp, assign
		/// and equipmentMake.
		/// </summary>
		public void DisableObj(){
			info.gameObject.SetActive (false);
			levelUp.gameObject.SetActive (false);
			assign.gameObject.SetActive (false);
			equipmentMake.gameObject.SetActive (false);
		}
	
	}

	//工房 → 装備作成 ボタンでの確認画面
	public class ProductConFirmationView : Brirezo.Core.View{
		public ImageLazyLoader equipIcon;
		public JobIcon jobIcon;
		public Text equipName;
		public EquipResources equipResources;
		public GameObject rareItems;
		public ImageLazyLoader[] rareItemIcons;
		public Text[] rareItemCounts;
		public GameObject rareItemTitle;
		/// <summary>
		/// proficiency is the container GameObject, and proficiencyGauge is the component that
		/// shows the value inside it.
		/// </summary>
		public GameObject proficiency;
		public ProficiencyGauge proficiencyGauge;

		public Button closeButton;
		public Button productButton;
		/// <summary>
		/// caution is a plain GameObject, so showing or hiding the warning is just a matter of its
		/// active state.
		/// </summary>
		public GameObject caution;

	}

	//-------------------------------------------
	// 建築物 : 宣伝部
	//-------------------------------------------
	public class PublicityBuildingView : Brirezo.Core.View
	{
		public PublicityInfo info;
		public LevelUp levelup;
		public Assign assign;
		public PublicityMake publicityMake;
		public Button closeButton;
		public Button allRemoveButton;
		/// <summary>
		/// Deactivates info, levelup and publicityMake only; assign and the two buttons keep
		/// whatever state they had.
		/// </summary>
		public void DisabledObj(){
			info.gameObject.SetActive (false);
			levelup.gameObject.SetActive (false);
			publicityMake.gameObject.SetActive (false);
		}
	
	}

	//宣伝ポップアップでの確認画面
	public class PublicityMakeComfirmationView : Brirezo.Core.View{

		public UnityEngine.UI.Image charaImg;
		/// <summary>
		/// wordSprite and wordSuffixSprite are two separate PublicityWordSprite parts, one for the
		/// word and one for its suffix.
		/// </summary>
		public PublicityWordSprite wordSprite;
		public PublicityWordSprite wordSuffixSprite;
		public Text companyName;
		public Text descriotion;
		public Button closeButton;
		public Button makeButton;
	
	}
	//宣伝ポップアップでのプレビュー画面
	public class PublicityPreviewView : Brirezo.Core.View{

		/// <summary>
		/// Carries the same picture, word and company-name parts as PublicityMakeComfirmationView,
		/// without the description text or make button.
		/// </summary>
		public UnityEngine.UI.Image charaImg;
		public PublicityWordSprite wordSprite;
		public PublicityWordSprite wordSuffixSprite;
		public Text companyName;
		public Button closeButton;
	}

	//-------------------------------------------
	// 建築物 : リソース (畑)
	//-------------------------------------------
	public class ResourceBuildingView : Brirezo.Core.View
	{
		public ResourceInfo info;
		public LevelUp levelUp;
		public Assign assign;
		public Lineup lineup;
		public Button closeButton;
		public Button allRemoveButton;
		public LWFPlayer arrow;
		/// <summary>
		/// Deactivates info, levelUp, assign and lineup; the arrow LWFPlayer and the buttons are
		/// left as they are.
		/// </summary>
		public void DisableObj(){
			info.gameObject.SetActive (false);
			levelUp.gameObject.SetActive (false);
			assign.gameObject.SetActive (false);
			lineup.gameObject.SetActive (false);
		}
	
	}

	//-------------------------------------------
	// 土地拡張の確認ダイアログ view
	//-------------------------------------------
	public class TerritoryAssignLimitReleaseView : Brirezo.Core.View {
		
		/// <summary>
		/// ok and ng are alternative GameObjects, and needCount and ngNeedCount are the need texts
		/// that go with them.
		/// </summary>
		public Text nowAssignCount;
		public Text addAssignCount;
		public Text needCount;
		public Text ngNeedCount;
		public Button releaseButton;
		public Button spBuyButton;
		public Button closeButton;
		public GameObject ok;
		public GameObject ng;
		public LWFPlayer arrow;
	}

	//-------------------------------------------
	// 土地拡張の購入画面view
	//-------------------------------------------
	public class TerritoryBuyResourceView : Brirezo.Core.View
	{
		public Button closeButton;
		public Button recoverButton;
		public Button spBuyButton;
        public LineupResourceIcon resourceIcon;
		public Text resourceName;
    	public Text resourceCount;
		public Text needCount;
    	public Text caution;

		/// <summary>
		/// The flag picks one of two states, and after either branch exactly one of recoverButton
		/// and spBuyButton is active. For example, SetResourceDetail(true) hides caution, shows
		/// recoverButton and hides spBuyButton. SetResourceDetail(false) shows caution and
		/// spBuyButton and hides recoverButton. The other fields are not changed here.
		/// </summary>
		public void SetResourceDetail(bool flg){
			if(flg){
				caution.gameObject.SetActive(false);
				recoverButton.gameObject.SetActive(true);
				spBuyButton.gameObject.SetActive(false);
			}else{
				caution.gameObject.SetActive(true);
				recoverButton.gameObject.SetActive(false);
				spBuyButton.gameObject.SetActive(true);
				
			}

		}

	}

	/// <summary>
	/// Declares no members of its own; everything it offers comes from Brirezo.Core.View.
	/// </summary>
	public class TerritoryCardBoxListView : Brirezo.Core.View
	{
	}


	//-------------------------------------------
	// 工房フィルタポップアップ
	//-------------------------------------------
	public class TerritoryEquipFilterPopupView : Brirezo.Core.View {
        /// <summary>
        /// Unlike AtelierEquipFilterPopupView, this popup uses an EquipJobFilterButton for job
        /// filtering and has no sort panel.
        /// </summary>
        public EquipFilterKindButton filterButtons;
        public EquipJobFilterButton jobButtons;
		public Button entryButton;
        public PopupHeader header;
	}

	//-------------------------------------------
	// エラーポップアップ
	//-------------------------------------------
	public class TerritoryEquipMakeErrorPopupView : Brirezo.Core.View {
		public Text errorMessage;
		public PopupHeader header;
	}

	//-------------------------------------------
	// 施設の強化ポップアップファイル
	//-------------------------------------------
	public class TerritoryNowLevelUpView : Brirezo.Core.View
	{
		public LWFPlayer arrow;
		public GameObject nowBuilding;
		public GameObject nextBuilding;
		public Text nowTime;
		public Text nextTime;
		/// <summary>
		/// okMagic and ngMagic are alternative GameObjects, each with its own count text;
		/// haveMagicCount is a separate text.
		/// </summary>
		public GameObject okMagic;
		public GameObject ngMagic;
		public Text okMagicCount;
		public Text ngMagicCount;
		public Text haveMagicCount;
		public Text nowLevel;
		public Text nextLevel;
		public Button levelUpButton;
		public Button buyButton;
		public Button closeButton;
	}

	/// <summary>
	/// 装備製造の演出アニメ
	/// </summary>
	public class TerritoryProduceAnimationView : Brirezo.Core.View
	{
		/// <summary>
		/// Two LWFPlayer references, one named for the character animation and one for the shine
		/// animation.
		/// </summary>
		public LWFPlayer charaPlayer;
		public LWFPlayer shinePlayer;
	}


	/// <summary>
	/// 装備製造の結果表示
	/// </summary>

	public class TerritoryProductResultView : Brirezo.Core.View
	{
		
		public GameObject UI;
		/// <summary>
		/// equipImg is a plain UnityEngine.UI.Image, whereas equipIcon on ProductConFirmationView
		/// loads lazily through ImageLazyLoader.
		/// </summary>
		public UnityEngine.UI.Image equipImg;
		public JobIcon jobIcon;
		public EquipStatus normalStatus;
		public GameObject effectTitle;
		public EquipEffectStatus effectStatus;
		public LWFPlayer player;
		public Text equipName;
		/// <summary>
		/// frontSkills and backSkills are container GameObjects, each holding one text;
		/// specialEffect and specialEffectText follow the same pairing.
		/// </summary>
		public GameObject frontSkills;
		public Text frontSkill;
		public GameObject backSkills;
		public Text backSkill;
		public Button closeButton;
		public Button productButton;
		public GameObject specialEffect;
		public Text specialEffectText;
		/// <summary>
		/// LockButton and LockIcon are separate references, so the icon's visibility is set apart
		/// from the button.
		/// </summary>
		public Button LockButton;
		public GameObject LockIcon;

		public SpecialEffectParams spEFparam;
		public GameObject proficiency;
		public ProficiencyGauge proficiencyGauge;
	}
}
