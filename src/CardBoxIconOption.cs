/*
 * Adds state overlays to the CardBoxIcon on the same GameObject, which it looks up lazily. Each
 * PanelOptionsParams value indexes one panel in PanelOptions, so the array must cover every index
 * used; Limit only marks the count. Selection is read back from whether the ListSelected panel is
 * active. ShowProtected switches between two views. The protected view shows where the card is
 * placed and blocks cards that cannot be laid off. The plain view shows only the lock icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Brirezo.Components;

public class CardBoxIconOption : MonoBehaviour
{
    public enum PanelOptionsParams
    {
        None = 0,
        TerritorySet,
        EventSelectSet,
        EventBreakSet,
        AssignedTerritory,
        AssignedUnit,
        AssignedEvent,
        ListSelected,
        ListDisable,
        LockedPanel,
        Limit	// リストのカウント
    };
    [SerializeField]
    private GameObject[] PanelOptions;
    [SerializeField]
    private GameObject LockIcon;
    private CardBoxIcon m_baseIcon;

    public void OptionPanelEnable(PanelOptionsParams _param, bool isEnable = false)
    {
        PanelOptions[(int)_param].SetActive(isEnable);
    }

    private CardBoxIcon baseIcon
    {
        get
        {
            return m_baseIcon != null ? m_baseIcon : (m_baseIcon = GetComponent<CardBoxIcon>());
        }
    }

    public void Initialize(Brirezo.Models.Card card)
    {
        baseIcon.Initialize(card);
        ShowProtected(false);
    }

    public Brirezo.Models.Card card
    {
        get
        {
            return baseIcon.card;
        }
    }

    public bool selected
    {
        get
        {
            // activeInHierarchy also depends on the parents, so this reads false while the icon
            // itself is hidden.
            return PanelOptions[(int)PanelOptionsParams.ListSelected].activeInHierarchy;
        }
    }

    public bool Toggle()
    {
        if (selected)
        {
            UnSelect();
        }
        else
        {
            Select();
        }
        // Returns the state after the switch, true when the card is now selected.
        return selected;
    }

    public void Select()
    {
        OptionPanelEnable(PanelOptionsParams.ListSelected, true);
    }

    public void UnSelect()
    {
        OptionPanelEnable(PanelOptionsParams.ListSelected, false);
    }

    public void ShowProtected(bool show)
    {
        if (show)
        {
            // 保護されている場合
            OptionPanelEnable(PanelOptionsParams.ListDisable, false);
            LockIcon.SetActive(false);
            OptionPanelEnable(PanelOptionsParams.LockedPanel, false);
            // ユニットへの配置欄
            OptionPanelEnable(PanelOptionsParams.AssignedUnit, false);
            OptionPanelEnable(PanelOptionsParams.AssignedTerritory, false);
            OptionPanelEnable(PanelOptionsParams.AssignedEvent,false);
            baseIcon.button.interactable = true;

            // 内容の表示切り。
            if (card.deckIndex >= 0)
            {
                OptionPanelEnable(PanelOptionsParams.AssignedUnit, true);
            }
            else if (card.assigned)
            {
                // 領土配置欄
                if (card.isEventAssign)
                {
                    OptionPanelEnable(PanelOptionsParams.AssignedEvent, true);
                }
                else
                {
                    OptionPanelEnable(PanelOptionsParams.AssignedTerritory, true);
                }
            }
            else if (card.locked || card.mainCard)
            {
                OptionPanelEnable(PanelOptionsParams.LockedPanel, true);
            }
            // This check is separate from the panels above, so an assigned card can also be
            // disabled and made unclickable.
            if (!card.canLayoff)
            {
                OptionPanelEnable(PanelOptionsParams.ListDisable, true);
                baseIcon.button.interactable = false;
            }
        }
        else
        {
            // 保護されていない場合
            LockIcon.SetActive(card != null && card.locked);
            OptionPanelEnable(PanelOptionsParams.LockedPanel, false);
            // ユニットへの配置欄
            OptionPanelEnable(PanelOptionsParams.AssignedTerritory, false);
            OptionPanelEnable(PanelOptionsParams.AssignedUnit, false);
            OptionPanelEnable(PanelOptionsParams.AssignedEvent, false);
            OptionPanelEnable(PanelOptionsParams.ListDisable, false);
            baseIcon.button.interactable = true;

            // The plain view also drops any selection.
            UnSelect();
        }
    }
    private void OnInitialize(Brirezo.Models.Card card)
    {
        ShowProtected(false);
    }
}
