/*
 * Holds the text that shows a magic count on the level-up button.
 */
using Brirezo.Helpers;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components.UI;

namespace Brirezo.Views.Territory
{
    public class NowLevelupButton : MonoBehaviour
    {
        public Text magicCount;
    }
}
