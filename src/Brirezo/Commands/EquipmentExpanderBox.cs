/*
 * Builds RPC commands for expanders and runes (listing, selling, attaching to and detaching from
 * equipment), each by handing the method's MethodInfo and arguments to GenerateCommandAuto. The
 * two listing methods forward their confirmed flag, which defaults to false.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class EquipmentExpanderBox : Command {
    public static RpcCommand GetExpandersAll( bool confirmed=false ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), confirmed ); }
    public static RpcCommand GetRunesAll( bool confirmed=false ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), confirmed ); }
    public static RpcCommand SaleExpanders( Int32[] expander_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), expander_ids ); }
    public static RpcCommand SaleRunes( Int32[] rune_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), rune_ids ); }
    /// <summary>
    /// The equipment's sequence id comes first, then the array of expander sequence ids, and
    /// DetachExpanders uses the same order.
    /// </summary>
    public static RpcCommand AttachExpanderToEquipment( Int32 equipment_seq_id, Int32[] expander_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), equipment_seq_id, expander_seq_ids); }
    public static RpcCommand DetachExpanders( Int32 equipment_seq_id, Int32[] expander_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), equipment_seq_id, expander_seq_ids ); }
    /// <summary>
    /// AttachRunes adds a third argument, item_id, after the rune array.
    /// </summary>
    public static RpcCommand AttachRunes( Int32 expander_seq_id, Int32[] rune_seq_ids, Int32 item_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), expander_seq_id, rune_seq_ids , item_id ); }
    public static RpcCommand GetProtectExpanderItem() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetDetachExpanderItem() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
