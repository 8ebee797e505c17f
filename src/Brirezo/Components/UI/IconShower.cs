/*
 * Shows an icon by instantiating an ImageSelector prefab once under this object and setting its
 * key. The first Refresh destroys all existing children. Every call then reparents the instance,
 * centres it and gives it a zero size delta.
 */
using UnityEngine;
using System;

namespace Brirezo.Components.UI
{
  /// <summary>
  /// C# から Image に Sprite を設定したいんだけど
  /// アトラスのキーで指定できないので
  /// Inspector で画像をリストしてキーで切り替える何かを作るのは手間。。
  /// しょーがないプレハブにアイコン突っ込んで切り替えよう
  /// こいつ、プレハブの表示切り替えさんです。
  /// </summary>
  public class IconShower : MonoBehaviour
  {
    [UnityEngine.SerializeField]
    ImageSelector m_prefab;

    bool m_initialized;
    ImageSelector m_icon;

    public void Refresh(string key)
    {
      gameObject.SetActive(true);

      // Runs once. It clears the child objects left in the prefab and skips this transform itself,
      // because GetComponentsInChildren includes it.
      if (!m_initialized) {
        // Prefab 開発用に当たってるやつは外す
        var trans = GetComponentsInChildren<Transform>();
        Array.ForEach(trans, i => {
          if (i != transform) {
            Destroy(i.gameObject);
          }
        });

        m_icon = Instantiate(m_prefab);
        m_initialized = true;
      }

      m_icon.selectedKey = key;
      var rt = m_icon.GetComponent<RectTransform>();
      // Passing false keeps the local values, which are then reset: the icon sits at the centre,
      // and a zero sizeDelta makes it exactly the size of its anchor area.
      rt.SetParent(transform, false);
      rt.localPosition = Vector2.zero;
      rt.sizeDelta = Vector2.zero;
    }
  }
}
