/*
 * Scene references that DeckSaveConfirmAction fills and listens to: the header close button, the
 * save and cancel buttons, and the slot number text.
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
public class DeckSaveConfirmView : Brirezo.Core.View
{
public PopupHeader header;

public Button saveButton;
public Button cancelButton;

public Text slotNumber;
}
}
