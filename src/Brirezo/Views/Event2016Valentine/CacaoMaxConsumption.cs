/*
 * Renders a number as a row of per-digit ImageSelector sprites, using the plain or "_off" sprite
 * keys depending on whether this object's Button is interactable. SetCacaoNumber hides every digit
 * first, forces the count to zero when the linked LongPress holds no cacao, and then draws the
 * count. It draws the maximum instead when the count exceeds it or the maximum is zero.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.Event2016Valentine
{
    public class CacaoMaxConsumption : MonoBehaviour
    {
        public ImageSelector[] numbers;
        public LongPress longPress;

        public void SetCacaoNumber (int maxCacaoCount, int cacaoCount)
        {
            foreach(var number in numbers){
                number.gameObject.SetActive(false);
            }
            // With no cacao held nothing can be used, so zero is shown.
            if(longPress.nowCacaoCount == 0){
                cacaoCount = 0;
            }
            // Requires a Button component on this same GameObject.
            if(gameObject.GetComponent<Button>().interactable){
                StartCoroutine(CacaoNumber(maxCacaoCount, cacaoCount));
            } else {
                StartCoroutine(CacaoOffNumber(maxCacaoCount, cacaoCount));
            }
        }

        public void SetOffCacaoNumber (int cacaoCount)
        {
            foreach(var number in numbers){
                number.gameObject.SetActive(false);
            }
            // Ignores its argument and shows a single "0_off" digit.
            numbers[0].gameObject.SetActive(true);
            numbers[0].selectedKey = "0_off";
        }


        IEnumerator CacaoNumber (int maxCacaoCount, int cacaoCount)
        {
            // Clamps the shown value, so max 5 with count 8 draws "5" and max 0 draws "0". Digits
            // go left to right from the decimal string, and numbers must have at least as many
            // entries as there are digits.
            if(maxCacaoCount < cacaoCount || maxCacaoCount == 0){
                for(int i = 0; i < maxCacaoCount.ToString().Length; i++){
                    numbers[i].gameObject.SetActive(true);
                    numbers[i].selectedKey = maxCacaoCount.ToString()[i].ToString();
                }
                yield break;
            }
            for(int i = 0; i < cacaoCount.ToString().Length; i++){
                numbers[i].gameObject.SetActive(true);
                numbers[i].selectedKey = cacaoCount.ToString()[i].ToString();
            }
            yield break;
        }

        IEnumerator CacaoOffNumber (int maxCacaoCount, int cacaoCount)
        {
            // Same clamp and layout as CacaoNumber, with "_off" appended to each digit key.
            if(maxCacaoCount < cacaoCount || maxCacaoCount == 0){
                for(int i = 0; i < maxCacaoCount.ToString().Length; i++){
                    numbers[i].gameObject.SetActive(true);
                    numbers[i].selectedKey = maxCacaoCount.ToString()[i].ToString() + "_off";
                }
                yield break;
            }
            for(int i = 0; i < cacaoCount.ToString().Length; i++){
                numbers[i].gameObject.SetActive(true);
                numbers[i].selectedKey = cacaoCount.ToString()[i].ToString() + "_off";
            }
            yield break;
        }
    }
}
