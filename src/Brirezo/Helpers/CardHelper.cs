/*
 * Turns a numeric policy type, read from a raw card dictionary or passed in directly, into its
 * display name by searching the PolicyTypes master table, which is fetched from MasterService
 * through the DI container. The raw and long overloads narrow the value to int and pass it to the
 * int overload. That overload repeats the lookup on every call.
 */
using MimeTia;
using Or.DI;
using Or.Serialization;
using Brirezo.Models;
using Brirezo.Core;
using Brirezo.Queries;
using Brirezo.Services;

namespace Brirezo.Helpers
{
    /// <summary>
    /// カードのヘルパークラス
    /// </summary>
    public static class CardHelper
    {
        /// <summary>
        /// 生データから方針を文字列で取得する
        /// </summary>
        /// <param name="raw">生データ</param>
        /// <returns>方針名</returns>
        public static string GetPolicy(JsonDictionary raw)
        {
            // The raw value under policy_type is cast to int; GetBossPolicy differs only in
            // reading vs_boss_policy_type.
            return GetPolicy((int)raw["policy_type"]);
        }

        /// <summary>
        /// 生データからボス戦方針を文字列で取得する
        /// </summary>
        /// <param name="raw">生データ</param>
        /// <returns>方針名</returns>
        public static string GetBossPolicy(JsonDictionary raw)
        {
            return GetPolicy((int)raw["vs_boss_policy_type"]);
        }

        /// <summary>
        /// 方針を文字列で取得する
        /// </summary>
        /// <param name="policyType">方針タイプ</param>
        /// <returns>方針名</returns>
        public static string GetPolicy(long policyType)
        {
            return GetPolicy((int)policyType);
        }

        /// <summary>
        /// 方針を文字列で取得する
        /// </summary>
        /// <param name="policyType">方針タイプ</param>
        /// <returns>方針名</returns>
        public static string GetPolicy(int policyType)
        {
            MasterService masterService = Container.Get<MasterService> ();
            PolicyType policy = masterService.Get<PolicyTypes> ().rows.Find (i => i.policyType == policyType);
            return policy.policyName;
        }
    }
}
