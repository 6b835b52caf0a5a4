/*
 * Checks the pooled scroll lists that show item rows. Rows are spawned from a SpawnPool only where
 * they fall inside the panel's clip plus its bottom buffer, and they move as the list scrolls.
 * They stay in step with a cell-info collection whose removals take effect on the next frame.
 * RowPrefab and View build the row prefab and the clipped list the tests share, and RowPositions
 * reads back the row centres, top first. One test breaks a collection on purpose to check its
 * consistency error, and another measures row extents directly.
 */
using System.Linq;
using System.Text;
using PathologicalGames;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using UnityEngine;
using Xunit;

public class PooledListTests
{
    /// <summary>
    /// Removes a cell from the collection's list but leaves its lookup entry in place, so a later
    /// Remove finds the two out of step.
    /// </summary>
    public class CorruptibleCollection : PooledScrollViewCellInfoCollection<EquipmentItemCellInfo>
    {
        public void DropFromList(EquipmentItemCellInfo cell) { mInfoList.Remove(cell); }
    }

    /// <summary>A row prefab: each text 16 pixels a line, 300 wide, so an item row is 132 high.</summary>
    private static Transform RowPrefab<T>(Scene scene) where T : GeneralEquipmentItemCell
    {
        var go = scene.Object("row", null, false);
        go.AddComponent<UIWidget>().width = 300;
        var row = go.AddComponent<T>();
        UILabel Label(string name)
        {
            var label = scene.Add<UILabel>(name, go.transform);
            label.width = 300;
            label.overflowMethod = UILabel.Overflow.ResizeHeight;
            return label;
        }
        row.title = Label("title");
        row.subTitle = Label("subTitle");
        row.description = Label("description");
        row.itemPros = Label("pros");
        row.itemCons = Label("cons");
        row.minHeight = 60;
        if (row is AuctionHouseItemCell auctionRow) auctionRow.auctionDetails = Label("details");
        return go.transform;
    }

    /// <summary>A list whose panel clips y from 0 down to -200, with its pool; activate it when set.</summary>
    private static T View<T>(Scene scene, out SpawnPool pool) where T : UIScrollView
    {
        var view = scene.Object("list", null, false).AddComponent<T>();
        view.contentPivot = Pivot.Top;
        view.panel.clipping = UIDrawCall.Clipping.SoftClip;
        view.panel.baseClipRegion = new Vector4(0f, -100f, 300f, 200f);
        pool = scene.Add<SpawnPool>("pool", view.transform);
        return view;
    }

    /// <summary>
    /// Reads the local y of every active row, highest first, so assertions read top to bottom;
    /// inactive pooled rows are left out.
    /// </summary>
    private static float[] RowPositions(Component view)
    {
        return view.GetComponentsInChildren<GeneralEquipmentItemCell>(false).Select(r => r.transform.localPosition.y).OrderByDescending(y => y).ToArray();
    }

    [Fact]
    public void AuctionListSpawnsRowsInTheBufferedClipAndSwapsThemOnScroll()
    {
        using (var scene = new Scene())
        {
            SpawnPool pool;
            var view = View<AuctionHouseScrollView>(scene, out pool);
            view.cellPool = pool;
            view.cellPadding = new Vector2(0f, 4f);
            view.bottomBuffer = 100;
            // The list is activated only after the pool and buffer are set. With the clip ending
            // at -200 and a buffer of 100, rows are expected down to about -300.
            view.gameObject.SetActive(true);
            var prefab = RowPrefab<AuctionHouseItemCell>(scene);
            var data = (PooledScrollViewCellInfoCollection<AuctionItemCellInfo>)view.data;
            for (var i = 0; i < 10; i++) data.Add(new AuctionItemCellInfo(new ClientAuction(ItemTests.Item("Laser" + i, ItemRarity.Rare)), "bid " + i, prefab));
            Scene.Frames();
            // Rows sit 126 apart with the 4-pixel padding. The fourth row would start near -378,
            // below the buffer, so only three are spawned, and the first holds the first info's
            // auction text.
            Assert.Equal(new[] { -61f, -187f, -313f }, RowPositions(view));
            Assert.Equal("bid 0", view.GetComponentsInChildren<AuctionHouseItemCell>(false)[0].auctionDetails.text);

            // Moving the list up 150 pushes the first row out above the clip and brings the fourth
            // row's top into the buffer, so the window of rows shifts down by one.
            view.transform.localPosition += new Vector3(0f, 150f);
            Scene.Frames();
            Assert.Equal(new[] { -187f, -313f, -439f }, RowPositions(view));

            var other = new PooledScrollViewCellInfoCollection<AuctionItemCellInfo>();
            other.Add(new AuctionItemCellInfo(new ClientAuction(ItemTests.Item("Drive", ItemRarity.Common)), "bid", prefab));
            // Assigning a new collection replaces every row and returns the list to the top, so
            // the single new row sits at -61 and the position is back at 0.
            view.data = other;
            Scene.Frames();
            Assert.Equal(new[] { -61f }, RowPositions(view));
            Assert.Equal(0f, view.transform.localPosition.y);
        }
    }

