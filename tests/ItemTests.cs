/*
 * Builds the item list UI by hand (a pooled card prefab, a clipped scroll view and an engineering
 * dialog) and connects the proxy at a star port. The tests then check what the cards show and
 * which requests their buttons send. List sets every field on inactive objects and activates the
 * list last. OpenCard is the usual way in: one item, two frames for layout, then an OnClick on the
 * card to open its action bar. The server records each request, and tests compare them by action
 * name and values.
 */
using System.Linq;
using Brarator.Unity.SBUI;
using GameServer;
using PathologicalGames;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using UnityEngine;
using Xunit;

public class ItemTests
{
    public static EquipmentItem Item(string name, ItemRarity rarity, bool canAuction = true)
    {
        // Pros has three lines and Cons one, and the description carries [g] markup, so each
        // view's formatting can be seen. ActualCreditValue and StarPortSellValue differ to show
        // which one a view prints.
        return new EquipmentItem
        {
            Name = name, Rarity = rarity, Icon = ItemIcon.Weapon, Description = "Fires [g]fast[-]",
            Pros = "+5 damage\n+2 range\n+1 speed", Cons = "-3 armor", EPCost = 12, Durability = 80,
            ActualCreditValue = 1500, StarPortSellValue = 300, CanAuction = canAuction
        };
    }

    private static UILabel Label(Scene scene, string name, Transform parent, float y = 0f)
    {
        var label = scene.Add<UILabel>(name, parent);
        // ResizeHeight at a fixed width of 400 lets the label's height follow its text.
        label.overflowMethod = UILabel.Overflow.ResizeHeight;
        label.width = 400;
        label.transform.localPosition = new Vector3(0f, y);
        return label;
    }

    /// <summary>The card prefab, its buttons wired as the prefab wires them.</summary>
    private static Transform CardPrefab(Scene scene)
    {
        // Left inactive, the prefab's own GeneralItemCard never wakes. Instantiate copies
        // activeSelf, so copies also start inactive until something activates them.
        var go = scene.Object("card", null, false);
        go.AddComponent<UIWidget>().pivot = Pivot.Top;
        var card = go.AddComponent<GeneralItemCard>();
        var t = go.transform;
        card.title = Label(scene, "title", t);
        card.subTitle = Label(scene, "subTitle", t);
        card.description = Label(scene, "description", t);
        card.itemPros = Label(scene, "pros", t, -60f);
        card.itemCons = Label(scene, "cons", t, -60f);
        card.equipPoints = Label(scene, "ep", t);
        card.durability = Label(scene, "durability", t);
        card.creditValue = scene.Add<UILabel>("credits", scene.Add<UIWidget>("creditRow", t).transform);
        card.creditValue.height = 20;
        card.specialNote = Label(scene, "note", scene.Add<UIWidget>("noteRow", t).transform);
        var bar = scene.Add<UIWidget>("bar", t);
        card.actionBarTween = bar.gameObject.AddComponent<TweenHeight>();
        // The tween stays disabled until the action bar opens, then grows the bar from 0 to 40
        // over 0.1 seconds; the 40 is checked in the toggle test.
        card.actionBarTween.enabled = false;
        card.actionBarTween.from = 0;
        card.actionBarTween.to = 40;
        card.actionBarTween.duration = 0.1f;
        card.actionBarGrid = bar.gameObject.AddComponent<UIGrid>();
        SBUIButton Button(string name) { return scene.Add<SBUIButton>(name, bar.transform); }
        card.equip = Button("equip");
        card.unequip = Button("unequip");
        card.toBank = Button("toBank");
        card.toInventory = Button("toInventory");
        card.toAuction = Button("toAuction");
        card.scrap = Button("scrap");
        card.jettison = Button("jettison");
        card.upgrade = Button("upgrade");
        EventDelegate.Add(card.toBank.onClick, card.ItemToBank);
        EventDelegate.Add(card.toInventory.onClick, card.ItemToInventory);
        EventDelegate.Add(card.jettison.onClick, card.JettisonItem);
        EventDelegate.Add(card.scrap.onClick, card.SellItem);
        EventDelegate.Add(card.upgrade.onClick, card.UpgradeItem);
        card.equippedIndicator = scene.Object("equipped", t);
        card.highlightRoot = scene.Object("highlight", t);
        card.toggle = go.AddComponent<UIToggle>();
        // After list.Clear the card widget returns to this minHeight of 100.
        card.minHeight = 100;
        return t;
    }

