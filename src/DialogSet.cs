/*
 * Keeps an ordered, saved list of dialog items and a separate unsaved cache of the ones available
 * now. EvaluateAvailableItems rebuilds that cache by asking each item IsAvailable.
 * AvailableItemCountGet and AvailableItemGet read only the cache, so call it again after the list
 * or game state changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogSet : ManifestSerializable
{
	public List<DialogItem> ma_DialogItem = new List<DialogItem>();
	
	private		List<DialogItem> ma_AvailableItem = new List<DialogItem>();
	
	// ####     Constructor -Destructor ############################################
	
	public DialogSet(){}
	
	public override string[]	DataSaveMembers()
	{
		return new string[]{"ma_DialogItem"};
	}	
	
	
	
	
	// ####     Methods ################################################################
	
	public void RemoveItem(int rank)
	{
		if(rank >= 0 && rank < ma_DialogItem.Count)
		{
			ma_DialogItem.RemoveAt(rank);
		}
	}
	
	public int GetItemCount()
	{
		return ma_DialogItem.Count;
	}

	
	public void EvaluateAvailableItems()
	{
		// Clearing first keeps repeated evaluations from stacking duplicates.
		ma_AvailableItem.Clear();
		
		int itemCount = GetItemCount();
		
		if(itemCount > 0)
		{
			for(int i=0; i<itemCount; i++)
			{
				DialogItem item = GetItem(i);
				
				if(item != null && item.IsAvailable() == true)
				{
					ma_AvailableItem.Add(item);
				}
			}
		}
	}
	
	public int AvailableItemCountGet()
	{
		int count = 0;
		
		if(ma_AvailableItem != null)
		{
			count = ma_AvailableItem.Count;
		}
		
		return count;
	}
	
	public DialogItem AvailableItemGet(int rank)
	{
		int count = AvailableItemCountGet();
		
		DialogItem item = null;
		
		if(rank >= 0 && rank < count)
		{
			item = ma_AvailableItem[rank];
		}
		
		return item;
	}
	
	/// <summary>
	/// Unlike RemoveItem, this indexes straight into the list, so the caller must pass a rank in
	/// range.
	/// </summary>
	public DialogItem GetItem(int rank)
	{
		return ma_DialogItem[rank];
	}
	
	public void AddItem()
	{
		DialogItem item = new DialogItem();
		
		ma_DialogItem.Add(item);
	}
	
	/// <summary>
	/// Finds the item by reference and swaps it with one neighbour. Moving the first item up or the
	/// last down does nothing. An item not in the set only logs a warning.
	/// </summary>
	public void MoveItem(DialogItem itemToMove, bool b_MoveUp)
	{
		int toolCount = ma_DialogItem.Count;
		int itemRank = -1;
		
		for(int i=0; i<toolCount && itemRank == -1; i++)
		{
			if(itemToMove == ma_DialogItem[i])
			{
				itemRank = i;
			}
		}
		
		if(itemRank!=-1)
		{
			DialogItem swapItem = null;
			
			if(b_MoveUp)
			{
				if(itemRank>0)
				{
					swapItem = ma_DialogItem[itemRank-1];
					
					ma_DialogItem[itemRank-1] = itemToMove;
					ma_DialogItem[itemRank] = swapItem;
				}
			}else{
				if(itemRank<ma_DialogItem.Count-1)
				{
					swapItem = ma_DialogItem[itemRank+1];
					
					ma_DialogItem[itemRank+1] = itemToMove;
					ma_DialogItem[itemRank] = swapItem;
				}
			}
		}else{
			Debug.LogWarning("This item " + itemToMove + " does not belong to the set it's trying to move into");
		}
	}
}
