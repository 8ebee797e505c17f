/*
 * Holds the options popup's controls: a label and a slider for each volume, paired on/off toggles
 * for mute and power save, the BGM player row with its enabled and disabled button sprites, and
 * the scroll view with its ScrollBrinker object.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Components;

namespace Brirezo.Views
{
  public class OptionView : Brirezo.Core.View
  {
    public PopupHeader header;

    public Text bgmText;
    public Text voiceText;
    public Text effectText;
    public Slider bgmSlider;
    public Slider voiceSlider;
    public Slider effectSlider;

    public ToggleGroup muteToggleGroup;
    public Toggle muteOnToggle;
    public Toggle muteOffToggle;

    public Toggle powerSaveOnToggle;
    public Toggle powerSaveOffToggle;

    /// BGM
    public GameObject BgmPlayerItem;
    public Button BgmPlayerButton;
    public Image BgmPlayerButtonImage;
    public Sprite BgmPlayerButtonEnabledImage;
    public Sprite BgmPlayerButtonDisabledImage;

    /// ScrollView
    public ScrollRect Scroll;
    public GameObject ScrollBrinker;
  }
}
