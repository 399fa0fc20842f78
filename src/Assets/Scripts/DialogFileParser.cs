/*
 * Reads a dialog script asset and turns it into Dialog objects plus a text tree. load strips //
 * comments, then scans the buffer one character at a time. A three-state machine (Free, Tag,
 * Content) cuts each Tag{content} pair into a DialogFileInstruction. The instruction list is then
 * replayed twice. The second pass creates every dialog and node and records each node's rank by
 * subKey, so the third pass can resolve nodes by name while it fills in speakers, texts, branches,
 * choices, children and outcomes. Texts go into m_TextTree under generated keys; that tree is
 * merged into the caller's patch and then receives the dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class DialogFileParser {

	// Variables

	public string m_Buffer = string.Empty;
	public int m_BufferLength = 0;

	public string m_TagStr = string.Empty;
	public DialogFileTag m_Tag = DialogFileTag.Invalid;
	public string m_Content = string.Empty;
	public string m_NativeLanguageCode=string.Empty;

	public int m_StartIndex = -1;
	public int m_EndIndex = -1;

	/// <summary>
	/// Offset of the first comma inside the current content, counted from the content's first
	/// character (m_StartIndex), or -1 when none has been seen; TwoPartContentGet splits on it.
	/// </summary>
	public int m_ContentFirstComaIndex = -1;

	public ParserStatus m_ParserStatus = ParserStatus.Free;
	/// <summary>
	/// Count of LF characters seen so far, used only in error messages; it starts at 0 and a lone
	/// CR does not advance it.
	/// </summary>
	public int m_ParserLine = 0;	
	public int m_ParserAbsChar = 0;

	/// <summary>
	/// Parallel lists: entry i of the alias list maps to entry i of the speaker list, so both are
	/// always added to together.
	/// </summary>
	private ArrayList ma_SpeakerAlias_Alias = new ArrayList();	
	private ArrayList ma_SpeakerAlias_Speaker = new ArrayList();	
	private ArrayList ma_Rule = new ArrayList();
	private ArrayList ma_Outcome = new ArrayList();
	private ArrayList ma_DialogNodeDictionary = new ArrayList();
	private ArrayList ma_DialogList = new ArrayList();
	private ArrayList ma_Instruction = new ArrayList();

	/// <summary>
	/// Maps a node subKey to its rank in the current dialog; there is one dictionary per dialog,
	/// kept in ma_DialogNodeDictionary at the same index as its dialog in ma_DialogList.
	/// </summary>
	private StrIntArray m_CurrentNodeDictionary = null;

	private Dialog m_CurrentDialog = null;
	private DialogNode m_CurrentDialogNode = null;
	private string m_CurrentSpeaker = "unknown";
	/// <summary>
	/// Index of the dialog being filled by the third pass; it starts at -1 and each StartDialog
	/// advances it, so the nth StartDialog instruction meets the nth dialog the second pass
	/// created.
	/// </summary>
	private int m_3rdPassDialogCursor = 0;
	private int m_3rdPassDialogNodeTextCursor = 0;
	private int m_3rdPassDialogNodePlayerChoiceCursor = 0;
	private DataTree m_TextTree = null;
	/// <summary>
	/// When true, the next StartNode becomes the child of the current node; StartNode sets it and
	/// Branch, PlayerChoice and Child clear it, so only nodes with no explicit follow-up are
	/// chained in file order.
	/// </summary>
	private bool m_NodeAutoChildFlag=false;

	// Constants

	private int CHARCODE_NEWLINE = 10;
	private int CHARCODE_CARRIAGERETURN = 13;
	private int CHARCODE_TAB = 9;
	private int CHARCODE_SPACE = 32;

	// Public API

	public void bufferStripComments() {
		// Group 1 matches a whole brace block and is written back unchanged, while a // comment
		// outside braces matches group 2 and is replaced by the empty group 1. A line holding only
		// // note vanishes, but Text{a//b} keeps its slashes because the brace block is matched
		// first from its opening brace.
		m_Buffer = System.Text.RegularExpressions.Regex.Replace(m_Buffer,@"(\{[^}]*\})|(//.*)",m => m.Groups[1].Value);
		Debug.Log("Buffer without comments Ã©Ã¨ :\n"+m_Buffer);	
	}
	
	
	public void parserSetStatus(ParserStatus status) {
		// Setting new parser status		
		m_ParserStatus = status;
		// Resetting temporary variables
		switch (m_ParserStatus) {
			case ParserStatus.Content :
				m_ContentFirstComaIndex = -1; // only used for tags requesting two parameters, resetting variable to be on the safe side					
				break ;			
		}			
	}
	
	public bool charIsNewLine(int code)
	{
		bool r=false;
		// CR and LF both count, so CRLF line ends give two newline characters in a row, and both
		// are skipped while the parser is Free.
		if (code == CHARCODE_NEWLINE || code == CHARCODE_CARRIAGERETURN) {
			r=true;
		} return r;
	}
	
	public DialogFileTag parseTag(string strtag) {
		// Converting string to tag
        DialogFileTag r = DialogFileTag.Invalid;
        try {
            // Enum.Parse is case-sensitive here; an empty tag string throws ArgumentException and
            // ends as Invalid. An Invalid instruction is still added to the list, but neither pass
            // has a case for it, so it is skipped after this log.
            r = (DialogFileTag)System.Enum.Parse(typeof(DialogFileTag),strtag);
        } catch (System.ArgumentException e) {
            Debug.LogError("Unknown DialogTag encountered : "+strtag+".\nException caught: "+e.ToString());        
            r = DialogFileTag.Invalid;
        } return r;
	}
	
	/// <summary>
	/// Splits m_Content at the first comma. Content "rule,node" gives comma index 4, so part 0 is
	/// "rule" and part 1 takes 9-4-1 = 4 chars, "node". Content "rule," gives an empty part 1.
	/// Content with no comma returns the whole content for either part. Later commas stay in part
	/// 1.
	/// </summary>
	public string TwoPartContentGet(int part) {
		string r=m_Content;
		// Splitting "comma-separated" content into two parts
		if (m_ContentFirstComaIndex != -1) {
			if (part==0) {				
				r = m_Content.Substring(0,m_ContentFirstComaIndex);
			} else if (part==1) {
				int remainingChars = (m_Content.Length-m_ContentFirstComaIndex-1);
				if (remainingChars > 0) {
					r = m_Content.Substring(m_ContentFirstComaIndex+1,remainingChars);
				} else {
					r = string.Empty;
				}
			}
		} return r;
	}
	
	public string SpeakerToKey(string speaker) {
		return "TEXT.NAME."+speaker;
	}
	
	/// <summary>
	/// Linear search; with duplicate aliases the first one registered wins, and an unknown alias
	/// yields the speaker "UnknownAlias".
	/// </summary>
	public string SpeakerGet(string alias) {
		bool ok = false;
		int count = ma_SpeakerAlias_Alias.Count;
		string r = "UnknownAlias";
		for (int i = 0; i < count && !ok; i++) {
			if ((string)(ma_SpeakerAlias_Alias[i]) == alias) {
				r = (string)ma_SpeakerAlias_Speaker[i];
				ok = true;
			}
		} return r;
	}
	
	/// <summary>
	/// Looks only at rules collected since the last StartDialog, since cleanDialogVars empties the
	/// list for each dialog.
	/// </summary>
	public bool CheckRuleExists(string rule) {
		int count = ma_Rule.Count;
		bool r = false;
		for (int i = 0; i < count && !r; i++) {
			if ((string)(ma_Rule[i]) == rule) {				
				r=true;
			}
		} return r;
	}
	
	public bool CheckOutcomeExists(string outcome) {
		int count = ma_Outcome.Count;
		bool r = false;
		for (int i = 0; i < count && !r; i++) {
			if ((string)(ma_Outcome[i]) == outcome) {				
				r=true;
			}
		} return r;
	}
	
	public void Instruction_FileVar_NativeLanguageCode(string nativeLanguageCode) {
		m_NativeLanguageCode = nativeLanguageCode;
	}
	
	public void Instruction_FileVar_SpeakerAlias(string speaker, string alias) {
		ma_SpeakerAlias_Alias.Add(alias);
		ma_SpeakerAlias_Speaker.Add(speaker);
	}
	
	/// <summary>
	/// Also records the rule on m_CurrentDialog, so a rule instruction needs a StartDialog before
	/// it in the file.
	/// </summary>
	public void Instruction_DialogVar_Rule(string ruleName) {
		ma_Rule.Add(ruleName);
		m_CurrentDialog.addRule(ruleName);
	}

	public void Instruction_DialogVar_Outcome(string outcomeName) {
		ma_Outcome.Add(outcomeName);
	}

	/// <summary>
	/// Returns -1 when dialogRank is past the last dialog; otherwise whatever SearchIntValue gives
	/// for the subKey.
	/// </summary>
	public int DictionaryNodeRankGet(int dialogRank,string nodeSubKey) {
		int r=-1;
		if (dialogRank < ma_DialogNodeDictionary.Count) {
			StrIntArray dict = (ma_DialogNodeDictionary[dialogRank]) as StrIntArray;
			if (dict != null) {
				r = dict.SearchIntValue(nodeSubKey);
			}
		} return r;
	}

	/// <summary>
	/// Rule and outcome lists belong to one dialog, so they are cleared before the new dialog
	/// starts.
	/// </summary>
	public void Instruction_2ndPass_StartDialog(string baseKey) {
		cleanDialogVars();
		m_CurrentDialog = new Dialog(baseKey);
		// Every dialog needs a dictionary in order for forward references to nodes to be OK; the dictionary key is the subKey, its value is the node rank        
		m_CurrentNodeDictionary = new StrIntArray();
		// Saving references		
		ma_DialogList.Add(m_CurrentDialog);
		ma_DialogNodeDictionary.Add(m_CurrentNodeDictionary);
	}
	
	public void Instruction_2ndPass_StartNode(string subKey) {
		DialogNode createdNode = Instruction_2ndPass_Helper_CreateNode(subKey);
		createdNode.setNodeType(DialogNodeType.Text);
	}
	
	/// <summary>
	/// The rank is whatever Dialog.addNode returns, stored under the subKey so later references by
	/// name can be turned back into a node.
	/// </summary>
	public DialogNode Instruction_2ndPass_Helper_CreateNode(string subKey) {
		// Creating node
		DialogNode nd = new DialogNode(subKey);							
		int rank= m_CurrentDialog.addNode(nd);
		// Saving node reference		
		m_CurrentNodeDictionary.AddValue(subKey,rank);
		return nd;
	}
	
	public void Instruction_2ndPass_StartTextLessNode(string subKey) {
		DialogNode createdNode = Instruction_2ndPass_Helper_CreateNode(subKey);
		createdNode.setNodeType(DialogNodeType.Empty);
	}

	/// <summary>
	/// Creates nothing: it selects the dialog and dictionary the second pass built at the next
	/// cursor index. It also turns auto-chaining off, so the first node of a dialog is never made
	/// the child of the previous dialog's last node.
	/// </summary>
	public void Instruction_3rdPass_StartDialog(string baseKey) {
		m_3rdPassDialogCursor++;
		m_CurrentNodeDictionary = ma_DialogNodeDictionary[m_3rdPassDialogCursor] as StrIntArray;
		m_CurrentDialog = ma_DialogList[m_3rdPassDialogCursor] as Dialog;
		m_NodeAutoChildFlag = false;
	}
	
	public void SetCurrentDialogNodeSpeaker(string speaker) {
		m_CurrentSpeaker = speaker;
		m_CurrentDialogNode.setSpeaker(SpeakerToKey(m_CurrentSpeaker));
		
	}

	/// <summary>
	/// Runs for both StartNode and StartTextLessNode. The auto-child link is set on the previous
	/// node before m_CurrentDialogNode is replaced, and setChild leaves a node that already has
	/// branches or choices unchanged. The speaker carries over from the previous node until a
	/// Speaker or SpeakerAlias instruction changes it.
	/// </summary>
	public void Instruction_3rdPass_StartNode(string subKey) {
		if (m_NodeAutoChildFlag) {
			// Autochild with previous node
			m_CurrentDialogNode.setChild(subKey);		
		}
		// Reseting Text column counter
		m_3rdPassDialogNodeTextCursor = -1;
		m_3rdPassDialogNodePlayerChoiceCursor = -1;
		// Recording Current node
		int nodeRank = m_CurrentNodeDictionary.SearchIntValue(subKey);
		m_CurrentDialogNode = m_CurrentDialog.getNode(nodeRank);
		SetCurrentDialogNodeSpeaker(m_CurrentSpeaker);
		// Activate autochild feature
		m_NodeAutoChildFlag = true;
	}
	
	public void Instruction_Speaker(string speaker) {
		SetCurrentDialogNodeSpeaker(speaker);	
	}
	
	public void Instruction_SpeakerAlias(string alias) {
		SetCurrentDialogNodeSpeaker(SpeakerGet(alias));
	}
	
	/// <summary>
	/// Base key INTRO and subKey A give "TEXT.INTRO.A.". Text appends 0, 1, ... to it, and
	/// PlayerChoice appends PLAYERCHOICE.0, PLAYERCHOICE.1, ...
	/// </summary>
	public string CurrentDialogNodeTextPathKeyGet() {
		return "TEXT."+m_CurrentDialog.getBaseKey()+"."+m_CurrentDialogNode.getSubKey()+".";
	}

	public void Instruction_Text(string text) {
		m_3rdPassDialogNodeTextCursor++;
		string pathKey = CurrentDialogNodeTextPathKeyGet() + m_3rdPassDialogNodeTextCursor;
		m_TextTree.addText(text,pathKey);		
		m_CurrentDialogNode.addText(pathKey);
		if (m_CurrentDialogNode.getNodeType() == DialogNodeType.Empty) {			
			Debug.LogError("Text instruction called on a text less node (created with tag StartTextLessNode) ! Text will not be displayed");
		}
	}
	
	/// <summary>
	/// Uses an existing key and adds nothing to the text tree, but still advances the text cursor,
	/// so a Text after one TextKey gets index 1.
	/// </summary>
	public void Instruction_TextKey(string key) {
		m_3rdPassDialogNodeTextCursor++;
		m_CurrentDialogNode.addText(key);
		if (m_CurrentDialogNode.getNodeType() == DialogNodeType.Empty) {			
			Debug.LogError("TextKey instruction called on a text less node (created with tag StartTextLessNode) ! Text will not be displayed");
		}
	}

	/// <summary>
	/// Clearing the auto-child flag keeps the next StartNode from being linked as this node's
	/// child.
	/// </summary>
	public void Instruction_Branch(string rule, string nodeSubKey) {
		m_CurrentDialogNode.addBranch(rule,nodeSubKey);
		m_NodeAutoChildFlag = false;
	}

	public void Instruction_PlayerChoice(string text, string nodeSubKey) {
		m_3rdPassDialogNodePlayerChoiceCursor++;
		string pathKey = CurrentDialogNodeTextPathKeyGet() + "PLAYERCHOICE."+m_3rdPassDialogNodePlayerChoiceCursor;
		m_TextTree.addText(text,pathKey);		
		m_CurrentDialogNode.addPlayerChoice(pathKey, nodeSubKey);
		m_NodeAutoChildFlag = false;
	}
	
	public void Instruction_Child(string nodeSubKey) {
		m_CurrentDialogNode.setChild(nodeSubKey);	
		m_NodeAutoChildFlag = false;
	}
	
	/// <summary>
	/// Leaves the auto-child flag alone, so a node with an outcome is still chained to the next
	/// StartNode.
	/// </summary>
	public void Instruction_Outcome(string outcome) {
		m_CurrentDialogNode.setOutcome(outcome);	
	}
	
	/// <summary>
	/// For FileVar_SpeakerAlias, part 0 is the speaker and part 1 the alias, matching the argument
	/// order of Instruction_FileVar_SpeakerAlias.
	/// </summary>
	public int getInstructionParamCount(DialogFileTag tag) {
		int r=1;
		switch (tag) {
			case DialogFileTag.Branch :
			case DialogFileTag.PlayerChoice :
			case DialogFileTag.FileVar_SpeakerAlias :
				r = 2;
				break ;
		} return r;
	}	
	
	/// <summary>
	/// Starts a fresh text tree with a root node; this has to happen before any Text or
	/// PlayerChoice instruction writes to m_TextTree.
	/// </summary>
	public void cleanFileVars() {
		ma_SpeakerAlias_Alias.Clear();
		ma_SpeakerAlias_Speaker.Clear();		
		m_TextTree = new DataTree();
		m_TextTree.createRootNode();
		m_NativeLanguageCode = string.Empty;
	}	
	
	public void cleanDialogVars() {
		ma_Rule.Clear();
		ma_Outcome.Clear();				
	}

	public void runInstructionStack_1stPass_ValidityCheck() {
	
	}

	/// <summary>
	/// Handles only file variables, dialog variables and node creation. Every node of every dialog
	/// exists before the third pass, so Branch, PlayerChoice and Child can name nodes that appear
	/// later in the file.
	/// </summary>
	public void runInstructionStack_2ndPass_NodeCreation() {
		int instructionCount = ma_Instruction.Count;
		
		for (int i = 0; i < instructionCount; i++) {			
			DialogFileInstruction inst = ma_Instruction[i] as DialogFileInstruction;
			switch (inst.m_Tag) {
    			case DialogFileTag.FileVar_NativeLanguageCode :
    				Instruction_FileVar_NativeLanguageCode(inst.m_Param_0);    				
    				break ;
    			case DialogFileTag.FileVar_SpeakerAlias :
    				Instruction_FileVar_SpeakerAlias(inst.m_Param_0,inst.m_Param_1);    				
    				break ;
    			case DialogFileTag.DialogVar_Rule : 
    				Instruction_DialogVar_Rule(inst.m_Param_0);    				
    				break ;
    			case DialogFileTag.DialogVar_Outcome : 
    				Instruction_DialogVar_Outcome(inst.m_Param_0);    				
    				break ;
    			case DialogFileTag.StartDialog :
    				Instruction_2ndPass_StartDialog(inst.m_Param_0);    				
    				break ;
    			case DialogFileTag.StartNode :
    				Instruction_2ndPass_StartNode(inst.m_Param_0);    				
    				break ;
    			case DialogFileTag.StartTextLessNode :
    				Instruction_2ndPass_StartTextLessNode(inst.m_Param_0);    				
    				break ;
			}
		}
	}
		
    
	
	public void runInstructionStack_3rdPass_InformationFillOut() {
		int instructionCount = ma_Instruction.Count;
		m_3rdPassDialogCursor = -1;
		for (int i = 0; i < instructionCount; i++) {			
			DialogFileInstruction inst = ma_Instruction[i] as DialogFileInstruction;
			switch (inst.m_Tag) {
    			case DialogFileTag.StartDialog :
    				Instruction_3rdPass_StartDialog(inst.m_Param_0);
    				break ;
    			case DialogFileTag.StartNode :
    			case DialogFileTag.StartTextLessNode :
    				Instruction_3rdPass_StartNode(inst.m_Param_0);
    				break ;
    			case DialogFileTag.Speaker :
    				Instruction_Speaker(inst.m_Param_0);
    				break ;
    			case DialogFileTag.SpeakerAlias :
    				Instruction_SpeakerAlias(inst.m_Param_0);
    				break ;
    			case DialogFileTag.Text :
    				Instruction_Text(inst.m_Param_0);    				
    				break ; 
    			case DialogFileTag.TextKey :
    				Instruction_TextKey(inst.m_Param_0);    				
    				break ; 
    			case DialogFileTag.Branch :
    				Instruction_Branch(inst.m_Param_0,inst.m_Param_1);    				
    				break ; 
    			case DialogFileTag.PlayerChoice :
    				Instruction_PlayerChoice(inst.m_Param_0,inst.m_Param_1);    				
    				break ; 
    			case DialogFileTag.Outcome :
    				Instruction_Outcome(inst.m_Param_0);    				
    				break ; 				       
			    case DialogFileTag.Child :
    				Instruction_Child(inst.m_Param_0);    				
    				break ;
			}
		}
	}
	
	/// <summary>
	/// The order matters: the third pass looks up the dialogs and node ranks that the second pass
	/// created.
	/// </summary>
	public void runInstructionStack() {
		runInstructionStack_1stPass_ValidityCheck();
		runInstructionStack_2ndPass_NodeCreation();
		runInstructionStack_3rdPass_InformationFillOut();
	}
	
	/// <summary>
	/// Adds each dialog to m_TextTree under the dialog's own key.
	/// </summary>
	public void packDialogsInTree() {
		int dialogCount = 0;
		if (ma_DialogList != null) {
			dialogCount = ma_DialogList.Count;
			for (int i = 0; i < dialogCount; i++) {
				Dialog dialog = ma_DialogList[i] as Dialog;
				string dialogKey = dialog.getDialogKey();
				m_TextTree.addDialog(dialog,dialogKey);
			}
		}
	}

	/// <summary>
	/// Resets all parser state first, so one parser instance can load several files in turn.
	/// </summary>
	public void load(string dialogAssetPath, DataTree nativePatch) {
		// Loading File
		m_Buffer = FileIOManager.LoadAssetText(dialogAssetPath);
		bufferStripComments();
		m_BufferLength = m_Buffer.Length;
		m_ParserStatus = ParserStatus.Free;		
		cleanFileVars();
		cleanDialogVars();
		ma_DialogList.Clear();
		ma_DialogNodeDictionary.Clear();
		m_CurrentDialog = null;
		ma_Instruction.Clear();		
		m_ParserLine = 0;
		int code = 0;
		bool isNewLine;
		for (m_ParserAbsChar = 0; m_ParserAbsChar < m_BufferLength; m_ParserAbsChar++) {
			code = System.Convert.ToInt32(m_Buffer[m_ParserAbsChar]);
			isNewLine = charIsNewLine(code);
			if (code == CHARCODE_NEWLINE) {
				m_ParserLine ++;
			}
			// Any non-whitespace character in Free state opens a tag at that position, so spaces,
			// tabs and blank lines between instructions are skipped.
			if (m_ParserStatus == ParserStatus.Free) {
				if (!isNewLine) {
					if(code != CHARCODE_TAB && code != CHARCODE_SPACE) {
						m_StartIndex = m_ParserAbsChar;
						parserSetStatus(ParserStatus.Tag);				
					}
				}
			}			
			int subStrLength = 0;
			if (m_ParserStatus == ParserStatus.Content) {
				// Checking "comma-separated" content, for instructions that needs it
				if (m_ContentFirstComaIndex == -1) {
					if (m_Buffer[m_ParserAbsChar] == ',') {
						// Stored relative to the content start so that it indexes m_Content
						// directly.
						m_ContentFirstComaIndex = m_ParserAbsChar - m_StartIndex;
					}
				}
			}			
			// A '{' while already in Content, i.e. a nested brace, aborts the whole load; in Free
			// state the brace first switched the status to Tag above.
			if (m_Buffer[m_ParserAbsChar] == '{') {
				if (m_ParserStatus == ParserStatus.Tag) {					
					m_EndIndex = m_ParserAbsChar;					
					if (m_EndIndex > 0) {
						subStrLength = m_EndIndex - m_StartIndex;
						if (subStrLength >= 0) {
							// A '{' with no tag text before it gives an empty tag, which parseTag
							// turns into Invalid.
							if (subStrLength == 0) {
								m_TagStr = string.Empty;
							} else {
								m_TagStr = m_Buffer.Substring(m_StartIndex,subStrLength);	
							}							
							m_StartIndex = m_ParserAbsChar+1;
							parserSetStatus(ParserStatus.Content);
						}
						else {
							Debug.LogError("Parsing error #3 (Negative Tag) Encountered at line : "+ m_ParserLine);		
							return;
						}
					}					
				} else {
					Debug.LogError("Parsing error #1 (Start Content w/out tag) at line : "+ m_ParserLine);	
					return;
				}
			}  
			else if (m_Buffer[m_ParserAbsChar] == '}') {						
				if (m_ParserStatus == ParserStatus.Content) {					
					m_EndIndex = m_ParserAbsChar;
					if (m_EndIndex > 0) {
						subStrLength = m_EndIndex - m_StartIndex;
						if (subStrLength >= 0) {
							if (subStrLength == 0) {
								m_Content = string.Empty;
							} else {
								m_Content = m_Buffer.Substring(m_StartIndex,subStrLength);								
							}							
							m_Tag = parseTag(m_TagStr);							
							// Back to Free, so the next non-whitespace character starts a new tag.
							parserSetStatus(ParserStatus.Free);							
							m_StartIndex = -1;
							m_EndIndex = -1;
							int instructionParamCount = getInstructionParamCount(m_Tag);
							DialogFileInstruction inst = null;
							if (instructionParamCount == 2) {								
								inst = new DialogFileInstruction(m_Tag,TwoPartContentGet(0),TwoPartContentGet(1));
							} else {
								inst = new DialogFileInstruction(m_Tag,m_Content);
							}	
							ma_Instruction.Add(inst);
						}
						else {
							Debug.LogError("Parsing error #4 (Negative Content) at line : "+ m_ParserLine);
						}
					}					
				} else {
					Debug.LogError("Parsing error #2 (End Content w/out start) at line : "+ m_ParserLine);
					return;
				}
			}			
		}
		// Reached only when the scan finished without an aborting error. The text tree is merged
		// into nativePatch before the dialogs are packed into m_TextTree.
		runInstructionStack();
		nativePatch.mergeData(m_TextTree);
		packDialogsInTree();			
	}
	
	public DataTree GetTextTree() {
		return m_TextTree;
	}
	
	public string GetNativeLanguageCode() {
		return m_NativeLanguageCode;
	}
		
}
