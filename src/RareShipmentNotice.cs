/*
 * Shows a limited-time character that slides up into view, then bobs gently while a speech-bubble
 * icon beside it pulses and wobbles. setSpecialQuestChara must finish first: it stores the notice
 * data, parks the panel below at y -594, waits for the icon and full art to load, and sets the
 * sprite. NoticeCharaInAnimationInit then plays the slide; when it ends, the idle animations
 * start, the button appears and a sound plays. Clicking stops all three animations and hands the
 * stored data to CharaEnterEvent listeners, and each Init returns early while no data is held.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Brirezo.Helpers;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Types;

public class RareShipmentNotice : MonoBehaviour
{
    public Image SpecialQuestChara;//限定キャラの表示
    public Button SpecialQuestCharaButton;//限定キャラのボタン

    JsonDictionary NoticeData;//受け取ったデータ
    public GameObject InfomationIcon;//表示しているキャラが吹き出しを出している時のアイコン
    public RectTransform myRectT;

    public RectTransform infoIconRectT;
    Vector3 IconDefaultPos;

    /// <summary>
    /// Private backing delegate; only this class raises it, from OnclickSpecialQuestChara.
    /// </summary>
    private event Action<JsonDictionary> charaEnterHandler;
    public event Action<JsonDictionary> CharaEnterEvent
    {
        add { this.charaEnterHandler += value; }
        remove { this.charaEnterHandler -= value; }
    }
    //限定のイベント非表示ボタンを押して呼び出される
    public void SpecialQuestCharaDesable()
    {
        SpecialQuestChara.gameObject.SetActive(false);
        SpecialQuestCharaButton.gameObject.SetActive(false);
        InfomationIcon.SetActive(false);
    }

    //初期データの受け取りと最初の表示等
    public IEnumerator setSpecialQuestChara(JsonDictionary _noticeData)
    {
        //受け取ったデータをここにコピーして保持しておく
        NoticeData = _noticeData;

        // With null data nothing is loaded or shown, and the Init methods stay inert because they
        // check the same field.
        if (NoticeData != null)
        {
            // Starts the panel 594 units below its resting place, the same point the slide-in
            // animation starts from.
            myRectT.anchoredPosition3D = new Vector3(0f,-594f,0f);

            //リソース読み込み
            yield return StartCoroutine(this.loadAssetSpecialIcon((int)_noticeData["card_id"]));
            //リソース読み込み
            yield return StartCoroutine(this.loadAssetSpecialChara((int)_noticeData["card_id"]));

            //読み込んだリソースでキャラの画像を表示
            var loader = Container.Get<AssetLoadService>(null);
            // Reads from the bundle that loadAssetSpecialChara has just finished loading, which is
            // why both loads are awaited before this line.
            SpecialQuestChara.sprite = loader.LoadBundleAsset<Sprite>(ImageHelper.GetCharaFullPath((int)_noticeData["card_id"]));

            //出現ボタンのイベント登録
            SpecialQuestCharaButton.onClick.AddListener(OnclickSpecialQuestChara);
        }
    }

    //出現ボタンのイベント
    private void OnclickSpecialQuestChara()
    {
        // Without a listener the click does nothing and the animations keep running.
        if(this.charaEnterHandler != null)
        {
            // Name-based stops match the name-based starts used for all three animations.
            StopCoroutine("NoticeCharaInAnimation");
            StopCoroutine("NoticeCharaAnimation");
            StopCoroutine("NoticeCharaIconAnimation");

            this.charaEnterHandler(this.NoticeData);
        }
    }

    //最初の表示前の初期化や表示処理

    //キャラのアイコン画像を読み込んでる
    private IEnumerator loadAssetSpecialIcon(int cardID)
    {
        // Requests the card's chat icon sprite. The callback ignores the loaded sprite; this
        // coroutine only waits until the request reports done.
        var req = new ParallelRequest();
        req.LoadIndex(null);
        req.LoadBundleAssetAsync<Sprite>(ImageHelper.GetCharaChatIconPath(cardID,"normal"), (path, s) => { }, false);
        req.Request(null);

        // Polls once per frame, so a request that never completes keeps the caller waiting.
        while (!req.isDone)
        {
            yield return null;
        }
    }

    //キャラの画像を読み込んでる
    private IEnumerator loadAssetSpecialChara(int cardID)
    {
        // Requests the card's full illustration, which setSpecialQuestChara then reads with
        // LoadBundleAsset once this wait ends.
        var req = new ParallelRequest();
        req.LoadIndex(null);
        req.LoadBundleAssetAsync<Sprite>(ImageHelper.GetCharaFullPath(cardID), (path, s) => { }, false);//イラスト
        req.Request(null);

        while (!req.isDone)
        {
            yield return null;
        }
    }

    //初回表示時アニメーション
    public void NoticeCharaInAnimationInit()
    {
        if (NoticeData == null)
        {
            return;
        }

        // Stopping first makes a repeated call restart the slide from the bottom instead of
        // running two slides at once.
        StopCoroutine("NoticeCharaInAnimation");
        StartCoroutine("NoticeCharaInAnimation");
    }

    //単純な最初の表示のアニメーション
    IEnumerator NoticeCharaInAnimation()
    {
        SpecialQuestChara.gameObject.SetActive(true);
        float Ypos = -594f;

        //下から上に動くだけ
        bool isAnimation = true;
        while(isAnimation)
        {

            // Moves a tenth of the 594-unit drop each frame, so the slide takes 10 frames
            // regardless of frame rate.
            Ypos += 59.4f;
            if (Ypos >= 0f)
            {
                Ypos = 0f;
                isAnimation = false;
            }

            myRectT.anchoredPosition3D = new Vector3(0f,Ypos,0f);



            yield return null;
        }

        NoticeCharaInAnimationFinalize();
    }

    //最初の表示のアニメーションが終わった時の処理
    private void NoticeCharaInAnimationFinalize()
    {
        // Starting the idle animations only here keeps them from competing with the slide over the
        // panel's position.
        NoticeCharaAnimationInit();
        NoticeCharaIconAnimationInit();

        //ボタンの非表示を解除してタッチできるように戻す
        SpecialQuestCharaButton.gameObject.SetActive(true);

        //ポップアップ的な効果音鳴らして
        Container.Get<SoundService>(null).Se.Play(SystemSoundType.Codes.SYNTHESIS_WORDS, true);
    }

    //キャラの待機モーションのアニメーション開始で呼び出す
    public void NoticeCharaAnimationInit()
    {
        if (NoticeData == null)
        {
            return;
        }

        StopCoroutine("NoticeCharaAnimation");
        StartCoroutine("NoticeCharaAnimation");
    }

    //キャラの表示位置だけ変えて上下にちょっと動かす
    IEnumerator NoticeCharaAnimation()
    {
        // Height moves by jumpPow per second, and jumpPow grows 1% a frame up to 10. Above 5 the
        // height is clamped and the direction reversed; below 0 it restarts at speed 5. Scaled by
        // 1.1, y swings between 0 and 5.5.
        bool isAnimation = true;

        float jump = 0f;
        float jumpPow = 5f;
        float jumpPowLimit = 10f;
        float jumprate = 1.1f;

        while(isAnimation)
        {
            jump += jumpPow * Time.deltaTime;
            jumpPow *= 1.01f;
            if (jumpPow > jumpPowLimit)
            {
                jumpPow = jumpPowLimit;
            }

            if (jump > 5f)
            {
                jump = 5f;
                jumpPow = -jumpPow;
            }
            else if (jump < 0f)
            {
                jump = 0f;
                jumpPow = 5f;
            }

            // Uses 0 as the base, which is where the slide-in leaves the panel.
            myRectT.anchoredPosition3D = new Vector3(myRectT.anchoredPosition3D.x, 0f + (jump*jumprate), myRectT.anchoredPosition3D.z);

            yield return null;
        }

        yield break;
    }


    //表示しているキャラが吹き出しを出している時のアイコンのアニメーション開始で呼び出す
    public void NoticeCharaIconAnimationInit()
    {
        if (NoticeData == null)
        {
            return;
        }

        StopCoroutine("NoticeCharaIconAnimation");
        StartCoroutine("NoticeCharaIconAnimation");
    }

    //表示しているキャラが吹き出しを出している時のアイコンのアニメーション
    IEnumerator NoticeCharaIconAnimation()
    {
        InfomationIcon.SetActive(true);


        // Captured each time this coroutine starts, so a restart takes wherever the icon is at
        // that moment as its base.
        IconDefaultPos = infoIconRectT.anchoredPosition3D;
        bool isAnimation = true;

        //ちょっと下にがすっとなる処理
        float jump = 0f;
        float jumpPow = 5f;
        float jumpPowLimit = 10f;
        float jumprate = 1.1f;

        //大きかったり小さかったり
        float minscale = 0.9f;
        float maxscale2 = 1.1f;
        float scalingval = 1.0f;
        bool isDownScale = false;
        // Starts at the 2 s threshold so the first pulse begins at once instead of after a wait.
        float scalingTimer = 2f;

        //ちょっと回転して戻ってくるやつ
        bool isRotateDown = false;
        float rotateVal = 0f;
        float lotateSafe = 0f;
        float rotateLimit = 15f;
        int scalingCount = 0;

        while(isAnimation)
        {
            //ちょっと下にがすっとなる処理
            jump += jumpPow * Time.deltaTime;
            jumpPow *= 1.01f;
            if (jumpPow > jumpPowLimit)
            {
                jumpPow = jumpPowLimit;
            }
            if (jump > 5f)
            {
                jump = 5f;
                jumpPow = -jumpPow;
            }
            else if (jump < 0f)
            {
                jump = 0f;
                jumpPow = 5f;
            }

            // The icon grows from 1.0 to 1.1, then the timer resets, so it holds enlarged for 2 s.
            // It then shrinks to 0.9 and grows back to 1.1 on consecutive frames; each return to
            // 1.1 counts one pulse and restarts the 2 s wait.
            scalingTimer += Time.deltaTime;
            if (scalingTimer >= 2f)
            {
                //大きかったり小さかったり
                if (isDownScale)
                {
                    scalingval -= 0.1f;
                    if (scalingval <= minscale)
                    {
                        scalingval = minscale;
                        isDownScale = false;
                    }
                }
                else
                {
                    scalingval += 0.1f;
                    if (scalingval >= maxscale2)
                    {
                        scalingval = maxscale2;
                        isDownScale = true;
                        scalingTimer = 0f;
                        scalingCount++;
                    }
                }
                infoIconRectT.localScale = new Vector3(scalingval,scalingval,1f);
            }

            // After two pulses the icon tips one way and then back. Rotate is relative, and the
            // frame that reaches ±15 applies no turn, so each sweep adds four 3° steps, 12° in
            // all. The two sweeps cancel out before scalingCount resets.
            if (scalingCount >= 2)
            {
                //ちょっと回転して戻ってくるやつ
                if (isRotateDown)
                {
                    rotateVal = -3f;
                    lotateSafe += rotateVal;
                    if (lotateSafe <= -rotateLimit)
                    {
                        rotateVal = 0f;
                        lotateSafe = 0f;
                        isRotateDown = false;
                        scalingCount = 0;
                    }
                }
                else
                {
                    rotateVal = 3f;
                    lotateSafe += rotateVal;
                    if (lotateSafe >= rotateLimit)
                    {
                        rotateVal = 0f;
                        lotateSafe = 0f;
                        isRotateDown = true;
                    }
                }
                infoIconRectT.Rotate(0f,0f,rotateVal);
            }

            //ちょっと下にがすっとなる処理
            infoIconRectT.anchoredPosition3D = new Vector3(IconDefaultPos.x, IconDefaultPos.y + (jump*jumprate), IconDefaultPos.z);

            yield return null;
        }

        yield break;
    }
}
