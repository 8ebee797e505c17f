/*
 * Shows the detail panel for a chosen stage: its entry cost, its prize resource, a row of rare
 * drop buttons, and a name line for a drop the player picks. SetQuestDetails rebuilds all of this
 * from a stage JSON dictionary, with GetNeedResourceKey and SetPrizeResourceKey choosing money
 * over food. Each rare drop button reports clicks to OnClickRareItemButton, which tracks the
 * highlighted drop in m_selectedNumber, toggles the highlight images and forwards the click
 * through ClickRareItemButton. Showing or hiding the name line is done by ShowRareItemDetail and
 * HideRareItemDetail, which are called from outside.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Or.Serialization;

using Brirezo;
using Brirezo.Services;
using Brirezo.Views.Quest;

namespace Brirezo.Views.CharaStory
{
    public class Details : MonoBehaviour
    {
        public GameObject recieve;
        public GameObject itemDetail;
        public GameObject rewardCoin;
        public GameObject rewardFood;
        public Image recieveIcon;
        public Text recieveText;
        public Text rewardText1;
        public Text rewardText2;
        public Text rareItemNameText;
        public Or.UI.LWFPlayer buttonPlayer;

        [SerializeField]
        private GameObject rareItemObj;
        [SerializeField]
        private Transform rareItemRoot;
        [SerializeField]
        private RectTransform rareItemRect;
        [SerializeField]
        private GameObject ArrowL;
        [SerializeField]
        private GameObject ArrowR;
        [SerializeField]
        private ScrollRect scroll;

        public Sprite foodSprite;
        public Sprite coinSprite;

        /// <summary>
        /// -1 means no drop is highlighted; any other value is the number of the highlighted drop.
        /// </summary>
        private int m_selectedNumber = -1;

        private Action<JsonDictionary, int> m_click_rareitem_event;
        public event Action<JsonDictionary, int> ClickRareItemButton
        {
            add
            {
                m_click_rareitem_event += value;
            }
            remove
            {
                m_click_rareitem_event -= value;
            }
        }

        public Coroutine SetQuestDetails(JsonDictionary stageInfo)
        {
            string key = null;            

            if (stageInfo .ContainsKey("need_resource"))
            {
                // A null key, when neither cost is positive, shows a cost of 0.
                key = this.GetNeedResourceKey((JsonDictionary)stageInfo["need_resource"]);
                recieveText.text = key != null ? stageInfo["need_resource"].dictionary[key].ToString() : "0";
            }
            else
            {
                recieveText.text = "0";
            }

            // A prize is shown only when both prize and its resource entry exist; otherwise both
            // reward blocks are hidden.
            if (stageInfo.ContainsKey("prize") && stageInfo["prize"].dictionary.ContainsKey("resource"))
            {
                this.SetPrizeResourceKey((JsonDictionary)stageInfo["prize"].dictionary["resource"]);
            }
            else
            {
                rewardCoin.SetActive(false);
                rewardFood.SetActive(false);
            }

            // The arrows start hidden and return only when there are more than three drops.
            ArrowL.SetActive(false);
            ArrowR.SetActive(false);

            // Old drop buttons are removed first; Destroy is deferred, so enumerating the children
            // while destroying them still reaches each one.
            foreach (Transform tr in rareItemRoot)
            {
                Destroy(tr.gameObject);
            }

            int dropCount = 0;
            // Resets the drop row to its start position for each new stage.
            this.rareItemRect.anchoredPosition3D = Vector3.zero;

            if (stageInfo.ContainsKey("rare_drops"))
            {
                var rareItems = (JsonCollection)stageInfo["rare_drops"];
                foreach (JsonDictionary item in rareItems)
                {
                    GameObject obj = Instantiate(rareItemObj);
                    obj.transform.SetParent(rareItemRoot);

                    var rareitem = obj.GetComponent<RareItem>();
                    rareitem.SetItemInfo(item);
                    if (item.ContainsKey("display_index"))
                    {
                        // display_index becomes the number passed back on click.
                        // OnClickRareItemButton compares that number with each child's position
                        // under rareItemRoot, so it must match the order of rare_drops for the
                        // right button to be highlighted.
                        rareitem.number = (int)item["display_index"];
                    }
                    rareitem.SetListener();
                    rareitem.ClickRareItemEvent += new Action<JsonDictionary, int>(OnClickRareItemButton);
                    bool isMax = false;
                    // A missing is_max_dropped counts as false.
                    if (item.ContainsKey("is_max_dropped"))
                    {
                        isMax = (bool)item["is_max_dropped"];
                    }
                    rareitem.setIsMaxDrop(isMax);

                    dropCount++;
                }

                // Four or more drops turn on the arrows and scrolling; with three or fewer,
                // scrolling is disabled.
                if (dropCount > 3)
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

            return null;
        }

        /// <summary>
        /// Money wins when both costs are positive, so money 100 and food 50 yields "money". The
        /// cost icon is set as a side effect, and the returned key tells the caller which value to
        /// display.
        /// </summary>
        string GetNeedResourceKey(JsonDictionary needResource)
        {
            if (needResource.ContainsKey("money") && (int)needResource["money"] > 0)
            {
                recieveIcon.sprite = coinSprite;
                recieveIcon.gameObject.SetActive(true);
                return "money";
            }
            else if (needResource.ContainsKey("food") && (int)needResource["food"] > 0)
            {
                recieveIcon.sprite = foodSprite;
                recieveIcon.gameObject.SetActive(true);
                return "food";
            }
            else
            {
                recieveIcon.gameObject.SetActive(false);
                return null;
            }
           
        }

        /// <summary>
        /// Uses the same money-before-food order as GetNeedResourceKey, and only one reward block
        /// is shown. Money goes to rewardText1 and food to rewardText2.
        /// </summary>
        void SetPrizeResourceKey(JsonDictionary resource)
        {
            if (resource.ContainsKey("money") && (int)resource["money"] > 0)
            {
                rewardText1.text = resource["money"].ToString();
                rewardCoin.SetActive(true);
                rewardFood.SetActive(false);
            }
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
        /// Clicking the highlighted drop again clears every highlight and hides the detail panel.
        /// Any other click highlights the child at position number. Both paths forward the same
        /// arguments, so listeners cannot tell opening from closing by the arguments alone.
        /// </summary>
        private void OnClickRareItemButton(JsonDictionary drop, int number)
        {
            int count = 0;

            if (m_selectedNumber == number)
            {
                // 開いているボタンが2回クリックされた時
                foreach (Transform tr in rareItemRoot)
                {
                    RareItem rare = tr.GetComponent<RareItem>();
                    rare.selectImg.SetActive(false);
                }
                m_selectedNumber = -1;

                // rareItemInfoパネルを消す
                itemDetail.SetActive(false);
                m_click_rareitem_event.Invoke(drop, number);
            }
            else
            {
                // 初めてRareItemInfoを表示した時・開いていないボタンの場合
                foreach (Transform tr in rareItemRoot)
                {
                    RareItem rare = tr.GetComponent<RareItem>();
                    rare.selectImg.SetActive(false);

                    // count is the child's position, so number 2 highlights the third child. If no
                    // child matches, every highlight is cleared and m_selectedNumber keeps its old
                    // value.
                    if (count == number)
                    {
                        m_selectedNumber = number;
                        rare.selectImg.SetActive(true);
                    }
                    count++;
                }
                m_click_rareitem_event.Invoke(drop, number);
            }
        }

        /// <summary>
        /// Fills the name line before showing the detail panel.
        /// </summary>
        public void ShowRareItemDetail(JsonDictionary item, int number)
        {
            this.SetItemDetail(item);
            itemDetail.SetActive(true);
        }

        public void HideRareItemDetail()
        {
            itemDetail.SetActive(false);
        }

        /// <summary>
        /// The rare item detail is hidden as well, so it is not still open the next time the panel
        /// is shown.
        /// </summary>
        public void HideQuestDetails()
        {
            this.HideRareItemDetail();
            this.gameObject.SetActive(false);
        }

        public void ShowQuestDetails()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Checks item_id, then recipe_id, then equipment_id, and the first key found picks the
        /// label and the name field. An entry with none of these keys leaves the previous text in
        /// place.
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
        }
    }
}
