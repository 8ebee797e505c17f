/*
 * Creates RPC commands for this event through GenerateCommandAuto, and Buy also reports magic
 * spending to MetapsService once the purchase succeeds.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Event16042201: Command {
    public static RpcCommand Get() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetLineup() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand IsMessage( int room_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), room_id); }
    /// <summary>
    /// Plain assignment replaces any onSucceed handler the command already held, unlike the += in
    /// Dungeon.Retry. Spending is recorded only when the response is a non-null JsonDictionary
    /// whose "result" entry is true and assumed_resource has a "magic" key. For example, {"magic":
    /// 50} gives TrackSpend("magic", "item_shop.buy", 50). assumed_resource is captured by
    /// reference and read when the handler runs.
    /// </summary>
    public static RpcCommand Buy( Int32 shop_id, Int32 quantity, JsonDictionary assumed_resource ) { var c = GenerateCommandAuto( MethodInfo.GetCurrentMethod(), shop_id, quantity, assumed_resource ); c.onSucceed = result => { var json = ( JsonDictionary )result; if( json != null && json.ContainsKey( "result" ) && ( bool )json[ "result" ]){ if( assumed_resource.ContainsKey("magic") ){ var ecService = Container.Get<MetapsService>(); ecService.TrackSpend( "magic", "item_shop.buy", ( int )assumed_resource[ "magic" ]); } } }; return c; }
    public static RpcCommand SaveEnterLog() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand SaveExitLog() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
