/*
 * Drives a slider that drains one unit per second while idle and fills toward its maximum while a
 * press is held, showing whole minutes left and a cacao count taken from how far the bar sits
 * below its maximum. SetBarValue seeds the bar from the server dictionary and starts the drain
 * coroutine, and PlusBar starts the fill coroutine. Both loops share m_pressed, which CheckPressed
 * sets from outside: the drain loop runs while it is false and the fill loop while it is true, and
 * each loop exits on the frame after the flag flips.
 */
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Event2016Valentine
{
    public class BarAnimation : MonoBehaviour
    {
        public UnityEngine.UI.Slider bar;
        public UnityEngine.UI.Text supplyTime;
        public CacaoMaxConsumption cacaoMaxConsumptionCount;

        public delegate void OnPressButtonInteractable ();
        /// <summary>
        /// Raised every drain frame once the bar is at least one add_time step below supply_count
        /// and the cacao quantity is nonzero.
        /// </summary>
        public OnPressButtonInteractable onPressButtonInteractable;

        public delegate void OnBarValueMinDelegate();
        /// <summary>
        /// Raised once when the drain reaches the minimum.
        /// </summary>
        public OnBarValueMinDelegate onBarValueMinDelegate;

        JsonDictionary m_data;
        /// <summary>
        /// Seconds needed to fill an empty bar, so the fill rate is supply_count / 3 per second.
        /// </summary>
        float m_maxPressTime = 3.0f;
        bool m_pressed;
        float m_pressStartTime;
        float m_minusStartTime;

        public void SetBarValue (JsonDictionary data)
        {
            m_data = data;
            //バーの情報をセットする
            bar.maxValue = (float)m_data["supply_count"];
            bar.minValue = 0;
            bar.value = (float)m_data["time_left_sec"];
            supplyTime.text = (string)m_data["time_left_min"];

            // The count is the number of whole add_time steps the bar is below full. For example,
            // supply_count 600, time_left_sec 120 and add_time 60 give (600 - 120) / 60 = 8;
            // integer division already floors.
            cacaoMaxConsumptionCount.SetCacaoNumber((int)m_data["cacao_data"].dictionary["quantity"],Mathf.FloorToInt(((int)m_data["supply_count"] - (int)m_data["time_left_sec"]) / (int)m_data["add_time"]));
            // Each call starts another drain coroutine.
            StartCoroutine(MinusBarAnimation());
        }

        IEnumerator MinusBarAnimation ()
        {
            m_minusStartTime = Time.time;
            while(m_pressed == false){
                // Subtracts the seconds elapsed since the previous frame. The start time is reset
                // every frame, so the bar loses exactly one unit per real second.
                var remainingValue = bar.value - (Time.time - m_minusStartTime);
                m_minusStartTime = Time.time;
                if(remainingValue <= bar.minValue){
                    bar.value = bar.minValue;
                    supplyTime.text = Mathf.FloorToInt(bar.value / 60).ToString();
                    cacaoMaxConsumptionCount.SetCacaoNumber((int)m_data["cacao_data"].dictionary["quantity"],Mathf.FloorToInt((bar.maxValue - bar.value) / (float)m_data["add_time"]));
                    // Setting the flag ends this loop. Only another SetBarValue call starts
                    // draining again.
                    m_pressed = true;
                    if(onBarValueMinDelegate != null){
                        onBarValueMinDelegate();
                    }
                } else {
                    bar.value = remainingValue;
                    supplyTime.text = Mathf.FloorToInt(bar.value / 60).ToString();
                }
                // Fires only once the drained amount reaches a full add_time step.
                if((float)m_data["supply_count"] - bar.value >= (float)m_data["add_time"]){
                    cacaoMaxConsumptionCount.SetCacaoNumber((int)m_data["cacao_data"].dictionary["quantity"],Mathf.FloorToInt((bar.maxValue - bar.value) / (float)m_data["add_time"]));
                    if(onPressButtonInteractable != null && (int)m_data["cacao_data"].dictionary["quantity"] != 0){
                        onPressButtonInteractable();
                    }
                }
                yield return null;
            }
        }

        public void PlusBar ()
        {
            m_pressStartTime = Time.time;
            StartCoroutine(PlusBarAnimation());
        }

        IEnumerator PlusBarAnimation ()
        {
            while(m_pressed){
                // With supply_count 600 the bar gains 200 per second, scaled by the time since the
                // previous frame.
                float remainingValue = bar.value + ((float)m_data["supply_count"] / m_maxPressTime) * (Time.time - m_pressStartTime);
                m_pressStartTime = Time.time;
                if(remainingValue >= bar.maxValue){
                    bar.value = bar.maxValue;
                    supplyTime.text = Mathf.FloorToInt(bar.value / 60).ToString();
                    cacaoMaxConsumptionCount.SetCacaoNumber((int)m_data["cacao_data"].dictionary["quantity"],Mathf.FloorToInt((bar.maxValue - bar.value) / (float)m_data["add_time"]));
                    m_pressStartTime = 0;
                    // Clearing the flag ends the fill loop. Draining does not resume from here.
                    m_pressed = false;
                } else {
                    bar.value = remainingValue;
                    supplyTime.text = Mathf.FloorToInt(bar.value / 60).ToString();
                    cacaoMaxConsumptionCount.SetCacaoNumber((int)m_data["cacao_data"].dictionary["quantity"],Mathf.FloorToInt((bar.maxValue - bar.value) / (float)m_data["add_time"]));
                }
                yield return null;
            }

        }

        public void CheckPressed (bool pressed)
        {
            // Only stores the flag. The running loops read it on their next frame.
            m_pressed = pressed;
        }
    }
}
