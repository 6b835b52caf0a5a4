/*
 * Fills a details panel for the item in its dialog context's engineeredItem: icon, name, rarity
 * subtitle, description, equip points, durability, credit value, and a scrolling list of pros and
 * cons. Update rebuilds these only when the context's lastUpdateFrame is newer than the frame last
 * drawn here. Enabling or disabling the card clears everything.
 */
using System;
using System.Text;
using TheInfiniteBlack.Library;
using TheInfiniteBlack.Library.Client;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;
using Brarator.Unity.SBUI;
using PathologicalGames;

public class ItemDetailsCard : MonoBehaviour
{
	public ItemDetailsContext dialogContext{ get;set; }
	
	public UITexture icon;
	
	public UILabel title;
	
	public UILabel subTitle;
	
	public UILabel description;
	
	public UILabel equipPoints;
	
	public UILabel durability;

	public UILabel creditValue;
	
	public UITextList detailsTextList;

	public string resourcePath = "items";
	
	private int _lastUpdateFrame;

	private void UpdateVisuals()
	{
		if(dialogContext == null || dialogContext.engineeredItem == null)
		{
			return;
		}
		var itm = dialogContext.engineeredItem;
		LoadItemTexture(itm.Icon);

		StringBuilder titleText = new StringBuilder(100);
		StringBuilder subTitleText = new StringBuilder(100);
		StringBuilder descriptionText = new StringBuilder(500);
		itm.AppendName(titleText);
		Markup.GetNGUI(titleText);
		title.text = titleText.ToString();
		subTitleText.Append(itm.Rarity.GetMarkup());
		itm.AppendSubTitle(subTitleText);
		Markup.GetNGUI(subTitleText);
		subTitle.text = subTitleText.ToString();
		itm.AppendDescription(descriptionText);
		Markup.GetNGUI(descriptionText);
		description.text = descriptionText.ToString();
		
		equipPoints.text = String.Format("{0}",itm.EPCost);
		durability.text = String.Format("{0}%", itm.Durability);
		// The custom format groups thousands, so 1234567 shows as $1,234,567 where the culture
		// uses commas. Zero shows as just $.
		creditValue.text = String.Format("{0:$###,###,###}", itm.ActualCreditValue);

        StringBuilder detailsText = new StringBuilder();
        detailsText.Append("[g]");
        // Every line of the pros gets a [g] prefix and every line of the cons an [r] prefix, not
        // just the first line of each, before Markup.GetNGUI converts the tags.
        detailsText.AppendLine(itm.Pros.Replace("\n", "\n[g]"));
        detailsText.Append("[r]");
        detailsText.AppendLine(itm.Cons.Replace("\n", "\n[r]"));
        Markup.GetNGUI(detailsText);
        
        detailsTextList.Clear();
        detailsTextList.Add(detailsText.ToString());
        // A barSize below 1 means the text is taller than the list, so the scroll bar is shown
        // only then. The list is then scrolled back to the top.
        if(((UIScrollBar)this.detailsTextList.scrollBar).barSize < 1.0f)
        {
            NGUITools.SetActiveSelf(this.detailsTextList.scrollBar.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(this.detailsTextList.scrollBar.gameObject, false);
        }
        detailsTextList.scrollValue = 0;

	}

	private void ResetVisuals()
	{
		if(detailsTextList)
		{
			detailsTextList.Clear();		
		}
		title.text = string.Empty;
		subTitle.text = string.Empty;
		description.text = string.Empty;
		equipPoints.text = string.Empty;
		durability.text = string.Empty;
		creditValue.text = string.Empty;
		
		icon.mainTexture = null;
	}
	
	private void LoadItemTexture(ItemIcon itemIcon)
	{
		// Icons load from Resources under resourcePath, named by the icon value's string form. A
		// missing texture is logged and leaves the current icon texture in place.
		var path = string.Format("{0}/{1}", this.resourcePath, itemIcon);
		var tex = Resources.Load<Texture2D>(path);
		if(tex == null)
		{
			this.LogD(string.Format("did not load {0}", path));
		}
		else
		{
			icon.mainTexture = tex;
		}
	}
	
	private void OnEnable()
	{
		ResetVisuals();
		// Starting from Int32.MinValue makes the comparison in Update pass for any frame the
		// context has recorded.
		_lastUpdateFrame = Int32.MinValue;
	}
	
	private void Update()
	{
		if(dialogContext == null)
		{
			return;
		}
		// The visuals are rebuilt only when the context changed after the frame last drawn here,
		// not every frame. An enable clears the card, so it is drawn again.
		if(_lastUpdateFrame < dialogContext.lastUpdateFrame)
		{
			UpdateVisuals();
			_lastUpdateFrame = Time.frameCount;
		}
	}
	
	private void OnDisable()
	{
		ResetVisuals();
	}
}
