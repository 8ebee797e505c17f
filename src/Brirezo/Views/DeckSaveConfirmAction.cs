/*
 * Confirmation popup shown before saving to a deck snapshot slot. OnViewLoad reads the zero-based
 * slot number from Args, shows it one-based and wires the buttons. Close and cancel remove the
 * popup without a result, while save removes it with a Result carrying that number, so the caller
 * goes ahead only on a confirmed save.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Views;

namespace Brirezo.Views
{
public class DeckSaveConfirmAction : Action <DeckSaveConfirmView>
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

public DeckSaveConfirmAction()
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

view.saveButton.OnClickAsObservable().Subscribe(_ =>
{
OnClickSaveButton();
});

view.cancelButton.OnClickAsObservable().Subscribe(_ =>
{
RemoveSelf();
});

yield break;
}

// セーブするボタン
private void OnClickSaveButton()
{
RemoveSelf(new Result(m_args.number));
}
}
}
