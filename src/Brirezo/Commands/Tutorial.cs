/*
 * Builds the tutorial RPC commands for entering, reporting click counts and completing a stage.
 * Each API name comes from the method that calls GetCurrentMethod.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    /// <summary>
    /// チュートリアル.
    /// </summary>
    public class Tutorial : Command
    {
        /// <summary>
        /// チュートリアル開始.
        /// </summary>
        public static RpcCommand Enter()
        {
            // Delegates instead of building its own command, so Enter and EnterSp both produce
            // "Tutorial.enter_sp".
            return EnterSp();
        }
        /// <summary>
        /// チュートリアル開始.
        /// </summary>
        public static RpcCommand EnterSp()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// クリック回数.
        /// </summary>
        public static RpcCommand Click(int stage, int click_count)
        {
            // Sends stage and then click_count to "Tutorial.click".
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { stage, click_count });
        }

        /// <summary>
        /// チュートリアル終了.
        /// </summary>
        public static RpcCommand Complete(int stage)
        {
            // The stage number is the only argument to "Tutorial.complete".
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { stage });
        }
    }
}
