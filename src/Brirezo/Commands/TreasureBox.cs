/*
 * Builds the treasure box RPC commands "TreasureBox.get_all" and "TreasureBox.determine" through
 * the shared helper that derives names from methods.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    /// <summary>
    /// 宝箱.
    /// </summary>
    public class TreasureBox : Command
    {
        /// <summary>
        /// 宝箱一覧取得.
        /// </summary>
        public static RpcCommand GetAll()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 宝箱開封.
        /// </summary>
        public static RpcCommand Determine(int treasure_seq_id)
        {
            // The snake_case parameter name has no effect on the API name; only the method name
            // counts.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { treasure_seq_id });
        }
    }
}
