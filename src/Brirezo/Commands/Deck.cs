/*
 * Creates deck-editing RPC commands from each method's MethodInfo and arguments. Most go through
 * GenerateCommandAuto with their parameters in declared order, while Get alone wraps its index in
 * an ArrayList and uses GenerateCommandAutoSingleArgs.
 */
using System;
using System.Collections;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class Deck: Command {
    /// <summary>
    /// The ArrayList constructor copies the one-element int array, so Get(2) hands the helper a
    /// list holding just 2 as its single argument.
    /// </summary>
    public static RpcCommand Get( Int32 deck_index ) { return GenerateCommandAutoSingleArgs( MethodInfo.GetCurrentMethod(), new ArrayList( new int[]{ deck_index } ) ); }
    public static RpcCommand GetAll() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetSecretary() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand SetSlot( Int32 deck_index, Int32 slot, Int64 card_seq_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), deck_index,slot,card_seq_id ); }
    public static RpcCommand UnsetSlot( Int32 deck_index, Int32 slot ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), deck_index,slot ); }
    public static RpcCommand SetLeader( Int32 deck_index, Int32 slot ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), deck_index,slot ); }
    public static RpcCommand MoveBetweenDecks( Int32 from_deck_index, Int32 from_slot, Int32 to_deck_index, Int32 to_slot ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), from_deck_index, from_slot, to_deck_index, to_slot ); }
  }
}