    /// <summary>The item card list, the engineering dialog and the proxy connected at a star port.</summary>
    private static ItemScrollView List(Scene scene, out Server server)
    {
        // The engineering dialog and its details card are built as one of the dialogs, so
        // DialogManager.GetDialog finds them after Upgrade is clicked.
        server = GameCoreTests.Connect(scene, new ClientSector(1, 1, SectorClass.FriendlyTurf, false), new ClientStarPort(), dialogs =>
        {
            var dialog = scene.Object("engineering", dialogs, false).AddComponent<ItemEngineeringDialog>();
            var details = scene.Object("details", dialog.transform).AddComponent<ItemDetailsCard>();
            details.icon = scene.Add<UITexture>("icon", details.transform);
            details.title = scene.Add<UILabel>("title", details.transform);
            details.subTitle = scene.Add<UILabel>("subTitle", details.transform);
            details.description = scene.Add<UILabel>("description", details.transform);
            details.equipPoints = scene.Add<UILabel>("ep", details.transform);
            details.durability = scene.Add<UILabel>("durability", details.transform);
            details.creditValue = scene.Add<UILabel>("credits", details.transform);
            details.detailsTextList = scene.Add<UITextList>("details", details.transform);
            details.detailsTextList.textLabel = scene.Add<UILabel>("text", details.transform);
            details.detailsTextList.scrollBar = scene.Add<UIScrollBar>("scrollBar", details.transform);
            dialog.detailsCard = details;
        });

        var go = scene.Object("list", null, false);
        var list = go.AddComponent<ItemScrollView>();
        var view = scene.Object("scroll", go.transform).AddComponent<UIScrollView>();
        view.contentPivot = Pivot.Top;
        view.panel.clipping = UIDrawCall.Clipping.SoftClip;
        // In NGUI the clip region is a centre (0, -150) and a size of 400 by 300. With the content
        // pivoted at the top, the visible area runs from y 0 down to -300.
        view.panel.baseClipRegion = new Vector4(0f, -150f, 400f, 300f);
        list.cardScrollView = view;
        list.cardTableRoot = scene.Add<UITable>("table", view.transform);
        list.cardTableRoot.gameObject.AddComponent<SpawnPool>();
        list.prefItemCard = CardPrefab(scene);
        list.context = new ItemScrollViewContext();
        // Activated only after every field is set, so the list's Awake and OnEnable see a complete
        // setup.
        go.SetActive(true);
        return list;
    }

    private static GeneralItemCard[] Cards(ItemScrollView list)
    {
        // Passing false returns only cards on active objects, leaving inactive ones out.
        return list.cardSpawnPool.GetComponentsInChildren<GeneralItemCard>(false);
    }

    /// <summary>Shows one item in the list, runs two frames and opens the card's action bar.</summary>
    private static GeneralItemCard OpenCard(ItemScrollView list, EquipmentItem item, ItemViewContext context)
    {
        list.context.viewContext = context;
        list.context.items = new[] { item };
        list.RefreshView();
        Scene.Frames(2);
        var card = Cards(list).Single();
        card.gameObject.SendMessage("OnClick");
        return card;
    }

