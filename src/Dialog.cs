using UnityEngine;
using System.Collections;
using System;

/* 
	Represent a dialog instance (text, text animation states ...)
*/

[Serializable]
public class Dialog
{
	// serialized because it's the only way to serialize a script contained in a file that inherit other scripts
	[SerializeField] public DialogNode[] dialogNodes;
	
	public string[] rules;
	
	public string baseKey = string.Empty;
	
	
	public Dialog(){}
	
	public Dialog(string _baseKey)
	{
		setBaseKey(_baseKey);
	}
	
	public override string ToString()
	{
		string output = string.Empty;
		
		for(int i=0; i<getNodeCount(); i++)
		{
			output += dialogNodes[i].ToString();
			
			// The "@" goes only between nodes, never after the last, and no nodes gives an empty
			// string.
			if(i<dialogNodes.Length-1) output += "@";
		}
		
		return output;
	}
	
	public void setBaseKey(string _baseKey)
	{
		baseKey = _baseKey;
	}
	
	public string getBaseKey()
	{
		return baseKey;
	}
	
	public void addRule(string rule)
	{
		int oldCount = getRuleCount();
		
		rules = Utils.ResizeStaticArray(rules, typeof(string), oldCount + 1) as string[];
		// The array has just grown by one, so oldCount is now the last index.
		rules[oldCount] = rule;
	}
	
	public int getRuleCount()
	{
		int count = 0;
		
		if(rules!=null)
		{
			count = rules.Length;
		}
		
		return count;
	}
	
	public string getRule(int rank)
	{
		string requireTokenLine = string.Empty;
					
		// A rank out of range, or no rules at all, yields an empty string rather than throwing.
		if(rank<getRuleCount() && rank>=0)
		{
			requireTokenLine = rules[rank];
		}
		
		return requireTokenLine;
	}
	
	public string getDialogKey()
	{
		return "DIALOG." + baseKey;
	}
	
	// Find a full specified specific node
	public DialogNode getNode(string subKey)
	{
		DialogNode node = null;
		
		// An empty subKey or "-1" never matches. Otherwise the first node with that subKey wins.
		if(subKey != string.Empty && subKey != "-1")
		{	
			int count = getNodeCount();
			for(int i=0; i<count && node == null; i++)
			{
				if(dialogNodes[i] != null && dialogNodes[i].getSubKey() == subKey)
				{
					node = dialogNodes[i];
				}
			}
		}
		
		return node;
	}

	
	public DialogNode getNode(int nodeId)
	{
		if(dialogNodes!=null && nodeId >=0 && nodeId < dialogNodes.Length)
		{
			return dialogNodes[nodeId];
		}else{
			return null;
		}
	}
	
	public DialogNode getFirstNode()
	{
		return getNode(0);
	}
	
	public int addNode(DialogNode dialogNode)
	{
		// Growing by one keeps the existing nodes at the front, so the new node goes into the last
		// slot.
		setNodeCount(getNodeCount() + 1);
		
		dialogNodes[getNodeCount() - 1] = dialogNode;
		
		// This returns the index the node was stored at, which is the new count minus one.
		return dialogNodes.Length - 1;
	}
	
	// This is used to copy the nodes content into an array, by reference of course
	// used for save rearranged node
	public ArrayList saveToArray()
	{
		int i	= 0;
		ArrayList outputArray	= null;
		
		if(dialogNodes!=null)
		{
			outputArray = new ArrayList();
			
			for(i=0; i<dialogNodes.Length; i++)
			{
				if(dialogNodes[i]!=null)
				{
					outputArray.Add(dialogNodes[i]);
				}
			}
		}
		
		return outputArray;
	}
	
	// Restor an array that was made with the methude above
	public void restoreArray(ArrayList array)
	{
		if(dialogNodes!=null && array!=null)
		{
			for(int i=0; i<dialogNodes.Length && i<array.Count; i++)
			{
				dialogNodes[i] = array[i] as DialogNode;
			}
		}
	}
	
	// Fill every null entry of the list with a new node
	public void fillBlankNodes()
	{
		int i	= 0;
		
		if(dialogNodes!=null)
		{
			for(i=0; i<dialogNodes.Length; i++)
			{
				if(dialogNodes[i]==null)
				{
					dialogNodes[i] = new DialogNode();
				}
			}
		}
	}
	
	
	public void setNode(int nodeId, DialogNode dialogNode)
	{
		if(dialogNodes!=null && nodeId >=0 && nodeId < dialogNodes.Length)
		{
			dialogNodes[nodeId] = dialogNode;
		}
	}
	
	/// <summary>
	/// Nulls are dropped when backing up, so surviving nodes move to the front: [A, null, B]
	/// resized to 4 becomes [A, B, new, new]. Shrinking drops trailing nodes, and no entry is null
	/// afterwards.
	/// </summary>
	public void setNodeCount(int nodeCount)
	{	
		// backup our data if we have some
		ArrayList backup = saveToArray();

		// Instantiate a new value and put it into the current object
		dialogNodes = new DialogNode[nodeCount];

		// Put back our data into the new array
		restoreArray(backup);		
		
		// completes the table with nodes to avoid null exceptions if you want to add nodes in different order
		fillBlankNodes();
	}
	
	public int getNodeCount()
	{
		int count = 0;
		
		if(dialogNodes!=null)
		{
			count = dialogNodes.Length;
		}
		
		return count;
	}
	
	
}
