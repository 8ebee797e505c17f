/*
 * Map button for one dungeon area. It shows either a clickable button or an inactive placeholder,
 * and raises ClickEvent with its DungeonID when the button is clicked. It also shows or hides a
 * weather icon and a camp marker from the values passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo;
using System;
using Brirezo.Types;

public class DungeonMapAreaButton : MonoBehaviour {
  [SerializeField] int DungeonID;
  [SerializeField] Button AreaButton;
  [SerializeField] GameObject AreaInactive;
  [SerializeField] Image WeatherIcon;
  [SerializeField] AreaStatusIcons icons;
  [SerializeField] GameObject canpIcon;

  //時間帯ボタンごとのエリアボタン
  public event Action<int> ClickEvent = delegate {  };


  public int getDungeonID(){
    return DungeonID;
  }

  public void setInactive(){
    AreaInactive.SetActive(true);
    AreaButton.gameObject.SetActive(false);
  }
  /// <summary>
  /// Each call adds another click listener to the button.
  /// </summary>
  public void setActive(){
    AreaInactive.SetActive(false);
    AreaButton.gameObject.SetActive(true);
    AreaButton.onClick.AddListener(OnAction);
  }

  void OnAction() {ClickEvent(DungeonID);}


  public void setWeatherIcon(string _weather){
    // A null or empty weather string hides the icon's parent. Otherwise icons.getWeathersId maps
    // the string to an index into icons.WeatherIcons.
    if(!string.IsNullOrEmpty(_weather)){
      WeatherIcon.transform.parent.gameObject.SetActive(true);
      WeatherIcon.sprite = icons.WeatherIcons[(int)icons.getWeathersId(_weather)];//天気
      WeatherIcon.color = new Color(1f,1f,1f,1f);
      WeatherIcon.SetNativeSize();
    }else{
      WeatherIcon.transform.parent.gameObject.SetActive(false);
    }
  }

  public void setCamp(int _camp_dungeonID){
    // A value of 0 means no camp. The marker shows only when the value matches this button's
    // DungeonID.
    if(_camp_dungeonID != 0){
      if(_camp_dungeonID == getDungeonID()){
        canpIcon.SetActive(true);
      }else{
        canpIcon.SetActive(false);
      }
    }else{
         canpIcon.SetActive(false);
    }
  }
}
