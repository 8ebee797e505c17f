/*
 * Shows one lineup entry priced in money and lets the player order it. SetInfo stores the entry,
 * shows its price, and enables or disables the button by comparing that price with the user's
 * money from UserService. SetItem repeats only that comparison against the stored entry, so
 * SetInfo must run first. A click raises OrderEvent with the stored entry.
 */
using Brirezo.Commands;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Views;
using Or.DI;
using UniRx;
using UnityEngine;

namespace Brirezo.Views.Event2016NewYear
{
  public class DedicationLineup : MonoBehaviour
  {
  
    /// <summary>
    /// Entry given to SetInfo; SetItem reads it and OrderEvent sends it.
    /// </summary>
    Or.Serialization.JsonDictionary m_item;

    public Brirezo.Components.UI.NumericText moneyCount;

    public UnityEngine.UI.Button button;

    public Brirezo.Components.UI.ImageSelector buttonImg;

    public event System.Action<Or.Serialization.JsonDictionary> OrderEvent;

    void Start()
    {
      button.OnClickAsObservable().Subscribe(_ => OnClickOrder());
    }

    public Coroutine SetInfo(Or.Serialization.JsonDictionary item)
    {
      m_item = item;
      if (m_item.ContainsKey("price") && m_item["price"].dictionary.ContainsKey("money"))
      {
        moneyCount.number = (int)m_item["price"].dictionary["money"];

        // A price of 500 against 300 money disables the button and shows the "minus" image with a
        // red price; a price equal to the money keeps the button enabled.
        if ((long)m_item["price"].dictionary["money"] > Container.Get<UserService>().resource.money)
        {
          button.interactable = false;
          buttonImg.selectedKey = "minus";
          moneyCount.color = Color.red;
        }
        else
        {
          button.interactable = true;
          buttonImg.selectedKey = "plus";
        }
      }
      else
      {
        // An entry without a money price can always be ordered.
        button.interactable = true;
        buttonImg.selectedKey = "plus";
      }

      // Returns null, so a coroutine that yields on it resumes on the next frame.
      return null;
    }

    public Coroutine SetItem()
    {
      if (m_item.ContainsKey("price") && m_item["price"].dictionary.ContainsKey("money"))
      {
        if ((long)m_item["price"].dictionary["money"] > Container.Get<UserService>().resource.money)
        {
          button.interactable = false;
          buttonImg.selectedKey = "minus";
          moneyCount.color = Color.red;
        }
        else
        {
          button.interactable = true;
          buttonImg.selectedKey = "plus";
        }
      }
      else
      {
        button.interactable = true;
        buttonImg.selectedKey = "plus";
      }

      return null;
    }

    private void OnClickOrder()
    {
      if (OrderEvent != null)
      {

        OrderEvent(m_item);
      }
    }
  }
}
