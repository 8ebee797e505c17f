/*
 * Slot picker for deck snapshots that ends with a save or load choice. OnViewLoad runs three steps
 * in order: fetch the snapshot status over RPC, build one SnapShotButton per slot, then subscribe
 * to the buttons; the last step needs m_slotButtons filled by the second. m_selectSlotNumber
 * starts at the server's current snapshot_id and follows each slot click, and it is the value the
 * save and load confirmations receive. A confirmed choice closes this popup with a Result naming
 * the slot and the mode "save" or "load".
 */
using Or.DI;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Commands;
using Brirezo.Views;
using Brirezo.Views.Deck;
using Or.Serialization;

namespace Brirezo.Views
{
public class DeckSnapsShotAction : Action <DeckSnapsShotView>
{
public class Result : ActionResult
{
public int number;
public string mode;

public Result(int number, string mode)
{
this.number = number;
this.mode = mode;
}
}

/// <summary>
/// Zero-based id of the selected slot; it is passed to the confirm popups, which show it plus one.
/// </summary>
private int m_selectSlotNumber;
private JsonDictionary m_snapshotStatus;
private List<SnapShotButton> m_slotButtons = new List<SnapShotButton>();

public DeckSnapsShotAction()
{
}

protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
{
yield return StartCoroutine(GetSnapshotStatus());
yield return StartCoroutine(SetShowButtons());

yield return StartCoroutine(SetListener());

yield break;
}

//--------------------------------
// Private
//--------------------------------
// デッキセーブデータのステータスを取得する。
private IEnumerator GetSnapshotStatus()
{
var response = engine.rpc.ObtainResponse();
yield return engine.rpc.CallWait(DecksSnapshot.GetStatus(true), response);
m_snapshotStatus = response.result.dictionary;

bool loadSuccess = false;

// Loading is allowed only for a slot that is not empty and is edited. Both flags come from the
// snapshot whose id matches the current snapshot_id.
m_selectSlotNumber = (int)m_snapshotStatus["snapshot_id"];
var snapshot =
(JsonDictionary)
m_snapshotStatus["snapshots"].collection.Where
(i => (int)i.dictionary["snapshot_id"] == m_selectSlotNumber).FirstOrDefault();

if (!(bool)snapshot["is_empty"] && (bool)snapshot["is_edited"]) loadSuccess = true;
view.loadButton.interactable = loadSuccess;

yield break;
}

// 必要なボタンを表示する
private IEnumerator SetShowButtons()
{
// Button i gets the i-th snapshot entry and is selected when i equals the current snapshot_id, so
// the entries are taken to be in id order. Yielding the null from Initialeze waits one frame per
// button.
for (int i = 0;i < (int)m_snapshotStatus["max_snapshot"];i++)
{
GameObject slotButton = Instantiate(view.slotButtonPrefab);
slotButton.transform.SetParent(view.snapshotButtons.transform, false);
yield return slotButton.GetComponent<SnapShotButton>().Initialeze((int)m_snapshotStatus["max_snapshot"], (JsonDictionary)m_snapshotStatus["snapshots"].collection[i]);
if (i == (int)m_snapshotStatus["snapshot_id"])
{
slotButton.GetComponent<SnapShotButton>().Select();
if ((bool)m_snapshotStatus["snapshots"].collection[i].dictionary["is_edited"])
{
view.saveButton.interactable = true;
}
else view.saveButton.interactable = false;
}
else
{
slotButton.GetComponent<SnapShotButton>().UnSelect();
}
}

// Collected after the loop, so it holds every created slot button; SetListener subscribes to this
// list.
m_slotButtons = view.snapshotButtons.GetComponentsInChildren<SnapShotButton>().ToList();
yield break;
}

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

view.loadButton.OnClickAsObservable().Subscribe(_ =>
{
OnClickLoadButton();
});

foreach (SnapShotButton button in m_slotButtons)
{
button.ClickSnapShotEvent += OnClickSnapShotButton;
}

yield break;
}
// スロット選択時
private void OnClickSnapShotButton(SnapShotButton snapSlot)
{
StartCoroutine(ShowSaveLoadButton(snapSlot));
}

// スロットが選択されたら、選択されているスロットのボタンを表示
private IEnumerator ShowSaveLoadButton(SnapShotButton snapSlot)
{
Container.Get<ModalService>().OpenLoading();
m_selectSlotNumber = (int)snapSlot.snapshot["snapshot_id"];
snapSlot.Select();
foreach (SnapShotButton button in m_slotButtons)
{
if ((int)button.snapshot["snapshot_id"] != m_selectSlotNumber)
{
button.UnSelect();
}
}

// Same rules as at start-up: load needs a slot that is non-empty and edited, while save needs only
// an edited one.
if (!(bool)snapSlot.snapshot["is_empty"] && (bool)snapSlot.snapshot["is_edited"])
{
view.loadButton.interactable = true;
}
else view.loadButton.interactable = false;

if ((bool)snapSlot.snapshot["is_edited"])
{
view.saveButton.interactable = true;
}
else view.saveButton.interactable = false;
Container.Get<ModalService>().CloseLoading(false);
yield break;
}

// セーブボタン
private void OnClickSaveButton()
{
// A close that gives no DeckSaveConfirmAction.Result casts to null and leaves this picker open, so
// another slot or action can still be chosen.
dispatcher.AddPopupAction<DeckSaveConfirmAction>(new DeckSaveConfirmAction.Args(m_selectSlotNumber), null, (ActionResult r) =>
{
var result = r as DeckSaveConfirmAction.Result;
if (result == null) return;

RemoveSelf(new Result(result.number, "save"));
});
}

// ロードボタン
private void OnClickLoadButton()
{
dispatcher.AddPopupAction<DeckLoadConfirmAction>(new DeckLoadConfirmAction.Args(m_selectSlotNumber), null, (ActionResult r) =>
{
var result = r as DeckLoadConfirmAction.Result;
if (result == null) return;

RemoveSelf(new Result(result.number, "load"));
});
}

}
}
