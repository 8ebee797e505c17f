/*
 * A clickable character view that holds a job rank, a card and costume data. It reports pointer
 * clicks through ClickCharaEvent once a card has been set.
 */
#region 

using System;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Models;
using Brirezo.Helpers;
using Or;
using Or.Serialization;

#endregion

namespace Brirezo.Views.AllUnit {
    public class AllUnit3DChara : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        public Or.UI.StateSprite frame;
        public GameObject selectImg;

        public Transform charaCanvas = null;

        public event System.Action<AllUnit3DChara> ClickCharaEvent;

        public long jobRank { get; private set; }

        public Card card { get; private set; }

        public JsonDictionary costume { get; private set; }

        /// <summary>
        /// Only stores the three values. It returns null, so no coroutine is started.
        /// </summary>
        public Coroutine Initialize(long jobRank, Card card, JsonDictionary costumeInfo)
        {
            this.jobRank = jobRank;
            this.card = card;
            costume = costumeInfo;
            return null;
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Clicks are ignored until Initialize has set a non-null card.
            if (card == null)
            {
                return;
            }
            if (ClickCharaEvent != null)
            {
                ClickCharaEvent(this);
            }
        }


    }
}
