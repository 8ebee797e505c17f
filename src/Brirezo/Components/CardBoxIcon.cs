/*
 * Shows one card in a card box list. Initialize stores the card, refreshes the job rank stars, job
 * icon and level label, loads the character icon, and then picks a frame and a transmigration
 * badge. Frame handling runs only when a Badge is assigned. HideFrame clears every frame and the
 * badge, so each call starts with none shown. Empty hides the image, stars, job icon and frames.
 */
using Brirezo.Components;
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components
{
    /// <summary>
    /// カードボックスアイコン
    /// </summary>
    public class CardBoxIcon : ListBoxIcon
    {
        public JobRankStars jobRankStarsUI;
        public JobIcon jobIconUI;
        public Text levelUI;

        public GameObject normalFrame;
        public GameObject classUpFrame;
        public GameObject careerUpFrame;
        public TransmigrateIcon Badge;
        public CardBoxIconOption Option;

        public Models.Card card;

        public void Initialize(Models.Card card, bool forceNormalFrame = false)
        {
            this.card = card;
            jobRankStarsUI.Refresh(card.jobRank, card.maxJobRank);
            jobIconUI.Initialize(card.jobId);
            levelUI.text = card.level.ToString();
            //射撃、補助、戦役の場合は見出ししか含まれないためLV欄を非表示
            if (card.level == 0)
            {
                this.levelUI.gameObject.SetActive(false);
            }
            image.GetComponent<ImageLazyLoader>().Load(ImageHelper.GetCharaIconPath((int)card.cardId));
            
            // Without a badge the icon gets no frame setup, so the method stops after loading the
            // image.
            if (Badge == null)
            {
                return;
            }
            HideFrame();
            // A forced normal frame skips the badge and the class up and career up frames.
            if (forceNormalFrame)
            {
                normalFrame.SetActive(true);
                return;
            }
            if (card.transmigrationCount > 0)
            {
                Badge.Visible(true);
                this.Badge.setImage((int) card.transmigrationCount, true);
            }
            // Class up wins over career up, and the normal frame is turned on in either case, so a
            // card that can class up shows both frames.
            if (card.canClassUp)
            {
                classUpFrame.SetActive(true);
            }
            else
            if (card.canCareerUp)
            {
                careerUpFrame.SetActive(true);
            }
            normalFrame.SetActive(true);
        }

        public void Empty()
        {
            image.gameObject.SetActive(false);
            jobRankStarsUI.gameObject.SetActive(false);
            jobIconUI.gameObject.SetActive(false);
            HideFrame();
        }

        private void HideFrame()
        {
            if (Badge != null)
            {
                Badge.Visible(false);
            }
            normalFrame.SetActive(false);
            classUpFrame.SetActive(false);
            careerUpFrame.SetActive(false);
        }
    }
}
