/*
 * Turns one reward entry from JSON into display fields: a kind key, a category label, a name, an
 * icon path and, where present, a quantity, a new flag and a resource key. Initialize tests the
 * known reward keys in a fixed order and uses only the first one it finds, so an entry holding
 * several kinds is shown as the earliest. Plain resource amounts share InitializeResource, which
 * takes its label from resourceNames. An entry with none of the keys leaves every field at its
 * default.
 */
using System.Collections.Generic;
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Helpers;

namespace Brirezo.Models {
    public class Prize : Model {

        /// <summary>
        /// Names which branch of Initialize filled this prize, e.g. "item", "recipe" or "resource";
        /// singular and plural forms such as "rune" and "runes" are kept apart.
        /// </summary>
        public string key { get; private set; }

        public string category { get; private set; }

        public string prizeName { get; private set; }

        public string imageUri { get; private set; }

        public string description { get; private set; }

        public int quantity { get; private set; }

        public bool isNew { get; private set; }

        /// <summary>
        /// Set only for resource rewards, to one of magic, money, food, wood, stone or iron.
        /// </summary>
        public string resourceKey { get; private set; }

        /// <summary>
        /// Maps the four plain resource keys to their Japanese display labels. InitializeResource
        /// is called only with these four literal keys, so its lookup finds an entry. C# runs this
        /// initializer before the base constructor, so the map is ready whenever Initialize runs.
        /// </summary>
        Dictionary<string, string> resourceNames = new Dictionary<string, string>
            {
                { "food", "食料" },
                { "wood", "木材" },
                { "stone", "石材" },
                { "iron", "鉄材" }
            };

