/*
 * Shows one choice's text from JSON, keeps its label_name, and raises ClickEvent with itself
 * whenever the attached Button is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views.Battle
{
  [RequireComponent(typeof(Button))]
  public class ScenarioChoice : MonoBehaviour
  {
    [SerializeField] Text m_text;

    [HideInInspector] public string labelName;

    public event Action<ScenarioChoice> ClickEvent;

    #region Serialize Functions

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Initialize(Or.Serialization.JsonDictionary raw)
    {
      m_text.text = (string)raw["text"];
      labelName = (string)raw["label_name"];

      // Each Initialize call adds another subscription, so calling it twice raises ClickEvent
      // twice per click.
      GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
        ClickEvent(this);
      });
    }

    #endregion
  }
}
