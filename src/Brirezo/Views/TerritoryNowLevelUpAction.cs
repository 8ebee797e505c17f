using UnityEngine;
using System.Collections;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Commands;
using Brirezo.Views.Territory;
using Brirezo.Types;
using System.Collections.Generic;
using System;


namespace Brirezo.Views
{
    /// <summary>
    /// Popup offering to finish a building's upgrade at once by paying magic stones.
    /// </summary>
    public class TerritoryNowLevelUpAction : Brirezo.Core.Action<TerritoryNowLevelUpView>
    {
        public class Args : ActionArgs
        {
            public readonly JsonDictionary selectBuildingInfo;

            public Args( JsonDictionary selectBuildingInfo)
            {
                this.selectBuildingInfo = selectBuildingInfo;
            }
        }

        public class Result : ActionResult
        {
            public bool success;

            public Result(bool success)
            {
                this.success = success;
            }
        }

        private Args m_args;

        private Brirezo.Models.UserResource m_resource;
        private JsonDictionary m_selectBuildingInfo;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_args = eventData.args as Args;
    
            //最新の建物情報
            var response = engine.rpc.ObtainResponse ();
            // Fetches fresh building data before drawing, so the remaining time and skip cost are
            // current rather than taken from the caller's copy.
            yield return(engine.rpc.CallWait(Commands.Territory.GetBuilding((string)m_args.selectBuildingInfo["current"]["building_id"]), response));
            m_selectBuildingInfo  = (JsonDictionary)response.result;


            Initialized();

            yield break;
        }

        private void OnViewAdd()
        {
            SetListener ();
            view.arrow.AttachMovie("arrow_territory_main_MC").GotoAndPlay(1);
        }

        private void OnViewRemove()
        {

        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialized()
        {
            m_resource = engine.user.resource;
            SetLevelUpInfo();
        }

        //--------------------------------------------------------------------------

        /// <summary>
        /// 施設レベルUP情報
        /// </summary>
        private void SetLevelUpInfo()
        {
            // okMagic and ngMagic are mutually exclusive, switched on whether the held magic
            // covers skip_magic.
            if ((int)m_resource.magic >= (int)m_selectBuildingInfo["current"]["skip_magic"]) {
                view.okMagic.SetActive (true);
                view.ngMagic.SetActive (false);
            } else {
                view.okMagic.SetActive (false);
                view.ngMagic.SetActive (true);
            }
            // The current picture uses prev_rank and the next picture uses rank, since "current"
            // describes the upgrade already in progress.
            view.nowBuilding.GetComponent<BuildingSprite> ().Initialize ((int)m_selectBuildingInfo ["current"] ["prev_rank"], (string)m_selectBuildingInfo ["current"] ["building_id"]);
            view.nextBuilding.GetComponent<BuildingSprite> ().Initialize ((int)m_selectBuildingInfo ["current"] ["rank"], (string)m_selectBuildingInfo ["current"] ["building_id"]);

            // rest_time is in seconds; TimeSpan prints more than a day as "d.hh:mm:ss".
            TimeSpan leftTime = new System.TimeSpan (0, 0, (int)m_selectBuildingInfo ["current"]["rest_time"]);

            // Folds days into the hour count so the display never shows a day part. For example,
            // 90000 s prints as "1.01:00:00" and becomes "25:00:00".
            if (leftTime.ToString().IndexOf(".") > 0) {
                string[] temps = leftTime.ToString().Split('.');
                string[] times = temps[1].Split(':');

                int hour = int.Parse (temps [0]) * 24 + int.Parse (times [0]);

                view.nowTime.text = hour + ":" + times [1] + ":" + times [2];
            } else {
                view.nowTime.text = leftTime.ToString();
            }
            // Finishing the upgrade now leaves no remaining time.
            view.nextTime.text = "00:00:00";

            view.okMagicCount.text = m_selectBuildingInfo ["current"] ["skip_magic"].ToString ();
            view.ngMagicCount.text = m_selectBuildingInfo ["current"] ["skip_magic"].ToString ();
            view.haveMagicCount.text = m_resource.magic.ToString ();

            // "level" is the level being built towards, so the current level is shown as one less.
            view.nowLevel.text = ((int)m_selectBuildingInfo ["current"] ["level"] - 1).ToString ();
            view.nextLevel.text = m_selectBuildingInfo ["current"] ["level"].ToString();

            view.arrow.Load("lwf/sp_arrow_territory_right.lwfdata/sp_arrow_territory_right");
        }

		/// <summary>
		/// リスナー設定
		/// </summary>
		private void SetListener()
		{
            view.levelUpButton.onClick.AddListener(() => {
				OnClickLevelUpButton();
			});

			view.closeButton.onClick.AddListener(() => {
				OnClickCloseButton();
			});

            view.buyButton.onClick.AddListener (() => {
                OnClickSpBuyButton ();
            });
		}

		void OnClickLevelUpButton()
		{
			//施設の短縮
            TerritorySkipWait();
		}

		#region コマンド送信
        /// <summary>
        /// 施設短縮
        /// </summary>
		private void TerritorySkipWait()
		{
            var building = m_selectBuildingInfo["current"];
            // The skip cost sent to the server is the one from the freshly fetched data that was
            // shown on screen.
            engine.rpc.Call (Commands.Territory.SkipWait((string)building["building_id"], (int)building["skip_magic"]), OnRpcTerritorySkipWait);
		}

        /// <summary>
        /// 結果--施設短縮
        /// </summary>
        /// <param name="result">Result.</param>
		private void OnRpcTerritorySkipWait(JsonObject result)
		{
			RemoveSelf(new Result((bool)result));
			return;
		}
		#endregion

        //--------------------------------------------------------------------------
        #region 魔石購入
        /// <summary>
        /// Opens the shop for buying magic stones.
        /// </summary>
        void OnClickSpBuyButton()
        {
            if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE) {
                dispatcher.AddPopupAction<AppleShopAction>(
                    null,
                    null,
                    delegate(Brirezo.Core.ActionResult r) {
                        // Reloads the resource model and redraws, so the affordability state
                        // reflects stones bought in the shop.
                        m_resource = engine.user.resource;
                        SetLevelUpInfo();    
                    }
                );
            } else {

                dispatcher.AddPopupAction<MagicShopAction> (
                    null, 
                    null, 
                    delegate(Brirezo.Core.ActionResult r) {
                        m_resource = engine.user.resource;
                        SetLevelUpInfo();
                    }
                );
            }
        }

        #region CloseAction

        void OnClickCloseButton()
        {
            RemoveSelf ();
        }
        #endregion
        #endregion
    }
}
