/*
 * Plays a timed full-screen celebration sequence and tells its owner when the player taps after it
 * ends. ClearPopupInit shows the screen and starts the ClearPopupAction coroutine. That coroutine
 * loads one LWF data set into five players and polls the start clip's frame on each update to fire
 * sound cues and start the loop and window clips. When the start clip reaches its last frame, the
 * text animation runs. Its completion callback shows the next icon and sets isTapArea, and only
 * after that does a tap raise CompleteEvent.
 */
using Or.DI;
using Or.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Components.UI;

// 誕生日ポップアップ
public class BirthDayPopup : MonoBehaviour
{
    public GameObject popup_screen;        // ポップアップスクリーン
    public LWFPlayer LWF_Start;            // スタート演出
    public LWFPlayer LWF_Bg;               // 背景演出
    public LWFPlayer LWF_Loop;             // ループ演出(Start演出終了後から流れる)
    public LWFPlayer LWF_Window;           // 出現演出
    public LWFPlayer LWF_Next;             // 次ボタン
    public TextAnimator textAnimator;      // テキスト表示・音再生
    /// <summary>
    /// Stays false until the text animation has finished, so OnClicktapArea ignores taps made while
    /// the animated sequence is still playing.
    /// </summary>
    private bool isTapArea;
    public UnityEngine.UI.Button tapArea;  // TapArea
    /// <summary>
    /// Chooses between the two background clips in ClearPopupAction and is set only by
    /// ClearPopupInit.
    /// </summary>
    private bool m_isIos = false;

    // 誕生日ポップアップ終了時
    public event Action<Action> CompleteEvent;

    // ポップアップ初期化
    public void ClearPopupInit(bool isIOS = false)
    {
        m_isIos = isIOS;
        popup_screen.gameObject.SetActive(true);
        textAnimator.Clear();
        // The listener does nothing until isTapArea is set, so registering it here does not let an
        // early tap end the popup.
        tapArea.onClick.AddListener(OnClicktapArea);
        StopCoroutine(ClearPopupAction());
        StartCoroutine(ClearPopupAction());
    }

    // ポップアップ演出
    IEnumerator ClearPopupAction()
    {

        // BGM停止
        var sound = Container.Get<SoundService>();
        // Stops the current music; the popup starts its own track when the start clip reaches
        // frame 74.
        sound.Bgm.Stop();

        // アセットロード
        LWF_Bg    .Load("LwfdatasEvent/17083101/sp_3rd_anniversary_endless_envelope.lwfdata/sp_3rd_anniversary_endless_envelope");
        LWF_Start .Load("LwfdatasEvent/17083101/sp_3rd_anniversary_endless_envelope.lwfdata/sp_3rd_anniversary_endless_envelope");
        LWF_Loop  .Load("LwfdatasEvent/17083101/sp_3rd_anniversary_endless_envelope.lwfdata/sp_3rd_anniversary_endless_envelope");
        LWF_Window.Load("LwfdatasEvent/17083101/sp_3rd_anniversary_endless_envelope.lwfdata/sp_3rd_anniversary_endless_envelope");
        LWF_Next  .Load("LwfdatasEvent/17083101/sp_3rd_anniversary_endless_envelope.lwfdata/sp_3rd_anniversary_endless_envelope");

        // Start演出
        if(m_isIos)
        {
            LWF_Bg.AttachMovie("background_chara_ios_MC", null);
        }
        else
        {
            LWF_Bg.AttachMovie("background_chara_MC", null);
        }

        LWF_Start.AttachMovie("start_MC", null);

        // フラグ
        bool is_effect1 = true;

        // Runs once per rendered frame, yielding at the bottom, and drives each sound and clip
        // start from the start clip's current frame. For example, frames 44 and 46 play two
        // separate effects and frame 90 starts the loop clip.
        while (is_effect1)
        {

            // カウントフレームでSE再生(発光)
            if (LWF_Start.currentMovie.currentFrame == 5)
            {
                sound.Se.Play(SystemSoundType.Codes.EVENT17083101_CRACKER_CHARGE, true);
            }
            // カウントフレームでSE再生(爆発1)
            if (LWF_Start.currentMovie.currentFrame == 44)
            {
                sound.Se.Play(SystemSoundType.Codes.EVENT17083101_CRACKER1, true);
            }
            // カウントフレームでSE再生(爆発2)
            if (LWF_Start.currentMovie.currentFrame == 46)
            {
                sound.Se.Play(SystemSoundType.Codes.EVENT17083101_CRACKER2, true);
            }
            // カウントフレームでSE再生(表示)
            if (LWF_Start.currentMovie.currentFrame == 48)
            {
                sound.Se.Play(SystemSoundType.Codes.GACHA_CHARA_SHOW, true);
            }              
            // カウントフレームでBGM再生(表示後)
            if (LWF_Start.currentMovie.currentFrame == 74)
            {
                sound.Bgm.Play("BrirezoGirls_OP_Mix_Inst", false, 0f, 0f);
            }
            // カウントフレームで演出開始
            if (LWF_Start.currentMovie.currentFrame == 90)
            {
                LWF_Loop.AttachMovie("loop_MC", null);
            }
            // カウントフレームで演出開始
            if (LWF_Start.currentMovie.currentFrame == 110)
            {
                LWF_Window.AttachMovie("window_start", null);
            }
            // Once the window clip started at frame 110 reaches its last frame, it is replaced by
            // the stop clip. The frame guard limits the check to updates on or after the one that
            // attached window_start.
            if (LWF_Start.currentMovie.currentFrame >= 110 && LWF_Window.currentMovie.currentFrame == LWF_Window.currentMovie.totalFrames)
            {
                LWF_Window.currentMovie.Stop();
                LWF_Window.AttachMovie("window_stop", null);
            }

            // LWF演出最後の場合
            if (LWF_Start.currentMovie.currentFrame == LWF_Start.currentMovie.totalFrames)
            {
                // Only the start clip is stopped here; the other players are left as they are.
                LWF_Start.currentMovie.Stop();
                // 次ステップへ
                is_effect1 = false;

        }

            yield return null;
        }

        // テキスト表示演出
        textAnimator.Play("社長、3周年おめでとうございます！いつも支えていただきありがとうございます。\nこれからもよろしくお願いいたします！", () =>
        {
            // Runs when the text animation completes: it shows the next icon, then unlocks the tap
            // area.
            LWF_Next.AttachMovie("icon_next_MC", null); 
            ClearPopupFinalize();
        });
    }

    // 誕生日ポップアップ演出終了
    private void ClearPopupFinalize()
    {
        Debug.Log("ClearPopupFinalize");
        StopCoroutine(ClearPopupAction());
        isTapArea = true;
    }

    // TapArea押下
    private void OnClicktapArea()
    {
        if (isTapArea)
        {
            // Passes null, so the subscriber receives no continuation callback.
            effectComplete(null);
        }
    }

    // LWF演出終了
    public void popupDelete()
    {
        // Stops only the loop and background clips; the start clip was already stopped at its last
        // frame.
        LWF_Loop.currentMovie.Stop();
        LWF_Bg.currentMovie.Stop();
    }

    // 誕生日ポップアップ終了
    public void ScreenDelete()
    {
        popup_screen.gameObject.SetActive(false);
    }

    // 誕生日ポップアップ演出終了を親へ伝える
    public void effectComplete(Action onComplete)
    {
        // Raised synchronously; the owning action subscribes before it calls ClearPopupInit.
        CompleteEvent(onComplete);
    }
}
