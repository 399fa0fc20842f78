/*
 * Stores a tree of nodes addressed by dot-joined id paths. Each node holds either one typed value
 * (string, int or Dialog) tagged by persistentType, or an untyped object in a private field tagged
 * None. The recursive methods walk childNodes depth first and extend the path with each child's
 * id, in order to print the tree, count nodes with data, copy values into a DataTree, or flatten
 * string and int values into a TreeSave. TreeSave keeps those values as path/value entries, and
 * ToDataTree writes them back to the nodes at those paths, so a save and load round trip keeps
 * only string and int values.
 */
using UnityEngine;
using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class TreeNode
{
    public System.String id;
    /// <summary>
    /// Holds TreeNode children; every reader casts each element back with as TreeNode.
    /// </summary>
    public System.Collections.ArrayList childNodes;

    /// <summary>
    /// Set by setData only when the given type is not string, int or Dialog. The typed getters
    /// below read it with an as cast, so a stored object of another type yields null.
    /// </summary>
    private System.Object data;
	//instead of using the Object data, we add the possibility to directly store typed data
	//that can be serialized when asked, and set to 0 / null when not persistent
	public int intData;
	public System.String stringData;
	public Dialog dialogData;
	public AudioClip audioClipData;
    /// <summary>
    /// Decides which field counts as the node's value; None means the private data field.
    /// </summary>
    public PersistentTreeNodeType persistentType = PersistentTreeNodeType.String;

    //////////////////////////////////////////////////////////
    /// constructor
    //////////////////////////////////////////////////////////
    public TreeNode()
    {
    }

    /// <summary>
    /// Only this constructor creates childNodes. After the parameterless one it stays null, which
    /// the count, lookup, removal and recursive methods treat as no children.
    /// </summary>
    public TreeNode(System.String _id)
    {
        id = _id;
        childNodes = new System.Collections.ArrayList();
    }

    //////////////////////////////////////////////////////////
    /// ToString
    //////////////////////////////////////////////////////////
    public override System.String ToString()
    {
        // This text is kept when no branch matches, such as type None with null data; a String
        // node with null stringData returns null instead.
        System.String output = "empty node.";
		if (persistentType == PersistentTreeNodeType.String)
		{
			output = stringData;
		}
		else if (persistentType == PersistentTreeNodeType.Dialog)
		{
			output = dialogData.ToString();
		}
		else if (persistentType == PersistentTreeNodeType.Int)
		{
			// Concatenating with an empty string formats the int, so 42 gives "42".
			output = string.Empty + intData;
		}
		else if (data != null)
            output = data.ToString();

        return (output);
    }

	//////////////////////////////////////////////////////////
    /// IsPersistent
    //////////////////////////////////////////////////////////
	public System.Boolean IsPersistent()
	{
		return !(persistentType == PersistentTreeNodeType.None);
	}

	//////////////////////////////////////////////////////////
    /// HasPersistentData
    //////////////////////////////////////////////////////////
	public System.Boolean HasPersistentData()
	{
		bool output = false;
		
		if (IsPersistent())
		{
			// An Int node always counts, because an int cannot be null, so a node holding 0 still
			// reports data.
			output = (persistentType == PersistentTreeNodeType.String && stringData != null) ||
					 (persistentType == PersistentTreeNodeType.Dialog && dialogData != null) ||
					 (persistentType == PersistentTreeNodeType.Int);
		}

		return output;
	}

    //////////////////////////////////////////////////////////
    /// HasData
    //////////////////////////////////////////////////////////
    public System.Boolean HasData()
    {
        // Same rule as HasPersistentData, plus a None node whose object is not null. After
        // clearData, for example, this returns false even if stringData still holds text.
        return ((persistentType == PersistentTreeNodeType.None && data != null) ||
				(persistentType == PersistentTreeNodeType.String && stringData != null) ||
				(persistentType == PersistentTreeNodeType.Dialog && dialogData != null) ||
				(persistentType == PersistentTreeNodeType.Int));
    }

    //////////////////////////////////////////////////////////
    /// getData
    //////////////////////////////////////////////////////////

	public System.String getStringData()
	{
		return (stringData);
	}

	public Dialog getDialogData()
	{
		return (dialogData);
	}

	public Anim getAnimData()
	{
		return (data as Anim);
	}

	public int getIntData()
	{
		return (intData);
	}

	public Character getCharacterData()
	{
		return (data as Character);
	}

	public Map getMapData()
	{
		return (data as Map);
	}

	public MapFaceAnim getMapFaceAnim()
	{
		return (data as MapFaceAnim);
	}

	public TextureAtlas getTextureAtlasData()
	{
		return (data as TextureAtlas);
	}

	public MapOccurence getMapOccurenceData()
	{
		return (data as MapOccurence);
	}

	public AudioClip getAudioClipData()
	{
		return (data as AudioClip);
	}

    //////////////////////////////////////////////////////////
    /// setData
    //////////////////////////////////////////////////////////
    /// 

	public void setData(System.Object _data, System.Type type)
	{
		// The branch is chosen by the type argument, not by the runtime type of _data, so
		// setData("x", typeof(object)) stores the string as untyped data tagged None.
		if (type == typeof(string))
		{
			stringData = (_data as System.String);
			persistentType = PersistentTreeNodeType.String;
		}
		else if (type == typeof(int))
		{
			// Unboxing a null or non-int object here throws.
			intData = (int)_data;
			persistentType = PersistentTreeNodeType.Int;
		}
		else if (type == typeof(Dialog))
		{
			dialogData = (_data as Dialog);
			persistentType = PersistentTreeNodeType.Dialog;
		}
		else
		{
			persistentType = PersistentTreeNodeType.None;
			data = _data;
		}
	}

	public void setData(AudioClip clip)
	{
		// The clip goes to the untyped field, so it is read back through getAudioClipData.
		setData (clip as System.Object, typeof(AudioClip));
	}

	public void setData(Map _data)
	{
		setData (_data as System.Object, typeof(Map));
	}

	public void setData(MapOccurence _data)
	{
		setData (_data as System.Object, typeof(MapOccurence));
	}
	
	public void setData(MapFaceAnim _data)
	{
		setData (_data as System.Object, typeof(MapFaceAnim));
	}

	public void setData(System.String _data)
	{
		setData (_data as System.Object, typeof(System.String));
	}

	public void setData(Dialog _data)
	{
		setData (_data as System.Object, typeof(Dialog));
	}

	public void setData(Anim _data)
	{
		setData (_data as System.Object, typeof(Anim));
	}

	public void setData(System.Int32 _data)
	{
		setData (_data as System.Object, typeof(System.Int32));
	}

	public void setData(Character _data)
	{
		setData (_data as System.Object, typeof(Character));
	}

	public void setData(TextureAtlas _data)
	{
		setData (_data as System.Object, typeof(TextureAtlas));
	}

	public void clearData()
	{
		// typeof(Object) falls into the last branch, which leaves type None with null data, so
		// HasData and IsPersistent both become false.
		setData(null, typeof(System.Object));
	}

    //////////////////////////////////////////////////////////
    /// childNodes
    //////////////////////////////////////////////////////////
    public void addChild(TreeNode childNode)
    {
        childNodes.Add(childNode);
    }

    public void removeAllChildren()
    {
        if (childNodes != null)
        {
            childNodes.Clear();
        }
    }

	public void removeChildAt(int rank)
	{
		if (childNodes != null)
		{
			// Ranks at or past the end are ignored.
			if (childNodes.Count > rank)
			{
				childNodes.RemoveAt(rank);
			}
		}
	}

    public System.Int32 getChildCount()
    {
        System.Int32 output = 0;
        if (childNodes != null)
        {
            output = childNodes.Count;
        }
        return (output);
    }

    public TreeNode getChild(System.Int32 rank)
    {
        if (childNodes != null)
        {
            // A rank out of range gives null rather than an exception.
            if ((rank >= 0) && (rank < childNodes.Count))
            {
                return (childNodes[rank] as TreeNode);
            }
        }
        return (null);
    }


    //////////////////////////////////////////////////////////
    /// toString functions
    //////////////////////////////////////////////////////////
    public String ToString(System.String path)
    {
        return ToString(path, true);
    }
    public String ToString(System.Int32 depth, System.String path)
    {
        return ToString(depth, path, true);
    }

    public String ToString(System.String path, System.Boolean appendData)
    {
        // Produces "path|value" followed by a newline, or only the path line when appendData is
        // false.
        System.String output = path;

        if (appendData)
        {
            output = output + "|" + ToString();
        }

        output += "\n";

        return (output);
    }

    public String ToString(System.Int32 depth, System.String path, Boolean appendData)
    {
        System.String output = System.String.Empty;

        // Depth 0 marks the start, so no leading dot is added; a chain ROOT, A, B gives ROOT.A.B.
        if (depth != 0)
        {
            path += ".";
        }

        path += id;
        // Only leaves print a line, so the values of inner nodes never appear. A ROOT with one
        // child A holding "hi" prints "ROOT.A|hi".
        if ((childNodes == null) || (childNodes.Count == 0))
        {
			output += ToString(path, appendData);
        }

        if (childNodes != null)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                TreeNode tc = childNodes[i] as TreeNode;
				output += tc.ToString(depth + 1, path, appendData);
            }
        }

        return (output);
    }

	public System.String ToTextHelper(System.String path)
	{
		System.String output = path + "|" + stringData + "\n";
		return (output);
	}

	public String ToTextHelper(System.Int32 depth, System.String path)
	{
		System.String output = System.String.Empty;
		
		if (depth != 0)
		{
			path += ".";
		}

		path += id;

		// Unlike ToString, every node with a non-null string is printed, inner nodes included, and
		// int or Dialog values are skipped.
		if (persistentType == PersistentTreeNodeType.String && stringData != null)
		{
			output += ToTextHelper(path);
		}

		
		if (childNodes != null)
		{
			for (int i = 0; i < childNodes.Count; i++)
			{
				TreeNode tc = childNodes[i] as TreeNode;
				output += tc.ToTextHelper(depth + 1, path);
			}
		}
		
		return (output);
	}

	public void ToTreeSave(System.String path, TreeSave save)
	{
		// The test on an empty path replaces the depth test, so the first call passes an empty
		// path; "" then ROOT then A gives "ROOT.A".
		if (path.Length > 0)
		{
			path += ".";
		}

		path += id;

		// Only string and int values reach the save; Dialog nodes and untyped data are left out.
		if (persistentType == PersistentTreeNodeType.String && stringData != null)
		{
			save.m_TextNodes.Add(new TextNodeSave(path, stringData));
		}
		else if (persistentType == PersistentTreeNodeType.Int)
		{
			save.m_IntNodes.Add(new IntNodeSave(path, intData));
		}
		
		if (childNodes != null)
		{
			foreach (TreeNode tc in childNodes)
			{
				tc.ToTreeSave(path, save);
			}
		}
	}

    public int getNodeWithDataCount()
    {
        int output = 0;

        // Counts this node and every descendant for which HasData is true.
        if (HasData())
        {
            ++output;
        }

        if (childNodes != null)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                TreeNode tc = childNodes[i] as TreeNode;

                output += tc.getNodeWithDataCount();
            }
        }
        return (output);
    }

    //////////////////////////////////////////////////////////
    /// merging functions
    //////////////////////////////////////////////////////////
	public void mergeTo(DataTree dataTree, string curPath, bool ignoreNonPersistentData)
	{
		// An empty path is accepted only at a node whose id is ROOT, which then starts the path.
		// Any other starting node logs an error and merges nothing, not even its children.
		if (curPath == string.Empty)
		{
			if (id.Equals("ROOT"))
			{
				curPath = id;
			}
			else
			{
				Debug.LogError("Trying to merge a data branch into a tree, but current path is unknown.");
				return;
			}
		}

		//we want to add data, but can restrict to persistent data only
		if (ignoreNonPersistentData || IsPersistent())
		{
			// When ignoreNonPersistentData is true, only String, Dialog and Int nodes that hold
			// data are added, and untyped nodes are skipped. When it is false, typed nodes still
			// take this branch and untyped objects go to the else branch below.
			if (IsPersistent() && HasPersistentData())
			{
				if (persistentType == PersistentTreeNodeType.String)
				{
					dataTree.addData(curPath, stringData, typeof(string));
				}
				else if (persistentType == PersistentTreeNodeType.Dialog)
				{
					dataTree.addData(curPath, dialogData, typeof(Dialog));
				}
				else if (persistentType == PersistentTreeNodeType.Int)
				{
					dataTree.addData(curPath, intData, typeof(int));
				}
			}
		}
		else if (HasData())
		{
			// The object's runtime type is passed, so a Map stored here is added as typeof(Map).
			dataTree.addData(curPath, data, data.GetType());
		}


		//recurrence of merge process
		if (childNodes != null)
		{
			for (int i = 0; i < childNodes.Count; i++)
			{
				TreeNode tc = childNodes[i] as TreeNode;
				// Each child's path is the parent's path plus a dot and the child's id, the same
				// path shape that ToString prints.
				tc.mergeTo(dataTree, curPath + "." + tc.id, ignoreNonPersistentData);
			}
		}
	}
}