    [Fact]
    public void ListSpawnsOneCardPerItemWhenItsContextChanges()
    {
        using (var scene = new Scene())
        {
            Server server;
            var list = List(scene, out server);
            list.context.viewContext = ItemViewContext.Bank;
            list.context.items = new[] { Item("Laser", ItemRarity.Rare), Item("Plate", ItemRarity.Common) };
            list.RefreshView();
            var cards = Cards(list);
            Assert.Equal(new[] { "Laser", "Plate" }, cards.Select(c => c.title.text));
            Assert.All(cards, c => Assert.Equal(ItemViewContext.Bank, c.viewContext));
            // The title is overwritten to show that the following frames rewrite it from the item.
            cards[0].title.text = "stale";
            Scene.Frames(2);
            Assert.Equal("Laser", Cards(list)[0].title.text);
            // The table stacks cards downwards: the second card's top is at least one card height
            // below the first's.
            Assert.True(cards[1].transform.localPosition.y <= cards[0].transform.localPosition.y - cards[0].GetComponent<UIWidget>().height);

            // Refreshing with an unchanged context logs no "Context Has Changed". Replacing the
            // items leads to one card for the new item.
            Assert.DoesNotContain("Context Has Changed", Scene.Log(list.RefreshView));
            list.context.items = new[] { Item("Drive", ItemRarity.Uncommon) };
            list.RefreshView();
            Assert.Equal("Drive", Cards(list).Single().title.text);
            Assert.Contains("Context Count: 1", Scene.Log(list.DumpContextItems));
        }
    }

    [Fact]
    public void CardShowsTheItemAndSendsItsActions()
    {
        using (var scene = new Scene())
        {
            Server server;
            var list = List(scene, out server);
            var laser = Item("Laser", ItemRarity.Rare);
            var card = OpenCard(list, laser, ItemViewContext.InventorySelf);
            // Rarity and icon become a coloured subtitle, [0080ff] for Rare. The list card keeps
            // the description's [g] markup and wraps it in its own colour.
            Assert.Equal("[0080ff]Rare Weapon[-] ", card.subTitle.text);
            Assert.Equal("[d1f1ff]Fires [g]fast[-][-]", card.description.text);
            Assert.Equal("12", card.equipPoints.text);
            Assert.Equal("80%", card.durability.text);
            // At a star port the list card shows StarPortSellValue, $300, not ActualCreditValue.
            Assert.Equal("$300", card.creditValue.text);
            Assert.Equal(60 + 48 + 20 + 4 + 12, card.GetComponent<UIWidget>().height);
            bool Shown(SBUIButton b) { return b.gameObject.activeInHierarchy; }
            Assert.True(Shown(card.equip) && Shown(card.toBank) && Shown(card.toAuction) && Shown(card.upgrade));
            Assert.False(Shown(card.unequip) || Shown(card.toInventory));

            // Four clicks, then the equipped state, then unequip: requests are checked in click
            // order. Scrap is sent as ItemSell with the star port as its first value.
            foreach (var button in new[] { card.equip, card.toBank, card.jettison, card.scrap }) button.gameObject.SendMessage("OnClick");
            card.isEquipped = true;
            card.Refresh();
            Assert.Equal("_Rare Laser", card.name);
            Assert.False(Shown(card.equip) || Shown(card.toAuction) || Shown(card.upgrade));
            card.unequip.gameObject.SendMessage("OnClick");
            Assert.Equal(new[] { "ItemEquip", "ItemToBank", "ItemJettison", "ItemSell", "ItemUnequip" }, server.requests.Select(r => r.action));
            Assert.All(server.requests, r => Assert.Same(laser, r.values.Last()));
            Assert.Same(TibProxy.gameState.Local.StarPort, server.requests[3].values[0]);

            list.Clear();
            Assert.Equal(string.Empty, card.title.text);
            Assert.Equal(100, card.GetComponent<UIWidget>().height);
        }
    }

    [Fact]
    public void CardButtonsFollowTheViewContext()
    {
        using (var scene = new Scene())
        {
            Server server;
            var list = List(scene, out server);
            // In the InventoryOther context the action bar stays hidden even after the card is
            // clicked.
            var card = OpenCard(list, Item("Laser", ItemRarity.Rare), ItemViewContext.InventoryOther);
            Assert.False(card.actionBarGrid.gameObject.activeInHierarchy);

            card = OpenCard(list, Item("Plate", ItemRarity.Rare, false), ItemViewContext.Bank);
            // In the bank, a non-auctionable item shows only toInventory, scrap and upgrade, in
            // that order, plus the note. Moving it to the inventory sends ItemFromBank.
            Assert.Equal(new[] { "toInventory", "scrap", "upgrade" }, card.actionBarGrid.GetComponentsInChildren<SBUIButton>(false).Select(b => b.name));
            Assert.Equal("ITEM CANNOT BE AUCTIONED", card.specialNote.text);
            Assert.True(card.specialNote.gameObject.activeInHierarchy);
            card.toInventory.gameObject.SendMessage("OnClick");
            Assert.Equal("ItemFromBank", server.requests.Single().action);
        }
    }

