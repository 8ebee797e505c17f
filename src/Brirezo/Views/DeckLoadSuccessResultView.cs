/*
 * Scene references for DeckLoadSuccessResultAction: the header, the confirm button and the slot
 * number text it fills.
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
public class DeckLoadSuccessResultView : Brirezo.Core.View
{
public PopupHeader header;

public Button confirmButton;

public Text slotNumber;
}
}
