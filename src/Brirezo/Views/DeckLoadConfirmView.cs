/*
 * Scene references that DeckLoadConfirmAction fills and listens to: the header close button, the
 * load and cancel buttons, and the slot number text.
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
public class DeckLoadConfirmView : Brirezo.Core.View
{
public PopupHeader header;

public Button loadButton;
public Button cancelButton;

public Text slotNumber;
}
}
