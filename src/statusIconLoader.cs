/*
 * Status icon that lazily loads "Shared/battle_status/{name}.png" and sizes it to 16 by 16.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Helpers;

public class statusIconLoader : MonoBehaviour {

  public ImageLazyLoader IconImage;
  private string setIconName = string.Empty;

  public void setImage(string _name){
    // Passing the current name again skips reloading.
    if (setIconName == _name)
      return;

    int IconSize = 16;
    var path = GetIconPath(_name);
    IconImage.GetComponent<ImageLazyLoader>().Load(path);
    IconImage.GetComponentInChildren<RectTransform>().sizeDelta = new Vector2(IconSize,IconSize);
    setIconName = _name;
  }

  public static string GetIconPath(string _name){
 
    var path = string.Format("Shared/battle_status/{0}.png", _name);
    return path;
  }
}
