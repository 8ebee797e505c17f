/*
 * Slot button for one deck snapshot: it keeps the snapshot JSON it was given, shows the slot
 * number, switches between the select and unselect images, and forwards clicks to any
 * ClickSnapShotEvent subscriber with itself as the argument.
 */
using UnityEngine;
using Brirezo.Components;
using Brirezo.Services;
using Or.Serialization;
using Or.DI;
using Or.UI;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views.Deck
{
public class SnapShotButton : MonoBehaviour
{
	public StateImage stateImg;
	public StateImage numberImg;
	public Button button;
	private JsonDictionary	m_snapshot;
	public JsonDictionary snapshot{get{return m_snapshot;}}
	public event System.Action<SnapShotButton> ClickSnapShotEvent;

	public Coroutine Initialeze(int maxSnapshot, JsonDictionary snapShot)
	{
		m_snapshot = snapShot;
		button.OnClickAsObservable().Subscribe(_ =>
		{
			OnClickButton();
		});

		// Snapshot ids start at 0, so id 0 is shown as "1".
		numberImg.state = ((int)m_snapshot["snapshot_id"]+1).ToString();
		
		
		// A coroutine that yields this null result resumes on the next frame.
		return null;
	}
	
	public void OnClickButton()
	{
		if(ClickSnapShotEvent != null) ClickSnapShotEvent(this);
	}

	public void Select()
	{
		stateImg.state = "select";
	}
	public void UnSelect()
	{
		stateImg.state = "unselect";
	}
}
}
