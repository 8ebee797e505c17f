/*
 * Lets the user step through purchase options ("lineups") for each resource, such as food or wood,
 * with a "×" magic cost shown per option. Initialize builds each inspector group's option list
 * from lineupInfo, capped by how much the user can still store. The add and minus handlers move a
 * per-group index through that list and keep the buttons and texts in step. GetNowResourceLineup
 * returns the option at the current index.
 */
using System;
using Brirezo.Components.UI;
using Brirezo.Models;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Territory
{
    public class Lineup : MonoBehaviour
    {
      /// <summary>
      /// Public view of the same inspector-assigned array, exposed after Initialize.
      /// </summary>
      public Lineup.ResourceLineupGroup[] lineupGroups { get; private set; }

      [SerializeField]
      private ResourceLineupGroup[] groups;

      public void Initialize(JsonDictionary lineupInfo, UserResource userResource)
      {
        lineupGroups = groups;
        foreach (ResourceLineupGroup g in groups)
        {
          // Each group's options are read from lineupInfo under its numeric code written as a
          // string.
          SetResourceLineupGroup(g, userResource, (JsonCollection)lineupInfo[g.code.ToString()]);
        }
      }
      
      private void SetResourceLineupGroup(ResourceLineupGroup g, UserResource userResource, JsonCollection resourceLineups)
      {
        // Headroom is the storage space left; a resourceName other than the four listed leaves it
        // at 0.
        long maxResource = 0;
        if (g.resourceName == "food")
        {
          maxResource = userResource.maxFood - userResource.food;
        }
        else if (g.resourceName == "wood")
        {
          maxResource = userResource.maxWood - userResource.wood;
        }
        else if (g.resourceName == "stone")
        {
          maxResource = userResource.maxStone - userResource.stone;
        }
        else if (g.resourceName == "iron")
        {
          maxResource = userResource.maxIron - userResource.iron;
        }

        // With no space left the group is grayed out, every button is disabled, zeros are shown
        // and its lineups are not rebuilt.
        if (maxResource <= 0)
        {
          foreach (UIColorMatrix c in g.obj.GetComponentsInChildren<UIColorMatrix>())
          {
            c.colorMatrix = ColorMatrix.Grayscale(0.7f);
          }
          g.addButton.interactable = false;
          g.fallButton.interactable = false;
          g.supplementButton.interactable = false;
          SetText(g, 0, 0);
          return;
        }
        
        // Options are copied in order up to and including the first whose amount reaches the
        // headroom; with headroom 250 and amounts 100, 200, 300, 400 the list keeps 100, 200, 300.
        g.lineups = new JsonCollection();
        foreach (JsonDictionary resourceLineup in resourceLineups)
        {
          g.lineups.AddObject(resourceLineup);
          if ((int)resourceLineup[g.resourceName] >= maxResource)
          {
            break;
          }
        }
        // With a single option there is nothing to step up to.
        if (g.lineups.Count == 1)
        {
          g.addButton.interactable = false;
        }
        else
        {
          g.addButton.interactable = true;
        }
        g.fallButton.interactable = false;
        g.supplementButton.interactable = true;
        g.clickCount = 0;
        SetText(g, (int)g.lineups[g.clickCount][g.resourceName], (int)g.lineups[g.clickCount]["consume_magic"]);
        // Index of the last kept option; the add handler stops there.
        g.clickMaxCount = g.lineups.Count - 1;
      }

      private void SetText(ResourceLineupGroup g, int resourceCount, int magicCount)
      {
        g.resourceCount.text = resourceCount.ToString() + "個";
        g.magicCount.text = "×" + magicCount.ToString();
      }

      public void AddResourceLineupClickCount(int code)
      {
        ResourceLineupGroup g = Array.Find(groups, i => i.code == code);
        if (g == null) return;
        // Already at the last option, so the tap is ignored.
        if (g.clickMaxCount < (g.clickCount + 1)) return;
        g.clickCount += 1;
        if (g.clickMaxCount <= g.clickCount)
        {
          g.addButton.interactable = false;
        }
        else
        {
          g.addButton.interactable = true;
        }
        g.fallButton.interactable = true;
        SetText(g, (int)g.lineups[g.clickCount][g.resourceName], (int)g.lineups[g.clickCount]["consume_magic"]);
      }

      public void MinusResourceLineupClickCount(int code)
      {
        ResourceLineupGroup g = System.Array.Find(groups, i => i.code == code);
        if (g == null) return;
        // Already at the first option, so the tap is ignored.
        if (g.clickCount <= 0) return;
        g.clickCount -= 1;
        if (0 >= g.clickCount)
        {
          g.fallButton.interactable = false;
        }
        else
        {
          g.fallButton.interactable = true;
        }
        g.addButton.interactable = true;
        SetText(g, (int)g.lineups[g.clickCount][g.resourceName], (int)g.lineups[g.clickCount]["consume_magic"]);
      }

      public JsonDictionary GetNowResourceLineup(int resourceCode)
      {
        ResourceLineupGroup g = System.Array.Find(groups, i => i.code == resourceCode);
        if (g == null) return null;
        // Returns the option at the current index, or null if no group has the code.
        return (JsonDictionary)g.lineups[g.clickCount];
      }

      [Serializable]
      public class ResourceLineupGroup
      {
        public string            resourceName;
        public int               code;
        public Text              resourceCount;
        public Text              magicCount;
        public Button            addButton;
        public Button            fallButton;
        public Button            supplementButton;
        public GameObject        obj;
        public JsonCollection    lineups;
        /// <summary>
        /// Index into lineups of the option currently shown, from 0 to clickMaxCount.
        /// </summary>
        public int               clickCount;
        public int               clickMaxCount;
      }
    }
}
