/*
 * Holds the deck screen's scene references and a few drawing helpers. ViewValidateCardBox sets the
 * job filter and sort on the card box's filter control, then refreshes the list and calls
 * OnResetIcon for each icon. ToggleLookFrontButton flips the look-front button's image.
 */
using DG.Tweening;
using Or.DI;
using Or.Serialization;
using Or.UI;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Components.UI;
using Brirezo.Views.Deck;

namespace Brirezo.Views
{
public class DeckView : Brirezo.Core.View
{
public PopupHeader header;

public Brirezo.Components.Unit		unitPrefab;

public SpriteRenderer	deckBg;

public CardBoxListSimple cardBoxList;

// 無効化ボード
public GameObject		disableBoard;

//選択していないデッキを無効化する為のボード
public GameObject		disableBoard_NotSelect;

//BattleGrid下部に表示されるのフラグ
public DeckFlags			deckFlags;

// デッキバトル表示用
public GameObject		battleCanvas;
public BattleGrid		battleGrid;

public Text		deckIndexText;

public Text policyText;
public Text policyText_largeBoss;
public Text policyTitle_largeBoss;
public GameObject PolicyLarge;

public Button lookFrontButton;
public Button removeButton;
public Button changeLeaderButton;
public DeckStatusPanel deckStatusPanel;
public DeckStatusPanel deckStatusPanelRight;

public UnityEngine.UI.Image slotMaxImage;
public Button deckSaveLoadButton;
//***********************************************************
// Public
//***********************************************************
// 上部カードボックスの描画
public void ViewValidateCardBox(SortType sortType, int jobId, Card[] list)
{
// The filter control is cast to JobFilterButton, and its job and sort are set before Refresh so
// the list is drawn with them.
var baseFilter = (JobFilterButton)cardBoxList.filterButtonUI;
baseFilter.filteringJobId = jobId;
baseFilter.sortType = sortType;

cardBoxList.Refresh(list, OnResetIcon);
}

public void ToggleLookFrontButton(bool isFront)
{
var image = lookFrontButton.GetComponent<StateImage>();
// The image shows the opposite side: true sets "back" and false sets "front".
image.state = isFront ? "back" : "front";
}


//***********************************************************
// Private
//***********************************************************
private void OnResetIcon(CardBoxIcon icon, Card card)
{icon.Initialize(card, false);

}
}
}
