/*
 * Debounced button relay that reports a room id. Init stores the id; OnClick raises ClickEvent
 * with it only when no click has been accepted in the last 0.3 seconds, enforced by the BTReset
 * coroutine, which clears isClickBT after that delay. onClick raises the event directly with no
 * debounce.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class buttonSet : MonoBehaviour
{
    public UnityEngine.UI.Button[] bts;

    private bool isClickBT;

    private int m_roomId;

    event Action<int> clickHandler;
    public event Action<int> ClickEvent {
        add { clickHandler += value; }
        remove { clickHandler -= value; }
    }

    public void OnClick()
    {
        if(BTResetInit() == true){
            onClick();
            Debug.Log("OnClick : " + transform.gameObject.name);

        }
    }

    public void onClick()
    {
        if (clickHandler != null) {
            clickHandler(m_roomId);
        }
    }

    private bool BTResetInit(){
        if(isClickBT == false){
            isClickBT = true;

            StopCoroutine("BTReset");
            // Started by name so BTResetFinalize can stop it by name.
            StartCoroutine("BTReset");
            return true;
        }
        else return false;
    }

    private System.Collections.IEnumerator BTReset()
    {
        float timer = 0;
        bool isTimer = true;
        while (isTimer)
        {
            timer += Time.deltaTime;

            // Frame time accumulates, so the lock lasts at least 0.3 seconds and ends on the first
            // frame at or past it.
            if (timer >= 0.3f)
            {

                timer = 0;
                isTimer = false;
            }

            yield return null;
        }
        BTResetFinalize();
        yield break;
    }

    private void BTResetFinalize(){

        StopCoroutine("BTReset");

        isClickBT = false;
    }

    public void Init(int _roomId)
    {
        setRoomID(_roomId);
    }

    private void setRoomID(int _id)
    {
        m_roomId = _id;
    }

}
