/*
 * A UI slot that shows one assigned card or an empty state. SetAssignCharacter stores the card,
 * loads its character icon, initializes the status display and shows the badge only when
 * transmigrationCount is above zero, then switches to the filled state through OnAssignCharacter.
 * EmptyAssignCharacter hides the character and disables removal; the public empty flag records
 * which of the two states was applied last.
 */
using UnityEngine;
using UnityEngine.UI;

using Brirezo.Components;


namespace Brirezo.Views.Event16122801
{
    public class Event16122801AssignCharacter : MonoBehaviour
    {
        public GameObject ok;
   　　 public GameObject ng;
    　	public GameObject character;
        public UnityEngine.UI.Button removeButton;
        public UnityEngine.UI.Button lockButton;
        public UnityEngine.UI.Image charaIcon;
        public UnitBasicStatus status;
        public GameObject badgeIcon;
        /// <summary>
        /// Slot position set by the owning popup at startup; it is compared against the index into
        /// that popup's assignment list.
        /// </summary>
        private int Index;

        /// コンストラクタ
        public Event16122801AssignCharacter()
        {
        }
        public void setIndex(int _index)
        {
            Index = _index;
        }
        public int getIndex()
        {
            return Index;
        }
        public bool empty = true;

    	public Brirezo.Models.Card card { get; private set; }

        /// カードセット
        public void SetAssignCharacter(Brirezo.Models.Card card)
    	{
            this.card = card;
    		this.charaIcon.GetComponent<Brirezo.Helpers.ImageLazyLoader>().Load(Brirezo.Helpers.ImageHelper.GetCharaIconPath((int)this.card.cardId));
            status.Initialize(this.card);
            if (this.card.transmigrationCount > 0) {
                badgeIcon.SetActive(true);
            } 
            else {
                badgeIcon.SetActive(false);
            }
            OnAssignCharacter();
    	}

        /// カードセット表示
        public void OnAssignCharacter()
    	{
            ok.SetActive(true);
            ng.SetActive(false);
            character.SetActive(true);
            removeButton.interactable = true;
            empty = false;
        }

        /// カードクリア表示
        public void EmptyAssignCharacter()
    	{
            ok.SetActive(true);
            ng.SetActive(false);
            character.SetActive(false);
            removeButton.interactable = false;
            empty = true;
        }

        /// okボタン表示
        public void OkAssignCharacter()
    	{
            // Changes only the ok/ng objects and leaves the character, remove button and empty
            // flag as they were.
            ok.SetActive(true);
            ng.SetActive(false);
        }
    }
}
