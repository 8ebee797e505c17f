/*
 * Fills one row of a quest list from a quest's JSON dictionary and forwards its Detail and Enter
 * clicks, with that same dictionary, to listeners. setParams switches between the normal and
 * special backgrounds and loads the character icon. It also sets the drink requirement, coloured
 * against the drink the player holds, and writes the name and food cost; missing keys leave those
 * parts unchanged. Either button hides the NEW mark on this row for good.
 */
using Brirezo.Helpers;
using Or.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShipmentQuestListItem : MonoBehaviour
{
    /// <summary>
    /// The dictionary last passed to setParams; both click events hand it to listeners.
    /// </summary>
    private JsonDictionary m_quest_data;

    public Button ButtonDetail;
    public Button ButtonEnter;

    public ImageLazyLoader charaIcon;

    public GameObject NewIcon;

    public Text txt_Name;
    public Text txt_need_bread;
    public Text txt_need_drink;

    public GameObject base_normal;
    public GameObject base_special;

    private event Action<JsonDictionary> detailHandler;
    public event Action<JsonDictionary> DetailEvent
    {
        add
        {
            this.detailHandler += value;
        }
        remove
        {
            this.detailHandler -= value;
        }
    }

    private event Action<JsonDictionary> questEnterHandler;
    public event Action<JsonDictionary> QuestEnterEvent
    {
        add
        {
            this.questEnterHandler += value;
        }
        remove
        {
            this.questEnterHandler -= value;
        }
    }

    public void setListener()
    {
        this.ButtonDetail.onClick.RemoveListener(this.OnclickDetail);
        this.ButtonEnter.onClick.RemoveListener(this.OnclickEnter);
        this.ButtonDetail.onClick.AddListener(this.OnclickDetail);
        this.ButtonEnter.onClick.AddListener(this.OnclickEnter);
    }

    /// <summary>
    /// Cleared on the first click. After that, setParams no longer changes the NEW icon, even if
    /// the data still marks the quest as new.
    /// </summary>
    private bool isNewIconSetting = true;
    /// <summary>
    /// Returns true only when _quest_data is null, in which case nothing on the row changes; a
    /// non-null dictionary returns false.
    /// </summary>
    public bool setParams(JsonDictionary _quest_data, long _drink = 0L, bool is_special = false)
    {
        bool isNull = false;

        if (_quest_data == null)
        {
            isNull = true;
            return isNull;
        }

        //UIの表示を非表示を切り替える
        this.base_normal.SetActive(!is_special);
        this.base_special.SetActive(is_special);

        m_quest_data = _quest_data;

        if (_quest_data.ContainsKey("shipment_data"))
        {
            JsonDictionary normalquestdata = (JsonDictionary)_quest_data["shipment_data"];
            if (normalquestdata != null)
            {
                if (normalquestdata.ContainsKey("quest_id"))
                {
                    // The icon loads only when both quest_id and card_data are present and
                    // card_data is not null.
                    if (normalquestdata.ContainsKey("card_data"))
                    {
                        JsonDictionary cardData = (JsonDictionary)normalquestdata["card_data"];
                        if (cardData != null)
                        {
                            charaIcon.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)cardData["card_id"]), -1f, false);
                        }
                    }
                }

                if (this.isNewIconSetting)
                {
                    if (normalquestdata.ContainsKey("is_new"))
                    {
                        this.NewIcon.SetActive((bool)normalquestdata["is_new"]);
                    }
                }

                if (normalquestdata.ContainsKey("need_drink_count"))
                {
                    this.txt_need_drink.text = (string)normalquestdata["need_drink_count"];

                    // The enter button is disabled when the drink held is below the requirement
                    // and enabled otherwise.
                    if (_drink < (long)normalquestdata["need_drink_count"])
                    {
                        this.ButtonEnter.interactable = false;
                        this.txt_need_drink.color = Color.red;
                    }
                    else
                    {
                        this.ButtonEnter.interactable = true;
                        this.txt_need_drink.color = Color.black;
                    }
                }
            }
        }

        if (_quest_data.ContainsKey("quest_name"))
        {
            var name = (string)_quest_data["quest_name"];
            // The name is shown with the honorific suffix " 様" appended.
            this.txt_Name.text = name + " 様";
        }


        if (_quest_data.ContainsKey("need_resource"))
        {
            JsonDictionary need_resource = (JsonDictionary)_quest_data["need_resource"];
            // Only the food entry of need_resource is shown, as its ToString text.
            this.txt_need_bread.text = need_resource["food"].ToString();
        }

        // Replaces the listeners on every call, so each click fires once.
        setListener();
        return isNull;
    }

    public void OnclickDetail()
    {
        this.OnDetail();
    }

    public void OnclickEnter()
    {
        this.OnQuestEnter();
    }

    /// <summary>
    /// Both click paths hide the NEW mark before raising their event, so the row updates even when
    /// nobody listens.
    /// </summary>
    private void OnDetail()
    {
        this.isNewIconSetting = false;
        this.NewIcon.SetActive(false);

        if (this.detailHandler != null)
        {
            this.detailHandler(m_quest_data);
        }
    }

    private void OnQuestEnter()
    {
        this.isNewIconSetting = false;
        this.NewIcon.SetActive(false);

        if (this.questEnterHandler != null)
        {
            this.questEnterHandler(m_quest_data);
        }
    }
}
