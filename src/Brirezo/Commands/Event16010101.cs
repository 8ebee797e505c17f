/*
 * Builds RPC commands for this event's level-up, shop, trade lineup and temple lineup through
 * GenerateCommandAuto with each method's MethodInfo. Buy, Trade and BuyTemple share one argument
 * shape: shop id, quantity, then a JsonDictionary of assumed resources. The three therefore differ
 * only in which method, and so which MethodInfo, builds the command.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Event16010101: Command {
    public static RpcCommand Levelup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetLineupGoodsNameList( int itemShopId) {  return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemShopId); }
    /// <summary>
    /// Unlike Event16042201.Buy, no success handler is attached, so nothing is tracked here.
    /// </summary>
    public static RpcCommand Buy( Int32 itemShopId, Int32 quantity, JsonDictionary assumedResource ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemShopId, quantity, assumedResource ); }
    public static RpcCommand GetTradeLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Trade( Int32 itemShopId, Int32 quantity, JsonDictionary assumedResource ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemShopId, quantity, assumedResource ); }
    public static RpcCommand GetTempleLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand BuyTemple( Int32 itemShopId, Int32 quantity, JsonDictionary assumedResource ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), itemShopId, quantity, assumedResource ); }
    public static RpcCommand SetEffect() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
