using UnityEngine;
using Brirezo.Views.Battle;

namespace Brirezo.Views
{
  /// <summary>キャンバス クラス.</summary>
  public class ScenarioChoicesView : Brirezo.Core.View
  {
    #region Protected Variables

    /** 選択肢UI. */
    public RectTransform choicesUI;

    /** 選択肢Prefab 簡単. */
    public Choice choiceEasyPrefab;

    /** 選択肢Prefab 難しい. */
    public Choice choiceHardPrefab;

    #endregion
  }
}
