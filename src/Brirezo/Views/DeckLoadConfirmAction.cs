/*
 * Confirmation popup shown before loading a deck snapshot slot. OnViewLoad reads the zero-based
 * slot number from Args, shows it one-based and wires the buttons. Close and cancel remove the
 * popup with no result, while load removes it with a Result carrying the same number, so the
 * caller can tell a confirmed load from a dismissal.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Views;

namespace Brirezo.Views
{
public class DeckLoadConfirmAction : Action <DeckLoadConfirmView>
{
public class Args : ActionArgs
{
public readonly int number;

public Args(int number)
{
this.number = number;
}
}

public class Result : ActionResult
{
public int number;

public Result(int number)
{
this.number = number;
}
}

private Args m_args;

public DeckLoadConfirmAction()
{
}

//--------------------------------
// Event
//--------------------------------
// Actionの起動時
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

view.loadButton.OnClickAsObservable().Subscribe(_ =>
{
OnClickLoadButton();
});

view.cancelButton.OnClickAsObservable().Subscribe(_ =>
{
RemoveSelf();
});

yield break;
}

// ロードするボタン
private void OnClickLoadButton()
{
RemoveSelf(new Result(m_args.number));
}
}
}
