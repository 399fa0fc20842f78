/*
 * Pairs a display name with a fresh Test rule by default. Only the name and rule are saved; this
 * name is separate from the rule's own m_Name.
 */
using UnityEngine;

public class NamedDialogItemRule : ManifestSerializable
{
	public string m_Name 				= "UnnamedRule";
	public DialogItemRule m_Rule 		= new DialogItemRule();
	
	public NamedDialogItemRule(){}
	
	public NamedDialogItemRule(string name)
	{
		m_Name = name;
	}
	
	public override string[]	DataSaveMembers()
	{
		return new string[]{"m_Name", "m_Rule"};
	}
	
	// Getter setter ===========================================
	
	public string getName(){return m_Name;}
	
	public void setName(string name){m_Name = name;}
	
	public DialogItemRule getRule(){return m_Rule;}
}
