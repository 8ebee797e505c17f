/*
 * Holds an inspector-set array of StateImage components used to show ranks.
 */
using UnityEngine;
using Or.UI;

namespace Brirezo.Views.Compose
{
    public class AwakeRanks : MonoBehaviour
    {
        public StateImage[] awakeRanks;      // 派遣開花のランク
    }
}