        public Prize(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            if (raw.ContainsKey("item"))
            {
                var item = (JsonDictionary)raw["item"];
                key = "item";
                category = "アイテム";
                prizeName = (string)item["item_name"];
                imageUri = ImageHelper.GetItemIconPath((int)item["image_id"]);
                description = (string)item["description"];
                // Quantity is read from the outer entry, not from the item, and defaults to 1 when
                // absent.
                quantity = (raw.ContainsKey("quantity")) ? (int)raw["quantity"] : 1;
                isNew = (item.ContainsKey("new")) ? (bool)item["new"] : false;
            }
            else if (raw.ContainsKey("recipe"))
            {
                var recipe = (JsonDictionary)raw["recipe"];
                key = "recipe";
                category = "レシピ";
                prizeName = (string)recipe["recipe_name"];
                imageUri = ImageHelper.GetRecipeIconPath((int)recipe["image_id"]);
                isNew = (recipe.ContainsKey("new")) ? (bool)recipe["new"] : false;
            }
            else if (raw.ContainsKey("equipments"))
            {
                var equipment = (JsonDictionary)raw["equipments"];
                key = "equipments";
				category = "装備";
				prizeName = (string)equipment["equipment_name"];
                imageUri = ImageHelper.GetEquipmentIconPath((int)equipment["icon_id"]);
			}
            else if (raw.ContainsKey("equipment"))
            {
                var equipment = (JsonDictionary)raw["equipment"];
                key = "equipment";
                category = "装備";
                prizeName = (string)equipment["equipment_name"];
                imageUri = ImageHelper.GetEquipmentIconPath((int)equipment["icon_id"]);
                isNew = (equipment.ContainsKey("new")) ? (bool)equipment["new"] : false;
            }
            else if (raw.ContainsKey("battle_coin"))
            {
                key = "battle_coin";
                category = "バトルコイン";
                // The coin count appears twice: in the name, with a counter suffix, and as
                // quantity.
                prizeName = string.Format("{0}個", raw["battle_coin"]);
                imageUri = ImageHelper.GetBattleCoinIconPath();
                quantity = (int)raw["battle_coin"];
            }
            else if (raw.ContainsKey("food"))
            {
                InitializeResource("food", (int)raw["food"]);
            }
            else if (raw.ContainsKey("wood"))
            {
                InitializeResource("wood", (int)raw["wood"]);
            }
            else if (raw.ContainsKey("stone"))
            {
                InitializeResource("stone", (int)raw["stone"]);
            }
            else if (raw.ContainsKey("iron"))
            {
                InitializeResource("iron", (int)raw["iron"]);
            }
            else if (raw.ContainsKey("resource"))
            {
                var resource = (JsonDictionary)raw["resource"];
                key = "resource";
                // Magic and money are labelled here without a resourceNames entry, and only their
                // resourceKey tells them apart.
                if (resource.ContainsKey("magic") && (int)resource["magic"] >0)
                {
                    category = "シャインストーン";
                    prizeName = string.Format("{0}個", resource["magic"]);
                    resourceKey = "magic";
                }
                else if (resource.ContainsKey("money") && (int)resource["money"] > 0)
                {
                    category = "ゴールド";
                    prizeName = string.Format("{0}", resource["money"]);
                    resourceKey = "money";
                }
                else if (resource.ContainsKey("food") && (int)resource["food"] > 0)
                {
                    InitializeResource("food", (int)resource["food"]);
                }
                else if (resource.ContainsKey("wood") && (int)resource["wood"] > 0)
                {
                    InitializeResource("wood", (int)resource["wood"]);
                }
                else if (resource.ContainsKey("stone") && (int)resource["stone"] > 0)
                {
                    InitializeResource("stone", (int)resource["stone"]);
                }
                else if (resource.ContainsKey("iron") && (int)resource["iron"] > 0)
                {
                    InitializeResource("iron", (int)resource["iron"]);
                }
            }
            else if (raw.ContainsKey("expanders"))
            {
                var exp = (JsonDictionary)raw["expanders"];
                key = "expanders";
                category = "輝章";
                prizeName = (string)exp["expander_name"];
                imageUri = ImageHelper.GetExpanderIconPath((int)exp["icon_id"]);
            }
            else if (raw.ContainsKey("runes"))
            {
                var rune = (JsonDictionary)raw["runes"];
                key = "runes";
                category = "強化石";
                prizeName = (string)rune["rune_name"];
                imageUri = ImageHelper.GetRuneIconPath((int)rune["icon_id"]);
            }
            else if (raw.ContainsKey("treasures"))
            {
                var treasure = (JsonDictionary)raw["treasures"];
                key = "treasures";
                category = "未鑑定のアイテム";
                prizeName = (string)treasure["treasure_name"];
                imageUri = ImageHelper.GetTreasureIconPath((int)treasure["image_id"]);
            }
            // 被り時のアイテム獲得報酬はしょぼいため、演出なしで受け取りの表示を行う
            else if (raw.ContainsKey("expander"))
            {
                var exp = (JsonDictionary)raw["expander"];
                key = "expander";
                category = "輝章";
                prizeName = (string)exp["expander_name"];
                imageUri = ImageHelper.GetExpanderIconPath((int)exp["icon_id"]);
                isNew = false;
            }
            else if (raw.ContainsKey("rune"))
            {
                var rune = (JsonDictionary)raw["rune"];
                key = "rune";
                category = "強化石";
                prizeName = (string)rune["rune_name"];
                imageUri = ImageHelper.GetRuneIconPath((int)rune["icon_id"]);
                isNew = false;
            }
            else if (raw.ContainsKey("treasure"))
            {
                var treasure = (JsonDictionary)raw["treasure"];
                key = "treasure";
                category = "未鑑定のアイテム";
                prizeName = (string)treasure["treasure_name"];
                imageUri = ImageHelper.GetTreasureIconPath((int)treasure["image_id"]);
                isNew = false;
            }
        }

        /// <summary>
        /// Shared by the four plain resources: the amount is carried as text in prizeName and the
        /// label comes from resourceNames. The parameter named resourceKey shadows the property, so
        /// the assignment needs this.resourceKey.
        /// </summary>
        void InitializeResource(string resourceKey, int quantity)
        {
            key = "resource";
            category = resourceNames[resourceKey];
            prizeName = string.Format("{0}", quantity);
            this.resourceKey = resourceKey;
        }

    }
}
