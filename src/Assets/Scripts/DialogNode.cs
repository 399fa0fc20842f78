/*
 * Holds one dialog node: its subKey, type, speaker key, ordered text keys, optional outcome and
 * how the next node is chosen. The next-node choice is one flat string array whose layout depends
 * on m_ChildSelectionType. It holds a single subKey for NodeSubKey, or consecutive pairs for
 * RuleBranch and PlayerChoice (a rule or choice text key, then the target subKey). The safe
 * setters keep a node to one kind, and the typed getters log an error and return an empty string
 * when asked for the wrong kind.
 */
using UnityEngine;

public class DialogNode {
	
	public string[] ma_TextKey = null;
	
	public string m_SubKey = string.Empty;
	public string m_SpeakerKey = string.Empty;
	
	public ChildSelectionType m_ChildSelectionType;
	/// <summary>
	/// Layout for two player choices: choiceKey0, subKey0, choiceKey1, subKey1.
	/// </summary>
	public string[] m_ChildSelection = null;

	public bool m_SetOutcome = false;
	public string m_Outcome;

	public DialogNodeType m_Type;

	public DialogNode() {
		
	}
	
	public DialogNode(string subKey) {
		setSubKey(subKey);
	}
	
	public void setNodeType(DialogNodeType type) {
		m_Type = type;
	}
	
	public DialogNodeType getNodeType() {
		return m_Type;
	}
	
	public void setChildSelectionType(ChildSelectionType childSelType) {
		m_ChildSelectionType = childSelType;
	}
	
	public ChildSelectionType getChildSelectionType() {
		return m_ChildSelectionType;
	}
	
	/// <summary>
	/// An empty selection adopts the new type; a non-empty one accepts only the same type, so a
	/// branch cannot be added to a node that already has choices or a single child.
	/// </summary>
	public bool safeChildSelectionTypeSet(ChildSelectionType type) {
		bool r=false;
		if (m_ChildSelection == null || m_ChildSelection.Length == 0) {
			m_ChildSelectionType = type;
			r = true;			
		} else { 
			if (m_ChildSelectionType == type) {
				r=true;
			}
		} return r;
	}
	
	public void childSelectionPush(string string_0, string string_1) {
		int prevLength = Utils.StaticArraySafeGetLength(m_ChildSelection);
		// Grows the array by one pair and writes the pair into its last two slots; a null array
		// counts as length 0.
		m_ChildSelection = Utils.ResizeStaticArray(m_ChildSelection,typeof(string),prevLength+2) as string[];
		m_ChildSelection[prevLength] = string_0;
		m_ChildSelection[prevLength+1] = string_1;		
	}
	
	public bool childSelectionSafePush(ChildSelectionType type,string string_0, string string_1) {
		bool r = safeChildSelectionTypeSet(type);
		if (r) {
			childSelectionPush(string_0,string_1);
		} return r;
	}
	
	public bool addBranch(string rule,string subKey) {
		return childSelectionSafePush(ChildSelectionType.RuleBranch,rule,subKey);					
	}
	
	public bool addPlayerChoice(string choiceTextKey,string subKey) {
		return childSelectionSafePush(ChildSelectionType.PlayerChoice,choiceTextKey,subKey);						
	}
	
	/// <summary>
	/// Returns 0 unless the node holds rule branches; each branch takes two slots.
	/// </summary>
	public int getBranchCount() {
		int r = 0;
		if (m_ChildSelectionType == ChildSelectionType.RuleBranch) {
			if (m_ChildSelection != null) {
				r = m_ChildSelection.Length/2;
			}
		} return r;
	}
	
	public bool childSelectionTypeCheck(ChildSelectionType type) {
		bool r = (m_ChildSelectionType == type);
		if (!r) {
			Debug.LogError("DialogNode.childSelectionTypeCheck has failed. This denotes corrupted data or shitfaced code and such joyful horrible terrorities.");
		} return r;
	}
		
	public int getPlayerChoiceCount() {
		int r = 0;
		if (m_ChildSelectionType == ChildSelectionType.PlayerChoice) {
			if (m_ChildSelection != null) {
				r = m_ChildSelection.Length/2;
			}
		} return r;
	}
	
	/// <summary>
	/// Rank 2 with member 1 gives index 5, the target subKey of the third pair; an index past the
	/// end returns an empty string.
	/// </summary>
	public string childSelStringPairStringGet(int rank,int pairMember) {
		// Translating rank into table index
		int implicitIndex = (rank*2)+pairMember;
		string r = string.Empty;
		if (m_ChildSelection != null && implicitIndex < m_ChildSelection.Length) {
			r = m_ChildSelection[implicitIndex];
		} return r;
	}

