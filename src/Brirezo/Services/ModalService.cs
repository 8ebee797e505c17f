/*
 * Manages modal UI parented under this service's object: a reference-counted loading indicator and
 * input-blocking ray guard, a single alert, a tutorial, and a stack of popup views that share one
 * overlay. Prefabs come from AssetLoadService and are created only when needed. Every open of the
 * loading indicator or ray guard must be matched by a close, because the object is destroyed only
 * when its count returns to zero. Popups are tracked in opening order, so closing the top one
 * moves the overlay back under the popup below it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;

namespace Brirezo.Services
{
  public class ModalService : MonoBehaviour, Core.IService
  {
    [SerializeField] private string  m_loadingPath;
    private GameObject m_loading;
    /// <summary>
    /// Number of outstanding OpenLoading calls; the indicator stays alive while this is above zero.
    /// </summary>
    private int        m_loadingCount;

    [SerializeField] private string  m_alertPath;
    private GameObject m_alert;

    [SerializeField] private string m_tutorialPath;
    private GameObject              m_tutorial;

    [SerializeField] private string    m_overlayerPath;
    [SerializeField] private Color     m_defaultOverlayColor;
    private GameObject                 m_overlayer;
    /// <summary>
    /// Open popups in opening order; the last entry is topmost and decides where the overlay sits
    /// and its color.
    /// </summary>
    private List<PopupContext>         m_popupViews = new List<PopupContext>();

    /// <summary>
    /// Open count for the ray guard, handled the same way as m_loadingCount.
    /// </summary>
    private int        m_RayGuardCount;
    private GameObject m_RayGuard;

    /// <summary>
    /// Creates the indicator only on the first open and later calls just raise the count, so parent
    /// is ignored while one exists. For example, two opens and one close leave it shown.
    /// </summary>
    public void OpenLoading(Transform parent = null)
    {
      if (null == m_loading)
      {
        var asset   = Or.DI.Container.Get<AssetLoadService>();
        var obj     = asset.LoadEmbedAsset<GameObject>(m_loadingPath);
        m_loading = Instantiate<GameObject>(obj);

        if (null == parent)
        {
          m_loading.transform.SetParent(transform);
        }
        else
        {
          m_loading.transform.SetParent(parent);
        }

        // Placed last among its siblings so it draws above the UI already there.
        m_loading.transform.SetAsLastSibling();
      }

      ++m_loadingCount;
    }

    public void CloseLoading(bool force = false)
    {
      // Clamped so an extra close cannot push the count below zero; force drops all outstanding
      // opens at once.
      m_loadingCount = Mathf.Max(0, m_loadingCount - 1);
      if (force)
      {
        m_loadingCount = 0;
      }

      if (0 >= m_loadingCount && null != m_loading)
      {
        Destroy(m_loading);
        m_loading  = null;
      }
    }

    /// <summary>
    /// Resets the image to half alpha and starts an endless ping-pong fade to full alpha over half
    /// a second. Stopping earlier tweens first keeps repeated calls from stacking animations.
    /// </summary>
    private void SetLoadingLogo(Image image)
    {
      iTween.Stop(image.gameObject);

      image.color = new Color(1, 1, 1, .5f);

      iTween.ColorTo(image.gameObject, iTween.Hash(
        "time",     .5f,
        "looptype", iTween.LoopType.pingPong,
        "a",        1f
      ));
    }

    /// <summary>
    /// Any previous alert is destroyed before the new one is built. Caption and message keep the
    /// prefab's text when null or empty, and alpha sets the black background's opacity.
    /// </summary>
    public void OpenAlert(string caption = null, string message = null, System.Action onConfirmed = null, bool autoclose = true, float alpha = .8f)
    {
      CloseAlert();

      var asset = Or.DI.Container.Get<AssetLoadService>();
      m_alert = Instantiate<GameObject>(asset.LoadEmbedAsset<GameObject>(m_alertPath));

      var alert            = m_alert.GetComponent<Components.UI.ModalAlert>();
      alert.name           = typeof(Components.UI.ModalAlert).Name;
      alert.transform.SetParent(transform);
      alert.background.color = new Color(0f, 0f, 0f, alpha);

      if (!string.IsNullOrEmpty(caption))
      {
        alert.caption.text = caption;
      }

      if (!string.IsNullOrEmpty(message))
      {
        alert.message.text = message;
      }

      // With autoclose, the alert is destroyed before onConfirmed runs, so a new alert opened by
      // the callback stays open.
      alert.button.OnClickAsObservable().Subscribe(_ => {
        if (autoclose)
        {
          CloseAlert();
        }

        if (null != onConfirmed)
        {
          onConfirmed();
        }
      });
    }

    public void CloseAlert()
    {
      if (null == m_alert)
      {
        return;
      }

      Destroy(m_alert);
      m_alert = null;
    }

    /// <summary>
    /// Each call instantiates a new tutorial and stores it as the one CloseTutorial destroys.
    /// </summary>
    public Tutorial.ModalTutorial OpenTutorial()
    {
      var asset = Or.DI.Container.Get<AssetLoadService>();
      var obj   = asset.LoadEmbedAsset<GameObject>(m_tutorialPath);

      m_tutorial = Instantiate<GameObject>(obj);
      m_tutorial.transform.SetParent(transform);

      return m_tutorial.GetComponent<Tutorial.ModalTutorial>();
    }

    public void CloseTutorial()
    {
      Destroy(m_tutorial);
      m_tutorial = null;
    }

    /// <summary>
    /// A null overlayColor falls back to the serialized default. One overlay object is created on
    /// first use and then moved for each popup, never duplicated.
    /// </summary>
    public void OpenPopupView(Core.View view, Types.NullableColor overlayColor)
    {
      if (null == overlayColor)
      {
        overlayColor = m_defaultOverlayColor;
      }

      if (null == m_overlayer)
      {
        var asset = Or.DI.Container.Get<AssetLoadService>();
        var obj   = asset.LoadEmbedAsset<GameObject>(m_overlayerPath);
        m_overlayer       = Instantiate<GameObject>(obj);
      }

      if (null != view)
      {
        // The overlay takes the view's sibling slot and the view moves just after it, so the
        // overlay draws directly beneath the popup. A view at index 3 ends at 4, with the overlay
        // at 3.
        int index       = view.transform.GetSiblingIndex();
        var overlayImage = m_overlayer.GetComponentInChildren<Image>();
        m_overlayer.transform.SetParent(view.transform.parent);
        m_overlayer.transform.SetSiblingIndex(index);
        overlayImage.color = overlayColor;

        m_popupViews.Add(new PopupContext(view, overlayColor));

        view.transform.SetSiblingIndex(index + 1);
      }
    }

    /// <summary>
    /// Keeps the overlay color each popup opened with, so it can be restored when popups above it
    /// close.
    /// </summary>
    private class PopupContext
    {
      public Core.View view;
      public Types.NullableColor overlayColor;
      public PopupContext(Core.View view, Types.NullableColor overlayColor)
      {
        this.view = view;
        this.overlayColor = overlayColor;
      }
    }

    public void ClosePopupView(Core.View view)
    {
      // Removes the matching entry, or nothing if none matches. It then reapplies the newest
      // remaining popup's position and color; with none left, the overlay is destroyed.
      var current = m_popupViews.Where(i => i.view == view).FirstOrDefault();
      m_popupViews.Remove(current);

      var previous = m_popupViews.LastOrDefault();
      if (null != previous)
      {
        int index   = previous.view.transform.GetSiblingIndex();
        var overlayImage = m_overlayer.GetComponentInChildren<Image>();
        m_overlayer.transform.SetParent(previous.view.transform.parent);
        m_overlayer.transform.SetSiblingIndex(index);

        if (null != overlayImage)
        {
          overlayImage.color = previous.overlayColor;
        }

        previous.view.transform.SetSiblingIndex(index + 1);
      }
      else
      {
        Destroy(m_overlayer);
      }
    }

    /// <summary>
    /// Closes the top popup through its own action's RemoveSelf instead of calling ClosePopupView
    /// directly.
    /// </summary>
    public void CloseTop()
    {
      var popup = m_popupViews.LastOrDefault();
      if (null != popup)
      {
        popup.view.action.RemoveSelf();
      }
    }

    /// <summary>
    /// Uses the same counting as OpenLoading, for a blocker loaded from a fixed asset path.
    /// </summary>
    public void OpenRayGuard(Transform parent = null)
    {
      if (null == m_RayGuard)
      {
        var asset   = Or.DI.Container.Get<AssetLoadService>();
        var obj     = asset.LoadEmbedAsset<GameObject>("UI/ModalRayGuard");
        m_RayGuard = Instantiate<GameObject>(obj);

        if (null == parent)
        {
          m_RayGuard.transform.SetParent(transform);
        }
        else
        {
          m_RayGuard.transform.SetParent(parent);
        }

        m_RayGuard.transform.SetAsLastSibling();
      }

      ++m_RayGuardCount;
    }

    public void CloseRayGuard(bool force = false)
    {
      m_RayGuardCount = Mathf.Max(0, m_RayGuardCount - 1);
      if (force)
      {
        m_RayGuardCount = 0;
      }

      if (0 >= m_RayGuardCount && null != m_RayGuard)
      {
        Destroy(m_RayGuard);
        m_RayGuard  = null;
      }
    }
  }
}
