/*
 * Shows one special prize row, which carries only a name; setParams writes it into the text field.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;

using Brirezo.Helpers;
using Brirezo.Types;
using Brirezo.Services;
using Brirezo.Components.UI;

public class SpecialPrizeListItem : MonoBehaviour
{
    [SerializeField] private Text txt_name;

    public void setParams(string _name)
    {
        this.txt_name.text = _name;
    }
}
