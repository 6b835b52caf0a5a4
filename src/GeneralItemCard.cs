/*
 * Shows one equipment item as a card with its name, rarity subtitle, description, pros and cons,
 * equip points, durability and sell value, plus an action bar whose buttons depend on where the
 * item is viewed. InitializeCard and OnDespawned both return the card to a blank, collapsed state,
 * so a pooled card carries nothing over from its previous item. UpdateVisuals fills the labels,
 * grows the card to fit the taller of the pros and cons columns, and moves the credit row, special
 * note and action bar to the new bottom edge before UpdateActionBar picks the visible buttons.
 * Turning the card's toggle on slides the action bar open; when that slide finishes, the enclosing
 * scroll view springs so the card stays inside its panel.
 */
using System;
using System.Text;
using PathologicalGames;
using Brarator.Unity.SBUI;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;

public class GeneralItemCard : EquipmentItemCardBase
{

    public UILabel title;

    public UILabel subTitle;

    public UILabel description;

    public UILabel itemPros;

    public UILabel itemCons;

    public UILabel equipPoints;

    public UILabel durability;

    public UILabel creditValue;

    public UILabel specialNote;

    public SBUIButton equip;

    public SBUIButton unequip;

    public SBUIButton toBank;

    public SBUIButton toInventory;

    public SBUIButton toAuction;

    public SBUIButton scrap;

    public SBUIButton jettison;

    public SBUIButton upgrade;

    public TweenHeight actionBarTween;

    public UIGrid actionBarGrid;

    public GameObject equippedIndicator;

    public GameObject highlightRoot;

    public int minHeight;

    /// <summary>
    /// True only in the own-inventory and bank contexts. OnToggleChanged and
    /// OnActionBarTweenFinished do nothing while it is false, so another player's items never open
    /// an action bar.
    /// </summary>
    private bool _actionBarEnabled;

    public override bool isEquipped
    {
        get
        {
            return mIsEquipped;
        }

        // Renames the card's object to the item's long name, with a leading underscore while
        // equipped, and shows the equipped marker to match. The item must already be set before
        // this is assigned.
        set
        {
            if (value)
            {
                gameObject.name = "_" + item.LongName;
                NGUITools.SetActiveSelf(equippedIndicator, true);
            }
            else
            {
                gameObject.name = item.LongName;
                NGUITools.SetActiveSelf(equippedIndicator, false);
            }
            mIsEquipped = value;
        }
    }

    public override void EquipItem()
    {
        // Only asks the game state to equip; the card's own equipped flag is not changed here.
        TibProxy.gameState.DoItemEquip(item);
    }

    public override void UnEquipItem()
    {
        TibProxy.gameState.DoItemUnequip(item);
    }

    public override void ItemToBank()
    {
        TibProxy.gameState.DoItemToBank(item);
    }

    public override void ItemToInventory()
    {
        // Moving an item out of the bank uses DoItemFromBank, the reverse of ItemToBank.
        TibProxy.gameState.DoItemFromBank(item);
    }

    public override void JettisonItem()
    {
        TibProxy.gameState.DoItemJettison(item);
    }

    public override void UpgradeItem()
    {
        // Upgrading opens the engineering dialog with the item as its single argument rather than
        // acting on the item directly.
        DialogManager.ShowDialog<ItemEngineeringDialog>(new object[] { item });
    }

    public override void BuyItem()
    {
    }

    public override void SellItem()
    {
        // Sells at the star port the local player is at, as given by gameState.Local.StarPort.
        TibProxy.gameState.DoItemSell(TibProxy.gameState.Local.StarPort, item);
    }

    public override void InitializeCard(EquipmentItem itm)
    {
        // The base sets up the item first. The reset then blanks the labels, hides every button
        // and collapses the bar, ready for the next UpdateVisuals.
        base.InitializeCard(itm);
        ResetVisualState();
    }

