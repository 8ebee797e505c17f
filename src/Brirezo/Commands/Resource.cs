/*
 * Builds the resource shop commands, and reports the magic spent on a successful Buy to
 * MetapsService.
 */
using Brirezo.Core;
using Brirezo.Net;
using System.Collections;
using System.Reflection;
using Or.DI;
using Brirezo.Services;

namespace Brirezo.Commands
{
    public class Resource : Command
    {
        /// <summary>
        /// The int array is copied into an ArrayList and handed to GenerateCommandAutoSingleArgs.
        /// </summary>
        public static RpcCommand GetShopLineup(int[] resourceShopIds) { return GenerateCommandAutoSingleArgs(MethodBase.GetCurrentMethod(), new ArrayList(resourceShopIds)); }
        public static RpcCommand Buy(int resourceGoodsId, int consumedMagic)
        { 
            // Only resourceGoodsId is sent; consumedMagic is used only for tracking, and goods id
            // 12 gives the label "buy.12:magic".
            var cmd = GenerateCommandAuto(MethodBase.GetCurrentMethod(), resourceGoodsId);
            cmd.onSucceed += (result) =>
            {
                if ((bool)result)
                {
                    var metaps = Container.Get<MetapsService>();
                    var p = string.Format("buy.{0}:magic", resourceGoodsId);
                    metaps.TrackSpend("resource", p, consumedMagic);
                }
            };
            return cmd;
        }
    }
}
