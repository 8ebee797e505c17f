/*
 * Produces RPC commands for the card box (selling, locking, equipping, main-card and costume
 * changes) by handing each method's MethodInfo and arguments to GenerateCommandAuto. Cards and
 * equipment are addressed by Int64 sequence ids, and the batch methods take arrays of them.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class CardBox: Command {
    public static RpcCommand GetCardsAll( bool confirmed=false ) { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetProfilesAll() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Sale( Int64[] card_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_ids ); }
    /// <summary>
    /// Equip and Unequip share one argument shape: a single card sequence id followed by an array
    /// of equipment sequence ids.
    /// </summary>
    public static RpcCommand Equip( Int64 card_seq_id, Int64[] equipment_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_id, equipment_seq_ids ); }
    public static RpcCommand Unequip( Int64 card_seq_id, Int64[] equipment_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_id, equipment_seq_ids ); }
    public static RpcCommand Lock( Int64[] card_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_ids ); }
    public static RpcCommand Unlock( Int64[] card_seq_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_ids ); }
    public static RpcCommand SetMain( Int64 card_seq_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_seq_id ); }
    /// <summary>
    /// No argument is forwarded here, unlike SetMain, which passes the card sequence id.
    /// </summary>
    public static RpcCommand UnsetMain() { return GenerateCommandAuto( MethodInfo.GetCurrentMethod()); }
    public static RpcCommand ChangeCostume( Int64 cardSeqId, Int64 jobRank) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardSeqId, jobRank); }
  }
}
