/*
 * Carries the State parameters passed to an action's OnValidation. Only m_Params is listed for
 * player saving on new objects.
 */
using UnityEngine;

public class Stimulus : ManifestSerializable
{
	public State m_Params = null;

	public Stimulus()
	{
	}
	
	public Stimulus(State _actionParams)
	{
		setParams(_actionParams);
	}

	public override string[] PlayerSaveMembers_OnNewObject()
	{
		return new string[]{"m_Params"};
	}

	public void setParams(State _actionParams)
	{
		m_Params = _actionParams;
	}

	public State getParams()
	{
		return m_Params;
	}
}
