/*
 * Notice shown after a deck snapshot loads. It displays the slot number one-based, so 0 shows as
 * 1, and both the header close button and the confirm button just remove it without a result.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Views;
using Or.Serialization;

namespace Brirezo.Views
{
public class DeckLoadSuccessResultAction : Action <DeckLoadSuccessResultView>
{
public class Args : ActionArgs
{
public readonly int number;

public Args(int number)
{
this.number = number;
}
}

private Args m_args;

public DeckLoadSuccessResultAction()
{
}
protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
{
m_args = eventData.args as Args;
view.slotNumber.text = (m_args.number+1).ToString(); 

yield return StartCoroutine(SetListener());

yield break;
}

//--------------------------------
// Private
//--------------------------------
// 各ボタンのOnClick設定
private IEnumerator SetListener()
{
view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
{
RemoveSelf();
});

view.confirmButton.OnClickAsObservable().Subscribe(_ =>
{
RemoveSelf();
});

yield break;
}
}
}
