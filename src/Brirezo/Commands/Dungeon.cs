/*
 * Builds the dungeon RPC commands: each method passes its MethodInfo and arguments to
 * GenerateCommandAuto and returns the resulting RpcCommand. Dungeon and floor identifiers and cell
 * indexes are long values forwarded in parameter order. Retry is the one method that does more. It
 * attaches an onSucceed handler that resolves MetapsService from the Or.DI Container and records
 * the magic spent.
 */
using System;
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;

namespace Brirezo.Commands {
  public class Dungeon: Command {
    public static Brirezo.Net.RpcCommand Top() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// Floor and GetFloor take identical arguments, so only the method, and thus the MethodInfo
    /// handed over, tells the two commands apart.
    /// </summary>
    public static Brirezo.Net.RpcCommand Floor( long dungeon_id, long floor_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id, floor_index); }
    public static Brirezo.Net.RpcCommand GetTimezone() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand GetDungeons() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand GetBonusBox( long dungeon_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id); }
    public static Brirezo.Net.RpcCommand OpenBonusBox( long dungeon_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id); }
    public static Brirezo.Net.RpcCommand GetFloor( long dungeon_id, long floor_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id, floor_index); }
    public static Brirezo.Net.RpcCommand GetRareMonsters( long dungeon_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id); }
    public static Brirezo.Net.RpcCommand GetCamp() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand PromptReports() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// Six arguments are passed in this order. is_wander defaults to false and is forwarded even
    /// when omitted, so Enter(1, 0, 5, 9, 2) ends with false.
    /// </summary>
    public static Brirezo.Net.RpcCommand Enter( long dungeon_id, long floor_index, long start_cell_id, long end_cell_id, long deck_index, bool is_wander = false) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id, floor_index, start_cell_id, end_cell_id, deck_index, is_wander ); }
    /// <summary>
    /// When no cell is given, cell_index is -1 and that value is still forwarded as the argument.
    /// </summary>
    public static Brirezo.Net.RpcCommand GiveUp(long cell_index = -1) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cell_index); }
    public static Brirezo.Net.RpcCommand Move( long cell_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cell_index ); }
    public static Brirezo.Net.RpcCommand TouchFairy( long cell_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cell_index); }
    public static Brirezo.Net.RpcCommand UpdateDefcon() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand ConfirmDefcon() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand ConfirmMission( long dungeon_id, long floor_index ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), dungeon_id, floor_index); }
    public static Brirezo.Net.RpcCommand StartRound() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// The skill id goes first and the index second, both as Int64.
    /// </summary>
    public static Brirezo.Net.RpcCommand PlayerSkill( Int64 player_skill_id, Int64 index) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), player_skill_id, index); }
    public static Brirezo.Net.RpcCommand EndRound() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// needMagic is not passed to GenerateCommandAuto. The lambda captures it and uses it only
    /// inside onSucceed, so Retry(30) leads to TrackSpend("quest", "retry:magic", 30). Using +=
    /// keeps any onSucceed handler already attached to the command.
    /// </summary>
    public static Brirezo.Net.RpcCommand Retry(int needMagic) { var rpcCommand = GenerateCommandAuto(MethodInfo.GetCurrentMethod()); rpcCommand.onSucceed += (_ => { var service = Container.Get<MetapsService>(); service.TrackSpend("quest", "retry:magic", needMagic); }); return rpcCommand; }
    public static Brirezo.Net.RpcCommand Finish() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand Exists() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand Restore() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand GetScenario() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand IsReadScenario() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    public static Brirezo.Net.RpcCommand FinishScenario() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
  }
}
