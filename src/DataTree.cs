//DataTree.cs

using UnityEngine;
using System;

/// <summary>
/// Tree of TreeNode records addressed by dotted paths such as "Menu.Title". createRootNode must run
/// before any lookup or add, since every path walk starts from rootNode.
/// </summary>
public class DataTree
{
	public TreeNode rootNode;
	
	public DataTree () {
	}
	
	/// <summary>
	/// Replaces any existing root, so everything added before this call is dropped.
	/// </summary>
	public void createRootNode()
	{
		rootNode = new TreeNode("ROOT");
	}
	
	public TreeNode getRoot()
	{
		return rootNode;
	}
	
	
	/*
		Navigate through the tree as specified and return the last node.
		If get the last node fails but createNonExisting is set to true, the node is created on the fly.
		@param id a path of node ids separated by '.' or ':', optionally starting with ROOT
		@param createNonExistingNodes makes the method create the nodes that don't currently exist in the tree if the path is valid
		@return returns the found node if path is valid, null if incomplete or invalid
	*/
	public TreeNode getNodeAtPath(string id, bool createNonExistingNodes)
	{
		// Stays null unless the whole path resolves. A partial match returns null, never the
		// deepest node reached.
		TreeNode foundNode = null;
		
		// Transform the key to replace all : with .
		id = id.Replace(':', '.');
		
		// ':' has already become '.', so "ROOT:a.b" splits exactly like "ROOT.a.b". An empty id
		// gives one empty segment, and "a..b" an empty middle one; both are looked up as ordinary
		// child ids.
		string[] path = id.Split('.');
			
		bool correctPath = true;
		bool foundLastNode = false;
		
		TreeNode currentNode = rootNode;
	
		int i;
		
		int startId = 0;
		// "ROOT" is skipped only as the first segment; anywhere else it is an ordinary child id.
		// "ROOT.a" and "a" reach the same node.
		if(path.Length>0 && path[0] == "ROOT")
		{
			startId = 1;
		}
		
		// Stops at the first segment that neither matches nor gets created, so later segments are
		// never read.
		for( i = startId ; i < path.Length && correctPath ; i++ )
		{
			// Cleared for each segment; only a match or a creation below keeps the walk going.
			correctPath = false;
			
			if(currentNode.childNodes != null)
			{
				for(int j = 0; j < currentNode.childNodes.Count; j++)
				{
					TreeNode node = currentNode.childNodes[j] as TreeNode;
		 
					// Case-sensitive ordinal match. With duplicate child ids, the first in list
					// order wins.
					if(path[i].Equals (node.id))
					{
						correctPath = true;
						currentNode = currentNode.childNodes[j] as TreeNode;
						break;
					}
				}
			}
			
			// In create mode every segment succeeds, so the rest of the path is built under the
			// first missing node and the result is non-null.
			if(!correctPath && createNonExistingNodes)
			{
				TreeNode newNode = new TreeNode(path[i]);
				currentNode.addChild(newNode);
				
				currentNode = newNode;
				
				correctPath = true;
			}
			
			// if we're on the last node of the path and it's correct, that means we found the node we were looking for
			if(correctPath && i==path.Length-1)
			{
				foundLastNode = true;
			}
		}
		
		// startId == path.Length covers the bare "ROOT" path, which returns the root itself
		// without entering the loop.
		if(foundLastNode || startId == path.Length)
		{
			foundNode=currentNode;
		}
		
		return foundNode;
	}
	
	
	public string getText(string key)
	{
		string anwser = null;
		
		// A missing path gives null; reading never creates nodes.
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getStringData();
		}
		
