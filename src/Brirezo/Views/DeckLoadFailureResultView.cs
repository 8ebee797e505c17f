/*
 * Scene references for DeckLoadFailureResultAction: the label prefab, the two parents the labels
 * are added under, and the deck and equipment sections that are shown only once they get a label.
 */
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Services;

namespace Brirezo.Views
{
public class DeckLoadFailureResultView : Brirezo.Core.View
{
public PopupHeader header;

public Button confirmButton;

public Text slotNumber;
public GameObject troopsNumberPrefab;
public Transform deckTroops;
public Transform equipTroops;
public GameObject deck;
public GameObject equip;
}
}