	public string getBranch_Rule(int rank) {
		string r = string.Empty;
		if (childSelectionTypeCheck(ChildSelectionType.RuleBranch)) {
			r = childSelStringPairStringGet(rank,0);
		} return r;
	}

	public string getBranch_SubKey(int rank) {
		string r = string.Empty;
		if (childSelectionTypeCheck(ChildSelectionType.RuleBranch)) {
			r = childSelStringPairStringGet(rank,1);
		} return r;
	}
	
	public string getPlayerChoice_TextKey(int rank) {
		string r = string.Empty;
		if (childSelectionTypeCheck(ChildSelectionType.PlayerChoice)) {
			r = childSelStringPairStringGet(rank,0);
		} return r;
	}

	public string getPlayerChoice_SubKey(int rank) {
		string r = string.Empty;
		if (childSelectionTypeCheck(ChildSelectionType.PlayerChoice)) {
			r = childSelStringPairStringGet(rank,1);
		} return r;
	}
	

	/// <summary>
	/// Succeeds only on a node with no child selection yet. Otherwise it returns false and changes
	/// nothing, which is why the parser's auto-child link leaves nodes with branches or choices as
	/// they are.
	/// </summary>
	public bool setChild(string subKey) {
		bool r=false;
		if (m_ChildSelection == null || m_ChildSelection.Length == 0) {
			r=true;
			m_ChildSelectionType = ChildSelectionType.NodeSubKey;
			m_ChildSelection = new string[1];
			m_ChildSelection[0] = subKey;
		} return r;
	}

	public string getChild() {
		string r = string.Empty;
		if (childSelectionTypeCheck(ChildSelectionType.NodeSubKey)) {
			if (m_ChildSelection != null) {
				if (m_ChildSelection.Length > 0) {
					r = m_ChildSelection[0];
				}				
			}
		} return r;
	}
	
	public void setOutcome(string outcome) {
		m_SetOutcome = true;
		m_Outcome = outcome;
	}
	

	/// <summary>
	/// Renders the node in the script's Tag{content} form, listing the text keys first and then the
	/// child selection.
	/// </summary>
	public override string ToString () {
		int i = 0;
		string r = "StartNode{"+m_SubKey+"}\n";
		r = r + "Speaker{"+m_SpeakerKey+"}\n";
		if (ma_TextKey != null) {
			for (i = 0 ; i< ma_TextKey.Length; i++) {
				r = r +"TextKey{"+ma_TextKey[i]+"}\n";
			}			
		}		
		if (m_ChildSelection != null) {
			int childSelectionCount = m_ChildSelection.Length;
			if (childSelectionCount > 0) {
				if (m_ChildSelectionType == ChildSelectionType.NodeSubKey) {
					r = r + "Child{"+m_ChildSelection[0]+"}";
				} else {
					string strInstruction = "UnknownChildSelectionType";
					switch (m_ChildSelectionType) {
						case ChildSelectionType.RuleBranch :
							strInstruction = "Branch";
							break ;						
						case ChildSelectionType.PlayerChoice :
							strInstruction = "PlayerChoice";
							break ;
					}
					int pairCount = childSelectionCount/2;
					for (i = 0; i < pairCount; i++) {
						r = r+strInstruction+"{"+m_ChildSelection[i*2]+",NodeRank("+m_ChildSelection[(i*2)+1]+")}\n";
					}
				}				
			}
		} return r;				
	}

	public void setSpeaker(string key) {
		m_SpeakerKey = key;
	}
	
	public string getSpeakerKey() {
		return m_SpeakerKey;
	}

	/// <summary>
	/// Copies into a new array one entry longer on each call, keeping insertion order, which is the
	/// order the parser generated the text indices in.
	/// </summary>
	public void addText(string key) {
		int keyCount = 0;
		if (ma_TextKey != null) {
			keyCount = ma_TextKey.Length;
		}
		string[] buffer = new string[keyCount+1];
		for (int i = 0 ; i < keyCount ; i++) {
			buffer[i] = ma_TextKey[i];
		}
		buffer[keyCount] = key;
		ma_TextKey = buffer;
	}
	
	public int getTextCount() {
		int r = 0;
		if (ma_TextKey != null) {
			r = ma_TextKey.Length;
		} return r;
	}
	
	/// <summary>
	/// Out-of-range ranks, including negative ones, return an empty string.
	/// </summary>
	public string getTextKey(int rank) {
		string r = string.Empty;
		if (rank >= 0 && rank < getTextCount()) {			
			r =	ma_TextKey[rank];
		} return r;		
	}

	public void setSubKey(string key) {
		m_SubKey = key;
	}
	
	public string getSubKey() {
		return m_SubKey;
	}
}
