/*
 * Builds the two reincarnation RPC commands, "Transmigration.get_cards" and
 * "Transmigration.transmigrate", with names taken from the class and method; they are only created
 * here, not sent.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    /// <summary>
    /// 転生.
    /// </summary>
    public class Transmigration : Command
    {
        /// <summary>
        /// 転生カード情報取得.
        /// </summary>
        public static RpcCommand GetCards()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }

        /// <summary>
        /// 転生.
        /// </summary>
        public static RpcCommand Transmigrate(long cardSeqId)
        {
            // cardSeqId is the only argument.
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), new object[] { cardSeqId });
        }
    }
}
