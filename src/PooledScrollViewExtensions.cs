/*
 * Measures how large text will print on labels and turns item texts into cell extents for
 * variable-height rows. CalculateTextSize drives the static text layout state directly with a
 * label's settings. MeasurePrintedSize instead lets the label lay the text out itself and then
 * blanks it. The two CalculateExtents overloads build rich-text strings for an equipment item or
 * an auction and measure each on the cell's labels. They return half the cell width and half the
 * summed height, matching the extents the scroll views stack by.
 */
using System.Text;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using UnityEngine;

public static class PooledScrollViewExtensions
{
    /// <summary>
    /// Calculates the printed size of the text on the label, scaling the font down for shrinking labels
    /// until the text fits.
    /// </summary>
    public static Vector2 CalculateTextSize(this UILabel label, string text)
    {
        string visibleText;

        var clipRegion = label.drawRegion;
        var clipWidth = clipRegion.z - clipRegion.x;
        var clipHeight = clipRegion.w - clipRegion.y;

        NGUIText.rectWidth = label.width;
        NGUIText.rectHeight = label.height;

        // A draw-region span other than 1 is a fraction of the widget; e.g. width 200 with
        // clipWidth 0.5 gives regionWidth 100.
        NGUIText.regionWidth = clipWidth != 1f ? Mathf.RoundToInt(NGUIText.rectWidth * clipWidth) : NGUIText.rectWidth;
        NGUIText.regionHeight = clipHeight != 1f ? Mathf.RoundToInt(NGUIText.rectHeight * clipHeight) : NGUIText.rectHeight;

        var testSize = Mathf.Abs(label.defaultFontSize);

        var fontSize = 1f;

        if (NGUIText.regionWidth < 1 || NGUIText.regionHeight < 0)
        {
            Debug.Log("CalculateTextSize() - regionWidth < 1 || regionHeight < 0");
            return Vector2.zero;
        }

        // Copies the label's font and layout settings into the shared static state; the resize
        // overrides follow so these settings do not replace them.
        label.UpdateNGUIText();

        // Freely resizing labels get an effectively unbounded area so wrapping never limits them;
        // height-resizing labels get only an unbounded height.
        if (label.overflowMethod == UILabel.Overflow.ResizeFreely)
        {
            NGUIText.rectWidth = 1000000;
            NGUIText.regionWidth = 1000000;
        }

        if (label.overflowMethod == UILabel.Overflow.ResizeFreely ||
            label.overflowMethod == UILabel.Overflow.ResizeHeight)
        {
            NGUIText.rectHeight = 1000000;
            NGUIText.regionHeight = 1000000;
        }

        var keepCrispWhenShrunk = label.keepCrispWhenShrunk == UILabel.Crispness.Always;

        // With this forced false, the loop below always shrinks through fontScale rather than
        // changing fontSize.
        keepCrispWhenShrunk = false;

        var printSize = Vector2.zero;
        var width = 0;
        var height = 0;

        for (int fontTest = testSize; fontTest > 0; fontTest--)
        {
            if (keepCrispWhenShrunk)
            {
                testSize = fontTest;
                NGUIText.fontSize = testSize;
            }
            else
            {
                // Scale relative to the starting size; e.g. defaultFontSize 20 at fontTest 15
                // gives 0.75, multiplied by fontSize over defaultFontSize.
                fontSize = (float) fontTest / testSize;
                NGUIText.fontScale = ((float) label.fontSize / label.defaultFontSize) * fontSize;
            }

            NGUIText.Update(false);

            var printed = NGUIText.WrapText(text, out visibleText, true);

            // Shrink-to-fit retries one step smaller while the text does not fit, down to size 1.
            if ((label.overflowMethod == UILabel.Overflow.ShrinkContent) && !printed)
            {
                if (fontTest > 1) continue;
            }

            if (label.overflowMethod == UILabel.Overflow.ResizeFreely)
            {
                printSize = NGUIText.CalculatePrintedSize(visibleText);
                width = Mathf.Max(label.minWidth, Mathf.RoundToInt(printSize.x));
                // Dividing by the region fraction converts back to full widget size; e.g. 150
                // printed at clipWidth 0.5 becomes 300.
                if (clipWidth != 1f) width = Mathf.RoundToInt(width / clipWidth);

                height = Mathf.Max(label.minHeight, Mathf.RoundToInt(printSize.y));
                if (clipHeight != 1f) height = Mathf.RoundToInt(height / clipHeight);

                // Because we center our anchor -- Left-Middle, Right-Middle e.g. -- we need to make sure that
                // the scroll list cell size is either a multiple of two or has a .5 on it.
                if ((width & 1) == 1)
                {
                    width = width + 1;
                }
                if ((height & 1) == 1)
                {
                    height = height + 1;
                }
                printSize = new Vector2(width, height);
            }
            else if (label.overflowMethod == UILabel.Overflow.ResizeHeight)
            {
                // Only the height is adjusted, raised to an even number, e.g. 37 becomes 38; the
                // printed width is kept as measured.
                printSize = NGUIText.CalculatePrintedSize(visibleText);
                height = Mathf.Max(label.minHeight, Mathf.RoundToInt(printSize.y));
                if (clipHeight != 1f) height = Mathf.RoundToInt(height / clipHeight);

				if((height & 1) == 1)
				{
				    height = height + 1;
				}
				printSize.y = height;
            }
            else
            {
                // Other overflow modes return the printed size unchanged.
                printSize = NGUIText.CalculatePrintedSize(visibleText);
            }

            // Stops at the first size whose text fits or at the smallest size, or after one try for
            // modes that do not shrink.
            break;
        }

        Debug.Log(string.Format("{0} - CalculateTextSize: {1}", label.name, printSize));
        return printSize;
    }