    protected override void UpdateVisuals()
    {
        base.UpdateVisuals();
        // Each builder starts with room for 500 characters and grows if the text is longer.
        StringBuilder nameText = new StringBuilder(500);
        StringBuilder subTitleText = new StringBuilder(500);
        StringBuilder descriptionText = new StringBuilder(500);
        StringBuilder prosText = new StringBuilder(500);
        StringBuilder consText = new StringBuilder(500);
        item.AppendName(nameText);
        // Markup.GetNGUI rewrites the builder's markup for NGUI labels in place before the label
        // is set.
        Markup.GetNGUI(nameText);
        title.text = nameText.ToString();
        // Whatever markup the rarity supplies is closed by the [-] appended after the subtitle, so
        // the rarity styling covers the whole subtitle.
        subTitleText.Append(item.Rarity.GetMarkup());
        item.AppendSubTitle(subTitleText);
        subTitleText.Append("[-] ");
        Markup.GetNGUI(subTitleText);
        subTitle.text = subTitleText.ToString();

        // The description is wrapped in a fixed color tag closed by [-]. Unlike the title and
        // subtitle, it is not passed through Markup.GetNGUI.
        descriptionText.Append("[d1f1ff]");
        item.AppendDescription(descriptionText);
        descriptionText.Append("[-]");
        description.text = descriptionText.ToString();

        // AppendProsAndCons fills both builders in one call. The color tags are inserted at the
        // front afterwards (green for pros, red-orange for cons) and each is closed with [-].
        item.AppendProsAndCons(prosText, consText);
        prosText.Insert(0, "[00ff00]");
        consText.Insert(0, "[ff4400]");
        prosText.Append("[-]");
        consText.Append("[-]");
        itemPros.text = prosText.ToString();
        itemCons.text = consText.ToString();
        // Anchors are updated here so the labels' heights reflect the new text before they are
        // measured below.
        itemPros.UpdateAnchors();
        itemCons.UpdateAnchors();
        // The credit label's height plus the space its anchors leave. For example, height 20 with
        // a top anchor of -4 and a bottom anchor of 4 gives 20 + 4 + 4 = 28.
        int creditPadding = creditValue.height - creditValue.topAnchor.absolute + creditValue.bottomAnchor.absolute;
        // The labels sit below the card's origin, so negating localPosition.y gives a positive
        // depth. A cons label at y -100 and 60 high, with padding 28, ends at 100 + 60 + 28 + 4 =
        // 192.
        int consBottom = Mathf.RoundToInt(-itemCons.transform.localPosition.y + itemCons.height + creditPadding + 4f);
        int prosBottom = Mathf.RoundToInt(-itemPros.transform.localPosition.y + itemPros.height + creditPadding + 4f);
        int contentHeight = Math.Max(prosBottom, consBottom);
        // The card is never shorter than minHeight, and 12 is always added below the content. With
        // minHeight 150 and a contentHeight of 192, the height becomes 204.
        mWidget.height = Math.Max(minHeight, contentHeight) + 12;
        mWidget.UpdateAnchors();
        // localCorners[3] is the widget's bottom-right corner, so the credit row sits
        // creditPadding + 12 above the new bottom edge. The special note is placed the same way
        // but at x 0.
        creditValue.parent.transform.localPosition = new Vector3(creditValue.parent.transform.localPosition.x, mWidget.localCorners[3].y + creditPadding + 12f);
        specialNote.parent.transform.localPosition = new Vector3(0f, mWidget.localCorners[3].y + creditPadding + 12f);
        // The action bar goes at the bottom-left corner's y, raised by the tween's travel (to
        // minus from), so its start position follows the new card height.
        actionBarTween.transform.localPosition = new Vector3(actionBarTween.transform.localPosition.x, mWidget.localCorners[0].y + actionBarTween.to - actionBarTween.from);
        equipPoints.text = string.Format("{0}", item.EPCost);
        durability.text = string.Format("{0}%", item.Durability);
        creditValue.text = string.Format("${0}", item.StarPortSellValue);
        // Buttons are chosen after layout. The loop then refreshes the anchors of every direct
        // child widget so they follow the new height; children without a UIWidget are skipped.
        UpdateActionBar();
        foreach (Transform child in transform)
        {
            UIWidget widget = child.GetComponent<UIWidget>();
            if (!widget)
            {
                continue;
            }
            widget.UpdateAnchors();
        }
    }

