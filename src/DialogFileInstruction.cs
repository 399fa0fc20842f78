/*
 * Holds one parsed dialog-file instruction: a tag and up to two string parameters. The
 * two-argument constructor leaves the second parameter empty.
 */
using UnityEngine;

public class DialogFileInstruction
{
	// What this instruction stands for
	public DialogFileTag m_Tag;
	
	// Parameters
	public string m_Param_0 = string.Empty;
	public string m_Param_1 = string.Empty;
	
	
	public DialogFileInstruction()	{	}
	
	public DialogFileInstruction(DialogFileTag tag, string param_0, string param_1)
	{
		m_Tag = tag;
		
		m_Param_0 = param_0;
		m_Param_1 = param_1;
	}	
	
	public DialogFileInstruction(DialogFileTag tag, string param_0)
	{
		m_Tag = tag;
		
		m_Param_0 = param_0;
	}	

	public DialogFileTag DialogFileTag_GetTag()
	{
		return m_Tag;
	}
	
	// The local param array
	public string GetParam(int rank)
	{
		// Only ranks 0 and 1 exist; any other rank, negative included, yields an empty string
		// rather than an error.
		if(rank == 0)
		{
			return m_Param_0;
		}else if(rank == 1)
		{
			return m_Param_1;
		}
		
		return string.Empty;
	}
}
