/*
 * Shows the round number one digit per ImageSelector, hiding the selectors that are not used.
 */
using UnityEngine;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Components.UI;

namespace Brirezo.Components.Battle
{
    public class LargeBossRound : MonoBehaviour
    {
        public ImageSelector[] roundCounts;

        /// <summary>
        /// ラウンド数として表示できる範囲を超えていたら
        /// 「9999」表示にする。
        /// </summary>
        public void SetRoundCounts(string round)
        {
            foreach (var count in roundCounts)
            {
                count.gameObject.SetActive(false);
            }

            // Four or more characters show every selector as 9, so even round 1000 displays as
            // nines.
            if (round.Length >= 4)
            {
                foreach (var count in roundCounts)
                {
                    count.gameObject.SetActive(true);
                    count.selectedKey = "9";
                }
                return;
            }

            // Digits fill from the first selector; round "42" shows 4 and 2 and leaves the rest
            // hidden.
            for (int i = 0; i < round.Length; i++)
            {
                roundCounts[i].gameObject.SetActive(true);
                roundCounts[i].selectedKey = round[i].ToString();
            }
        }
    }
}
