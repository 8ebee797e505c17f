/*
 * Creates RPC commands for this event's lineup, purchase and level-up. Buy forwards the shop id,
 * the quantity and an Or.Serialization JsonDictionary of assumed resources, in that order, to
 * GenerateCommandAuto.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Event15090101: Command {
    public static RpcCommand GetLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Buy( Int32 shopId, Int32 quantity, JsonDictionary assumedResource ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), shopId, quantity, assumedResource ); }
    public static RpcCommand Levelup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
