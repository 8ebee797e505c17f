/*
 * Fills a popup for raising one of two limits, chosen by which setter is called. It shows the next
 * level against the maximum and the magic cost, and it has two cost panels: one for when the
 * player can pay and one for when they cannot. The setters write the cost into both panels, and
 * the caller then decides which panel is visible through SelectOkMagic or SelectNgMagic.
 */
namespace Brirezo.Views
{
    using Brirezo.Core;
    using Brirezo.Models;
    using Or.Serialization;
    using Or.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class TerritoryUpperLimitReleaseView : View
    {
        public Text upperLimitTitle;
        public Text upperLimitCount;
        public Text add;
        public Text addCount;

        public GameObject okMagic;
        public GameObject ngMagic;

        public GameObject charaUpImg;
        public GameObject partyUpImg;

        public Text okNeedMagicCount;
        public Text ngNeedMagicCount;
        public Text ngHaveMagicCount;

        public Image titleImg;
        public StateImage entryUpperLimitReleaseButton;

        public Button buyButton;
        public Button closeButton;

        public LWFPlayer arrow;

        /// <summary>
        /// Exactly one of the two cost panels is active after this or SelectNgMagic. The view never
        /// compares costs itself, so the caller must pick the right one.
        /// </summary>
        public void SelectOkMagic()
        {
            this.okMagic.SetActive(true);
            this.ngMagic.SetActive(false);
        }

        public void SelectNgMagic()
        {
            this.okMagic.SetActive(false);
            this.ngMagic.SetActive(true);
        }

        /// <summary>
        /// Reads level, max_level and need_magic from dic["next"]. For example, level 3 and
        /// max_level 10 show "3/10". The cost is written to both panels so either can be shown
        /// afterwards without refilling.
        /// </summary>
        public void SetTextsChara(JsonDictionary dic, UserResource userResource)
        {
            this.charaUpImg.SetActive(true);
            this.partyUpImg.SetActive(false);

            this.upperLimitTitle.text = "社員数上限";
            this.upperLimitCount.text = "+5";
            this.add.text = "社員追加数";
            this.addCount.text = dic["next"]["level"] + "/" + dic["next"]["max_level"];
            this.okNeedMagicCount.text = dic["next"]["need_magic"];
            this.ngNeedMagicCount.text = dic["next"]["need_magic"];
            this.ngHaveMagicCount.text = userResource.magic.ToString();
            // Puts the button image in its "chara" state, the counterpart of the "party" state set
            // by SetTextsParty.
            this.entryUpperLimitReleaseButton.state = "chara";
        }

        /// <summary>
        /// Uses the same layout as SetTextsChara but swaps in the party image, a +1 bonus and the
        /// "party" button state.
        /// </summary>
        public void SetTextsParty(JsonDictionary dic, UserResource userResource)
        {
            this.charaUpImg.SetActive(false);
            this.partyUpImg.SetActive(true);

            this.upperLimitTitle.text = "部隊数上限";
            this.upperLimitCount.text = "+1";
            this.add.text = "部隊追加数";
            this.addCount.text = dic["next"]["level"] + "/" + dic["next"]["max_level"];
            this.okNeedMagicCount.text = dic["next"]["need_magic"];
            this.ngNeedMagicCount.text = dic["next"]["need_magic"];
            this.ngHaveMagicCount.text = userResource.magic.ToString();
            this.entryUpperLimitReleaseButton.state = "party";
        }
    }
}
