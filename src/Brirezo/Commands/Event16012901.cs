/*
 * Builds RPC commands for this event's fuel and shop features through GenerateCommandAuto, and
 * AddFuel forwards an Int32 cacao count.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class Event16012901: Command {
    public static RpcCommand Get() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand AddFuel( Int32 cacaoCount ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cacaoCount); }
    public static RpcCommand AddMaxFuel() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// This Buy passes an Int64 price instead of the quantity-and-resources pair that the other
    /// events' Buy methods use.
    /// </summary>
    public static RpcCommand Buy( Int32 itemShopId, Int64 price ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemShopId, price);  }
  }
}
