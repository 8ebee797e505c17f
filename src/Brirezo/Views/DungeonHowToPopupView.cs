/*
 * Inspector references that the how-to popup action drives: the arrow buttons and their
 * containers, the page image, the header close button, and the pager prefab with its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Components;

namespace Brirezo.Views
{
  public class DungeonHowToPopupView : Brirezo.Core.View {

	public Sprite[] PagerSprites;
    public Button Button_ArrowR;
    public Button Button_ArrowL;

    public GameObject Obj_ArrowR;
    public GameObject Obj_ArrowL;
    public Image howToImage;
    public PopupHeader header;
    public RectTransform pagerRoot;
    public GameObject pagerObj;

  }
}