    /// <summary>
    /// Measures the printed size of the text on the label, then clears the label's text.
    /// </summary>
    public static Vector2 MeasurePrintedSize(this UILabel label, string text)
    {
        // ProcessText lays the text out so printedSize reflects it; the label is then emptied so
        // measuring leaves nothing displayed.
        label.text = text;
        label.ProcessText();
        var size = label.printedSize;
        label.text = string.Empty;

        return size;
    }

    /// <summary>
    /// Fills five builders that the caller receives and measures each on its matching label. The
    /// heights of title, subtitle and description, the taller of pros or cons, and a fixed 36 are
    /// summed. Example: 20+16+60+max(30,24)+36 = 162, raised to cell.minHeight if that is larger.
    /// The result is half the width and half the height, e.g. (width/2, 81, 0).
    /// </summary>
    public static Vector3 CalculateExtents(this GeneralEquipmentItemCell cell, EquipmentItem item,
        out StringBuilder titleSb, out StringBuilder subtitleSb, out StringBuilder descriptionSb, out StringBuilder prosSb, out StringBuilder consSb)
    {
        // Initialize the string builders
        titleSb = new StringBuilder(500);
        subtitleSb = new StringBuilder(500);
        descriptionSb = new StringBuilder(500);
        prosSb = new StringBuilder(500);
        consSb = new StringBuilder(500);

        item.AppendName(titleSb);

        // The subtitle opens with the rarity's colour markup and is closed by the [-] tag.
        subtitleSb.Append(item.Rarity.GetMarkup());
        item.AppendSubTitle(subtitleSb);
        subtitleSb.Append("[-] ");

        item.AppendDescription(descriptionSb);

        item.AppendProsAndCons(prosSb, consSb);
        
        // Calculate sizes based on strings
        var titleSize = cell.title.MeasurePrintedSize(titleSb.ToString());
        var subtitleSize = cell.subTitle.MeasurePrintedSize(subtitleSb.ToString());
        var descriptionSize = cell.description.MeasurePrintedSize(descriptionSb.ToString());
        var prosSize = cell.itemPros.MeasurePrintedSize(prosSb.ToString());
        var consSize = cell.itemCons.MeasurePrintedSize(consSb.ToString());

        var heightToBe = titleSize.y + subtitleSize.y + descriptionSize.y + Mathf.Max(prosSize.y, consSize.y) + 36;
        
        var height = Mathf.Max(heightToBe, cell.minHeight);
        return new Vector3(cell.width / 2f, height / 2, 0);
    }


    /// <summary>
    /// Same steps as the equipment overload, plus the auction details label, with a fixed 10
    /// instead of 36 added to the sum.
    /// </summary>
    public static Vector3 CalculateExtents(this AuctionHouseItemCell cell, ClientAuction auction, out StringBuilder titleSb, out StringBuilder subtitleSb, out StringBuilder descriptionSb, out StringBuilder prosSb, out StringBuilder consSb, string auctionDetails)
    {
        // Initialize the string builders
        titleSb = new StringBuilder(500);
        subtitleSb = new StringBuilder(500);
        descriptionSb = new StringBuilder(500);
        prosSb = new StringBuilder(500);
        consSb = new StringBuilder(500);

        auction.Item.AppendName(titleSb);

        subtitleSb.Append(auction.Item.Rarity.GetMarkup());
        auction.Item.AppendSubTitle(subtitleSb);
        subtitleSb.Append("[-] ");

        auction.Item.AppendDescription(descriptionSb);

        auction.Item.AppendProsAndCons(prosSb, consSb);
        
        // Calculate sizes based on strings
        var titleSize = cell.title.MeasurePrintedSize(titleSb.ToString());
        var subtitleSize = cell.subTitle.MeasurePrintedSize(subtitleSb.ToString());
        var descriptionSize = cell.description.MeasurePrintedSize(descriptionSb.ToString());
        var prosSize = cell.itemPros.MeasurePrintedSize(prosSb.ToString());
        var consSize = cell.itemCons.MeasurePrintedSize(consSb.ToString());
        var auctionSize = cell.auctionDetails.MeasurePrintedSize(auctionDetails);

        var heightToBe = titleSize.y + subtitleSize.y + descriptionSize.y + Mathf.Max(prosSize.y, consSize.y) + 10 + auctionSize.y;
        
        var height = Mathf.Max(heightToBe, cell.minHeight);
        return new Vector3(cell.width / 2f, height / 2, 0);
    }
}
