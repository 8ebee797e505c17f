/*
 * Holds the scene references that LargeBossResultAction fills and toggles. These are the next
 * button, the level and round texts with their new-record badges, the two popup roots with their
 * icon containers, the shared info popup, the prize icon prefab, and the boss and title images.
 */
using Brirezo.Core;
using Brirezo.Components;
using Brirezo.Components.BattleResult;
using Brirezo.Components.UI;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Brirezo.Services;
using Brirezo.Battle.Extensions;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Helpers;

namespace Brirezo.Views {
  public class LargeBossResultView : Brirezo.Core.View {
    public Button nextButton;
    public Text text_level;
    public Text text_round;
    public GameObject level_NewRecord;
    public GameObject round_NewRecord;

    public GameObject PopupRoot_first;// 初回撃破報酬
    public GameObject PopupRoot;// 戦績
    /// <summary>
    /// Parent for icons built from boxes; content_first holds the first-prize icons.
    /// </summary>
    public RectTransform content;
    public RectTransform content_first;
    public InfoPopup infoPopupUI;
    public PrizeIcon prizeIconPrefab;

    public UnityEngine.UI.Image bossImage;
    public UnityEngine.UI.Image titleImage;
  }
}
