/*
 * Fills a building level-up dialog with the current and next level and the next level's resource,
 * money, company-level and time needs. Each need the user cannot meet is tinted red and disables
 * the level-up button. onLevelupCompleteDelegate is called once the dialog is filled.
 */
using System;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Views.Item;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views.Territory
{
    public class LevelUp : MonoBehaviour
    {
        public GameObject nowBuilding;
        public GameObject nextBuilding;
        public Text nowLevelText;
        public Text nextLevelText;
        public Text foodText;
        public Text woodText;
        public Text stoneText;
        public Text ironText;
        public Text costText;
        public Text levelText;
        public Text timeText;
        public Text effectText;

        public Button button;
        public Or.UI.LWFPlayer arrow;

        /// <summary>
        /// Invoked at the end of InitializeSetting, after all texts and the button state are set.
        /// </summary>
        public OnLevelupCompleteDelegate onLevelupCompleteDelegate;

        public void InitializeSetting(JsonDictionary buildingInfo, UserResource userResource, UserStatus userStatus)
        {
          nowBuilding.GetComponent<BuildingSprite>().Initialize((int)buildingInfo["current"]["rank"], (string)buildingInfo["current"]["building_id"]);
          // Both sprites use the current building_id and differ only in rank.
          nextBuilding.GetComponent<BuildingSprite>().Initialize((int)buildingInfo["next"]["rank"], (string)buildingInfo["current"]["building_id"]);
          nowLevelText.text = buildingInfo["current"]["level"].ToString();
          nextLevelText.text = buildingInfo["next"]["level"].ToString();
          foodText.text = buildingInfo["next"]["need_food"].ToString();
          woodText.text = buildingInfo["next"]["need_wood"].ToString();
          stoneText.text = buildingInfo["next"]["need_stone"].ToString();
          ironText.text = buildingInfo["next"]["need_iron"].ToString();
          costText.text = buildingInfo["next"]["need_money"].ToString();
          levelText.text = buildingInfo["next"]["need_company_level"].ToString();

          // With a current state present the remaining time of that work is shown; otherwise the
          // next level's full build time is shown.
          if (buildingInfo["current"]["state"] != null)
          {
            timeText.text = GetRestTime((int)buildingInfo["current"]["rest_time"]);
          }
          else
          {
            timeText.text = GetRestTime((int)buildingInfo["next"]["need_time"]);
          }

          // decide color of texts
          if (userStatus.level < (int)buildingInfo["next"]["need_company_level"])
          {
            // Each failed requirement below only tints its text and sets the button
            // non-interactable; nothing here sets colors or the button back.
            levelText.color = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            button.interactable = false;
          }
          if (userResource.money < (long)buildingInfo["next"]["need_money"])
          {
            costText.color = Color.red;
            button.interactable = false;
          }
          if (userResource.food < (long)buildingInfo["next"]["need_food"])
          {
            foodText.color = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            button.interactable = false;
          }
          if (userResource.wood < (long)buildingInfo["next"]["need_wood"])
          {
            woodText.color = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            button.interactable = false;
          }
          if (userResource.stone < (long)buildingInfo["next"]["need_stone"])
          {
            stoneText.color = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            button.interactable = false;
          }
          if (userResource.iron < (long)buildingInfo["next"]["need_iron"])
          {
            ironText.color = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
            button.interactable = false;
          }

          effectText.text = ((string)buildingInfo["current"]["description_lvup"]);

          if (onLevelupCompleteDelegate != null) onLevelupCompleteDelegate();
        }

        private string GetRestTime(int restTime)
        {
          // Times of a day or more print as "d.hh:mm:ss"; days are folded into hours, so 90000
          // seconds ("1.01:00:00") becomes "25:00:00".
          TimeSpan ts = new TimeSpan(0,0,restTime);
          if (ts.ToString().IndexOf(".") > 0)
          {
            string[] d = ts.ToString().Split('.');
            string[] h = d[1].Split(':');
            int hh = Int32.Parse(d[0]) * 24 + Int32.Parse(h[0]);
            return hh + ":" + h[1] + ":" + h[2];
          }
          return ts.ToString();
        }
        public delegate void OnLevelupCompleteDelegate();
    }
}
