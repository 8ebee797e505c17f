/*
 * Decides whether the scenario skip controls are shown and which toggle state they start in, and
 * records the result in canSkip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Brirezo.Components;
using UnityEngine.UI;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Views.QuestDeckPopup
{
    public class SkipButtons : MonoBehaviour
    {
        public GameObject skipButtons;
        public Button onSkipButton;
        public Button offSkipButton;

        public bool canSkip = false;

        public void SetSkipButton(string questKind, JsonDictionary selectStageInfo)
        {
            // Any stage whose can_skip is not 1 hides the controls and leaves skipping off.
            if ((int)selectStageInfo["can_skip"] == 1)
            {
                skipButtons.SetActive(true);

                // A new stage overrides can_skip and hides the controls that were just activated
                // above.
                if ((int)selectStageInfo["new"] == 1) //新規シナリオ
                {
                    canSkip = false;
                    skipButtons.SetActive(false);
                }
                else if (Container.Get<UserSettingsService>().characterStoryScenarioSkip) //シナリオスキップ
                {
                    // The stored user setting picks the starting state; this is the only branch
                    // where canSkip becomes true and the on button is shown and made clickable.
                    canSkip = true;
                    offSkipButton.gameObject.SetActive(false);
                    onSkipButton.gameObject.SetActive(true);
                    onSkipButton.interactable = true;
                }
                else //スキップしない
                {
                    canSkip = false;
                    offSkipButton.gameObject.SetActive(true);
                    onSkipButton.gameObject.SetActive(false);
                }
            }
            else
            {
                canSkip = false;
                skipButtons.SetActive(false);
            }
        }
    }
}
