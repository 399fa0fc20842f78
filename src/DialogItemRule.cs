/*
 * A boolean condition that is either a Test of one integer from the game's data tree against a
 * fixed parameter, or an Operand joining two child rules with AND or OR. Test() picks the branch
 * by rule type, so operand rules recurse into their children. ToString turns the same structure
 * into a readable expression for logs. DataSaveMembers names the saved fields, leaving out the
 * editor-only gui_Expanded flag.
 */
using UnityEngine;
using System;

public class DialogItemRule : ManifestSerializable
{
	public string 				m_Name = "UnnamedRule";
	public DialogItemRuleType 	m_RuleType = DialogItemRuleType.Test;
	public DialogItemRuleOperandType m_Operand_Type;
	public DialogItemRule[] 	ma_Operand_Rule;
	public DialogItemRuleTestType m_Test_Type;
	public string 				m_Test_VarKey = string.Empty;
	public int 					m_Test_IntParam = 0;
	
	[NonSerialized] public bool gui_Expanded = false; // Not Serialized
		
	public DialogItemRule(){}
	
	public override string[] DataSaveMembers()
	{
		return new string[]{"m_Name", "m_RuleType", "m_Operand_Type", "ma_Operand_Rule",
							"m_Test_Type", "m_Test_VarKey", "m_Test_IntParam"};
	}
	
	public override string ToString()
	{
		string etat = string.Empty;
		
		if(m_RuleType == DialogItemRuleType.Test)
		{
			// An empty key prints "true", matching Test_TestRule, which passes when no key is set.
			if(m_Test_VarKey.Equals(string.Empty))
			{
				etat += "true";
			}else{
				etat = m_Test_VarKey;
				// isTrue prints the key alone and isFalse prints "NOT key". Other kinds add an
				// operator and the number: key "Door" with isSuperiorTo and 2 prints "Door > 2".
				if(m_Test_Type == DialogItemRuleTestType.isFalse)
				{
					etat = "NOT " + m_Test_VarKey;
				}else if(m_Test_Type != DialogItemRuleTestType.isTrue){
					
					etat += " ";
					
					switch(m_Test_Type)
					{
						case DialogItemRuleTestType.isEqual:
							etat += "==";
						break;
						
						case DialogItemRuleTestType.isNotEqual:
							etat += "!=";
						break;
						
						case DialogItemRuleTestType.isInferiorTo:
							etat += "<";
						break;
						
						case DialogItemRuleTestType.isSuperiorTo:
							etat += ">";
						break;
					}
					
					etat += m_Test_IntParam;
				}
			}
		}else{
			etat += "(";
			
			// Child rules print recursively inside parentheses with the operand enum name between
			// them, e.g. "(Door > 2 OR NOT Key)".
			if(ma_Operand_Rule != null && ma_Operand_Rule[0] != null)
			{
				etat += ma_Operand_Rule[0].ToString();
			}
			
			etat += " " + m_Operand_Type + " ";
			
			if(ma_Operand_Rule != null && ma_Operand_Rule[1] != null)
			{
				etat += ma_Operand_Rule[1].ToString();
			}
			
			etat += ")";
		}
		
		return etat;
	}

	// ==Runtime function ==================================================================
	
	public bool Test_TestRule_Int(int targetValue)
	{
		bool bTest = false;
		
		// A test type with no case below leaves the result false.
		switch (m_Test_Type)
		{
			case DialogItemRuleTestType.isEqual:
				bTest = (targetValue == m_Test_IntParam);
			break;
			
			case DialogItemRuleTestType.isNotEqual:
				bTest = (targetValue != m_Test_IntParam);
			break;	
			
			case DialogItemRuleTestType.isSuperiorTo:
				bTest = (targetValue > m_Test_IntParam);
			break;			
			
			case DialogItemRuleTestType.isInferiorTo:
				bTest = (targetValue < m_Test_IntParam);	
			break;			
			
			case DialogItemRuleTestType.isTrue:
				bTest = (targetValue != 0);	
			break;		
			
			case DialogItemRuleTestType.isFalse:
				bTest = (targetValue == 0);
			break;	
		}
		
		return bTest;
	}
	
	public bool Test_TestRule()
	{
		bool bTest = false;
		
		DataTree dataTree = Game.getDataTree();
		
		if(m_Test_VarKey.Equals(string.Empty)==false)
		{
			// A key with no node reads as 0, so a missing variable fails isTrue and passes
			// isFalse.
			int value = dataTree.getIntData(m_Test_VarKey);
			
			bTest = Test_TestRule_Int(value);
		}else{
			bTest = true;
		}
		
		return bTest;
	}
	
	public bool Test_OperandRule()
	{
		bool bTest = false;
		
		if(ma_Operand_Rule != null)
		{
			// Only a two-element operand array is evaluated. A null array or any other length
			// gives false.
			if(ma_Operand_Rule.Length == 2)
			{
				switch (m_Operand_Type)
				{
					// OR stops early: the second rule runs only when the first is null or false.
					// If both are null the result is false.
					case DialogItemRuleOperandType.OR:
						if(ma_Operand_Rule[0]!=null) bTest = ma_Operand_Rule[0].Test();
						if(!bTest && ma_Operand_Rule[1]!=null) bTest = ma_Operand_Rule[1].Test();
					break;
					
					// A null first operand lets the second decide alone. A false first operand
					// skips the second. A true first operand with a null second stays true.
					case DialogItemRuleOperandType.AND:
						if(ma_Operand_Rule[0]!=null) bTest = ma_Operand_Rule[0].Test();
						if(bTest || ma_Operand_Rule[0]==null)
						{	
							if(ma_Operand_Rule[1]!=null) bTest = ma_Operand_Rule[1].Test();	
						}
					break;
				}
			}
		}
		
		return bTest;
	}
	
	/// <summary>
	/// For operand rules this makes sure there are two slots and fills empty ones with default
	/// rules; those test an empty key, so they pass. Other rule types drop their operands.
	/// </summary>
	public void checkOperandItems()
	{
		if(m_RuleType == DialogItemRuleType.Operand)
		{
			if(ma_Operand_Rule == null)
			{
				ma_Operand_Rule = new DialogItemRule[2];
			}

			int tabLen = ma_Operand_Rule.Length;
			for(int i=0; i<tabLen; i++)
			{
				if(ma_Operand_Rule[i]==null)
				{
					ma_Operand_Rule[i] = new DialogItemRule();
				}
			}
		}else{
			ma_Operand_Rule = null;
		}
	}
	
	public bool Test()
	{
		bool bTestResult = false;
	
		switch (m_RuleType)
		{
			case DialogItemRuleType.Test:
				bTestResult = Test_TestRule();
			break;
			
			case DialogItemRuleType.Operand:
				bTestResult = Test_OperandRule();
			break;
		}

		// Each rule logs when it is evaluated, so a nested expression logs once for every rule it
		// visits.
		Debug.Log("Rule Test Returns " + bTestResult + " For : " + ToString());
		
		return bTestResult;
	}

		
}
