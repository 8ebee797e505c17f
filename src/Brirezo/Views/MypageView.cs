/*
 * Holds scene references for the my-page screen, such as its secretary, background, BGM, alerts,
 * menus, poster and maintenance objects, for an action to drive. Its single method shows or hides
 * the sub-menu information object.
 */
using Or.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Helpers;
using UniRx;
using Or.DI;
using Or.Serialization;
using UniLinq;
using Brirezo.Views.Mypage;

namespace Brirezo.Views
{
  public class MypageView : Brirezo.Core.View
  {
    public MypageSecretary secretary;
    public MypageBackground background;
    public MyPageBgm mypage_BGM;
    public MypageAlerts mypage_Alert;
    public MypageCampaignBaloon campain_baloon;
    public LeftMenu leftMenu;
    public FooterMenu footerMenu;
    public HeaderMenu headerMenu;
    public GameObject resource;
	public Button subMenuButton;
	public GameObject subMenuInformation;
	public Or.UI.LWFPlayer arrow;
	public UnityEngine.UI.ScrollRect leftMenuScroll;

	public GameObject maintenance;
	public GameObject PosterObj = null;

	public PopupHeader PosterHeader = null;
	public Image posterImage;
	public Button PosterButton;

	public bool isButtonClick;
	
	public void setSubMenuInformation(bool _isActive) {
		subMenuInformation.SetActive(_isActive);
	}
}
}
