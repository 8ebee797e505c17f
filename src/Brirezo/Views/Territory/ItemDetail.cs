/*
 * Fills an equipment detail view and decides whether its produce button is enabled. SetItemDetail
 * shows the header, hands the item to the skill, status, resource and rare-item subviews, and
 * disables productButton when any resource or required material falls short. SetRareItemDetails
 * handles taps on rare-item buttons, toggling or switching a details popup that shows the needed
 * and owned count. The two methods share the equipRareItems buttons and the m_selectItemInfo
 * selection.
 */
using System.Linq;
using Brirezo.Models;
using Brirezo.Components;
using Brirezo.Views.Item;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Territory
{
    public class ItemDetail : MonoBehaviour
    {

        public Button detailButton;

        public JobIcon jobIcon;
        public Image equipIcon;
        public Text equipName;

        public EquipSkill equipSkill;
        public EquipStatus equipStatus;
        public EquipResources equipResources;
        public EquipRareItems equipRareItems;

        public GameObject equipDetails;
        public Text equipDetail;

        public Button productButton;

        public GameObject rareItemDetails;
        public Text rareItemDetail;
        public Text rareItemCount;

        /// <summary>
        /// Popups indexed in parallel with equipRareItems.equipRareItemButtons; each button index
        /// needs a matching entry here.
        /// </summary>
        public GameObject[] hukidashi;

        public GameObject proficiency;
        public Text proficiencyLevel;

        /// <summary>
        /// The rare item whose details were last shown; SetRareItemDetails compares each tap
        /// against it to decide between toggling and switching.
        /// </summary>
        private JsonDictionary m_selectItemInfo;

        public void SetItemDetail(JsonDictionary equipItemInfo, JsonCollection itemsInfo, UserResource userResource)
        {
          productButton.interactable = true;

          jobIcon.Initialize((int)equipItemInfo["job_id"]);
          equipIcon.gameObject.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetEquipmentIconPath((int)equipItemInfo["icon_id"]));
          equipName.text = (string)equipItemInfo["equipment_name"];

          equipSkill.SetEquipSkill(equipItemInfo);
          equipStatus.SetEquipStatus(equipItemInfo);
          equipResources.SetEquipResources(equipItemInfo, userResource);
          equipRareItems.SetEquipRareItems(equipItemInfo, itemsInfo);
          equipDetail.text = (string)equipItemInfo["description"];

          // Set true by any single shortage below; the button is enabled at the end only if no
          // check set it.
          bool fortification = false;
          // 必要素材にNG判定
          if ((long)equipItemInfo["need_food"] > userResource.food){
            fortification = true;
          }
          if (userResource.wood < (long)equipItemInfo["need_wood"]){
            fortification = true;
          }
          if (userResource.stone < (long)equipItemInfo["need_stone"]){
            fortification = true;
          }
          if (userResource.iron < (long)equipItemInfo["need_iron"]){
            fortification = true;
          }
          if (userResource.money < (long)equipItemInfo["need_money"]){
            fortification = true;
          }

          //強化素材ワイルドのNG判定
          //----------
          foreach(JsonDictionary needMaterial in (JsonCollection)equipItemInfo["need_materials"])
          {
            // Finds the user's stock of the material by comparing item_id as strings;
            // FirstOrDefault yields null when the user owns none.
            JsonDictionary item = (JsonDictionary)itemsInfo
                                        .Where(i => i["item_id"].ToString() == (string)needMaterial["item_id"])
                                        .FirstOrDefault();
            if (item == null) 
            {
              fortification = true;
              // One missing or short material already blocks production, so the remaining
              // materials are not checked.
              break;
            }
            if ((int)item["quantity"] < (int)needMaterial["quantity"]) 
            {
              fortification = true;
              break;
            }
          }

          //必要習熟度機能
          bool isProficiency = equipItemInfo.ContainsKey("proficiency") && int.Parse((string)equipItemInfo["proficiency"]["level"]) > 0;
          // Shown only when the item has a "proficiency" entry with a level above zero; otherwise
          // the level text is left as it was.
          proficiency.SetActive(isProficiency);
          if (isProficiency) proficiencyLevel.text = (string)equipItemInfo["proficiency"]["level"];
          

          //----------
          if (!fortification)
          {
            //強化可能
            productButton.interactable = true;
          }
          else
          {
            //強化不可能
            productButton.interactable = false;
          }
        }

        public void SetRareItemDetails(EquipRareItemButton equipItemButton, JsonCollection itemsInfo)
        {
          // On the first tap nothing is stored yet, so the tapped item is stored and the same-item
          // branch below opens the popup.
          if (m_selectItemInfo == null)
          {
            m_selectItemInfo = equipItemButton.rareItemInfo;
          }
          JsonDictionary item = (JsonDictionary)itemsInfo
                                         .Where(i => i["item_id"].ToString() == equipItemButton.rareItemInfo["item_id"].ToString())
                                         .FirstOrDefault();

          // The stored and tapped item_id values are compared as object references to decide
          // between toggling and switching.
          if ((object)m_selectItemInfo["item_id"] == (object)equipItemButton.rareItemInfo["item_id"])
          {
            if (rareItemDetails.activeInHierarchy)
            {
              // Tapping the open item again deselects every button and hides the details popup.
              foreach (EquipRareItemButton childButtons in equipRareItems.equipRareItemButtons)
              {
                childButtons.selectImg.SetActive(false);
              }
              rareItemDetails.SetActive(false);
            }
            else
            {
              // Only the tapped button's highlight and popup turn on; every other index is turned
              // off.
              for (int i = 0 ; i < equipRareItems.equipRareItemButtons.Length ; i++)
              {
                if (equipItemButton == equipRareItems.equipRareItemButtons[i])
                {
                  equipRareItems.equipRareItemButtons[i].selectImg.SetActive(true);
                  hukidashi[i].SetActive(true);
                }
                else
                {
                  equipRareItems.equipRareItemButtons[i].selectImg.SetActive(false);
                  hukidashi[i].SetActive(false);
                }
              }

              m_selectItemInfo = equipItemButton.rareItemInfo;

              rareItemDetail.text = (string)m_selectItemInfo["item_name"];
              int itemCount = 0;
              if (item != null)
              {
                itemCount = (int)item["quantity"];
              }

              // Red when nothing is owned or the count is below the need; for example, a need of 3
              // with 1 owned shows "3/1" in red.
              if (itemCount == 0 || itemCount < (int)m_selectItemInfo["quantity"])
              {
                rareItemCount.color = Color.red;
              }
              else
              {
                rareItemCount.color = Color.white;
              }
              rareItemCount.text = (string)m_selectItemInfo["quantity"] + "/" + itemCount;
              rareItemDetails.SetActive(true);
            }
          }
          else
          {
            // A different item was tapped, so selection moves to it and the details always open,
            // whatever their previous state.
            for (int i = 0 ; i < equipRareItems.equipRareItemButtons.Length ; i++)
            {
              if (equipItemButton == equipRareItems.equipRareItemButtons[i])
              {
                equipRareItems.equipRareItemButtons[i].selectImg.SetActive(true);
                hukidashi[i].SetActive(true);
              }
              else
              {
                equipRareItems.equipRareItemButtons[i].selectImg.SetActive(false);
                hukidashi[i].SetActive(false);
              }
            }

            m_selectItemInfo = equipItemButton.rareItemInfo;
            rareItemDetail.text = (string)m_selectItemInfo["item_name"];

            int itemCount = 0;
            if (item != null)
            {
              itemCount = (int)item["quantity"];
            }

            if (itemCount == 0 || itemCount < (int)m_selectItemInfo["quantity"])
            {
              rareItemCount.color = Color.red;
            }
            else
            {
              rareItemCount.color = Color.white;
            }
            rareItemCount.text = (string)m_selectItemInfo["quantity"] + "/" + itemCount;
            rareItemDetails.SetActive(true);
          }
        }
    }
}
