/*
 * Popup shown when a deck snapshot loaded only partly. OnViewLoad shows the one-based slot number
 * and wires close and confirm to just remove the popup, then SetTroops walks the per-deck entries
 * in Args.loadDatas. Each entry flagged incomplete_cards adds a deck-number label under the deck
 * section, and each entry flagged incomplete_equipments adds one under the equipment section.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;
using Brirezo.Views;
using Or.Serialization;

namespace Brirezo.Views
{
public class DeckLoadFailureResultAction : Action <DeckLoadFailureResultView>
{
public class Args : ActionArgs
{
public readonly int number;
public readonly JsonCollection loadDatas;

public Args(int number, JsonCollection loadDatas)
{
this.number = number;
this.loadDatas = loadDatas;
}
}

private Args m_args;

public DeckLoadFailureResultAction()
{
}
protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
{
m_args = eventData.args as Args;
view.slotNumber.text = (m_args.number+1).ToString(); 

yield return StartCoroutine(SetListener());
yield return StartCoroutine(SetTroops());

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

// ユーザーの全部隊数分用意して必要なものを表示する。
private IEnumerator SetTroops()
{
int loadDeckNumber = 0;
int loadEquipNumber = 0;

foreach(JsonDictionary troops in m_args.loadDatas)
{
// An entry without this key counts as complete and adds no label.
if (troops.ContainsKey("incomplete_cards") && (bool)troops["incomplete_cards"])
{
var deckTroops = Instantiate(view.troopsNumberPrefab);
deckTroops.transform.SetParent(view.deckTroops, false);
deckTroops.GetComponent<Text>().text = "第"+((int)troops["deck_index"]+1)+"部隊";
if (loadDeckNumber == 0) view.deck.SetActive(true);
loadDeckNumber++;
}
if (troops.ContainsKey("incomplete_equipments") && (bool)troops["incomplete_equipments"])
{
var equipTroops = Instantiate(view.troopsNumberPrefab);
equipTroops.transform.SetParent(view.equipTroops, false);
equipTroops.GetComponent<Text>().text = "第"+((int)troops["deck_index"]+1)+"部隊";
if (loadEquipNumber == 0) view.equip.SetActive(true);
loadEquipNumber++;
}

// Runs after every entry. While a counter is still zero, its section is hidden; once a label has
// been added, the counter stays above zero and the section stays shown. With no entries at all,
// neither section's state is changed.
if (loadDeckNumber == 0) view.deck.SetActive(false);
if (loadEquipNumber == 0) view.equip.SetActive(false);
}

yield break;
}
}
}
