/*
 * Fills one prize list row with the name, the drink count with the counter suffix 本 appended, and
 * a stamp shown when the prize is achieved. setLastParams is for the final row, whose count reads
 * as a repeating interval, so 10 gives "以降10本毎".
 */
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;

using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Components.UI;

public class NormalPrizeListItem : MonoBehaviour
{
    [SerializeField] private Text txt_name;
    [SerializeField] private Text txt_drink;
    [SerializeField] private GameObject AchieveStamp;

    public void setParams(string _name, int _drink, bool _isAchieved = false)
    {
        this.txt_name.text = _name;
        this.txt_drink.text = _drink.ToString() + "本";
        // The stamp stays hidden unless the caller passes true, since _isAchieved defaults to
        // false.
        this.AchieveStamp.SetActive(_isAchieved);
    }

    public void setLastParams(string _name, int _drink, bool _isAchieved = false)
    {
        this.txt_name.text = _name;
        this.txt_drink.text = "以降" + _drink.ToString() + "本毎";
        this.AchieveStamp.SetActive(_isAchieved);
    }
}
