/*
 * Turns a held press on the cacao button into cacao spending. SetData shows the held quantity,
 * capped as "+9999", and passes the same data to the BarAnimation. On pointer down, when the
 * button is interactable and no press is active, it marks the bar as pressed, starts the fill and
 * runs Pressing. Pressing recomputes the remaining cacao each frame from how many add_time steps
 * the bar has risen, and ends the press when the bar is full or cacao runs out. Pointer up clears
 * the press and reports the number used through onLongPressDelegate.
 */
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brirezo.Views.Event2016Valentine
{
    public class LongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        //カカオボタンを押したかどうか
        public bool pressed{ get; private set; }
        public float pressTime{ get; private set; }
        float m_startTime;
        JsonDictionary m_data;
        public Button pressButton;
        public Text cacaoCount;
        /// <summary>
        /// Read by CacaoMaxConsumption to zero its display when nothing remains.
        /// </summary>
        public int nowCacaoCount{ get; private set; }
        public BarAnimation bar;

        public delegate void OnLongPressDelegate (int cacaoCount);
        public OnLongPressDelegate onLongPressDelegate;


        public Coroutine SetData (JsonDictionary data)
        {
            m_data = data;
            pressTime = 0;
            if((int)m_data["cacao_data"].dictionary["quantity"] > 9999){
                cacaoCount.text = "+9999";
            } else {
                cacaoCount.text = m_data["cacao_data"].dictionary["quantity"].ToString();
            }
            nowCacaoCount = (int)m_data["cacao_data"].dictionary["quantity"];
            bar.SetBarValue(m_data);
            pressed = false;
            // Returns null, so callers have nothing to wait on.
            return null;
        }

        public void OnPointerDown (PointerEventData eventData)
        {
            if(!CheckInteractable() || pressed){
                return;
            }
            pressed = true;
            m_startTime = Time.time;
            bar.CheckPressed(pressed);
            bar.PlusBar();
            StartCoroutine(Pressing());
        }

        IEnumerator Pressing ()
        {
            // The bar position at the start of the press is the baseline for counting spent cacao.
            float barLeftValue = bar.bar.value;
            while(pressed){
                // Ends the press from inside. The spent amount is still reported only on pointer
                // up.
                if(bar.bar.value == bar.bar.maxValue || nowCacaoCount <= 0){
                    pressed = false;
                    bar.CheckPressed(pressed);
                }
                pressTime = Time.time - m_startTime;
                // For example, quantity 10, with the bar rising from 120 to 300 and add_time 60,
                // gives 10 - floor(3) = 7.
                nowCacaoCount = (int)m_data["cacao_data"].dictionary["quantity"] - Mathf.FloorToInt((bar.bar.value - barLeftValue) / (float)m_data["add_time"]);
                if(nowCacaoCount > 9999){
                    cacaoCount.text = "+9999";
                } else {
                    cacaoCount.text = nowCacaoCount.ToString();
                }
                yield return null;
            }
        }

        public void OnPointerUp (PointerEventData eventData)
        {
            // A release on a non-interactable button is ignored and nothing is reported.
            if(!CheckInteractable()){
                return;
            }
            pressed = false;
            m_startTime = 0;
            pressTime = 0;
            bar.CheckPressed(pressed);
            if(onLongPressDelegate != null){
                // Spent equals quantity minus remaining, so 10 - 7 = 3. If the press already ended
                // inside Pressing, the last computed remainder is used.
                var currentCacaoPressCount = (int)m_data["cacao_data"].dictionary["quantity"] - nowCacaoCount;
                onLongPressDelegate(currentCacaoPressCount);
            }
        }

        bool CheckInteractable ()
        {
            return pressButton.interactable;
        }
    }
}