/// <summary>
/// IntNodeSave: Stores a path / value pair for initializing an int value.
/// </summary>
public class IntNodeSave : ManifestResourceData
{
	public int m_Value;
	public string m_Path = string.Empty;

	public override string[] DataSaveMembers()
	{
		// These names are plain strings that the compiler does not check, so renaming m_Path or
		// m_Value leaves them out of date.
		string[] members = { "m_Path", "m_Value" };
		return members;
	}
	
	public IntNodeSave() { }
	
	public IntNodeSave(string path, int val)
	{
		m_Path = path;
		m_Value = val;
	}
	
	public override string ToString()
	{
		// Formats as Int|path|value, for example Int|ROOT.A|3.
		return ("Int|" + m_Path + '|' + m_Value);
	}
}

/// <summary>
/// TextNodeSave: Stores a path / value pair for initializing a text value.
/// </summary>
public class TextNodeSave : ManifestResourceData
{
	public string m_Path = string.Empty;
	public string m_Value = string.Empty;
	
	public override string[] DataSaveMembers()
	{
		string[] members = { "m_Path", "m_Value" };
		return members;
	}
	
	public TextNodeSave() { }
	
	public TextNodeSave(string path, string val)
	{
		m_Path = path;
		m_Value = val;
	}
	
	public override string ToString()
	{
		return ("Text|" + m_Path + '|' + m_Value);
	}
}

