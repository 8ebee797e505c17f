/*
 * Plays building animations and countdowns for building groups set up in the inspector; each group
 * pairs a building id with an LWF player, time and level labels and an elapsed-time accumulator.
 * Initialize loads the LWF data and shows the current state, and SetBuildingLWFPlay then picks
 * NormalPlay or UpgradePlay. TimerSet counts down each visible countdown and calls LevelUpPlay at
 * zero. LevelUpPlay plays the level-up or rank-up frame, then after a fixed delay stops it and
 * fires onCompleteLevelupLWFPlaydelegate. Each entry point finds its group by building_id and
 * returns if none matches.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Or.UI;
using System;
using Brirezo.Services;
using Brirezo.Types;
using UnityEngine.UI;
using LWF;
using DI = Or.DI;

namespace Brirezo.Views.Territory {
  public class TerritoryBuildingLWF : MonoBehaviour {

    [System.Serializable]
    public class BuildingLWFGroup {
      public string buildingId;
      public LWFPlayer player;
      public Text buildingTime;
      public Text level;
      /// <summary>
      /// Seconds that TimerSet has added up since the last UpgradePlay or LevelUpPlay reset; this
      /// is subtracted from rest_time to give the shown countdown.
      /// </summary>
      public float timer;
    }


    [SerializeField]
    public BuildingLWFGroup[] buildingGroups;

    public delegate void OnCompleteLWFPlay();
    public delegate void OnCompleteLevelupLWFPlay();
    public OnCompleteLWFPlay onCompleteLWFPlaydelegate;
    public OnCompleteLevelupLWFPlay onCompleteLevelupLWFPlaydelegate;

    //初期のセットアップ
    public void Initialize(JsonDictionary selectBuildingInfo) {
      var buildingGroup = buildingGroups.Where(i => { return i.buildingId == (string)selectBuildingInfo["building_id"]; }).FirstOrDefault();
      if (buildingGroup == null) {
        return;
      }
      JsonDictionary buildingsInfo = null;
      // Without a current entry nothing is shown, and the completion delegate is not called.
      if (selectBuildingInfo.ContainsKey("current")) {
        buildingsInfo = (JsonDictionary)selectBuildingInfo["current"];
      }
      if (buildingsInfo == null) {
        return;
      }
      //アップグレードの場合
     if (buildingsInfo["need_time"] != null) {
       buildingGroup.buildingTime.gameObject.SetActive(true);
        var restTime = new TimeSpan(0, 0, (int)buildingsInfo["rest_time"]);
       // TimeSpan.ToString adds a days prefix with a dot once the span reaches a day, so the days
       // are folded into hours: 90000 seconds prints as 1.01:00:00 and is shown as 25:00:00.
       if(restTime.ToString().IndexOf(".") > 0)
       {
         var restTimeStrArr1 = restTime.ToString().Split('.');
         var restTimeStrArr2 = restTimeStrArr1[1].Split(':');

         int addHour = (int.Parse(restTimeStrArr1[0]) * 24) + int.Parse(restTimeStrArr2[0]);

         buildingGroup.buildingTime.text = addHour + ":" + restTimeStrArr2[1] + ":" + restTimeStrArr2[2];  
       } else {
          buildingGroup.buildingTime.text = restTime.ToString();
       }
      } else {
       buildingGroup.buildingTime.gameObject.SetActive(false);
      }
      //LWF再生前に初期化
      buildingGroup.player.Load("lwf/sp_territory_building.lwfdata/sp_territory_building");

      //自分の建物IDのムービーを再生
      Movie playBuildingMovie = buildingGroup.player.AttachMovie((string)buildingsInfo["building_id"], null);

      //建設中状態かそうでないか
      if (buildingsInfo["state"] == null) {
       // When not under construction, the label shows the current level and the rank's normal
       // frame plays; for example, rank 2 gives rank02_normal.
       buildingGroup.level.text = "Lv:" + (string)buildingsInfo["level"];  
        playBuildingMovie.GotoAndStop("rank0" + (string)buildingsInfo["rank"] + "_normal");
      } else {
       // Under construction, the label shows one level below the target, and the upgrading frame
       // of prev_rank plays when that key is present, otherwise that of rank.
       buildingGroup.level.text = "Lv:" + ((int)buildingsInfo["level"] - 1);
        if (buildingsInfo.ContainsKey("prev_rank")) {
          playBuildingMovie.GotoAndStop("rank0" + (string)buildingsInfo["prev_rank"] + "_upgrading");
        } else {
          playBuildingMovie.GotoAndStop("rank0" + (string)buildingsInfo["rank"] + "_upgrading");
        }
      }
      //イベントコンポーネント側に現在の建物LWFを返事をする
      if (onCompleteLWFPlaydelegate != null) onCompleteLWFPlaydelegate();
    }

    /// <summary>
    ///LWFの通常再生
    /// </summary>
    public void NormalPlay(JsonDictionary selectBuildingInfo) {
      var buildingGroup = buildingGroups.Where(i => { return i.buildingId == (string)selectBuildingInfo["building_id"]; }).FirstOrDefault();
      if (buildingGroup == null) {
        return;
      }
      buildingGroup.buildingTime.gameObject.SetActive(false);
      // Only Initialize loads the LWF data; this method and the other play methods attach to
      // whatever the player already holds.
      Movie playBuildingMovie = buildingGroup.player.AttachMovie((string)selectBuildingInfo["current"]["building_id"], null);
      playBuildingMovie.GotoAndStop("rank0" + (string)selectBuildingInfo["current"]["rank"] + "_normal");
    }

    /// <summary>
    ///LWFの建設中再生
    /// </summary>
    public void UpgradePlay(JsonDictionary selectBuildingInfo) {
      var buildingGroup = buildingGroups.Where(i => { return i.buildingId == (string)selectBuildingInfo["building_id"]; }).FirstOrDefault();
      if (buildingGroup == null) {
        return;
      }
      buildingGroup.buildingTime.gameObject.SetActive(true);
     int hour = (int)selectBuildingInfo["current"]["rest_time"];
     var restTime = new TimeSpan(0, 0, hour);
     if(restTime.ToString().IndexOf(".") > 0) {
       var restTimeStrArr1 = restTime.ToString().Split('.');
       var restTimeStrArr2 = restTimeStrArr1[1].Split(':');

       int addHour = (int.Parse(restTimeStrArr1[0]) * 24) + int.Parse(restTimeStrArr2[0]);

       buildingGroup.buildingTime.text = addHour + ":" + restTimeStrArr2[1] + ":" + restTimeStrArr2[2];
     } else {
       buildingGroup.buildingTime.text = restTime.ToString();
     }
     // Resetting the accumulator makes TimerSet count down from this new rest_time.
     buildingGroup.timer = 0; // 初期化
      Movie playBuildingMovie = buildingGroup.player.AttachMovie((string)selectBuildingInfo["current"]["building_id"], null);
      if (((JsonDictionary)selectBuildingInfo["current"]).ContainsKey("prev_rank")) {
        playBuildingMovie.GotoAndStop("rank0" + (string)selectBuildingInfo["current"]["prev_rank"] + "_upgrading");
      } else {
        playBuildingMovie.GotoAndStop("rank0" + (string)selectBuildingInfo["current"]["rank"] + "_upgrading");
      }
     // レベル取得
     buildingGroup.level.text = "Lv:" + ((int)selectBuildingInfo["current"]["level"] - 1);
    }

    /// <summary>
    ///建設完了時のLWF再生
    /// </summary>
    public void LevelUpPlay(JsonDictionary selectBuildingInfo) {
      var buildingGroup = buildingGroups.Where(i => { return i.buildingId == (string)selectBuildingInfo["building_id"]; }).FirstOrDefault();
      if (buildingGroup == null) {
        return;
      }
      var playBuildingMovie = buildingGroup.player.AttachMovie((string)selectBuildingInfo["current"]["building_id"], null);
      buildingGroup.buildingTime.gameObject.SetActive(false);
      buildingGroup.timer = 0; // 初期化

      // サウンド
      DI.Container.Get<SoundService>().Se.Play(SystemSoundType.Codes.BUILDING_LVUP);

     // A rank change plays the old rank's rankup frame, and an unchanged rank plays the lvup
     // frame. Both values are read as ints here, so current must hold prev_rank.
     if ((int)selectBuildingInfo["current"]["prev_rank"] != (int)selectBuildingInfo["current"]["rank"]) {
      playBuildingMovie.GotoAndStop("rank0" + (string)selectBuildingInfo["current"]["prev_rank"] + "_rankup");
     } else {
      playBuildingMovie.GotoAndStop("rank0" + (string)selectBuildingInfo["current"]["rank"] + "_lvup");
     }

      // レベル取得
      buildingGroup.level.text = "Lv:" + (string)selectBuildingInfo["current"]["level"];

      // Completion is reported from a coroutine after a fixed delay, not from an LWF event.
      StartCoroutine(OnCompleteLevelupPlay(selectBuildingInfo));
    }

    IEnumerator OnCompleteLevelupPlay(JsonDictionary selectBuildingInfo) {
      // The group is looked up before the wait; when the delay ends, its currently attached movie
      // is stopped.
      var hit = buildingGroups.Where(i => { return i.buildingId == (string)selectBuildingInfo["building_id"]; }).FirstOrDefault();
      yield return new WaitForSeconds(2.1645f);
      hit.player.currentMovie.Stop();

      if (onCompleteLevelupLWFPlaydelegate != null) onCompleteLevelupLWFPlaydelegate();

    }

    /// <summary>
    /// Adds Time.deltaTime to each group's timer, so it expects one call per frame. Only the four
    /// listed ids are updated, and a missing group ends the whole pass, skipping the ids after it.
    /// </summary>
    public void TimerSet(JsonDictionary buildingsInfo) {
      string[] buildingIds = { "office", "resource", "publicity", "product" };
      foreach (var id in buildingIds)
      {
        var buildingId = id;
        var buildingGroup = buildingGroups.Where(i => { return i.buildingId == buildingId; }).FirstOrDefault();
        if (buildingGroup == null)
        {
          return;
        }

        //経過時間
        buildingGroup.timer += Time.deltaTime;

        // 時間を更新
        if (buildingGroup.buildingTime.gameObject.activeInHierarchy && buildingsInfo[buildingId]["current"]["need_time"] != null)
        {
         // The countdown is rest_time minus whole elapsed seconds: a rest_time of 10 with a timer
         // of 3.4 gives 7, shown as 00:00:07.
         int restTimeNum = int.Parse((((float)buildingsInfo[buildingId]["current"]["rest_time"] - Mathf.Floor(buildingGroup.timer))).ToString());
         var restDate = new System.TimeSpan(0, 0, restTimeNum);
         if(restDate.ToString().IndexOf(".") > 0)
         {
           var strArr1 = restDate.ToString().Split('.');
           var strArr2 = strArr1[1].Split(':');

           int addHour = (int.Parse(strArr1[0]) * 24) + int.Parse(strArr2[0]);

           buildingGroup.buildingTime.text = addHour + ":" + strArr2[1] + ":" + strArr2[2];  
         } else {
            buildingGroup.buildingTime.text = restDate.ToString();
         }
          // At zero, LevelUpPlay hides the time label and resets the timer, so the
          // activeInHierarchy check stops any further countdown and level-up calls for this
          // building.
          if (restTimeNum <= 0)
          {
            LevelUpPlay((JsonDictionary)buildingsInfo[buildingId]);
          }
        }
      }
    }

    /// <summary>
    /// A null state in current means the building is idle and plays its normal frame; any other
    /// state shows the upgrading animation and countdown.
    /// </summary>
    public void SetBuildingLWFPlay(JsonDictionary selectBuildingInfo) {
      if(selectBuildingInfo["current"]["state"] == null)
      {
        NormalPlay(selectBuildingInfo);
      }
      else
      {
        UpgradePlay(selectBuildingInfo);
      }
    }
  }
}
