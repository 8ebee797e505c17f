/*
 * Sets this object's Image sprite to the sprite paired with a resource name in the inspector list.
 */
using System;
using Brirezo.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Territory
{
    [RequireComponent(typeof(Image))]
    public class LineupResourceIcon : MonoBehaviour
    {
        [Serializable]
        public class LineupResourceIconPair
        {
          public string resourceName;
          public Sprite sprite;
        }

        [SerializeField]
        private LineupResourceIconPair[] m_lineupResourceIcons;

        public void Initialize(string resourceName)
        {
          // An unknown name, or a pair without a sprite, leaves the current sprite unchanged.
          LineupResourceIconPair i = Array.Find(m_lineupResourceIcons, _ => _.resourceName == resourceName);
          if (i == null) return;
          Sprite sprite = i.sprite;
          if (sprite != null)
          {
            GetComponent<Image>().sprite = sprite;
          }
        }
    }
}