/// <summary>
/// TreeSave: Stores the data in a save-friendly format.
/// </summary>
public class TreeSave : ManifestResourceData
{
	public List<TextNodeSave> m_TextNodes = new List<TextNodeSave>();
	public List<IntNodeSave> m_IntNodes = new List<IntNodeSave>();
	
	public TreeSave() : base() { }
	
	/// <summary>
	/// Each entry is copied into a new object, so later edits to the copy's entries do not change
	/// the source save.
	/// </summary>
	public TreeSave(TreeSave save) : base()
	{
		foreach (IntNodeSave node in save.m_IntNodes)
		{
			m_IntNodes.Add(new IntNodeSave(node.m_Path, node.m_Value));
		}
		
		foreach (TextNodeSave node in save.m_TextNodes)
		{
			m_TextNodes.Add(new TextNodeSave(node.m_Path, node.m_Value));
		}
	}
	
	public override string[] DataSaveMembers()
	{
		string[] members = { "m_TextNodes", "m_IntNodes" };
		return members;
	}
	
	public void Clear()
	{
		m_TextNodes.Clear();
		m_IntNodes.Clear();
	}
	
	/// <summary>
	/// Initializes a data tree to have the values specified inside this save-friendly format.
	/// </summary>
	/// <param name="tree">The tree that needs initialized</param>
	public void ToDataTree(DataTree tree)
	{
		if (tree != null)
		{
			foreach (IntNodeSave node in m_IntNodes)
			{
				// Int entries are written before text entries. setData picks the int or string
				// overload from the field's type, so each node ends up tagged Int or String.
				TreeNode treeNode = tree.getNodeAtPath(node.m_Path, true);
				treeNode.setData (node.m_Value);
			}

			foreach (TextNodeSave node in m_TextNodes)
			{
				TreeNode treeNode = tree.getNodeAtPath(node.m_Path, true);
				treeNode.setData (node.m_Value);
			}
		}
	}
	
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		
		// Int lines come before text lines, one entry per line, in the Int|… and Text|… formats
		// above.
		foreach (IntNodeSave sn in m_IntNodes)
		{
			builder.AppendLine (sn.ToString());
		}
		
		foreach (TextNodeSave sn in m_TextNodes)
		{
			builder.AppendLine (sn.ToString());
		}
		
		return (builder.ToString());
	}
}
