/*
 * A generic scroll view that fills itself with one pooled card per item of its context and
 * rebuilds when the context reports a change. RefreshView rebuilds at once and also sets a flag,
 * so the coroutine started in OnEnable rebuilds again on a later frame and resets the scroll
 * position once more. Subclasses decide how a spawned card is set up and what layout step follows
 * the build.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TheInfiniteBlack.Library.Items;
using TheInfiniteBlack.Unity;
using TheInfiniteBlack.Unity.UI;
using UnityEngine;

public abstract class GeneralScrollViewBase<T1, T2> : MonoBehaviour
where T2 : IGeneralScrollViewContext<T1>
{
	public Transform prefItemCard;

	public UIScrollView cardScrollView;

	public SpawnPool cardSpawnPool;

	public T2 context;

	/// <summary>
	/// Set by RefreshView and cleared by the coroutine after its deferred rebuild.
	/// </summary>
	private bool _refreshView;

	protected abstract GeneralScrollViewCardBase InitializeCard(Transform spawnedTrans, T1 item);

	protected abstract void OnRefreshView();

	protected virtual void CreateCards()
	{
		foreach (T1 item in this.context.items)
		{
			var tempItem = item;
			// Each spawn takes a card built from prefItemCard out of the pool. Clear despawns them
			// all, so cards are reused between rebuilds.
			Transform spawnedTrans = this.cardSpawnPool.Spawn(this.prefItemCard);
			var card = this.InitializeCard(spawnedTrans, tempItem);
			card.Refresh();
		}
	}

	[ContextMenu("RefreshView")]
	public void RefreshView()
	{
		// A context that reports no change leaves the current cards as they are.
		if (!this.context.hasChanged)
		{
			return;
		}
		this.LogD("Context Has Changed");

		this._refreshView = true;
		this.Clear();
        // The position is reset before cards are made and again after the subclass's layout step.
        this.cardScrollView.ResetPosition();
		this.CreateCards();
		this.OnRefreshView();
        this.cardScrollView.ResetPosition();
	}

	[ContextMenu("Dump Context Items")]
	public void DumpContextItems()
	{
		this.LogD(string.Format("Context Count: {0}", this.context.items.Count()));
		foreach (T1 item in this.context.items)
		{
			this.LogD(string.Format("{0}", item.ToString()));
		}
	}

	public virtual void Clear()
	{
		this.cardSpawnPool.DespawnAll();
	}

	protected virtual void Awake()
	{
		if (!this.cardSpawnPool)
		{
			this.cardSpawnPool = this.GetComponentInChildren<SpawnPool>();
		}
	}

	protected virtual void OnEnable()
	{
		StartCoroutine(RefreshViewCoroutine());
	}

	protected virtual void OnDisable()
	{
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator RefreshViewCoroutine()
	{
		while (true)
		{
			// yield return 1 waits one frame, so the flag is checked once per frame while the
			// object is enabled. Disabling stops the coroutine, and OnEnable starts a new one.
			yield return 1;
			if (!this._refreshView)
			{
				continue;
			}

			this.Clear();
			this.CreateCards();
			this.OnRefreshView();
			this.cardScrollView.ResetPosition();
			this._refreshView = false;
			yield return 1;
		}
	}
}
public abstract class GeneralItemScrollViewBase<T> : GeneralScrollViewBase<EquipmentItem, T>
where T : IItemScrollViewContext
{
	public UITable cardTableRoot;

	protected override void OnRefreshView()
	{
		// UITable lays the cards out again on its next update rather than immediately.
		this.cardTableRoot.repositionNow = true;
	}

	protected override GeneralScrollViewCardBase InitializeCard(Transform cardTrans, EquipmentItem item)
	{
		var equipCard = cardTrans.GetComponent<EquipmentItemCardBase>();
		// The card receives the context's viewContext, which decides which buttons it shows.
		equipCard.InitializeCard(item, this.context.viewContext);
		return equipCard;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Resources.UnloadUnusedAssets();
	}
}