    /// <summary>
    /// In the player's own inventory, an equipped item shows only unequip. An unequipped one shows
    /// equip, bank, scrap and jettison, plus auction when CanAuction allows it and upgrade above
    /// Common rarity. Another player's inventory shows no buttons and keeps the bar disabled.
    /// Contexts other than the three handled here leave buttons as they are.
    /// </summary>
    protected void UpdateActionBar()
    {
        if (viewContext == ItemViewContext.InventorySelf)
        {
            _actionBarEnabled = true;
            NGUITools.SetActiveSelf(equippedIndicator.gameObject, mIsEquipped);
            NGUITools.SetActiveSelf(unequip.gameObject, mIsEquipped);
            NGUITools.SetActiveSelf(equip.gameObject, !mIsEquipped);
            NGUITools.SetActiveSelf(toBank.gameObject, !mIsEquipped);
            NGUITools.SetActiveSelf(toInventory.gameObject, false);
            NGUITools.SetActiveSelf(toAuction.gameObject, !mIsEquipped && item.CanAuction);
            NGUITools.SetActiveSelf(scrap.gameObject, !mIsEquipped);
            NGUITools.SetActiveSelf(jettison.gameObject, !mIsEquipped);
            NGUITools.SetActiveSelf(upgrade.gameObject, !mIsEquipped && item.Rarity > ItemRarity.Common);
        }
        else if (viewContext == ItemViewContext.InventoryOther)
        {
            _actionBarEnabled = false;
            NGUITools.SetActiveSelf(equippedIndicator.gameObject, mIsEquipped);
            NGUITools.SetActiveSelf(unequip.gameObject, false);
            NGUITools.SetActiveSelf(equip.gameObject, false);
            NGUITools.SetActiveSelf(toBank.gameObject, false);
            NGUITools.SetActiveSelf(toInventory.gameObject, false);
            NGUITools.SetActiveSelf(toAuction.gameObject, false);
            NGUITools.SetActiveSelf(scrap.gameObject, false);
            NGUITools.SetActiveSelf(jettison.gameObject, false);
            NGUITools.SetActiveSelf(upgrade.gameObject, false);
        }
        else if (viewContext == ItemViewContext.Bank)
        {
            _actionBarEnabled = true;
            NGUITools.SetActiveSelf(equippedIndicator.gameObject, false);
            NGUITools.SetActiveSelf(unequip.gameObject, false);
            NGUITools.SetActiveSelf(equip.gameObject, false);
            NGUITools.SetActiveSelf(toBank.gameObject, false);
            NGUITools.SetActiveSelf(toInventory.gameObject, true);
            NGUITools.SetActiveSelf(scrap.gameObject, true);
            NGUITools.SetActiveSelf(jettison.gameObject, false);
            NGUITools.SetActiveSelf(upgrade.gameObject, !mIsEquipped && item.Rarity > ItemRarity.Common);
            // In the bank, an item that is common, no-drop or not auctionable loses the auction
            // button and gets an explanatory note. The note row is shown only while its text is
            // non-empty.
            if (item.Rarity == ItemRarity.Common || item.NoDrop || !item.CanAuction)
            {
                NGUITools.SetActiveSelf(toAuction.gameObject, false);
                this.LogD(name + " - setting specialNoteText");
                specialNote.text = "ITEM CANNOT BE AUCTIONED";
            }
            else
            {
                NGUITools.SetActiveSelf(toAuction.gameObject, true);
                specialNote.text = string.Empty;
            }
            NGUITools.SetActiveSelf(specialNote.parent.gameObject, !string.IsNullOrEmpty(specialNote.text));
        }
        else if (viewContext == ItemViewContext.Starport)
        {
        }
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Despawning returns the card to the pool, so it is cleared here for whichever item uses
        // it next.
        ResetVisualState();
    }

    private void OnToggleChanged()
    {
        // Ignored while the card is disabled or its context keeps the action bar off.
        if (!enabled || !_actionBarEnabled)
        {
            return;
        }
        // The bar object is activated and its grid repositioned before the tween plays, so the
        // grid lays out the buttons UpdateActionBar chose.
        if (UIToggle.current != null && UIToggle.current.value)
        {
            NGUITools.SetActiveSelf(actionBarTween.gameObject, true);
            actionBarGrid.Reposition();
            actionBarTween.PlayForward();
        }
        else if (UIToggle.current == null || !UIToggle.current.value)
        {
            // Closing only plays the tween backwards; the bar object is deactivated later, in
            // OnActionBarTweenFinished.
            actionBarTween.PlayReverse();
        }
    }

