/*
 * Holds digit sprites indexed by digit value, which Stage reads to draw stage numbers.
 */
using UnityEngine;

namespace Brirezo.Views.CharaStory
{
    public class EpisodeNumber : MonoBehaviour
    {
        public Sprite[] numberSprite;
    }
}