    [Fact]
    public void ToggleOpensTheActionBarAndScrollsTheCardIntoView()
    {
        using (var scene = new Scene())
        {
            Server server;
            var list = List(scene, out server);
            list.context.items = Enumerable.Range(0, 3).Select(i => Item("Laser" + i, ItemRarity.Rare)).ToArray();
            list.RefreshView();
            Scene.Frames(2);
            // With the last of three cards opened, the scroll view moves up, its y growing, once
            // the tween has reached 40. A second click closes the bar within five frames.
            var card = Cards(list).Last();
            var bar = card.actionBarTween.GetComponent<UIWidget>();
            card.gameObject.SendMessage("OnClick");
            Assert.True(bar.gameObject.activeInHierarchy);
            var before = list.cardScrollView.transform.localPosition;
            Scene.Frames(30);
            Assert.Equal(40, bar.height);
            Assert.True(list.cardScrollView.transform.localPosition.y > before.y);

            card.gameObject.SendMessage("OnClick");
            Scene.Frames(5);
            Assert.False(bar.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void UpgradeOpensTheEngineeringDialogWithTheItemsDetails()
    {
        using (var scene = new Scene())
        {
            Server server;
            var list = List(scene, out server);
            var laser = Item("Laser", ItemRarity.Rare);
            OpenCard(list, laser, ItemViewContext.InventorySelf).upgrade.gameObject.SendMessage("OnClick");
            var dialog = DialogManager.GetDialog<ItemEngineeringDialog>();
            var details = dialog.detailsCard;
            Assert.Same(laser, details.dialogContext.engineeredItem);
            // The details card fills in on the next frame, so the title is still empty right after
            // the click.
            Assert.Equal(string.Empty, details.title.text);
            // With the text label cut to 64, the scroll bar is shown after the frame.
            details.detailsTextList.textLabel.height = 64;
            Scene.Frames();
            Assert.True(details.detailsTextList.scrollBar.gameObject.activeInHierarchy);
            Assert.Equal("Weapon", details.icon.mainTexture.name);
            Assert.Equal("Laser", details.title.text);
            Assert.Equal("[0080ff]Rare Weapon", details.subTitle.text);
            // Unlike the list card, the details card turns [g] into [00ff00] and prints
            // ActualCreditValue with a thousands separator, $1,500. It also colours each pros line
            // [00ff00] and each cons line [ff4400].
            Assert.Equal("Fires [00ff00]fast[-]", details.description.text);
            Assert.Equal("$1,500", details.creditValue.text);
            Assert.StartsWith("[00ff00]+5 damage\n[00ff00]+2 range\n[00ff00]+1 speed\n[ff4400]-3 armor", details.detailsTextList.textLabel.text);

            // The icon is set to a value with no loadable texture. Once the context is set anew
            // with the current frameCount, the next frame logs that items/99 did not load.
            laser.Icon = (ItemIcon)99;
            Scene.Frames();
            details.dialogContext = new ItemDetailsContext { engineeredItem = laser, lastUpdateFrame = Time.frameCount };
            Assert.Contains("did not load items/99", Scene.Log(() => Scene.Frames()));
            // Disabling and enabling the card, then running a frame, shows the item again, title
            // included.
            details.enabled = false;
            details.enabled = true;
            Scene.Frames();
            Assert.Equal("Laser", details.title.text);
            // Hide clears the details card's text and texture.
            dialog.Hide();
            Assert.Equal(string.Empty, details.title.text);
            Assert.Null(details.icon.mainTexture);
        }
    }
}
