/*
 * Shows a list of time-limited item effects. The Args passed with the view hold JSON entries, and
 * each entry becomes an effectItem instance under content, initialized with its dictionary. The
 * close button removes the action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Services;
using Brirezo.Views.Mypage;
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Views
{
  public class TimeLimitItemEffectAction : Brirezo.Core.Action<TimeLimitItemEffectView>
  {
    public class Args : ActionArgs
    {
      public readonly List<JsonObject> list;
      public Args (List<JsonObject> list)
      {
        this.list = list;
      }
    }
    private Args m_args;
    private bool m_loaded = false;

    protected override IEnumerator OnViewLoad (ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;
      Initialize ();
      // Initialize runs synchronously and sets m_loaded before this point, so the loop ends
      // without yielding.
      while (m_loaded == false) {
        yield return null;
      }
    }

    void OnViewAdd ()
    {
      view.closeButton.onClick.AddListener (() => {
        RemoveSelf ();
      });
    }

    private void Initialize ()
    {
      foreach (JsonObject item in m_args.list) {
        var obj = (GameObject)UnityEngine.Object.Instantiate (view.effectItem);
        // Passing false keeps the prefab's local layout rather than its world position under the
        // new parent.
        obj.transform.SetParent (view.content, false);
        obj.GetComponent<EffectItem> ().Initialize ((JsonDictionary)item);
      }

      m_loaded = true;
    }
  }
}