    [Fact]
    public void EquipmentListAddsRemovesAndClearsThroughItsCollection()
    {
        using (var scene = new Scene())
        {
            scene.Add<TibProxy>("proxy").isInDebugMode = true;
            SpawnPool pool;
            var view = View<EquipmentItemScrollView>(scene, out pool);
            view.cellPool = pool;
            view.bottomBuffer = 100;
            view.gameObject.SetActive(true);
            var prefab = RowPrefab<GeneralEquipmentItemCell>(scene);
            var items = Enumerable.Range(0, 4).Select(i => ItemTests.Item("Laser" + i, ItemRarity.Rare)).ToArray();
            var cells = items.Select(i => new EquipmentItemCellInfo(i, prefab)).ToArray();
            Assert.Null(view.data.first);
            foreach (var cell in cells) view.AddCell(cell);
            // A second info for an item already in the list is added, yet the count afterwards
            // stays at four.
            view.AddCell(new EquipmentItemCellInfo(items[0], prefab));
            Assert.Equal(4, view.data.Count);
            Scene.Frames();
            // With no padding, rows are 132 apart and the first centre is at half that height. The
            // fourth row would start at -396, below the buffer.
            Assert.Equal(new[] { -66f, -198f, -330f }, RowPositions(view));
            Assert.Equal("Laser1", cells[1].cellTransform.GetComponent<GeneralEquipmentItemCell>().title.text);

            var data = (PooledScrollViewCellInfoCollection<EquipmentItemCellInfo>)view.data;
            // Removal waits a frame: values still yields four until then. Afterwards the removed
            // info is unbound and the remaining rows close up into the same three slots.
            data.Remove(cells[0]);
            Assert.Equal(4, data.values.Count());
            Scene.Frames();
            Assert.Equal(3, data.values.Count());
            Assert.False(cells[0].isBound);
            Assert.Equal(new[] { -66f, -198f, -330f }, RowPositions(view));

            // Clearing also applies on the next frame, after which no row is active and no info
            // stays bound.
            data.Clear();
            Scene.Frames();
            Assert.Empty(RowPositions(view));
            Assert.All(cells, c => Assert.False(c.isBound));
        }
    }

    [Fact]
    public void InconsistentCollectionIsLoggedAndThrownInDebugMode()
    {
        using (var scene = new Scene())
        {
            scene.Add<TibProxy>("proxy").isInDebugMode = true;
            var data = new CorruptibleCollection();
            var cell = new EquipmentItemCellInfo(ItemTests.Item("Laser", ItemRarity.Rare), RowPrefab<GeneralEquipmentItemCell>(scene));
            data.Add(cell);
            data.DropFromList(cell);
            // With debug mode on, Remove on a cell that is still in the lookup but gone from the
            // list both logs an error prefixed with the class name and throws.
            var log = Scene.Log(() => Assert.Throws<PooledScrollViewCellInfoCollectionBase<EquipmentItemCellInfo>.InconsistentDataException>(() => data.Remove(cell)));
            Assert.Contains("[E] CorruptibleCollection: Add(IScrollListCellInfo): ", log);
            Assert.Contains("cellInfo exists in _infoLookup but not in _infoList", log);
        }
    }

    [Fact]
    public void RowExtentsComeFromTheTextsAndNeverGoBelowMinHeight()
    {
        using (var scene = new Scene())
        {
            var row = RowPrefab<GeneralEquipmentItemCell>(scene).GetComponent<GeneralEquipmentItemCell>();
            StringBuilder title, subTitle, description, pros, cons;
            var extents = row.CalculateExtents(ItemTests.Item("Laser", ItemRarity.Rare), out title, out subTitle, out description, out pros, out cons);
            // Extents are half sizes: 150 is half the 300 width and 66 half the 132 row height.
            // The labels are not written; only the returned builders hold the text.
            Assert.Equal(new Vector3(150f, 66f, 0f), extents);
            Assert.Equal("[0080ff]Rare Weapon[-] ", subTitle.ToString());
            Assert.Equal("-3 armor", cons.ToString());
            Assert.Equal(string.Empty, row.title.text);

            // A minHeight of 200 outweighs the text height, giving a half height of 100.
            row.minHeight = 200;
            Assert.Equal(100f, row.CalculateExtents(ItemTests.Item("Laser", ItemRarity.Rare), out title, out subTitle, out description, out pros, out cons).y);

            // Colour tags add no width: the five visible letters measure 40, the same 8 per
            // character as forty plain characters at 320.
            row.title.overflowMethod = UILabel.Overflow.ClampContent;
            row.title.height = 16;
            Assert.Equal(new Vector2(40f, 16f), row.title.CalculateTextSize("[ff0000]Laser[-]"));
            row.title.overflowMethod = UILabel.Overflow.ResizeFreely;
            Assert.Equal(new Vector2(320f, 16f), row.title.CalculateTextSize(new string('x', 40)));
            // At fontSize 15, two characters still measure 16 by 16.
            row.title.fontSize = 15;
            Assert.Equal(new Vector2(16f, 16f), row.title.CalculateTextSize("xx"));
        }
    }
}
