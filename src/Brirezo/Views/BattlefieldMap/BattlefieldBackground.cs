/*
 * Swaps this sprite to the image at BattleBg/<name>/<name>.png, loaded from its asset bundle
 * through the asset load service.
 */
using Brirezo.AS;
using Brirezo.Services;
using Or.DI;
using UnityEngine;

namespace Brirezo.Views.BattlefieldMap
{

public class BattlefieldBackground : Brirezo.AS.Sprite
{
  public void Change(string backgroundName)
  {
    var assetLoadService = Container.Get<AssetLoadService>();
    this.sprite = assetLoadService.LoadBundleAsset<UnityEngine.Sprite>("BattleBg/" + backgroundName + "/" + backgroundName + ".png");
  }
}
}
