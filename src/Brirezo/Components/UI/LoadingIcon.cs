/*
 * Spins this object endlessly around its local z axis at constant speed, one full turn every half
 * second.
 */
using UnityEngine;

namespace Brirezo.Components.UI
{
  public class LoadingIcon : MonoBehaviour
  {
    void Start()
    {
      iTween.RotateAdd(gameObject,
        iTween.Hash("time", 0.5f, "z", 360f,
          "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear,
          "islocal", true));
    }
  }
}
