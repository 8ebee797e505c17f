/*
 * Lets the user compose a publicity item from a character, a word and a word suffix. Initilize
 * first restores the selection: with no word or suffix set it picks a default character, word and
 * suffix, otherwise it reads the published choices. Unless flg is true, it then builds one
 * PhraseButton for every word and suffix pairing and runs OnFilter to fill the card list.
 * SelectChara and SelectWord update the selection and preview, and the two delegates report when
 * the card list has been built or refiltered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Or.DI;
using Or.Serialization;
using UniLinq;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Types;
using Brirezo.Components;

namespace Brirezo.Views.Territory {
	public class PublicityMake : MonoBehaviour {

	    public CardBoxList cardBoxList;

	    public GameObject phraseBoxList;

	    public Image charaImg;

	    // 言葉プレビュー
	    public UnityEngine.UI.Button previewButton;

	    public UnityEngine.UI.Button phraseChangeButton;

	    public UnityEngine.UI.Button charaChangeButton;

	    public UnityEngine.UI.Button publicityMakeButton;

	    public Text phraseText;

	    public GameObject phraseButtonPrefab;

	    public GameObject[] phraseButtons;

	    public Transform content;

	    // 単語
	    public PublicityWordSprite wordSprite;

	    // 形容詞句
	    public PublicityWordSprite wordSuffixSprite;

		public Text companyName;

	    public delegate void OnCompletePublicityMakeDelegate();
	    public delegate void OnFilterCompleteDelegate();

        public OnCompletePublicityMakeDelegate onCompletePublicityMakeDelegate;

        public OnFilterCompleteDelegate onFilterCompleteDelegate;

	    /// <summary>
	    /// Holds the current selection. SetPublicity may leave the character as a dictionary
	    /// holding only card_id when that card is not among the offered characters.
	    /// </summary>
	    public JsonDictionary selectWordInfo { get; private set; }

	    public JsonDictionary selectWordSuffixInfo { get; private set; }

	    public JsonDictionary selectCharaInfo { get; private set; }

	    public void Initilize(JsonDictionary wordInfo, JsonDictionary publicityInfo, Card[] cardsInfo, SortType sortType, int jobId, bool flg = false) {
	        // wordInfo only decides which branch runs; the word data actually used comes from
	        // publicityInfo.
	        if (wordInfo ["word"] == null || wordInfo["word_suffix"] == null) {
	            SetNothingPublicity(publicityInfo, cardsInfo);
	        } else {
	            SetPublicity(publicityInfo);
	        }

	        // When flg is true, the phrase buttons and the card list are not rebuilt, and only the
	        // selection and the visible panels are reset.
	        if (!flg) {
	            var words = (JsonDictionary)publicityInfo["objects"]["word"];
	            var wordSuffixies = (JsonDictionary)publicityInfo["objects"]["word_suffix"];
	            phraseButtons = null;
	            // There is one slot for every word paired with every suffix, filled in word-major
	            // order. For example, 4 words and 3 suffixes make 12 buttons.
	            phraseButtons = new GameObject[words.Count * wordSuffixies.Count];
	            var index = 0;
	            foreach (var wData in words) {
	                foreach (var wSData in wordSuffixies) {
	                    var item = GameObject.Instantiate(phraseButtonPrefab);
	                    phraseButtons[index] = item;
	                    phraseButtons[index].transform.SetParent(content);
	                    phraseButtons[index].GetComponent<PhraseButton>().Initialize((JsonDictionary)words[wData.Key], (JsonDictionary)wordSuffixies[wSData.Key]);
	                    index++;
	                }
	            }
	            // Passing true makes OnFilter initialize the card list and raise
	            // onCompletePublicityMakeDelegate.
	            OnFilter(sortType, jobId, cardsInfo, true);
	        }

	        // The method ends with the card list visible, the phrase list hidden and the
	        // phrase-change button offered.
	        phraseBoxList.SetActive(false);
	        this.cardBoxList.gameObject.SetActive(true);
	        this.phraseChangeButton.gameObject.SetActive(true);
	        this.charaChangeButton.gameObject.SetActive(false);
	    }

	    private void SetNothingPublicity(JsonDictionary publicityInfo, Card[] cards) {
	        // The default character is the first card's id, so cards must not be empty here.
	        int cardImageId = (int)cards[0].cardId;
	        string wordId = "3001";
	        this.selectCharaInfo = (JsonDictionary)publicityInfo["objects"]["character"][cardImageId.ToString()];
	        SetCharacterSprite();

	        int index = 0;
	        string wordSuffixId = null;
	        // The loop stops on its first pass, so it takes the first key of the suffix dictionary
	        // in enumeration order.
	        foreach (var wSData in (JsonDictionary)publicityInfo["objects"]["word_suffix"]) {
	            if (index == 0) {
	                wordSuffixId = wSData.Key;
	                break;
	            }
	            index++;
	        }

	        SelectWord((JsonDictionary)publicityInfo["objects"]["word"][wordId], (JsonDictionary)publicityInfo["objects"]["word_suffix"][wordSuffixId]);
	    }

	    private void SetPublicity(JsonDictionary publicityInfo) {
	        JsonDictionary wordInfo = null;
	        JsonDictionary wordSuffixInfo = null;
	        // Each published entry sets the part named by its type, and a later entry of the same
	        // type replaces an earlier one.
	        foreach (JsonDictionary item in (JsonCollection)publicityInfo["published_objects"]) {
	            if ((string)item["type"] == "character") {
	                // A character that is not among the offered objects is still shown through a
	                // minimal dictionary. However, the make button stays disabled until a listed
	                // character is chosen.
	                if (((JsonDictionary)publicityInfo["objects"]["character"]).ContainsKey(item["selected"].ToString())) {
	                    this.selectCharaInfo = (JsonDictionary)publicityInfo["objects"]["character"][item["selected"].ToString()];
	                    this.publicityMakeButton.interactable = true;
	                } else {
	                    this.selectCharaInfo = new JsonDictionary();
	                    this.selectCharaInfo.AddObject("card_id", item["selected"]);
	                    this.publicityMakeButton.interactable = false;
	                }
	                SetCharacterSprite();
	            }
	            else
	                if ((string)item["type"] == "word") {
	                    wordInfo = (JsonDictionary)publicityInfo["objects"]["word"][item["selected"].ToString()];
	                }
	                else
	                    if ((string)item["type"] == "word_suffix") {
	                        wordSuffixInfo = (JsonDictionary)publicityInfo["objects"]["word_suffix"][item["selected"].ToString()];
	                    }
	        }
	        SelectWord(wordInfo, wordSuffixInfo);
	    }

	    private void SetCharacterSprite() {
	        this.charaImg.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaFullPath((int)this.selectCharaInfo["card_id"]));
	    }

	    /// <summary>
	    /// Matches the card against the integer parsed from each key. If nothing matches, the
	    /// previous selection stays and only the sprite is reloaded.
	    /// </summary>
	    public void SelectChara(Card cardInfo, JsonDictionary cardsInfo) {
	        foreach (var card in cardsInfo) {
	            if (cardInfo.cardId == int.Parse(card.Key)) {
	                this.selectCharaInfo = (JsonDictionary)cardsInfo[card.Key];
	                this.publicityMakeButton.interactable = true;
	                break;
	            }
	        }
	        this.SetCharacterSprite();
	    }

	    /// <summary>
	    /// Both dictionaries need image_id. The preview text uses the word's face and the suffix's
	    /// description.
	    /// </summary>
	    public void SelectWord(JsonDictionary wordInfo, JsonDictionary wordSuffixInfo) {
	        this.selectWordInfo = wordInfo;
	        this.selectWordSuffixInfo = wordSuffixInfo;
	        this.wordSprite.Initialize((int)wordInfo["image_id"]);
	        this.wordSuffixSprite.Initialize((int)wordSuffixInfo["image_id"]);
			this.phraseText.text = (string)wordInfo["face"] + "から履歴書が届く可能性が上昇\n有能な人材から履歴書が届く可能性が" + (string)wordSuffixInfo["description"];
	    }

	    /// <summary>
	    /// Saves the sort and job choices to user settings and drops duplicate card ids. It then
	    /// filters and sorts the cards before refreshing the list.
	    /// </summary>
	    public void OnFilter(SortType sortType, int jobId, Card[] cards, bool flg = false) {
	        var userSettingsService = Container.Get<UserSettingsService>();
	        userSettingsService.cardSortTypePublicity = (int)sortType;
	        userSettingsService.cardFilterJobIdPublicity = jobId;
	        // Sorting by id puts duplicates next to each other, so comparing each card with the
	        // last kept one removes them. For example, ids 5, 2, 5 become 2, 5.
	        cards = cards.OrderBy(i => i.cardId).ToArray();
	        List<Card> uniqCards = new List<Card>();
	        Card prev = null;
	        for (int i = 0; i < cards.Length; i++) {
	            if (i == 0) {
	                prev = cards[i];
	                uniqCards.Add(cards[i]);
	            } else if (prev.cardId != cards[i].cardId) {
	                uniqCards.Add(cards[i]);
	                prev = cards[i];
	            }
	        }
	        cards = uniqCards.ToArray();
	        var cardFilter = CardFilter.Create(cards);
	        // Only the rarity and name sorts apply the job filter. Any other sort type leaves the
	        // deduplicated list unfiltered and in id order.
	        switch (sortType) {
	            case SortType.RARITY:
	                cards = cardFilter.In(CardFilterType.None, jobId).SortByRarity().ToArray();
	                break;
	            case SortType.CARD_NAME:
	                cards = cardFilter.In(CardFilterType.None, jobId).SortByName().ToArray();
	                break;
	        }
	        // The filter button is updated so that its state matches the sort and job just
	        // applied.
	        var button = this.cardBoxList.filterButtonUI as JobFilterButton;
	        button.filteringJobId = jobId;
	        button.sortType = sortType;
	        // With flg false the list is refreshed and onFilterCompleteDelegate is raised. With
	        // flg true the list is initialized first and onCompletePublicityMakeDelegate is
	        // raised.
	        if (!flg) {
	            this.cardBoxList.Refresh(cards);
	            if (this.onFilterCompleteDelegate != null) this.onFilterCompleteDelegate();
	        } else {
	            this.cardBoxList.Initialize();
	            this.cardBoxList.Refresh(cards);
	            if (onCompletePublicityMakeDelegate != null) onCompletePublicityMakeDelegate();
	        }
	    }
	}
}
