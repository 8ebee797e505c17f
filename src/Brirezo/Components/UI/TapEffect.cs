/*
 * Plays a tap animation where the left mouse button is released. Start instantiates an embedded
 * effect prefab under a new TapEffects object, loads an LWF movie into it and hides it. While this
 * component is active and enabled, OnEngineUpdate moves the player to the pointer's world position
 * and restarts the movie from frame 1. Start must have run first, since OnEngineUpdate uses
 * m_player.
 */
using Brirezo.Services;
using Or;
using Or.DI;
using Or.UI;
using UnityEngine;
using LWF;
using MimeTia;

namespace Brirezo.Components.UI
{
  public class TapEffect: MonoBehaviour
  {
    private GameObject  m_container;
    private LWFPlayer   m_player; 

    void Start()
    {
      m_container = new GameObject("TapEffects");

      var asset = Container.Get<AssetLoadService>();

      // エフェクト読込
      var tapeffect = Instantiate(asset.LoadEmbedAsset<GameObject>("UI/TapEffect"));
      tapeffect.transform.SetParent(m_container.transform);

      // 初期化
      m_player = tapeffect.GetComponent<LWFPlayer>();
      m_player.Load("lwf/sp_tap.lwfdata/sp_tap");
      m_player.currentMovie.Stop();
      m_player.currentMovie.SetVisible(false);
      // On each frame event, a movie that has stopped playing is rewound to frame 1 and hidden, so
      // the effect vanishes after one play.
      m_player.currentMovie.AddEventHandler("enterFrame", (LWF.Movie m) =>
      {
        if(!m.playing){
          m.GotoAndStop(1);
          m.SetVisible(false);
        }
      });
    }

    private void OnEngineUpdate()
    {
      if(isActiveAndEnabled)
      {
        // 表示させたいタイミングを条件に入れる
        if(Input.GetMouseButtonUp(0))
        {
          // 位置をワールド座標へ変換してセットしてます
          var camera = Container.Get<UICamera>();
          // Z is then forced to 0, so the effect sits at world z 0 whatever the camera's depth.
          var mpos = camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);

           m_player.transform.position = new Vector3(mpos.x, mpos.y, 0);
          // 再生してます
          m_player.currentMovie.SetVisible(true);
          m_player.currentMovie.GotoAndPlay(1);
        }
      }
    }
  }
}
