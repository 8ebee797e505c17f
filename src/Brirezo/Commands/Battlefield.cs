/*
 * Builds the RPC commands for the battlefield feature. Each static method hands its own
 * MethodInfo, from MethodInfo.GetCurrentMethod(), and its arguments in declared order to the
 * inherited GenerateCommandAuto, then returns the RpcCommand it produces. Nothing is sent or
 * stored here: callers get a command object and decide when to run it. The helper is given the
 * calling method itself, so a method's name and signature are part of what it receives, and
 * renaming one changes the command that comes out.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class Battlefield: Command {
    public static RpcCommand Exists() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand CanEnter() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetAreas() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetLevels( Int32 chapter_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), chapter_id ); }
    public static RpcCommand GetRoundLimit() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// Arguments go in the order chapter_id, level, deck_index, matching the parameter list, so
    /// reordering either side changes which value lands in which position.
    /// </summary>
    public static RpcCommand Enter(Int32 chapter_id, Int32 level, Int32 deck_index) { return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), chapter_id, level, deck_index); }
    public static RpcCommand GetRoundRemain() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetChara() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GetDecks() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand ChangeDeck( Int32 deck_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), deck_index ); }
    public static RpcCommand Move(Int32 cell_id) { return GenerateCommandAuto(MethodInfo.GetCurrentMethod(), cell_id); }
    public static RpcCommand Next() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Finish() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand GiveUp() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand Restore() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static RpcCommand StartRound( Int32 deck_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), deck_index ); }
    public static RpcCommand EndRound() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
