/*
 * Runs the deck editing screen, where cards from the owned card box are placed into, moved between
 * and removed from deck slots shown on a battle grid. OnViewLoad fetches every owned card and the
 * deck chosen in the user settings over RPC, wires the card box, deck flags, flick gestures, grid
 * pointer events and header buttons, then runs the Validate methods to draw everything. Selection
 * state is shared by the handlers: either a card box card (m_selectedCard) or a grid cell
 * (m_selectedCellIndex, m_selectedDeckCard, m_selectedDeckIndex). Each slot change goes through a
 * server command, and its reply replaces the local deck and card arrays before the same Validate
 * chain redraws the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using Or.DI;
using Or.Events;
using Or.Serialization;
using Or.UI;
using UnityEngine.UI;
using UniRx;

using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Views.Deck;

using Color      = UnityEngine.Color;
using Unit       = Brirezo.Components.Unit;
using Array      = System.Array;

namespace Brirezo.Views {
  public class DeckAction : Action<DeckView> {
    /// <summary>
    /// Chooses which card box overlay ChangeCardListIntaractable shows: the slot-full board or the
    /// not-selected board.
    /// </summary>
    private enum DisBoardParams
    {
        SLOT_MAX = 0,
        NOT_SELECT = 1,
    }

    /// <summary>
    /// Deck capacity: m_isSlotMax compares the deck's card count against it, and the slot guards in
    /// SetSlot, SetSlotFromDeck and ChangeSlot use it as their upper bound.
    /// </summary>
    const int SLOT_MAX = 5;

    /// <summary>
    /// Sort choices handed to the filter popup.
    /// </summary>
    SortType[] m_sortTypes = new SortType[] {
      SortType.LEVEL,
      SortType.RARITY,
      SortType.CARD_SEQ_ID
    };

    /// <summary>
    /// Current sort and job filter, read from UserSettingsService on load and written back by
    /// OnFilter; the settings are saved in OnViewRemove.
    /// </summary>
    SortType m_sortType;
    int m_fileterJobId;

    UserSettingsService m_setting = null;

    /// <summary>
    /// Every owned card as last returned by CardBox.GetCardsAll; it is fetched again after each
    /// slot change so the card box list stays current.
    /// </summary>
    Card[] m_cards;

    /// <summary>
    /// Card picked in the card box list; null when none. ValidateCardBox resets it to null, so any
    /// refresh that calls it drops this selection.
    /// </summary>
    Card m_selectedCard = null;

    UserStatus m_status = null;

    /// <summary>
    /// Number of decks the user may hold, used by OnFlick to wrap from the last deck to the first
    /// and back.
    /// </summary>
    int m_decksCount = 0;

    int m_currentDeckIndex = 0;

    Card[] m_currentDeckCards = null;

    /// <summary>
    /// -1 means no grid cell is selected. m_selectedDeckIndex records which deck was shown when the
    /// cell was picked, so a card selected in one deck can be dropped into another after
    /// ChangeDeck.
    /// </summary>
    int m_selectedCellIndex = -1;
    int m_selectedDeckIndex = 0;

    // 選択中のカードスロット.
    // nullで選択中のカードなし.
    Card m_selectedDeckCard = null;

    /// <summary>
    /// Unit objects spawned by LayoutCharacter; they are destroyed and cleared before each new
    /// layout.
    /// </summary>
    List<Unit> m_units = new List<Unit>();

    /// <summary>
    /// Incremented by each LayoutCharacter call so that only the most recent layout spawns units
    /// once its textures arrive.
    /// </summary>
    int m_layoutSerial = 0;

    /// <summary>
    /// Texture cache keyed by image URL. A null value means the load has been requested but has not
    /// finished.
    /// </summary>
    Dictionary<string, PaletteImageTexture> m_textures = new Dictionary<string, PaletteImageTexture>();

    /// <summary>
    /// Facing of the grid view; it reverses the cell-to-slot mapping in CalcSlot and picks the
    /// image set in GetImageURL.
    /// </summary>
    bool m_isFront = false;
    /// <summary>
    /// True when the selected card is the leader and the only card of deck index 0. It blocks the
    /// remove button and disables empty cells while viewing another deck.
    /// </summary>
    bool m_isLastLeader = false;

    /// <summary>
    /// Per-screen flags passed to SpecialVoiceHelper for three specific card ids; each is set to
    /// true after its first voice playback in LoadAndPlayVoice.
    /// </summary>
    bool m_specialVoice10849001 = false;
    bool m_specialVoice10539001 = false;
    bool m_specialVoice10149001 = false;

    Color policyTextColor_disable = new Color(0.5f, 0.5f, 0.5f, 1f);
    Color policyTextColor_enable = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Captured from the view in OnViewLoad so ViewValidateDeck can restore the title's original
    /// colour after dimming it.
    /// </summary>
    Color policyTitleColorLargeBoss;

    /// <summary>
    /// Debounce flag set for half a second by setIsButtonClick; while it is true the button
    /// handlers return at once.
    /// </summary>
    bool m_isButtonClick = false;

    //-------------------------------
    // 選択中のデッキ/また、同じデッキ中のカードを選んでいる状態か否か.
    bool m_isSameDeck {
      get {
        // This is also true when nothing is selected, because UnselectCell and SelectCell both set
        // m_selectedDeckIndex to the current deck.
        return m_currentDeckIndex == m_selectedDeckIndex;
      }
    }

    // デッキの枠がいっぱいの状態か否か.
    bool m_isSlotMax {
        get {
            // Needs m_currentDeckCards to be non-null; OnViewLoad assigns it before the first
            // ValidateCells call.
            return (m_currentDeckCards.Length >= SLOT_MAX);
        }

    }

    //-------------------------------
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {

      // Kept so the large boss checks in ViewValidateDeck and ViewValidateStatusPanel can run
      // later.
      m_status = engine.user.status;

      // A single response object is reused for every CallWait below, so each result is cast and
      // stored before the next call overwrites it.
      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(CardBox.GetCardsAll(), response);

      var cards = (JsonCollection)response.result;

      policyTitleColorLargeBoss = view.policyTitle_largeBoss.color;


      // 事前準備.
      m_setting = Container.Get<UserSettingsService>();
      // The stored setting is converted to int and then to SortType.
      m_sortType = (SortType)(int)m_setting.cardSortTypeDeck;
      m_fileterJobId = m_setting.cardFilterJobIdDeck;

      // The deck to open is the one last chosen, which ChangeDeck writes to the same setting.
      var deckIndex = Container.Get<UserSettingsService>().selectDeckNumber;

      yield return engine.rpc.CallWait(Brirezo.Commands.Deck.Get(deckIndex), response);
      var deck = (JsonDictionary)response.result;

      yield return StartCoroutine(LoadBackground());

      var max = engine.user.status.deckMax;   // そのユーザーが持てるデッキ総数をプレイヤーステータスからもってくる

      // The deck index is taken from the server reply rather than from the requested deckIndex.
      m_currentDeckIndex   = (int)deck["deck_index"];
      m_decksCount         = max;
      m_cards              = ModelHelper.GetArray<Card>(cards);
      m_currentDeckCards   = ModelHelper.GetArray<Card>((JsonCollection)deck["cards"]);

      // ViewにEventProcを紐づける
      view.header.backButton.interactable  = true;
      view.header.closeButton.interactable = true;

      //-----
      view.cardBoxList.Initialize();

      // Card box clicks either select a card or fill the selected cell; see OnClickIcon.
      view.cardBoxList.ClickIconEvent += (icon) => {
        OnClickIcon(icon);
      };

      view.cardBoxList.ClickFilterButtonEvent += (button) => {
        OnClickFilterButton(button);
      };
        //-----
        view.deckFlags.Initialize(m_currentDeckIndex, max, null);
        //-----

      view.deckFlags.ClickEvent += (flag) => {
        // Picking a deck flag loads that deck through the same path as a flick.
        ChangeDeck(flag.index);
      };

      // マウスドラッグでデッキ切り替え
      view.GetComponent<FlickEventer>().SetLister(
        new FlickEventer.OnFlickDelegate(OnFlick));

      // Grid cells are driven by pointer events: enter and exit preview a drop target while a card
      // box card is selected, and up places, moves or selects.
      view.battleGrid.PointerEnterEvent += OnPointerEnterCell;
      view.battleGrid.PointerExitEvent  += OnPointerExitCell;
      view.battleGrid.PointerUpEvent    += OnPointerUpCell;

      view.header.leftButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickCloseButton());

      view.header.rightButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickMenuButton());

      view.lookFrontButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickLookFrontButton());

      view.removeButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickRemoveButton());

      view.changeLeaderButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickChangeLeaderButton());

      view.deckSaveLoadButton
        .OnClickAsObservable()
        .Subscribe(_ => OnClickSaveLoadButton());

      // Order matters: ValidateDeck sets the current deck and lays out the units first, and
      // ValidateCardBox clears m_selectedCard before ValidateCells, ValidateButtons and
      // ValidateStatusPanels read the selection.
      ValidateDeck(m_currentDeckIndex, m_currentDeckCards);
      ValidateCardBox();
      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();

      Container.Get<SoundService>().Bgm.PlayMypageBGM();
    }

    void OnBgmPlayerClose() {
      var sound = Container.Get<SoundService>();

      sound.Bgm.PlayMypageBGM();
    }

    void OnViewRemove() {
      // Persists the sort type, the job filter and the selected deck number written during the
      // session.
      m_setting.Save();
    }


    /// <summary>
    /// Picks the background from the dispatcher's event looks: the row whose object_name is
    /// "backgroundImage" supplies replacement_name, and "forest_01" is used when there are no looks
    /// or no such row. A name such as "x" loads the sprite at "BattleBg/x/x.png".
    /// </summary>
    IEnumerator LoadBackground() {
      var replaceName = string.Empty;

      // 「パーティ編成用のイベントシーンの背景」の略.
      var parLooks = dispatcher.m_eventLooks;

      if (parLooks == null) {
        replaceName = "forest_01";
      } else { // 引いてくる必要があるので、「backgroundImage」のセットを探す
        // そこから、使用する背景を教えてもらう.
          JsonDictionary row     = (JsonDictionary)parLooks.FirstOrDefault(
          a => (string)a["object_name"] == "backgroundImage");
        if (row == null) {
          replaceName = "forest_01";
        } else {
          replaceName = (string)row["replacement_name"];
        }
      }
      var request = new ParallelRequest();
      request.LoadBundleAssetAsync<Sprite>("BattleBg/"
                                                        + replaceName + "/" + replaceName + ".png",
        (p, s) => {
         view.deckBg.sprite           = s;
      });

        //    読み込み待ち〜
      yield return request.RequestWait();
    }

    void OnClickCloseButton() {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // Leaves the deck screen for the my-page action.
      dispatcher.MoveAction<MypageAction>();
    }

    void OnClickMenuButton() {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();
    }


    void OnClickFilterButton(FilterButton button) {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // Opens the filter popup with the current sort and job filter. Decide closes it, applies the
      // choice and plays a tab sound, while Cancel only closes it.
      dispatcher.AddPopupAction<CardFilterPopupAction>(
        new CardFilterPopupAction.Args(m_sortTypes, m_sortType, m_fileterJobId),
        a => {
          var action = a as CardFilterPopupAction;

          action.OnDecide += (sortType, filteringJobId) => {
            dispatcher.RemoveAction(action);
            OnFilter(sortType, filteringJobId);
            Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.TABCHANGE, true);
          };

          action.OnCancel += () => {
            dispatcher.RemoveAction(action);
          };
      }, showLoading: true);
    }


    void OnFilter(SortType sortType, int jobId) {
      m_sortType       = sortType;
      m_fileterJobId   = jobId;

      // Written to the settings so the choice survives reopening the screen.
      m_setting.cardSortTypeDeck     = (int)sortType;
      m_setting.cardFilterJobIdDeck  = jobId;

      ValidateCardBox();
      ValidateButtons();
      ValidateStatusPanels();
    }




    /// <summary>
    /// If a grid cell is already selected, the clicked card is placed into that cell's slot in the
    /// current deck. Otherwise clicking toggles the selection: the same card clicked twice ends
    /// with no card selected.
    /// </summary>
    void OnClickIcon(CardBoxIcon icon) {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      if (m_selectedCellIndex > -1) {
        SetSlot(
          m_currentDeckIndex,
          CalcSlot(m_selectedCellIndex),
          icon.card.cardSeqId);
        UnselectCell();

        return;
      }

      m_selectedCard =
        icon.card != m_selectedCard ?
          icon.card : null;

      view.cardBoxList.UnSelectAll();


      if (m_selectedCard != null) {
        view.cardBoxList.Select(m_selectedCard.cardSeqId);
      }

      // Cells and panels are redrawn because a selected card changes which empty cells are
      // disabled and fills the left status panel.
      ValidateCells();
      ValidateStatusPanels();
    }


    /// <summary>
    /// Hovering acts only while a card box card is selected; it marks the cell under the pointer as
    /// the drop target used by OnPointerUpCell.
    /// </summary>
    void OnPointerEnterCell(int index) {
      if (m_selectedCard != null) {
        SelectCell(index);

        ValidateCells();
        ValidateStatusPanels();
      }
    }

    void OnPointerExitCell(int index) {
      if (m_selectedCard != null) {
        UnselectCell();

        ValidateCells();
        ValidateStatusPanels();
      }
    }

    /// <summary>
    /// Handles release over a cell. The cases, in order: a disabled cell is ignored; a selected
    /// card box card goes into the hovered cell's slot; in the same deck, releasing on the selected
    /// cell deselects it, a selected deck card moves to the target slot, and a card in the target
    /// moves into a selected empty slot; across decks, the selected card moves over with
    /// SetSlotFromDeck; anything else selects the cell.
    /// </summary>
    void OnPointerUpCell(int index) {
      if (view.battleGrid.cells[index].state == "disable") {
        return;
      }

      if (m_selectedCard != null) {
        // 手持ちのカードからデッキのスロットに流し込む。
        SetSlot(
          m_currentDeckIndex,
          CalcSlot(m_selectedCellIndex),
          m_selectedCard.cardSeqId);

        UnselectCell();
        return;
      }

      // 同じチームの時の動作.
      if (m_isSameDeck) { // 動かす元と動かす先が同じチームで、同じマスの場合.-> 選択をそのマスで解除する
        if (index == m_selectedCellIndex) {
          UnselectCell();

          ValidateCells();
          ValidateButtons();
          ValidateStatusPanels();

          return;

        } else if (m_selectedDeckCard != null) {
          ChangeSlot(
            m_currentDeckIndex,
            CalcSlot(index),
            m_selectedDeckCard.cardSeqId);

          UnselectCell();
          return;
        } else { // マスからマスも、同じマスでもないので、一つ目のマスのカードを２つ目のマスのカードと入れ替え
          // Reached when the selected cell is empty or no cell is selected. With
          // m_selectedCellIndex at -1 the check below fails and the code falls through to
          // SelectCell.
          var setCard = GetCardByCellIndex(index);

          if ((setCard != null) && (m_selectedCellIndex > -1)) {
            ChangeSlot(
              m_currentDeckIndex,
              CalcSlot(m_selectedCellIndex),
              setCard.cardSeqId);

            UnselectCell();
            return;
          }
        }


      } else { // デッキとデッキ間
        // m_selectedDeckIndex differs from the current deck only when a card stayed selected
        // through ChangeDeck, so this moves it from its original deck into the target slot here.
        if (m_selectedDeckCard != null) {
          SetSlotFromDeck(
            m_selectedDeckIndex,
            (int)m_selectedDeckCard.slot,
            m_currentDeckIndex,
            CalcSlot(index));

          UnselectCell();
          return;
        }
      }

      SelectCell(index);

      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();
    }

    void OnClickLookFrontButton() {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // The facing follows the button's StateImage state, where "front" means the front view.
      m_isFront = view.lookFrontButton.GetComponent<StateImage>().state == "front";

      // The selection is cleared before the relayout because CalcSlot reverses with m_isFront, so
      // the selected cell index would point at a different slot.
      UnselectCell();
      LayoutCharacter(m_currentDeckCards, m_isFront);

      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();
    }

    void OnClickRemoveButton() {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // Needs m_selectedDeckCard to be non-null; ValidateButtons enables this button only when a
      // deck card in the current deck is selected and it is not the last leader. The card box is
      // fetched again after the removal so its list is rebuilt from current data.
      engine.rpc.Call(Brirezo.Commands.Deck.UnsetSlot(m_currentDeckIndex, (int)m_selectedDeckCard.slot), //とってきたカードスロットのデータ渡して外した判定。
        result => {
          engine.rpc.Call(CardBox.GetCardsAll(),cardResult => {
            m_cards = ModelHelper.GetArray<Card>((JsonCollection)cardResult);

            UnselectCell();

            ValidateDeck((JsonDictionary)result);
            ValidateCardBox();
            ValidateCells();
            ValidateButtons();
            ValidateStatusPanels();
          });
        }
      );
    }

    void OnClickChangeLeaderButton() {
      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // Makes the selected slot's card the leader; ValidateButtons enables this only when the
      // selected deck card is in the current deck and is not already the leader.
      engine.rpc.Call(Brirezo.Commands.Deck.SetLeader(
        m_currentDeckIndex, (int)m_selectedDeckCard.slot),
        (result) => {

          UnselectCell();

          ValidateDeck((JsonDictionary)result);
          ValidateCells();
          ValidateButtons();
          ValidateStatusPanels();
        });
    }

    void OnClickSaveLoadButton() {

      if(m_isButtonClick){
        return;
      }
      setIsButtonClick();

      // Does nothing while a MenuAction is open.
      if(dispatcher.GetAction<MenuAction>() != null) {
        return;
      }

      dispatcher.AddPopupAction<DeckSnapsShotAction>(null, a => {
        // If a MenuAction appeared while the popup was loading, the snapshot popup removes itself.
        // Otherwise the cell selection is cleared.
        if(dispatcher.GetAction<MenuAction>() != null) {
          dispatcher.GetAction<DeckSnapsShotAction>().RemoveSelf();
        }else{
          UnselectCell();

          ValidateCells();
          ValidateButtons();
          ValidateStatusPanels();
        }
      }, r => {
        // A null result or a mode other than "save" or "load" closes the popup without acting.
        if(r == null) {
          return;
        }
        var result = (DeckSnapsShotAction.Result)r;
        if(result.mode == "save"){
          StartCoroutine(Save(result.number));
        }else if(result.mode == "load"){
          StartCoroutine(Load(result.number));
        }else{
          return;
        }

      }, showLoading: true);
    }

    /// <summary>
    /// Saves the decks into snapshot slot number behind a loading modal, then shows the result
    /// popup and redraws the screen.
    /// </summary>
    IEnumerator Save(int number) {

      Container.Get<ModalService> ()
        .OpenLoading(null);

      var response = engine.rpc.ObtainResponse();

      yield return engine.rpc.CallWait(DecksSnapshot.Save(number), response);

      Container.Get<ModalService> ()
        .CloseLoading(false);

      dispatcher.AddPopupAction<DeckSaveResultAction>(
        new DeckSaveResultAction.Args(number), showLoading: true);

      ValidateCardBox();
      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();

      yield break;
    }

    IEnumerator Load(int number) {

      Container.Get<ModalService> ()
        .OpenLoading(null);

      var response = engine.rpc.ObtainResponse();

      yield return engine.rpc.CallWait(DecksSnapshot.Load(number), response);

      // Saved before the response object is reused by the next two calls.
      var loadDatas = response.result.collection;

      // Loading a snapshot changes deck contents, so the card box and the current deck are fetched
      // again and the screen is redrawn before any result popup.
      yield return engine.rpc.CallWait(CardBox.GetCardsAll(), response);

      var cards = (JsonCollection)response.result;

      yield return engine.rpc.CallWait(Brirezo.Commands.Deck.Get(m_currentDeckIndex), response);

      //-----
       JsonDictionary deck = (JsonDictionary)response.result;
      //-----
      m_cards            = ModelHelper.GetArray<Card>(cards);
      m_currentDeckCards = ModelHelper.GetArray<Card>((JsonCollection)deck["cards"]);

      ValidateDeck(m_currentDeckIndex, m_currentDeckCards);
      ValidateCardBox();
      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();

      // If any entry of the load reply sets incomplete_cards or incomplete_equipments to true, a
      // failure popup receives the full reply and the coroutine stops. Otherwise the success popup
      // is shown.
      foreach(JsonDictionary data in loadDatas) {
        if((data.ContainsKey("incomplete_cards")
           && (bool)data["incomplete_cards"])
          || (data.ContainsKey("incomplete_equipments")
              && (bool)data["incomplete_equipments"])
        ) {
          Container.Get<ModalService> ()
            .CloseLoading(false);

          dispatcher.AddPopupAction<DeckLoadFailureResultAction>(
            new DeckLoadFailureResultAction.Args(number, loadDatas),
            showLoading: true);

          yield break ;
        }
      }

      Container.Get<ModalService> ()
        .CloseLoading(false);

      dispatcher.AddPopupAction<DeckLoadSuccessResultAction>(
        new DeckLoadSuccessResultAction.Args(number), showLoading: true);

    }


    /// <summary>
    /// Maps the flick angle to a deck. Angles at or beyond ±150 go to the next deck, wrapping past
    /// the last one to 0. Angles within ±30 go to the previous deck, wrapping below 0 to the last.
    /// For example, with 3 decks on deck 2 and an angle of 170, the number becomes 3, which exceeds
    /// end 2, so it wraps to 0. Other angles reload the current deck.
    /// </summary>
    void OnFlick(FlickEventer.Param param) {
      int number = m_currentDeckIndex;

      var end = m_decksCount - 1;

      var angle = param.angle;

      // mouseの方向から次のデッキをとってくる
      engine.sound.Se.Play("30100100", true);
      if(angle >= 150.0f || angle <= -150.0f) {
        number ++;
        number = number <= end ? number : 0;
      }
      else if(angle <= 30.0f && angle >= -30.0f) {
        number --;
        number = number >= 0 ? number : end;
      }

      ChangeDeck(number);
    }

    //----------------------------
    void ValidateCardBox() {
      // Each rebuild of the list drops the card box selection.
      m_selectedCard = null;
      view.cardBoxList.UnSelectAll();

      var filter = CardFilter.Create(m_cards);
      // The cards are filtered by the current job id, with InDeck and Assigned passed to Out, then
      // sorted by m_sortType.
      var resultCards = filter
        .In(CardFilterType.None, m_fileterJobId)
        .Out(CardFilterType.InDeck | CardFilterType.Assigned)
        .Sort(m_sortType)
        .ToArray();

      view.ViewValidateCardBox(m_sortType, m_fileterJobId, resultCards);
    }

    /// <summary>
    /// Reads the deck index and cards from a server deck reply, the shape returned by Get, SetSlot,
    /// UnsetSlot, SetLeader and MoveBetweenDecks here.
    /// </summary>
    void ValidateDeck(JsonDictionary deckJson) {
      ValidateDeck(
        (int)deckJson["deck_index"],
        ModelHelper.GetArray<Card>((JsonCollection)deckJson["cards"]));
    }

    /// <summary>
    /// Replaces the current deck and relayouts its units without touching the cell selection.
    /// </summary>
    void ValidateDeck(int deckIndex, Card[] cards) {
      m_currentDeckIndex    = deckIndex;
      m_currentDeckCards    = cards;
      LayoutCharacter(cards, m_isFront);

      ViewValidateDeck(deckIndex, cards);
    }

    public void ViewValidateDeck(int deckIndex, Card[] deckCards) {
      // どの部隊を選んでいるかはっきりさせる
      view.deckFlags.Select(deckIndex);

      string[] strDeckNumber = new string[] {
        "１","２","３","４","５","６","７","８","９"
      };
      // Only nine labels exist, so a deckIndex of 9 or more throws. Deck index 0 shows "第１部隊".
      view.deckIndexText.text = $"第{strDeckNumber[deckIndex]}部隊";

      // The policy comes from the deck's leader. A non-empty deck without a leader makes
      // Array.Find return null and throws.
      view.policyText.text   = deckCards.Length <= 0 ?
        string.Empty :
        CardHelper
          .GetPolicy(
            Array.Find(deckCards, card => card.leader).policyType);

      // The large boss policy is shown only after release; before debut its title and text are
      // dimmed.
      if (m_status.isLARGE_BOSS_RELEASE()) {
        view.policyText_largeBoss.text   = deckCards.Length <= 0 ?
          string.Empty :
          CardHelper
            .GetPolicy(
              Array.Find(deckCards, card => card.leader).vsBossPolicyType);

        if (!m_status.isLARGE_BOSS_DEBUT()) {
          view.policyTitle_largeBoss.color = policyTextColor_disable;
          view.policyText_largeBoss.color = policyTextColor_disable;

        } else {
          view.policyTitle_largeBoss.color = policyTitleColorLargeBoss;
          view.policyText_largeBoss.color = policyTextColor_enable;
        }

      }


    }

    /// <summary>
    /// Chooses the large boss mode from the release and debut flags, then shows and fills the right
    /// or left panel for a card, or hides that panel when the card is null.
    /// </summary>
    public void ViewValidateStatusPanel(Card card, bool right = false) {

      DeckStatusPanel.LargeBossType largeBossType;

      if (m_status.isLARGE_BOSS_RELEASE()) {

        if (m_status.isLARGE_BOSS_DEBUT()) {
          largeBossType = DeckStatusPanel.LargeBossType.DEBUT;
        } else {
          largeBossType = DeckStatusPanel.LargeBossType.NOTDEBUT;
        }
      } else {
        largeBossType = DeckStatusPanel.LargeBossType.BEFORE_EVENT;
      }


      if(card != null) {
        //左右どっち側に表示すか
        var panel     = right ?
			view.deckStatusPanelRight : view.deckStatusPanel;

        panel.Show();
        panel.Validate(card, largeBossType);

      } else {
        var panel     = right ?
          view.deckStatusPanelRight : view.deckStatusPanel;

        panel.Hide();

      }
    }


    //----------------------------
    void ValidateCells() {
      // exists says whether empty cells must be disabled. For a card box card that happens when
      // the deck is full; for a card from another deck it happens when the deck is full or the
      // selection is the last leader.
      var exists = false;

      if (m_selectedCard != null) {
        exists = m_isSlotMax;
      } else if (m_selectedDeckCard != null && !m_isSameDeck) {
        exists = m_isSlotMax || m_isLastLeader;
      }

      for (int i = 0; i < view.battleGrid.layoutCount; i++) {
        var state         = "off";
        var card          = GetCardByCellIndex(i);

        if (card == null) {
          if (exists || (!m_isSameDeck && m_isLastLeader)) {
            state         = "disable";
          } else if (m_isSameDeck && i == m_selectedCellIndex) {
            state         = "on";
          }
        } else {

          // Compared by cardSeqId, so the selected card is highlighted wherever it sits in the
          // deck shown.
          if (m_selectedDeckCard != null && card.cardSeqId == m_selectedDeckCard.cardSeqId) {
            state         = "on";
          }
        }

        view.battleGrid.cells[i].state    = state;
        view.battleGrid.cells[i].isLeader = (card != null && card.leader);

      }
      //-------------
      // カードボックスのカードを止める
      var value = true;

      // In the same deck the slot-full overlay blocks the card box when the deck is full and an
      // empty cell is selected. While a card from another deck is selected, the not-selected
      // overlay blocks it instead.
      if (m_isSameDeck) {
        value =
          !(m_isSlotMax && m_selectedCellIndex > -1 && m_selectedDeckCard == null);
        ChangeCardListIntaractable(value, DisBoardParams.SLOT_MAX);
      } else {
        value = m_selectedCellIndex == -1;
        ChangeCardListIntaractable(value, DisBoardParams.NOT_SELECT);
      }


    }

    void ValidateButtons() {
      view.ToggleLookFrontButton(m_isFront);

      // The last leader of deck 0 cannot be removed.
      view.removeButton.interactable =
        m_selectedDeckCard != null
        && m_isSameDeck
        && !m_isLastLeader;

      view.changeLeaderButton.interactable =
        m_selectedDeckCard != null
        && m_isSameDeck
        && ! m_selectedDeckCard.leader;
    }

    /// <summary>
    /// The left panel describes the card box card and the right one the selected deck card.
    /// </summary>
    void ValidateStatusPanels() {
      ViewValidateStatusPanel(m_selectedCard);
      ViewValidateStatusPanel(m_selectedDeckCard, true);
    }

    //----------------------------
    // 左右のデッキ切り替え
    void ChangeDeck(int deckNumber) {
      // カードを選択した状態で、左右にずらした場合は間違えている可能性が高い。
      // そのため、選択中のカードを未選択にする。
      if (m_selectedCellIndex > -1 && m_selectedDeckCard == null) {
        // A selected empty cell is cleared on switching, but a selected deck card is kept so it
        // can be dropped into the new deck.
        UnselectCell();
      }

      // ユーザー設定クラスに選択したデッキ番号を保存する。
      Container.Get<UserSettingsService>().selectDeckNumber = deckNumber;

      // The deck is fetched from the server on every switch, even when deckNumber equals the
      // current deck.
      engine.rpc.Call(Brirezo.Commands.Deck.Get(deckNumber), result => {
        ValidateDeck((JsonDictionary)result);
        ValidateCells();
        ValidateButtons();
        ValidateStatusPanels();

      });
    }
    //----------------------------
    //　　ー コマンド　ー

    void SetSlot(int deckIndex, int slot, long cardSeqId) {

      // The request is dropped when an index is negative or the slot is above SLOT_MAX.
      if (deckIndex < 0 || slot < 0 || slot > SLOT_MAX || cardSeqId < 0) {
        return ;
      }
      engine.rpc.Call(Brirezo.Commands.Deck.SetSlot(deckIndex, slot, cardSeqId),
                      result => {
                        engine.rpc.Call(CardBox.GetCardsAll(),cardResult => {
            m_cards = ModelHelper.GetArray<Card>((JsonCollection)cardResult);

            // The placed card is looked up by cardSeqId in the refreshed list and handed to the
            // voice logic with the new deck reply.
            LoadAndPlayVoice(m_cards.FirstOrDefault(i => i.cardSeqId == cardSeqId),(JsonDictionary)result);

            ValidateDeck((JsonDictionary)result);
            ValidateCardBox();
            ValidateCells();
            ValidateButtons();
            ValidateStatusPanels();
          });
      });
    }

    // デッキからデッキにセットしてる感じ
    void SetSlotFromDeck(int fromDeckIndex, int fromSlot, int toDeckIndex, int toDeckSlot) {
      // Both slots are checked against the same bounds as in SetSlot.
      if (fromDeckIndex < 0 || fromSlot < 0 || fromSlot > SLOT_MAX || toDeckIndex < 0 || toDeckSlot < 0 || toDeckSlot > SLOT_MAX) {
        return ;
      }


      engine.rpc.Call(Brirezo.Commands.Deck.MoveBetweenDecks(fromDeckIndex, fromSlot, toDeckIndex, toDeckSlot),
        result => {
          engine.rpc.Call(CardBox.GetCardsAll(),cardResult => {
            m_cards = ModelHelper.GetArray<Card>((JsonCollection)cardResult);

            ValidateDeck((JsonDictionary)result);
            ValidateCardBox();
            ValidateCells();
            ValidateButtons();
            ValidateStatusPanels();
          });
        });
    }




    /// <summary>
    /// Sends the same SetSlot command as SetSlot, but skips the card box refetch and voice, for
    /// moves inside the current deck.
    /// </summary>
    void ChangeSlot(int deckIndex, int slot, long cardSeqId) {
      if (deckIndex < 0 || slot < 0 || slot > SLOT_MAX || cardSeqId < 0) {
        return ;
      }

      engine.rpc.Call(Brirezo.Commands.Deck.SetSlot(deckIndex, slot, cardSeqId),
        result => {
          ValidateDeck((JsonDictionary)result);
          ValidateCells();
          ValidateButtons();
          ValidateStatusPanels();
        });
    }

    // スロットが何番目かと、向きから、そこのカードを特定するあれ
    int CalcSlot(int cellIndex) {
      // In the front view cells are numbered from the far end. For example, with a layoutCount of
      // 6, cell 0 maps to slot 5 and cell 5 to slot 0; otherwise cell and slot are equal.
      return m_isFront ?
        view.battleGrid.layoutCount - 1 - cellIndex : cellIndex;
    }

    //指定セルインデックスからカードを取る
    Card GetCardByCellIndex(int cellIndex) {
      // Returns null when no card of the current deck occupies the slot behind this cell.
      var slot = CalcSlot(cellIndex);

      //Arrayは検索して一致した最初の要素を返す。
      return Array.Find(m_currentDeckCards, card => card.slot == slot);
    }

    //カードマスを選択状態にしますよ。っていうお仕事
    void SelectCell(int cellIndex) {
      // The last-leader rule applies only to deck index 0: the selection must be its leader and
      // its only card.
      m_selectedDeckIndex  = m_currentDeckIndex;
      m_selectedCellIndex  = cellIndex;
      m_selectedDeckCard   = GetCardByCellIndex(cellIndex);
      m_isLastLeader       =
        m_selectedDeckIndex == 0
        && m_currentDeckCards.Length == 1
        && m_selectedDeckCard != null && m_selectedDeckCard.leader;
    }

    void UnselectCell() {
      // Resetting the deck index to the current deck makes m_isSameDeck true again.
      m_selectedDeckIndex  = m_currentDeckIndex;
      m_selectedCellIndex  = -1;
      m_selectedDeckCard   = null;
      m_isLastLeader       = false;
    }

    void ChangeCardListIntaractable(bool value, DisBoardParams _param)
    {
        // Both overlays are hidden first so that at most one is shown, and only when value is
        // false.
        view.disableBoard.SetActive(false);
        view.disableBoard_NotSelect.SetActive(false);
        switch (_param)
        {
            case DisBoardParams.SLOT_MAX:
                view.disableBoard.SetActive(!value);
                break;
            case DisBoardParams.NOT_SELECT:
                view.disableBoard_NotSelect.SetActive(!value);
                break;
            default:
                view.disableBoard_NotSelect.SetActive(!value);
                break;
        }
    }


    //----------------------------
    static string GetImageURL(Card card, bool isFront) {
      // The front view uses the "enemy" image set, the other view "ally", each with the "idle"
      // motion.
      var url = ImageHelper.GetChara3DPath(card, "idle", isFront ? "enemy" : "ally");
      return url;
    }

    void LayoutCharacter(Card[] deckCards, bool isFront = false) {
      // 事前準備として、使う可能性がある全画像をロードしておきたい。
      var req = new ParallelRequest();
      // Captured by the completion callback below to recognise a layout superseded by a later
      // call.
      var serial = ++m_layoutSerial;
      var requested = new HashSet<string>();

      // 使うカードは.
      Array.ForEach(deckCards, model => {
        var url = GetImageURL(model, isFront);

        // A null entry is reserved before loading, so a URL shared by several cards is requested
        // only once per layout, and a loaded URL seen again on a later layout is not requested.
        if ((!m_textures.ContainsKey(url) || m_textures[url] == null) && requested.Add(url)) {
          m_textures[url] = null;

          // 使いそうなカードだけ先に読んでおく。
          req.LoadExternal<PaletteImageTexture>(
            url , (path, asset) => {
            // Fills the reserved cache entry when the texture arrives.
            m_textures[url]  = asset;
          });
        }
      });

      // 全部読み終わったらめいんKAI
      req.RequestWait(() => {
        // Skips spawning if another LayoutCharacter started while this one was loading, so only
        // the latest deck is shown.
        if (serial != m_layoutSerial) {
          return;
        }
        // ユニットが残ってたら消す
        m_units.ForEach(unit => Destroy(unit.gameObject));
        m_units.Clear();

        // めいんかい
        Array.ForEach(deckCards, card => {
          var url        = GetImageURL(card, isFront);
          // The front view places units on the "left" side with a z offset of -5.5, the other view
          // on the "right" with 2.5. The position follows card.slot, not the cell index.
          var position   = isFront ? "left" : "right";
          var dir        = isFront ?
            new Vector3(0, 0, -5.5f) : new Vector3(0, 0, 2.5f);
          var unit       = Instantiate(view.unitPrefab);

          unit.transform.SetParent(view.battleCanvas.transform);
          unit.Initialize(card, m_textures[url]);
          unit.Play("idle");
          unit.transform.position  = BattleGridLayout.Layout(
            position, (int)card.slot, dir);

          m_units.Add(unit);
        });
      });
    }
    //----------------------------
    //　　ー ボイスセリフ　ー
    void LoadAndPlayVoice(Card setCard, JsonDictionary deckCards) {

      // For each of the three listed card ids, the first placement whose check returns false plays
      // with the flag still false and then sets it. Later placements, and every other card, play
      // with true.
      switch(setCard.cardId) {
        case 10849001:
        	if (!SpecialVoiceHelper.CheckSpecialVoice10849001(setCard.cardId, deckCards,m_specialVoice10849001)){
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,m_specialVoice10849001));
						m_specialVoice10849001 = true;
					}else{
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,true));
					}
          break;
        case 10539001:
        	if (!SpecialVoiceHelper.CheckSpecialVoice10539001(setCard.cardId, deckCards,m_specialVoice10539001)){
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,m_specialVoice10539001));
						m_specialVoice10539001 = true;
					}else{
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,true));
					}
          break;
        case 10149001:
        	if (!SpecialVoiceHelper.CheckSpecialVoice10149001(setCard.cardId, deckCards,m_specialVoice10149001)){
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,m_specialVoice10149001));
            m_specialVoice10149001 = true;
          }else{
						base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,true));
          }
          break;
        default:
          base.StartCoroutine(SpecialVoiceHelper.LoadAndPlayVoice(setCard,deckCards,true));
					break;
      }
    }
    //------------------
    void OnGlobalItemBought() {

      // Refreshes the whole screen from the server.
      StartCoroutine(SetView());

    }

    /// <summary>
    /// Repeats the loading part of OnViewLoad for the current deck, re-reading deckMax and
    /// rebuilding the deck flags since the deck count may have changed.
    /// </summary>
    IEnumerator SetView() {

      var response = engine.rpc.ObtainResponse();

      yield return engine.rpc.CallWait(CardBox.GetCardsAll(),response);

      var cards = (JsonCollection)response.result;

      yield return engine.rpc.CallWait(Brirezo.Commands.Deck.Get(m_currentDeckIndex), response);

      var deck = (JsonDictionary)response.result;

      m_cards              = ModelHelper.GetArray<Card>(cards);
      m_currentDeckCards   = ModelHelper.GetArray<Card>((JsonCollection)deck["cards"]);

      var max = engine.user.status.deckMax;   // そのユーザーが持てるデッキ総数をプレイヤーステータスからもってくる

      m_decksCount         = max;

      view.deckFlags.Initialize(m_currentDeckIndex, max, null);

      ValidateDeck(m_currentDeckIndex, m_currentDeckCards);
      ValidateCardBox();
      ValidateCells();
      ValidateButtons();
      ValidateStatusPanels();

    }

    /// <summary>
    ///     ButtonクリックのIntervalを設定
    /// </summary>
    void setIsButtonClick() {
      StopCoroutine(ButtonClickTimer());
      StartCoroutine(ButtonClickTimer());
    }

    /// <summary>
    /// Holds m_isButtonClick true for 0.5 seconds, then clears it so buttons respond again.
    /// </summary>
    IEnumerator ButtonClickTimer() {
      m_isButtonClick = true;
      yield return new WaitForSeconds(0.5f);
      m_isButtonClick = false;
    }
  }
}