    /// <summary>
    /// mIsEquipped is written directly rather than through isEquipped, so the object name is not
    /// touched and no item is needed.
    /// </summary>
    private void ResetVisualState()
    {
        title.text = string.Empty;
        subTitle.text = string.Empty;
        description.text = string.Empty;
        itemPros.text = string.Empty;
        itemCons.text = string.Empty;
        equipPoints.text = string.Empty;
        durability.text = string.Empty;
        creditValue.text = string.Empty;
        specialNote.text = string.Empty;
        equip.SetState(SBUIButtonComponent.State.Normal);
        unequip.SetState(SBUIButtonComponent.State.Normal);
        toBank.SetState(SBUIButtonComponent.State.Normal);
        toInventory.SetState(SBUIButtonComponent.State.Normal);
        toAuction.SetState(SBUIButtonComponent.State.Normal);
        scrap.SetState(SBUIButtonComponent.State.Normal);
        jettison.SetState(SBUIButtonComponent.State.Normal);
        upgrade.SetState(SBUIButtonComponent.State.Normal);
        mWidget.height = minHeight;
        mIsEquipped = false;
        ResetActionBarState();
        NGUITools.SetActiveSelf(highlightRoot.gameObject, false);
        NGUITools.SetActiveSelf(equippedIndicator.gameObject, false);
        NGUITools.SetActiveSelf(unequip.gameObject, false);
        NGUITools.SetActiveSelf(equip.gameObject, false);
        NGUITools.SetActiveSelf(toBank.gameObject, false);
        NGUITools.SetActiveSelf(toInventory.gameObject, false);
        NGUITools.SetActiveSelf(toAuction.gameObject, false);
        NGUITools.SetActiveSelf(scrap.gameObject, false);
        NGUITools.SetActiveSelf(jettison.gameObject, false);
        NGUITools.SetActiveSelf(upgrade.gameObject, false);
        NGUITools.SetActiveSelf(specialNote.parent.gameObject, false);
    }

    private void ResetActionBarState()
    {
        // The flag is cleared first, so setting the toggle to false does not reopen the bar
        // through OnToggleChanged. Playing forward and then resetting to the beginning leaves the
        // tween at its start, facing forward, so the next open plays from closed.
        _actionBarEnabled = false;
        toggle.value = false;
        actionBarTween.PlayForward();
        actionBarTween.ResetToBeginning();
        NGUITools.SetActiveSelf(actionBarTween.gameObject, false);
    }

    private void OnActionBarTweenFinished()
    {
        if (!enabled || !_actionBarEnabled)
        {
            return;
        }
        // The card's bounds are measured in the space of the scroll view found above the action
        // bar grid.
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(actionBarGrid.transform);
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform, transform);
        // After a reverse play the bar is simply hidden, and no scrolling happens.
        if (actionBarTween.direction == AnimationOrTween.Direction.Reverse)
        {
            NGUITools.SetActiveSelf(actionBarTween.gameObject, false);
            return;
        }
        Vector3 offset = scrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);
        // An offset with a squared length of at most 0.1 means the card already fits its panel, so
        // nothing moves.
        if (offset.sqrMagnitude <= 0.1f)
        {
            return;
        }
        Vector3 target = scrollView.transform.localPosition + offset;
        // The target is rounded to whole units before the panel springs towards it with strength
        // 26.
        target.x = Mathf.Round(target.x);
        target.y = Mathf.Round(target.y);
        SpringPosition.Begin(scrollView.panel.gameObject, target, 26f);
    }

    private void Start()
    {
        EventDelegate.Add(equip.onClick, EquipItem);
        EventDelegate.Add(unequip.onClick, UnEquipItem);
        EventDelegate.Add(toggle.onChange, OnToggleChanged);
        // The false argument makes this a persistent handler, so it runs after every play of the
        // tween, not just the first.
        EventDelegate.Add(actionBarTween.onFinished, OnActionBarTweenFinished, false);
    }
}
