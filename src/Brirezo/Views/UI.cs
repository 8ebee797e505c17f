/*
 * Declares the battle screen's view, which only holds references to its texts, buttons, UI groups
 * and screen effects. It also declares Choice, a scenario decision button. Choice takes its
 * caption and label name from one JSON entry and reports a click by passing itself to ClickEvent,
 * so a listener can read the chosen labelName from the instance it receives.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
    public class BattleView : Brirezo.Core.View
    {
        /// <summary>
        /// タップで作戦会議に移行するテキスト
        /// </summary>
        public Text tacticsText;

        /// <summary>
        /// 撤退ボタン
        /// </summary>
        public Brirezo.Components.Battle.GiveupButton giveupButton;

        /// <summary>
        /// 早送りボタン
        /// </summary>
        public Brirezo.Components.Battle.FastforwardButton fastforwardButton_All;
        public Brirezo.Components.Battle.FastforwardButton fastforwardButton_Battle;
        public Brirezo.Components.Battle.FastforwardButton fastforwardButton_Talk;

        /// <summary>
        /// プレイヤー&敵ユニット 体力/属性の状態を表示するUI
        /// </summary>
        public Brirezo.Views.Battle.IndicatorUIGroup indicatorUI;

        /// <summary>
        /// 左上のいわゆるプラチナ、ゴールド、シルバーボックスの数を表示するインジケータ
        /// </summary>
        public Brirezo.Components.Battle.PrizeBoxesIndicator prizeBoxesIndicatorUI;
        
        /// <summary>
        /// プレイヤースキルのボタンUIとそれの説明UIの
        /// </summary>
        public Brirezo.Views.Battle.PlayerSkillUIGroup playerSkillUI;

        /// <summary>
        /// 演出中のパラメータ変更を画面に一時的に表示するUI
        /// </summary>
        public Brirezo.Components.Battle.ChatUIGroup chatUI;

        /// <summary>
        /// クエストクリア成功時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect winEffect;

        /// <summary>
        /// クエストクリア失敗時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect loseEffect;

        /// <summary>
        /// 撤退成功時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect giveupEffect;

        /// <summary>
        /// クエストクリア時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect questClearEffect;

        /// <summary>
        /// バトルの警告画面
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect warningEffect;

        /// <summary>
        /// 組手クエスト成功時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect challengerWinEffect;

        /// <summary>
        /// 組手クエスト失敗時の演出
        /// </summary>
        public Brirezo.Components.Battle.ScreenEffect challengerLoseEffect;
    }
}

namespace Brirezo.Views.Battle
{
    /// <summary>
    /// RequireComponent guarantees that the GetComponent&lt;Button&gt;() call in Initialize finds a
    /// button on this object.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class Choice : MonoBehaviour
    {
        /// <summary>
        /// 決断ボタンのテキスト
        /// </summary>
        [SerializeField]
        Text m_text;

        /// <summary>
        /// シナリオ側でボタンを送る際に使用するラベルの名称。
        /// </summary>
        [HideInInspector] public string labelName;
        
        /// <summary>
        /// 選択ボタンのイベント
        /// </summary>
        public event System.Action<Choice> ClickEvent;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="raw"></param>
        public void Initialize(Or.Serialization.JsonDictionary raw)
        {
            // The entry's "text" becomes the caption, and "label_name" is stored so a ClickEvent
            // listener can tell which choice was picked.
            m_text.text = (string)raw["text"];
            labelName = (string)raw["label_name"];

            // Every Initialize call adds another subscription, so calling it twice raises
            // ClickEvent twice per click. ClickEvent is invoked directly, so a listener must be
            // attached before the button is pressed.
            GetComponent<Button>().OnClickAsObservable().Subscribe(_ => ClickEvent(this));
        }
    }
}
