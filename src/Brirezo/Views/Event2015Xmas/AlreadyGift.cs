/*
 * Shows one card in a gift list: its job icon and character image, plus, when is_send is true, a
 * fail marker and dark cover. The JSON is stored in the public card field for later reads.
 */
using Brirezo.Components;
using Brirezo.Helpers;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Event2015Xmas
{
    public class AlreadyGift : MonoBehaviour
    {
        public ImageLazyLoader charaImg;
        public JobIcon jobIconUI;
        public GameObject failImg;
        public GameObject black;
        public Button button;
        public JsonDictionary card;

        public void Initialize(JsonDictionary card, bool forceNormalFrame = false)
        {
            this.card = card;
            jobIconUI.Initialize((int)card["job_id"]);
            charaImg.Load(ImageHelper.GetCharaIconPath((int)card["card_id"]));
            if ((bool)card["is_send"])
            {
                failImg.SetActive(true);
                black.SetActive(true);
            }
            else
            {
                failImg.SetActive(false);
                black.SetActive(false);
            }
        }
    }
}
