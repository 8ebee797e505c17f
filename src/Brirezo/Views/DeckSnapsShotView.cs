/*
 * Scene references for DeckSnapsShotAction: the header, the save and load buttons whose
 * interactable state it sets, the slot button prefab, and the object the slot buttons are added
 * under.
 */
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Or.Serialization;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Types;
using Brirezo.Helpers;
using Brirezo.Services;

namespace Brirezo.Views
{
public class DeckSnapsShotView : Brirezo.Core.View
{
public PopupHeader header;

public Button saveButton;
public Button loadButton;
public GameObject slotButtonPrefab;
public GameObject snapshotButtons;
public GameObject slotSelect;
}
}
