/*
 * Binds a level object to a dialog fetched from the game data tree by key, and keeps cutscene data
 * in step with it. The dialog's nodes and rules are mirrored in two arrays: slot i holds the
 * cutscene node for dialog node i and the named rule for dialog rule i. ReloadTargetDialog runs
 * after loading, and on each Update while m_Reload is set. It rebuilds both arrays and carries
 * existing entries over by sub key or rule name. At runtime, getChildByRuleEvaluation picks a
 * dialog node's next child by testing its branch rules in order. CutsceneEventParamInfo holds a
 * display name, type, rank and data tree branch for a cutscene event parameter.
 */
using UnityEngine;
using System;
//================================================================================================

[AddComponentMenu("Manifest/LO Component/Cutscene")]
[RequireComponent (typeof(LevelObject))]
public class Cutscene : LevelObjectComponent 
{
/// <summary>
/// Key that ReloadTargetDialog passes to the data tree to fetch m_Dialog.
/// </summary>
public string 			m_DialogKey = "ROOT.DIALOG.unknown";
/// <summary>
/// While true, Update reloads the dialog and resizes both arrays every frame; nothing in this class
/// clears it.
/// </summary>
public bool				m_Reload = false;
/// <summary>
/// After SmartResizeRuleArray, slot i matches the dialog's rule i; slots whose dialog rule name is
/// empty stay null.
/// </summary>
public NamedDialogItemRule[]	ma_Rule = null;

private Dialog 			m_Dialog = null;

/// <summary>
/// After a resize, slot i matches dialog node i; a slot stays null until an event is added for that
/// rank.
/// </summary>
private CutsceneNode[]	ma_CutsceneNode = null;
/// <summary>
/// Lives outside the rank-aligned array, so dialog reloads never remap or drop it.
/// </summary>
private CutsceneNode	m_EndNode = null;
public int gui_ShowAddEventMenuOnNode = -1;
//---------------------------------------------------------------------------
public override string[] ComponentDataSaveMembers()
{
	// m_Dialog is not saved; AfterLoading fetches it again by key and realigns the saved arrays
	// with it.
	return new string[]{"m_DialogKey", 
						"ma_Rule",
						"ma_CutsceneNode",
						"m_EndNode"
						};
}
//---------------------------------------------------------------------------


//---------------------------------------------------------------------------
public override void AfterLoading( SaveType saveType )
{
	ReloadTargetDialog();
}

//---------------------------------------------------------------------------
public CutsceneNode GetNode(string subKey)
{
	CutsceneNode node = null;
	
	// Empty and "-1" mean no target and yield null; if several nodes share a sub key, the lowest
	// rank wins.
	if( subKey != string.Empty && subKey != "-1" )
	{
		int nodeCount = GetNodeCount();
		for ( int i = 0; i < nodeCount && node == null; i++ )
		{
			if( ma_CutsceneNode[i] != null && ma_CutsceneNode[i].GetTargetNodeSubKey() == subKey )
			{
				node = ma_CutsceneNode[i];
			}
		}
	}
	
	return node;
}
//---------------------------------------------------------------------------
public CutsceneNode GetEndNode()
{
	return m_EndNode;
}

//---------------------------------------------------------------------------
public CutsceneNode CreateEndNode()
{
	// Lazy creation, so repeated calls return the same instance.
	if( m_EndNode == null )
		m_EndNode = new CutsceneNode();
	return m_EndNode;
}

//---------------------------------------------------------------------------
public void AddEventToEndNode( CutsceneEvent cutsceneEvent )
{
	CutsceneNode endNode = GetEndNode();
	if( endNode == null )
		endNode = CreateEndNode();
	
	endNode.AddEvent( cutsceneEvent );
}

//---------------------------------------------------------------------------
public CutsceneNode RawGetNode(int rank)
{	
	int nodeCount = GetNodeCount();
	// Also yields null when the array is null, since GetNodeCount then reports 0.
	if( rank >= 0 && rank < nodeCount )
	{
		return ma_CutsceneNode[ rank ];
	}

	return null;
}

//---------------------------------------------------------------------------
public int getRuleCount()
{
	int count = 0;
	if (ma_Rule != null) {
		count = ma_Rule.Length;
	}
	
	return count;
}
//---------------------------------------------------------------------------
public NamedDialogItemRule rawGetRule( int rank ) {
	int dialogRuleCount = getRuleCount();
	NamedDialogItemRule dialogRule = null;
	
	if( rank >= 0 && rank < dialogRuleCount ) {
		dialogRule = ma_Rule[rank];
	}
	
	return dialogRule;
}
//---------------------------------------------------------------------------
public NamedDialogItemRule getNamedRule(string ruleName) {
	int count = 0;
	if (ma_Rule != null) {
		count = ma_Rule.Length;
		
		for (int i=0; i<count; i++) {
			NamedDialogItemRule r = ma_Rule[i];
			// Entries whose inner rule is null are skipped even when the name matches.
			DialogItemRule rule = r != null ? r.getRule() : null;
			if (rule != null && r.getName() == ruleName) {
				return r;
			}
		}
	}
	
	return null;
}
//---------------------------------------------------------------------------
public DialogItemRule getRule(string ruleName) {
	NamedDialogItemRule r = getNamedRule(ruleName);
	if (r != null) {
		return r.getRule();
	}
	return null;
}

//---------------------------------------------------------------------------
public bool testRule(string ruleName)
{
	bool res = false;
	// Empty or "-1" marks an unconditional branch that always passes; an unknown name logs an
	// error and fails.
	if (ruleName == string.Empty || ruleName == "-1") {
		res = true;
		Debug.Log("Default rule invoked, returning success");
	} else {
		DialogItemRule rule = getRule(ruleName);
		if (rule != null) {
			res = rule.Test();
		} else {
			Debug.LogError("Cutscene testing rule " + ruleName + " but it doesn't exist");
		}
	}
	return res;
}


//---------------------------------------------------------------------------
public DialogNode getChildByRuleEvaluation(DialogNode dialogNode)
{
	// Needs a loaded dialog; without one no branch is tested.
	if( m_Dialog == null )
	{
		Debug.LogError("Cutscene get child by rule ERROR : No dialog loaded on this cutscene");
		return null;
	}
	
	int outBranchCount = dialogNode.getBranchCount();
	DialogNode targetNode = null;
	// Branches are tried in order until a target is found. For example, if rule A fails and rule B
	// passes, B's target is returned. If B's target sub key is missing, the loop goes on to later
	// branches.
	for (int i = 0; i < outBranchCount && targetNode == null; i++) {
		string ruleName = dialogNode.getBranch_Rule(i);
		bool rule_Evaluation_Res = testRule(ruleName);
		if (rule_Evaluation_Res) {
			string targetNodeSubKey = dialogNode.getBranch_SubKey(i);
			
			targetNode = m_Dialog.getNode(targetNodeSubKey);
			if( targetNode == null )
			{
				Debug.LogError("Cutscene.getChildByRuleEvaluation ERROR : No child node with expected subKey for rule " + ruleName);
			}
		}
	}

	return targetNode;
}
//================================================================================================================
public string GetDialogKey()
{
	return m_DialogKey;
}
//================================================================================================================
public int GetNodeCount()
{
	int count = 0;
	if( ma_CutsceneNode != null )
		count = ma_CutsceneNode.Length;
	
	return count;
}
//================================================================================================================
public CutsceneNode CreateCutsceneNode( int nodeRank )
{
	CutsceneNode node = null;
	
	// Only fills an empty slot within range; an occupied or out-of-range rank returns null, and
	// AddEvent then adds nothing.
	if( nodeRank >= 0 && nodeRank < GetNodeCount() && ma_CutsceneNode[nodeRank] == null )
	{
		string subKey = string.Empty;
		if( m_Dialog != null )
		{
			// The sub key comes from the dialog node of the same rank, so a later resize can find
			// this node again by sub key. Without a dialog the key stays empty, GetNode never
			// matches it, and the next resize drops the node.
			DialogNode dialogNode = m_Dialog.getNode(nodeRank);
			 subKey = dialogNode.getSubKey();
		}

		node = new CutsceneNode(subKey);
		ma_CutsceneNode[nodeRank] = node;			
	}
	
	return node;
}

//================================================================================================================
public void AddEvent( int nodeRank, CutsceneEvent cutsceneEvent )
{
	CutsceneNode node = RawGetNode(nodeRank);
	if( node == null )
	{
		node = CreateCutsceneNode(nodeRank);
	}
	
	if( node != null)
	{
		ma_CutsceneNode[nodeRank].AddEvent(cutsceneEvent);
	}
}

//================================================================================================================
public void SmartResizeCutsceneNodeArray()
{
	// Requires m_Dialog; ReloadTargetDialog only calls this after checking it.
	int nbDialogNode = m_Dialog.getNodeCount(); 
	
	int nodeCount = GetNodeCount();
	
	int newLinkCount = 0;
	int origLinkCount = 0;
	// Count cutscene nodes links (before dialog reload)
	for ( int i = 0; i < nodeCount ; i++ )
	{	if( ma_CutsceneNode[i] != null ) origLinkCount++;	}
	
	if( nbDialogNode > 0 )
	{
		// Create smaller/bigger array
		CutsceneNode[] newNodeArray = new CutsceneNode[nbDialogNode];
		
		int i = 0;
		// Copy/Create Links between cutscene nodes and dialog nodes
		for ( i = 0; i < nbDialogNode ; i++ )
		{
			DialogNode dialogNode = m_Dialog.getNode(i);
			if( dialogNode != null )
			{
				string dialog_node_subKey = dialogNode.getSubKey();
				// Matching is by sub key, not rank, so nodes follow their dialog node when it
				// moves. For example, old [X("a"), null] against dialog nodes "b","a" gives [null,
				// X].
				CutsceneNode cnode = GetNode(dialog_node_subKey);
				
				if( cnode != null )
				{// Copy link (if exist, otherwise nothing stays in place)
					newNodeArray[i] = cnode;
					newLinkCount++;
				}
				
			}
		}
	
		// Just bind the new array
		ma_CutsceneNode = newNodeArray;
	} else {
		// A dialog with no nodes clears every link, and all of them count as orphaned below.
		ma_CutsceneNode = null;
	}
	
	// Old non-null nodes whose sub key no longer exists in the dialog.
	int orphanedLinkCount = origLinkCount - newLinkCount;
	if( orphanedLinkCount > 0 )
	{	Debug.LogWarning("Cutscene/Dialog reloading WARNING: "+orphanedLinkCount+" nodes have disappeared from dialog "+m_Dialog.getBaseKey());	}
	
	// A positive difference means the dialog gained nodes, a negative one that it lost them.
	if( nbDialogNode != nodeCount )
	{	Debug.Log("Cutscene/Dialog reload : "+(nbDialogNode-nodeCount)+" node count difference in dialog "+m_Dialog.getBaseKey()); }
}


//================================================================================================================
public void SmartResizeRuleArray()
{
	int nbDialogRule = m_Dialog.getRuleCount(); 
	
	int ruleCount = getRuleCount();
	
	int resizedRuleCount = 0;
	
	if( nbDialogRule > 0 )
	{
		// Create smaller/bigger array
		NamedDialogItemRule[] newRuleArray = new NamedDialogItemRule[nbDialogRule];
		// Copy/Create Links between cutscene rules and dialog rules
		for ( int i = 0; i < nbDialogRule ; i++ )
		{
			string ruleName = m_Dialog.getRule(i);
			// An empty rule name leaves a null slot.
			if (ruleName != string.Empty) {
				// Because getNamedRule skips entries with a null rule, such an entry is replaced
				// by a fresh NamedDialogItemRule rather than kept.
				NamedDialogItemRule iRule = getNamedRule(ruleName);
				
				if( iRule != null ) {// Copy link (if exist, otherwise a new rule is created)
					newRuleArray[i] = iRule;
					resizedRuleCount++;
				} else {
					newRuleArray[i] = new NamedDialogItemRule(ruleName);
				}
			}
		}
	
		// Just bind the new array
		ma_Rule = newRuleArray;
	} else {
		ma_Rule = null;
	}
	
	// ruleCount includes null slots, so empty old slots are counted as orphaned here too.
	int orphanedRuleCount = ruleCount - resizedRuleCount;
	if( orphanedRuleCount > 0 )
	{	Debug.LogWarning("Cutscene/Dialog reloading WARNING: "+orphanedRuleCount+" rules have disappeared from dialog "+m_Dialog.getBaseKey());	}
	
	if( nbDialogRule != ruleCount )
	{	Debug.Log("Cutscene/Dialog reload : "+(nbDialogRule-ruleCount)+" rule count difference in dialog "+m_Dialog.getBaseKey()); }
}

//================================================================================================================
public void ReloadTargetDialog()
{
	DataTree dataTree = Game.getDataTree();
	if( dataTree != null )
	{
		// m_Dialog is overwritten even when the lookup yields null; the arrays are then left
		// unchanged.
		m_Dialog = dataTree.getDialog( m_DialogKey );
	
		if( m_Dialog != null )
		{
			// Smart Resize, kill the body, yes... but keep the soul :)
			SmartResizeCutsceneNodeArray();
			SmartResizeRuleArray();
		}	
	}
}
//================================================================================================================
public void Update()
{
	if( m_Reload )
	{
		ReloadTargetDialog();
	}
}

//================================================================================================================
public Dialog GetDialog()
{
	return m_Dialog;
}

}// End Of Class

//================================================================================================================
public class CutsceneEventParamInfo 
{
/// <summary>
/// Filled through one of the two Set overloads.
/// </summary>
public System.Type	m_ParamType		= null;
public int			m_ParamRank		= -1;
public string 		m_DisplayName	= "Undefined";
public string 		m_DataTreeBranch = string.Empty;

	public void Set( string displayName, System.Type paramType, int paramRank )
	{
		m_DisplayName = displayName;
		m_ParamType = paramType;
		m_ParamRank = paramRank;
		// Cleared so that a reused instance does not keep a branch from an earlier Set.
		m_DataTreeBranch = string.Empty;
	}	

	public void Set( string displayName, System.Type paramType, int paramRank, string dataTreeBranch )
	{
		m_DisplayName = displayName;
		m_ParamType = paramType;
		m_ParamRank = paramRank;
		m_DataTreeBranch = dataTreeBranch;
	}	
	
} // End Of Class CutsceneEventParamInfo
