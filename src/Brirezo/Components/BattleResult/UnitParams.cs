/*
 * Fills the seven stat displays of a unit, either from a Card model or from a raw card dictionary,
 * each with an optional growth dictionary of per-stat gains. It then starts their increase
 * animations together. A missing growth dictionary gives every stat a zero gain, and a growth
 * dictionary without a stat's key gives that stat zero. Values sent to the long overload of
 * UnitParam.Initialize are narrowed to int there.
 */
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.BattleResult
{
    public class UnitParams : MonoBehaviour
    {
        public UnitParam strUI;
        public UnitParam intUI;
        public UnitParam vitUI;
        public UnitParam pieUI;
        public UnitParam agiUI;
        public UnitParam dexUI;
        public UnitParam lukUI;

        public void Initialize(Card card, JsonDictionary growth)
        {
            // Without growth each display uses the overload whose upValue defaults to 0, so its
            // PlayUpValue later shows only the base value.
            if (growth == null)
            {
                strUI.Initialize(card.str);
                intUI.Initialize(card.inte);
                vitUI.Initialize(card.vit);
                pieUI.Initialize(card.pie);
                agiUI.Initialize(card.agi);
                dexUI.Initialize(card.dex);
                lukUI.Initialize(card.luk);
            }
            else
            {
                // Each gain is read as int and widened to long to match the long overload, which
                // narrows it back; for example a str entry of 3 gives strUI an upValue of 3.
                strUI.Initialize(card.str, (long)(growth.ContainsKey("str")?(int)growth["str"]: 0));
                intUI.Initialize(card.inte, (long)(growth.ContainsKey("inte") ?(int)growth["inte"] : 0));
                vitUI.Initialize(card.vit, (long)(growth.ContainsKey("vit")?(int)growth["vit"]: 0));
                pieUI.Initialize(card.pie, (long)(growth.ContainsKey("pie")?(int)growth["pie"]: 0));
                agiUI.Initialize(card.agi, (long)(growth.ContainsKey("agi")?(int)growth["agi"]: 0));
                dexUI.Initialize(card.dex, (long)(growth.ContainsKey("dex")?(int)growth["dex"]: 0));
                lukUI.Initialize(card.luk, (long)(growth.ContainsKey("luk")?(int)growth["luk"]: 0));
            }
        }
    
        /// <summary>
        /// Safe to call whether or not growth was given, since each UnitParam skips a zero
        /// increase.
        /// </summary>
        public void PlayUpValue()
        {
            strUI.PlayUpValue();
            intUI.PlayUpValue();
            vitUI.PlayUpValue();
            pieUI.PlayUpValue();
            agiUI.PlayUpValue();
            dexUI.PlayUpValue();
            lukUI.PlayUpValue();
        }

        /// <summary>
        /// Gives the same displays as Initialize, but reads the stats straight from a card
        /// dictionary by the keys str, inte, vit, pie, agi, dex and luk.
        /// </summary>
        public void InitializeDictionary(JsonDictionary card, JsonDictionary growth)
        {
            if (growth == null)
            {
                // This branch goes through the long overload; the growth branch below passes ints
                // to the int overload directly.
                strUI.Initialize( (long)card["str"]);
                intUI.Initialize((long)card["inte"]);
                vitUI.Initialize((long)card["vit"]);
                pieUI.Initialize((long)card["pie"]);
                agiUI.Initialize((long)card["agi"]);
                dexUI.Initialize((long)card["dex"]);
                lukUI.Initialize((long)card["luk"]);
            }
            else
            {
                strUI.Initialize( (int)card["str"], growth.ContainsKey("str")?(int)growth["str"]:0);
                intUI.Initialize( (int)card["inte"], growth.ContainsKey("inte")?(int)growth["inte"]:0);
                vitUI.Initialize( (int)card["vit"], growth.ContainsKey("vit")?(int)growth["vit"]:0);
                pieUI.Initialize( (int)card["pie"], growth.ContainsKey("pie")?(int)growth["pie"]:0);
                agiUI.Initialize( (int)card["agi"], growth.ContainsKey("agi")?(int)growth["agi"]:0);
                dexUI.Initialize( (int)card["dex"], growth.ContainsKey("dex")?(int)growth["dex"]:0);
                lukUI.Initialize( (int)card["luk"], growth.ContainsKey("luk")?(int)growth["luk"]:0);
            }
        }
    }
}