		return anwser;
	}
	
	public Dialog getDialog(string key)
	{
		Dialog anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getDialogData();
		}
		
		return anwser;
	}
		
	public Character getCharacter(string key)
	{
		Character anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getCharacterData();
		}
		
		return anwser;
	}
	
	public Anim getAnim(string key)
	{
		Anim anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getAnimData();
		}
		
		return anwser;
	}

	

	
	public Map getMap(string key)
	{
		Map anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getMapData();
		}
		
		return anwser;
	}
	
	public MapOccurence getMapOccurence(string fullOccurenceKey)
	{
		MapOccurence anwser = null;
		
		TreeNode node = getNodeAtPath(fullOccurenceKey, false);
		
		if(node!=null)
		{
			anwser = node.getMapOccurenceData();
		}
		
		return anwser;
	}
	
	public MapFaceAnim getMapFaceAnim(string key)
	{
		MapFaceAnim anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getMapFaceAnim();
		}
		
		return anwser;
	}
	
	public int getIntData(string key)
	{
		// A missing path reads as 0, the same as a stored 0, so callers cannot tell the two apart.
		int anwser = 0;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getIntData();
		}
		
		return anwser;
	}

	public TextureAtlas getTextureAtlas(string key)
	{
		TextureAtlas anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getTextureAtlasData();
		}
		
		return anwser;
	}

	public AudioClip getAudioClip(string key)
	{
		AudioClip anwser = null;
		
		TreeNode node = getNodeAtPath(key, false);
		
		if(node!=null)
		{
			anwser = node.getAudioClipData();
		}
		
		return anwser;
	}

	
	/*
		@example setIntData("Random.MyInt", 21);
	*/
	public void setIntData(string _key, int _value)
	{
		// Creates any missing nodes on the way, then overwrites whatever data the node held.
		TreeNode node = getNodeAtPath(_key, true);		
		
		if(node!=null) // if we manage to create that node
		{
			node.setData(_value);
		}
	}
	
	/*
		@example toggleIntData("Random.MyInt");
	*/
	public void toggleIntData(string _key)
	{
		TreeNode node = getNodeAtPath(_key, true);	
					
		if(node!=null) // if we manage to create that node
		{
			int val = node.getIntData();
			
			// Any nonzero value, not only 1, flips to 0; 0 flips to 1.
			int toSet = 1;
			if(val!=0) toSet = 0;
			
			node.setData(toSet);
		}
	}	
	
	public void addData(string id, object data, Type type)
	{
		TreeNode node = getNodeAtPath (id, true);
		
		node.setData(data, type);
	}
	
	
	public void addData(string id, string data)
	{
		TreeNode node = getNodeAtPath (id, true);
		
		node.setData(data);
	}
	
	public void addData(string id, Dialog data)
	{
		TreeNode node = getNodeAtPath (id, true);
		
		node.setData(data);
	}

	
	
	public void addDialog(Dialog _dialog, string _key)
	{
		TreeNode node = getNodeAtPath (_key, true);
	
		if(node!=null)
		{
			node.setData(_dialog);
		}else{
			Debug.LogError("DataTree ERROR: Failed adding Dialog record at path : " + _key);
		}
	}
	
	public void addText(string _text, string _key)
	{
		TreeNode node = getNodeAtPath (_key, true);
			
		if(node!=null)
		{
			node.setData(_text);
		}else{
			Debug.LogError("DataTree ERROR: Failed adding text occurence record at path : " + _key);
		}
	}
	
	public void addMapOccurence(MapOccurence _mapOccurence, string _fullOccurenceKey)
	{
		TreeNode node = getNodeAtPath(_fullOccurenceKey, true);
	
		if(node!=null)
		{
			node.setData(_mapOccurence);
		}
	}
	
	public void addMapFaceAnimSlot(int _animSlot, string _SlotKey)
	{
		TreeNode node = getNodeAtPath(_SlotKey, true);
	
		if(node!=null)
		{
			node.setData(_animSlot);
		}
	}
	
	public void addMapFaceAnim(MapFaceAnim _MapFaceAnim, string _AnimKey)
	{
		TreeNode node = getNodeAtPath(_AnimKey, true);
	
		if(node!=null)
		{
			node.setData(_MapFaceAnim);
		}
	}
	
	public void addTextureAtlas(TextureAtlas _textureAtlas, string _taKey)
	{
		TreeNode node = getNodeAtPath(_taKey, true);
		
		if(node != null)
		{
			node.setData(_textureAtlas);
		}
	}

	public void addAudioClip(AudioClip clip, string key)
	{
		TreeNode node = getNodeAtPath(key, true);

		if(node != null)
		{
			node.setData(clip);
		}
	}

	// ----------------------------------------------------------------------------------
	
	/*
		COPY SECTION
	*/
	public void mergeData(DataTree dataTree)
	{
		if(dataTree!=null && dataTree.rootNode!=null)
		{
			// Merges from the source root with an empty prefix, so source paths land at the same
			// paths here. The true flag is the ignoreNonPersistentData argument that copyBranch
			// takes.
			dataTree.rootNode.mergeTo(this, "" , true);
		}else{
			Debug.Log("Merging with a null tree. Sure is badass autumn shit");
		}
	}
	
	/*
		@param branchPath the path from here the system merge the target data exclude
	*/
	public void copyBranch(DataTree sourceDataTree, string branchPath, bool ignoreNonPersistentData)
	{
		// The branch is looked up in the source without creating it, so a missing branch makes the
		// copy a no-op. branchPath is passed on as the prefix, so the branch keeps its path in
		// this tree.
		TreeNode node = sourceDataTree.getNodeAtPath(branchPath, false);
	
		if(node!=null)
		{
			node.mergeTo(this, branchPath, ignoreNonPersistentData);
		}
	}
	
	public void discardBranch(string branchPath)
	{
		TreeNode node = getNodeAtPath(branchPath, false);

		if(node!=null)
		{
			// The node itself stays in the tree; only its children and its own data go.
			node.removeAllChildren();
			node.clearData();
		}
	}
	
	// ----------------------------------------------------------------------------------
	
	public override string ToString()
	{
		string output = "No node found";
		
		if(rootNode!=null)
		{
			output = rootNode.ToString(0,"");
		}
		
		return output;
	}
	
	public string  ToTextHelper()
	{
		string output = "No node found";
		
		if(rootNode!=null)
		{
			output = rootNode.ToTextHelper(0,"");
		}
		
		return output;
	}
	
	public void  ToTreeSave(TreeSave save)
	{	
		if(rootNode!=null)
		{
			rootNode.ToTreeSave("", save);
		}
		
		// Logs the save even when the root is null and nothing was written to it.
		Debug.Log(save.ToString());
	}
	
	// reccursive function that count all node with data on the tree
	public int getNodeWithDataCount()
	{
		int nodeCount = 0;
		
		if(rootNode!=null)
		{
			nodeCount = rootNode.getNodeWithDataCount();
		}
		
		return nodeCount;
	}
	
	public static DataTree ImportTexts(string textAssetPath, string languageCode)
	{
		// First we grab the text file
		string assetPath = textAssetPath + "." + languageCode;
		
		// The asset name is the path plus "." plus the language code, e.g. "Texts/Dialogs" with
		// "en" loads "Texts/Dialogs.en".
		string text = FileIOManager.LoadAssetText(assetPath);
		
		// We create the data tree
		DataTree dataTree = new DataTree();
		// The root is created even when the file is missing, so callers always get a usable,
		// possibly empty, tree.
		dataTree.createRootNode();

		if(text == null)
		{
			Debug.LogWarning("Data forest helper not found : " + assetPath);
		}else{
			// Lines are split on '\n' only; the '\r' of CRLF files stays on the line until it is
			// trimmed below.
			string[] lines = text.Split('\n');
			
			int lineCount = lines.Length;
			
			for(int i=0; i<lineCount; i++)
			{
				// we try to get an idea of the string
				int firstSeparator = lines[i].IndexOf('|');
				
				// case there is a valid separator
				if(firstSeparator!=-1 && firstSeparator+1!=lines[i].Length)
				{
					// Splits at the first '|', so the data part may itself contain '|'. For
					// example, "Menu.Title|Play\r" gives key "Menu.Title" and data "Play". The key
					// is not trimmed, so spaces stay in the ids.
					string key = lines[i].Substring(0, firstSeparator);
					int lenOfSub = lines[i].Length - firstSeparator - 1;
					string data = lines[i].Substring(firstSeparator+1, lenOfSub);
					
					// remove the return characters at the end
					data = data.TrimEnd(new char[]{'\r','\n'});
					
					bool createKey = true;
					
					// The key path is created even when the data turns out empty. For example, a
					// line "A.B|\r" leaves a node with no data at A.B.
					TreeNode node = dataTree.getNodeAtPath(key,createKey);
					
					if(data != string.Empty)
					{
						node.setData(data);
					}
				}
			}
		}
	
		return dataTree;
	}	
}
