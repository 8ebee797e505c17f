/*
 * Creates card-book RPC commands by passing each method's MethodInfo and its arguments, in
 * parameter order, to GenerateCommandAuto. ResetNew and GetCardsVoices take an int array of card
 * ids in place of single values.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands {
  public class CardBook: Command {
    public static Brirezo.Net.RpcCommand GetShelfs() { return GenerateCommandAuto(MethodInfo.GetCurrentMethod()); }
    /// <summary>
    /// extra defaults to 0 and is always forwarded, so GetCards(1, 20) passes 1, 20 and 0 as three
    /// arguments.
    /// </summary>
    public static Brirezo.Net.RpcCommand GetCards( int begin_no, int end_no, int extra=0 ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), begin_no, end_no, extra ); }
    public static Brirezo.Net.RpcCommand ResetNew( int[] card_ids ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_ids ); }
    public static Brirezo.Net.RpcCommand GetCardSituationText( int card_id, int situation_id ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), card_id, situation_id ); }
    public static Brirezo.Net.RpcCommand GetCardsVoices( int[] cardIds) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardIds); }
    public static Brirezo.Net.RpcCommand GetCardSituationScenario( int cardId, int situationId ) { return GenerateCommandAuto( MethodInfo.GetCurrentMethod(), cardId, situationId ); }
  }
}
