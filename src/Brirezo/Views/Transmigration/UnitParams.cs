/*
 * Fills the eight stat rows of the transmigration panel from a card's JSON record. Each current
 * value comes from the record's top level, and each next value comes from its transmigrate_status
 * object.
 */
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Transmigration
{
    public class UnitParams : MonoBehaviour
    {
        public UnitParam lv;
        public UnitParam luk;
        public UnitParam str;
        public UnitParam inte;
        public UnitParam vit;
        public UnitParam pie;
        public UnitParam agi;
        public UnitParam dex;

        public void Initialize(JsonDictionary raw)
        {
            var transmigrateStatus = (JsonDictionary)raw["transmigrate_status"];
            // The next level is always shown as 1; level is the only row not read from
            // transmigrate_status.
            lv.Initialize((int)raw["level"], 1);
            luk.Initialize((int)raw["luk"], (int)transmigrateStatus["luk"]);
            str.Initialize((int)raw["str"], (int)transmigrateStatus["str"]);
            inte.Initialize((int)raw["inte"], (int)transmigrateStatus["inte"]);
            vit.Initialize((int)raw["vit"], (int)transmigrateStatus["vit"]);
            dex.Initialize((int)raw["dex"], (int)transmigrateStatus["dex"]);
            agi.Initialize((int)raw["agi"], (int)transmigrateStatus["agi"]);
            pie.Initialize((int)raw["pie"], (int)transmigrateStatus["pie"]);
        }
    }
}
