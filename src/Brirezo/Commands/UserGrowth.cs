/*
 * Builds the single "UserGrowth.try_grow" RPC command, which takes no arguments.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    /// <summary>
    /// The API prefix keeps this exact class-name casing, "UserGrowth".
    /// </summary>
    public class UserGrowth : Command
    {
        /// <summary>
        /// ユーザー成長 .
        /// </summary>
        public static RpcCommand TryGrow()
        {
            return GenerateCommandAuto(MethodInfo.GetCurrentMethod());
        }
    }
}
