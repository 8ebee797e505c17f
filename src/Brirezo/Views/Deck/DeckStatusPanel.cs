/*
 * Fills a deck card's status panel from a Card: job icon and rank stars, name, level, normal and
 * boss-battle policy text, and front and back skill names with attribute icons. Validate is the
 * single entry point and can be called again for another card, because each element it touches is
 * overwritten or re-shown every time. Show and Hide only toggle the panel's own GameObject. The
 * boss policy text is always filled in; the LargeBossType argument only decides whether it and its
 * title are drawn bright or greyed out.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Services;
using Brirezo.Helpers;
using Brirezo.Components.UI;
using Brirezo.Commands;

namespace Brirezo.Views.Deck
{
public class DeckStatusPanel : MonoBehaviour
{
/// <summary>
/// Chooses the tint of the boss policy in Validate: BEFORE_EVENT and NOTDEBUT grey it out, and
/// DEBUT shows it in white.
/// </summary>
public enum LargeBossType{
	BEFORE_EVENT,
	NOTDEBUT,
	DEBUT
};

public JobIcon jobIconUI;
public JobRankStars jobRankStarsUI;
public CardNameIndicator cardNameUI;

public Text cardLvUI;
public Text policyUI;
public Text policyUI_largeBoss;
public UnityEngine.UI.Image policyUI_largeBossTitle;
public GameObject policyUI_paramB;

public Text frontSkillUI;
public Text backSkillUI;

public IconShower frontSkillIcon;
public IconShower backSkillIcon;


/// <summary>
/// Mid-grey and white, both fully opaque; Validate applies one of them to both the boss policy text
/// and its title image.
/// </summary>
Color policyTextColor_disable = new Color(0.5f,0.5f,0.5f,1);
Color policyTextColor_enable = new Color(1f,1f,1f,1);

//***********************************************************
// Public
//***********************************************************
public void Validate(Card card, LargeBossType largebossType = LargeBossType.BEFORE_EVENT)
{
jobIconUI.Initialize(card.jobId);
jobRankStarsUI.Refresh(card.jobRank, card.maxJobRank);
cardNameUI.Change(card);


cardLvUI.text = card.level.ToString();

policyUI_paramB.SetActive(true);
policyUI.text = CardHelper.GetPolicy(card.policyType);
policyUI_largeBoss.text = CardHelper.GetPolicy(card.vsBossPolicyType);


switch(largebossType){
case LargeBossType.NOTDEBUT:
case LargeBossType.BEFORE_EVENT:
policyUI_largeBoss.color = policyTextColor_disable;
policyUI_largeBossTitle.color = policyTextColor_disable;
break;

case LargeBossType.DEBUT:
policyUI_largeBoss.color = policyTextColor_enable;
policyUI_largeBossTitle.color = policyTextColor_enable;
break;
}




frontSkillUI.text = card.GetFrontSkillName();
backSkillUI.text = card.GetBackSkillName();

// The attribute is read from the card's weapon JSON, and only a value above zero shows the icon;
// the number itself becomes the icon's state string, so 3 is passed as "3".
var frontSkillAttribute = (int)card.weapon["front_skill"]["attribute"];
if (frontSkillAttribute > 0) {
	frontSkillIcon.gameObject.SetActive(true);
	frontSkillIcon.Refresh(frontSkillAttribute.ToString());
}else{
	// Once hidden here, the branch above shows the icon again for a later card with an
	// attribute.
	frontSkillIcon.gameObject.SetActive(false);
}

var backSkillAttribute = (int)card.weapon["back_skill"]["attribute"];
if (backSkillAttribute > 0) {
	backSkillIcon.gameObject.SetActive(true);
	backSkillIcon.Refresh(backSkillAttribute.ToString());
}else{
	backSkillIcon.gameObject.SetActive(false);
}
}

public void Show()
{
gameObject.SetActive(true);
}

public void Hide()
{gameObject.SetActive(false);
}
}
}
