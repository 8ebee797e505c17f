/*
 * Fills an equipment stat panel from a JSON dictionary. Seven fixed stats go straight into texts,
 * then up to three entries under effects each show one efTextVal row. Init hides every effect row
 * before each fill. setEFtextobj places each shown row in the next of three horizontal slots,
 * using effectCount as a shared counter. Clear hides the whole panel until SetData runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.Serialization;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;

//効果付きパラメーター
public class equipmentParams : MonoBehaviour
{
    public Text text_attack;		// 攻撃力
    public Text text_defence;		// 守備力
    public Text text_accuracy;		// 命中率
    public Text text_evasion;		// 回避率
    public Text text_critical;		// クリティカル率
    public Text text_mattack;		// 魔法攻撃力
    public Text text_mdefence;		// 魔法守備力

    public GameObject efTexTitleObj;   //EFがある場合のみ表示
    public GameObject efTxtObj_str;     //強
    public GameObject efTxtObj_inte;    //賢
    public GameObject efTxtObj_vit;     //堅
    public GameObject efTxtObj_pie;     //信
    public GameObject efTxtObj_agi;     //速
    public GameObject efTxtObj_dex;     //技
    public GameObject efTxtObj_luk;     //運
    public GameObject efTxtObj_hp;      //hp

    public GameObject RootObj;

    private int effectCount;
    /// <summary>
    /// Slot offsets are added to a base x of 90, which gives x = 90, 222 and 354 for the first,
    /// second and third effect rows.
    /// </summary>
    private float[] Xpositions = new float[] { 0f, 132f, 264f };


    public void Clear()
    {
        RootObj.SetActive(false);
    }

    private void Init()
    {
        RootObj.SetActive(true);
        efTxtObj_str.SetActive(false);
        efTxtObj_inte.SetActive(false);
        efTxtObj_vit.SetActive(false);
        efTxtObj_pie.SetActive(false);
        efTxtObj_agi.SetActive(false);
        efTxtObj_dex.SetActive(false);
        efTxtObj_luk.SetActive(false);
        efTxtObj_hp.SetActive(false);
    }

    public void SetData(JsonDictionary jsondic)
    {
        var effects = false;

        Init();			// 読み込んだ時点でオブジェクトを非表示にするように

        text_attack.text = (string)jsondic["attack"];
        text_defence.text = (string)jsondic["defence"];
        text_accuracy.text = (string)jsondic["accuracy"];
        text_evasion.text = (string)jsondic["evasion"];
        text_critical.text = (string)jsondic["critical"];
        text_mattack.text = (string)jsondic["mattack"];
        text_mdefence.text = (string)jsondic["mdefence"];

        // EFがない時はスキップ
        foreach (var kvp in jsondic) {
            if (kvp.Key == "effects")
                effects = true;
        }

        if(effects) {
            // An effects entry that is present but null is skipped, the same as a missing one.
            if (jsondic["effects"] != null) {
                var jsondic_ef = (JsonDictionary)jsondic["effects"];
                // EFの種類
                effectCount = 0;
                foreach (var kvp_ef in jsondic_ef) {
                    // Keys outside these eight are ignored and do not use up a slot.
                    switch (kvp_ef.Key) {
                    case "str":
                        setEFtextobj(efTxtObj_str, (string)kvp_ef.Value);
                        break;
                    case "inte":
                        setEFtextobj(efTxtObj_inte, (string)kvp_ef.Value);
                        break;
                    case "vit":
                        setEFtextobj(efTxtObj_vit, (string)kvp_ef.Value);
                        break;
                    case "pie":
                        setEFtextobj(efTxtObj_pie, (string)kvp_ef.Value);
                        break;
                    case "agi":
                        setEFtextobj(efTxtObj_agi, (string)kvp_ef.Value);
                        break;
                    case "dex":
                        setEFtextobj(efTxtObj_dex, (string)kvp_ef.Value);
                        break;
                    case "luk":
                        setEFtextobj(efTxtObj_luk, (string)kvp_ef.Value);
                        break;
                    case "max_hp":
                        setEFtextobj(efTxtObj_hp, (string)kvp_ef.Value);
                        break;
                    }

                    // 4つ目以降は切り捨て
                    if( effectCount >= 3 ) {
                        break;
                    }
                }
            }
        }
    }

    private void setEFtextobj(GameObject _obj , string _text)
    {
        efTexTitleObj.SetActive(true);
        _obj.SetActive(true);
        // Only the value text of efTextVal is set here. Its Init is not called, so the title
        // sprite and arrow keep whatever the row already shows.
        _obj.GetComponent<efTextVal>().value.text = _text;
        // GetComponentInChildren checks the object itself first, so a UI row's own RectTransform
        // is the one that gets moved.
        RectTransform rect = _obj.GetComponentInChildren<RectTransform>();
        // Only x changes; y and z keep the row's current values.
        rect.anchoredPosition3D = new Vector3(90f + Xpositions[effectCount], rect.anchoredPosition3D.y, rect.anchoredPosition3D.z);
        effectCount++;
    }
}
