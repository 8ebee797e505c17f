/*
 * Shows the give-up sequence as its own screen. On load it sends the GiveUp RPC, keeps the reply,
 * loads the background bundle named by the reply's "background" field and applies it. Once the
 * view has moved in, it plays a sound and runs the escape effect once, then moves to the result
 * screen with the stored reply.
 */
using System.Collections;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Views.BattlefieldMap;
using Brirezo.Commands;
using Brirezo.Components;
using Brirezo.Components.Battle;
using UnityEngine.UI;

namespace Brirezo.Views
{
public class BattlefieldEscapeAction : Action<BattlefieldEscapeView>
{
  /// <summary>
  /// Set in OnViewLoad and passed unchanged to BattlefieldResultAction in OnViewMoved.
  /// </summary>
  Or.Serialization.JsonDictionary m_result;

  protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
  {
    var response = engine.rpc.ObtainResponse();
    yield return engine.rpc.CallWait(Commands.Battlefield.GiveUp(), response);

    // 逃亡結果
    m_result = (Or.Serialization.JsonDictionary)response.result;

    var req = new ParallelRequest();
    var background = (string)m_result["background"];
    req.LoadBundleAsync("BattleBg/" + background);
    yield return req.RequestWait();
    view.background.Change(background);
  }

  public void OnViewMoved()
  {
    engine.sound.Se.Load("_30730150", () =>
    {
      engine.sound.Se.Play("_30730150", true);
    });

    view.escapeEffect.PlayOnce(1, () =>
    {
      dispatcher.MoveAction<BattlefieldResultAction>(new BattlefieldResultAction.Args(m_result));
    });
  }
}
}
