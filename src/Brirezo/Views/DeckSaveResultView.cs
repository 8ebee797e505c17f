/*
 * Scene references for DeckSaveResultAction: the header, the confirm button and the slot number
 * text.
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
public class DeckSaveResultView : Brirezo.Core.View
{
public PopupHeader header;
public Button confirmButton;

public Text slotNumber;
}
}
