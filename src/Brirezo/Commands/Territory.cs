/*
 * Builds RPC command objects for territory features such as buildings, card assignment, research,
 * material production and publicity posts. Each static factory passes its own MethodInfo and an
 * argument array to the base Command.GenerateCommandAuto, which turns the class and method names
 * into an API name such as "Territory.upgrade_building". Nothing is sent here; each method only
 * returns the RpcCommand for the caller to run. ExpandAssign, SkipWait and Research also attach an
 * onSucceed handler that reports the magic spent through MetapsService, and their needMagic value
 * is used only for that report, never as an RPC argument.
 */
using System.Reflection;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Commands
{
    /// <summary>
    /// 領地.
    /// </summary>
    public class Territory : Command
    {
        /// <summary>
        /// 家具化Lv情報を取得.
        /// </summary>
        public static RpcCommand GetLooksLevel()
        {
            // Maps to "Territory.get_looks_level", because every capital after the first letter
            // gets an underscore and the whole method name is lowercased; with no extra arguments
            // the argument array is empty.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 建物情報取得.
        /// </summary>
        public static RpcCommand GetBuilding(string buildingId)
        {
            // The array order becomes the RPC argument order, so reordering these parameters
            // changes what the server receives.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId });
        }

        /// <summary>
        /// すべての建物を取得.
        /// </summary>
        public static RpcCommand GetAllBuildings()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 建物上昇.
        /// </summary>
        public static RpcCommand UpgradeBuilding(string buildingId, int level)
        {
            // Sends buildingId and then level to "Territory.upgrade_building".
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId, level });
        }

        /// <summary>
        /// アサイン.
        /// </summary>
        public static RpcCommand assign(string buildingId, long cardSeqId,  bool targetCardSeqId = false, int assignIndex = 0)
        {
            // The lowercase method name still yields "Territory.assign", the same as "Assign"
            // would after lowercasing. The optional targetCardSeqId and assignIndex are sent even
            // when omitted, as false and 0.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId, cardSeqId , targetCardSeqId , assignIndex});
        }

        /// <summary>
        /// 強制帰宅.
        /// </summary>
        public static RpcCommand Unassign(string buildingId, long cardSeqId)
        {
            // Named "Territory.unassign" and takes the same building and card pair as assign,
            // without the optional values.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId, cardSeqId });
        }

        /// <summary>
        /// アサイン一括設定.
        /// </summary>
        public static RpcCommand AssignAll(string buildingId, long[] cardSeqIds)
        {
            // The long[] is a single element of the outer array, so the IDs reach the server as
            // one list argument rather than spread out.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId, cardSeqIds});
        }

        /// <summary>
        /// モンスター小屋容量追加.
        /// </summary>
        public static RpcCommand ExpandAssign(string buildingId, int capacity, int needMagic)
        {
            // Only buildingId and capacity go to "Territory.expand_assign"; needMagic stays out of
            // the argument array.
            RpcCommand command = GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId, capacity });
            // The lambda captures buildingId and needMagic, so the report uses the values given
            // when the command was built.
            command.onSucceed += (JsonObject result) =>
            {
                // The service is resolved from the container when the handler runs, not when the
                // command is created.
                MetapsService service = Container.Get<MetapsService>();
                // For building "b1" the tracked item is "expand_assign.b1:magic", filed under the
                // "territory" category.
                string item = string.Format("expand_assign.{0}:magic", buildingId);
                service.TrackSpend("territory", item, needMagic);
            };
            return command;
        }

		/// <summary>
		/// 完成時間短縮 .
		/// </summary>
		public static RpcCommand SkipWait(string buildingId, int needMagic)
		{
			// Only buildingId is sent to "Territory.skip_wait"; the magic cost goes only to the
			// spend report below.
			RpcCommand command = GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { buildingId });
            command.onSucceed += (JsonObject result) =>
			{
				MetapsService service = Container.Get<MetapsService>();
				// The item label has the same "action.id:magic" shape used by ExpandAssign and
				// Research.
				string item = string.Format("skip_wait.{0}:magic", buildingId);
				service.TrackSpend("territory", item, needMagic);
			};
            return command;
		}

        /// <summary>
        /// 研究.
        /// </summary>
        public static RpcCommand Research(int researchId, int level,int needMagic)
        {
            // researchId and level are sent to "Territory.research", and needMagic is kept for the
            // report.
            RpcCommand command = GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] {researchId, level});
            command.onSucceed += (JsonObject result) =>
            {
                MetapsService service = Container.Get<MetapsService>();
                // For researchId 5 the item becomes "research.5:magic"; the research level is not
                // part of the label.
                string item = string.Format("research.{0}:magic", researchId);
                service.TrackSpend("territory", item, needMagic);
            };
            return command;
        }

        /// <summary>
        /// 新素材消費.
        /// </summary>
        public static RpcCommand GetProducts()
        {
            // Maps to "Territory.get_products" with no arguments.
            return  GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 素材を消費可能かチェック.
        /// </summary>
        public static RpcCommand IsProducible(int productId)
        {
            // Sends only productId, to "Territory.is_producible".
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { productId});
        }

        /// <summary>
        /// 素材を消費する.
        /// </summary>
        public static RpcCommand Produce(int productId, JsonDictionary assumedResource)
        {
            // assumedResource travels as one JsonDictionary element after productId.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { productId, assumedResource });

        }
        /// <summary>
        ///素材の生産状況を取得
        /// </summary>
        public static RpcCommand GetResourceStatus()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 広報活動一覧を取得.
        /// </summary>
        public static RpcCommand GetPublicity()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }
        /// <summary>
        /// 記事投稿.
        /// </summary>
        public static RpcCommand Publish(List<JsonDictionary> objects)
        {
            // The whole list is one argument, so an empty list still sends a single, empty
            // argument.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { objects });
        }
        /// <summary>
        /// Carries no doc comment; its API name is "Territory.get_publicity_description".
        /// </summary>
        public static RpcCommand GetPublicityDescription()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }
    }
}
