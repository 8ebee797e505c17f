/*
 * Shows a chocolate total as digit sprites and, while the server data says counting is on, raises
 * it over time by product_count per second from the base choco_count. SetChocoData resets state,
 * draws the starting number, and starts the count-up coroutine only when time_left_sec is nonzero.
 * OnIsCountFalse stops the count-up by clearing the flag the loop reads.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views.Event2016Valentine
{
    public class Choco : MonoBehaviour
    {
        public ImageSelector[] numbers;

        long m_chocoCount;
        float m_startTime;
        float m_countUpTime;
        float m_timer;
        bool m_isCount;

        public void SetChocoData (JsonDictionary data)
        {
            //スピードとチョコの数を初期化
            m_chocoCount = 0;
            m_startTime = 0f;
            m_countUpTime = 0;
            m_timer = 0;
            // Hides every digit so that a shorter new number leaves no stale digits.
            foreach(var num in numbers){
                num.gameObject.SetActive(false);
            }
            m_chocoCount = (long)data["choco_count"];
            StartCoroutine(ChocoNumber((long)data["choco_count"]));
            m_isCount = (bool)data["is_count"];
            if ((int)data["time_left_sec"] != 0){
                StartCoroutine(ChocoCountUp(data));
            }
        }

        IEnumerator ChocoNumber (long chocoCount)
        {
            int i = 0;
            // Only turns digits on. It relies on the caller having hidden the rest.
            while(i < chocoCount.ToString().Length){
                numbers[i].selectedKey = chocoCount.ToString()[i].ToString();
                numbers[i].gameObject.SetActive(true);
                i++;
            }
            yield break;
        }

        IEnumerator ChocoCountUp (JsonDictionary data)
        {
            m_startTime = Time.time;
            while(m_isCount){
                m_timer = Time.time - m_startTime;
                // Once time_left_sec has elapsed the flag is cleared, and the loop exits after
                // finishing this pass.
                if(m_timer >= (float)data["time_left_sec"]){
                    m_isCount = false;
                    yield return null;
                }
                m_countUpTime = Time.time - m_startTime;
                // For example, choco_count 100, product_count 0.5 and 3.2 s elapsed give 100 +
                // ceil(1.6) = 102.
                m_chocoCount = (int)data["choco_count"] + Mathf.CeilToInt((float)data["product_count"] * m_countUpTime);
                yield return StartCoroutine(ChocoNumber(m_chocoCount));
                yield return null;
            }
        }

        public void OnIsCountFalse ()
        {
            m_isCount = false;
        }
    }
}
