/*
 * Cycles a list of hint strings through the Baloon animation. setEvent wires both message buttons
 * to OnBaloonMessageNext and subscribes to the Baloon's CompleteEvent. setBaloonHintMessage fills
 * the string array from the "hint_message" list and picks a random starting index. Each tap moves
 * the index forward with wrap-around. m_isMessageChange then blocks further taps until the balloon
 * reports completion. setEvent must run before any message plays, because Baloon invokes
 * CompleteEvent directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Or.Serialization;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Services;
using Or.DI;

public class BaloonHintMessage : MonoBehaviour
{

    string[] m_BaloonHintMessage;

    /// <summary>
    /// This is set while a message animation is running and cleared by MessageChangeWaitFinalize.
    /// </summary>
    bool m_isMessageChange = false;
    int m_NowBaloonMessageIndex;
    int m_BaloonMessageCount;

    public Baloon BaloonHint; // 小型マスコットキャラ表示用バルーン(楕円).
    public Button BaloonMessageButton; // バルーンテキストMessageBox（半透明）.
    public Button BaloonMessageRukaButton; // バルーンテキストMessageBox（Ruka）

    /// <summary>
	/// Messageバルーンイベント登録.
	/// </summary>
	public void setEvent()
	{
		/*バルーンメッセージボタンイベント登録*/
		BaloonMessageButton.onClick.AddListener (OnBaloonMessageNext);
		BaloonMessageRukaButton.onClick.AddListener (OnBaloonMessageNext);

		BaloonHint.CompleteEvent += MessageChangeWaitFinalize;
	}


	public void setBaloonHintMessage(JsonDictionary _event, bool _isRefresh)
	{
        if (_event != null)
        {
            // バルーンメッセージ.
            if (_event.ContainsKey("hint_message"))
            {
                // 取得リスト.
                JsonCollection api_m_product_set_list = (JsonCollection)_event["hint_message"];

                // An empty list gives count 0; nothing is then shown and taps are ignored.
                m_BaloonMessageCount = api_m_product_set_list.Count;
                // 初期化
                if (m_BaloonHintMessage != null)
                {
                    m_BaloonHintMessage = null;
                }
                // The array is rebuilt on every call, so a refresh fully replaces the earlier
                // hints.
                m_BaloonHintMessage = new string[m_BaloonMessageCount];

                // 取得リスト分.
                api_m_product_set_list.Select((v, i) => new
                {
                    Value = v,
                    Index = i
                })
                .ToList()
                .ForEach(a => {
                    // Each list entry is cast to string at its own index, which keeps the server
                    // order.
                    m_BaloonHintMessage[a.Index] = (string)a.Value;
                });

                // Random.Range with ints excludes the upper bound, so the result is 0 to count−1.
                // It is 0 when the list is empty.
                m_NowBaloonMessageIndex = UnityEngine.Random.Range(0, m_BaloonMessageCount);
                // With _isRefresh false, only the data is loaded. The first tap then shows the
                // entry after the random index, not the entry at it.
                if (_isRefresh && m_BaloonMessageCount > 0)
                {
                    BaloonMessage();
                }
            }
        }
        else
        {
            //デバッグ.
            m_BaloonMessageCount = 2;
            // Without event data, two placeholder strings "test_0" and "test_1" are loaded and
            // shown at once, at whatever index is current.
            m_BaloonHintMessage = new string[m_BaloonMessageCount];//デバッグ.
            for (var i = 0; i < m_BaloonMessageCount; i++)
            {
                m_BaloonHintMessage[i] = "test_" + i;
            }

            // 初回実行.
            BaloonMessage();
        }

    }

    /// <summary>
	/// Baloon.cs へメッセージを伝え表示処理を行う.
	/// </summary>
	public void BaloonMessage()
	{
        BaloonHint.BaloonScalingInit(m_BaloonHintMessage[m_NowBaloonMessageIndex]);
	}



	#region OnClickEvent

	/// <summary>
	/// メッセージ再生位置を次へ送る.
	/// </summary>
	public void OnBaloonMessageNext()
	{
		/* 入力受付 */
		if (m_isMessageChange || m_BaloonMessageCount <= 0)
		{
			return;
		}
		// Example with three hints: index 2 becomes 3, which wraps to 0.
		m_isMessageChange = true;

		/* インデックス設定 */
		m_NowBaloonMessageIndex++;
		if (m_NowBaloonMessageIndex >= m_BaloonMessageCount)
		{
			m_NowBaloonMessageIndex = 0;
		}
		BaloonMessage();
	}

	/// <summary>
	/// バルーンメッセージの入力を受け取れる状態にする.
	/// </summary>
	public void MessageChangeWaitFinalize(System.Action _act)
	{
		// The action argument from the Baloon is not used. Only the tap lock is released.
		m_isMessageChange = false;
	}

	#endregion
}
