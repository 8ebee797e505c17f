/*
 * Fills the quest-entry popup's detail panel from a stage JSON dictionary: helper and win/lose
 * rules, the cost resource, the prize resource, the rare-drop row and the description.
 * SetQuestDetails rebuilds the rare-drop row on each call, spawning one RareItem per drop and
 * subscribing to its click event. Clicks go through OnClickRareItemButton, which keeps the
 * highlight state in m_selectedNumber and then raises ClickRareItemButton with the same drop and
 * number. ShowRareItemDetail and HideRareItemDetail fill or hide the detail bubble, and the other
 * Show/Hide methods only toggle panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Or.UI;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views.Quest
{
    /// <summary>
    /// クエスト突入確認ポップアップの詳細クラス
    /// </summary>
    public class Detail : MonoBehaviour
    {
        public GameObject recieve;
        public GameObject document;
        public GameObject itemDetail;
        public GameObject rewardCoin;
        public GameObject rewardFood;
        public Image recieveIcon;
        public Text recieveText;
        public Text rewardText1;
        public Text rewardText2;
        public GameObject[] hukidashi;
        public Text detailText;
        public Text rareItemNameText;
        public LWFPlayer buttonPlayer;
        public Button detailButton;
        public Sprite foodSprite;
        public Sprite coinSprite;

        [SerializeField]
        GameObject rareItemObj;

        [SerializeField]
        Transform rareItemRoot;

        [SerializeField]
        RectTransform rareItemRect;

        [SerializeField]
        GameObject ArrowL;

        [SerializeField]
        GameObject ArrowR;

        [SerializeField]
        ScrollRect scroll;

        [SerializeField]
        GameObject helperObj;

        public Text WinConditionText;

        public Text LoseConditionText;

        public CardBoxIcon CardBoxIcon;

        public Text preferredText;

        public Text HelperText;

        public GameObject HelperDocument;

        public Button HelperButton;

        public GameObject HelperDitail;

        public GameObject EmptyHelper;

        public RectTransform itemDetailBackGround;

        public RectTransform itemDetailText;
        
        /// <summary>
        /// Display number of the highlighted rare drop, or -1 when none is highlighted.
        /// </summary>
        int m_selectedNumber = -1;

        /// <summary>
        /// Raised on every rare-drop click, including the click that removes the highlight.
        /// </summary>
        public event Action<JsonDictionary, int> ClickRareItemButton;

        
        /// <summary>
        /// <para>引数で渡されたJsonDictionaryの情報をダイアログに反映する</para>
        /// <para>ダイアログ情報を更新するためのメソッド</para>
        /// </summary>
        public Coroutine SetQuestDetails(JsonDictionary stageInfo)
        {
            string needResourceKey = null;

            // The helper block appears when either key exists; a missing rule falls back to the
            // none text, and a missing helper shows the empty-helper placeholder instead of the
            // helper details.
            if(stageInfo.ContainsKey("helper") || stageInfo.ContainsKey("rule"))
            {
                helperObj.SetActive(true);

                if (stageInfo.ContainsKey("rule"))
                {
                    WinConditionText.text = stageInfo["rule"]["win_condition"].ToString();
                    LoseConditionText.text = stageInfo["rule"]["lose_condition"].ToString();
                }
                else
                {
                    WinConditionText.text = "なし";
                    LoseConditionText.text = "なし";
                }

                if (stageInfo.ContainsKey("helper"))
                {
                    var card = new Card((JsonDictionary)stageInfo["helper"]);
                    CardBoxIcon.Initialize(card, false);
                    HelperText.text = stageInfo["helper"]["honor_code"].ToString() + stageInfo["helper"]["card_name"].ToString();
                    // A preferred_back of false selects the front-row label and true selects the
                    // back-row label.
                    preferredText.text = (bool)stageInfo["helper"]["preferred_back"] == false ? "前衛向き" : "後衛向き";

                    HelperDitail.SetActive(true);
                    EmptyHelper.SetActive(false );
                }
                else
                {
                    HelperDitail.SetActive(false);
                    EmptyHelper.SetActive(true);
                }
            }
            else
            {
                helperObj.SetActive(false);
            }

            //必要リソース
            if(stageInfo.ContainsKey("need_resource"))
            {
                needResourceKey = GetNeedResourceKey((JsonDictionary)stageInfo["need_resource"]);
                // When no key qualifies, the cost text shows 0 and GetNeedResourceKey has already
                // hidden the icon.
                recieveText.text = needResourceKey != null ? stageInfo["need_resource"].dictionary[needResourceKey].ToString() : "0";
            }
            else
            {
                recieveText.text = "0";
            }

            if(stageInfo.ContainsKey("prize") && stageInfo["prize"].dictionary.ContainsKey("resource"))
            {
                SetPrizeResourceKey((JsonDictionary)stageInfo["prize"].dictionary["resource"]);
            }
            else
            {
                rewardCoin.SetActive(false);
                rewardFood.SetActive(false);
            }

            // Arrows and the row's scroll offset are reset before the list is rebuilt, so a
            // previous stage's state does not carry over.
            ArrowL.SetActive(false);
            ArrowR.SetActive(false);
            rareItemRect.anchoredPosition3D = Vector3.zero;

            foreach(Transform child in rareItemRoot)
            {
                // Unity defers Destroy to the end of the frame, so the old children still exist
                // under rareItemRoot for the rest of this call.
                Destroy(child.gameObject);
            }

            var i = 0;

            if(stageInfo.ContainsKey("rare_drops"))
            {
                var drops = (JsonCollection)stageInfo["rare_drops"];

                foreach(JsonDictionary drop in drops)
                {
                    var item = Instantiate(rareItemObj);
                    item.transform.SetParent(rareItemRoot);

                    var rareItem = item.GetComponent<RareItem>();
                    rareItem.SetItemInfo(drop);

                    if (drop.ContainsKey("display_index"))
                    {
                        // Without display_index the RareItem keeps its existing number; this
                        // number is what the click handler later compares with child positions.
                        rareItem.number = (int)drop["display_index"];
                    }

                    rareItem.SetListener();
                    rareItem.ClickRareItemEvent += OnClickRareItemButton;

                    var isMaxDrop = false;
                    if (drop.ContainsKey("is_max_dropped"))
                    {
                        isMaxDrop = (bool)drop["is_max_dropped"];
                    }
                    rareItem.setIsMaxDrop(isMaxDrop);

                    i++;
                }

                // More than three drops turns on both arrows and scrolling; for example four drops
                // enables them, while three or fewer leave the row fixed.
                if (i > 3)
                {
                    ArrowL.SetActive(true);
                    ArrowR.SetActive(true);
                    scroll.enabled = true;
                }
                else
                {
                    scroll.enabled = false;
                }
            }

            if(stageInfo.ContainsKey("description"))
            {
                detailText.text = (string)stageInfo["description"];
            }

            // Always returns null; nothing is yielded.
            return null;
        }

        /// <summary>
        /// Chooses which cost resource to show and sets its icon as a side effect. Money wins only
        /// when above 0, while food is chosen even at 0, so a stage with money 0 and food 0 shows
        /// the food icon and 0.
        /// </summary>
        private string GetNeedResourceKey(JsonDictionary needResource)
        {
            if (needResource.ContainsKey("money") && (int)needResource["money"] > 0)
            {
                recieveIcon.sprite = coinSprite;
                recieveIcon.gameObject.SetActive(true);
                return "money";
            }
            else if (needResource.ContainsKey("food") && (int)needResource["food"] >= 0)
            {
                recieveIcon.sprite = foodSprite;
                recieveIcon.gameObject.SetActive(true);
                return "food";
            }
            else
            {
                recieveIcon.gameObject.SetActive(false);
            }

            return null;
        }

        /// <summary>
        /// Shows at most one prize: coin when money is above 0, otherwise food when above 0,
        /// otherwise neither.
        /// </summary>
        private void SetPrizeResourceKey(JsonDictionary resource)
        {
            //コイン入手
            if (resource.ContainsKey("money") && (int)resource["money"] > 0)
            {
                rewardText1.text = resource["money"].ToString();
                rewardCoin.SetActive(true);
                rewardFood.SetActive(false);
            }
            //フード入手
            else if (resource.ContainsKey("food") && (int)resource["food"] > 0)
            {
                rewardText2.text = resource["food"].ToString();
                rewardCoin.SetActive(false);
                rewardFood.SetActive(true);
            }
            else
            {
                rewardCoin.SetActive(false);
                rewardFood.SetActive(false);
            }
        }

        /// <summary>
        /// Clicking the highlighted drop again clears every highlight and hides the detail bubble;
        /// any other click highlights the child whose position in rareItemRoot equals number.
        /// </summary>
        void OnClickRareItemButton(JsonDictionary drop, int number)
        {
            int childIndex = 0;

            if (m_selectedNumber == number)
            {
                foreach (Transform child in rareItemRoot)
                {
                    var script = child.GetComponent<RareItem>();
                    script.selectImg.SetActive(false);
                }

                m_selectedNumber = -1;
                itemDetail.SetActive(false);
                ClickRareItemButton(drop, number);

                return;
            }
            
            foreach (Transform child in rareItemRoot)
            {
                var script = child.GetComponent<RareItem>();
                script.selectImg.SetActive(false);

                // Matching is by sibling order, so the highlight lands on the clicked drop only
                // when its number equals its position; if no child matches, every highlight ends
                // up off and m_selectedNumber keeps its previous value.
                if (childIndex == number)
                {
                    m_selectedNumber = number;
                    script.selectImg.SetActive(true);
                }
                childIndex++;
            }

            ClickRareItemButton(drop, number);
        }

        /// <summary>
        /// The number argument is not used; only the item fills the bubble.
        /// </summary>
        public void ShowRareItemDetail(JsonDictionary item, int number)
        {
            SetItemDetail(item);
            itemDetail.SetActive(true);
        }

        public void HideRareItemDetail()
        {
            itemDetail.SetActive(false);
        }

        public void ShowQuestDetail()
        {
            document.SetActive(true);
        }

        public void HideQuestDetail()
        {
            document.SetActive(false);
        }

        public void ShowHelperDetail()
        {
            HelperDocument.SetActive(true);
        }

        public void HideHelperDetail()
        {
            HelperDocument.SetActive(false);
        }

        /// <summary>
        /// Builds a rich-text label from whichever of item, recipe or equipment id is present,
        /// checked in that order; when none is present the previous label stays.
        /// </summary>
        public void SetItemDetail(JsonDictionary item)
        {
            if (item.ContainsKey("item_id"))
            {
                rareItemNameText.text = "<color=grey>アイテム / </color><color=teal>" + (string)item["item_name"] + "</color>";
            }
            else if (item.ContainsKey("recipe_id"))
            {
                rareItemNameText.text = "<color=grey>レシピ / </color><color=teal>" + (string)item["recipe_name"] + "</color>";
            }
            else if (item.ContainsKey("equipment_id"))
            {
                rareItemNameText.text = "<color=grey>装備 / </color><color=teal>" + (string)item["equipment_name"] + "</color>";
            }

            // Both rects are widened to the label's preferred width plus 50 with their heights
            // kept, so a preferred width of 180 gives 230.
            itemDetailBackGround.sizeDelta = new Vector2(rareItemNameText.preferredWidth + 50, itemDetailBackGround.sizeDelta.y);
            itemDetailText.sizeDelta = new Vector2(rareItemNameText.preferredWidth + 50, itemDetailText.sizeDelta.y);
        }
    }
}
