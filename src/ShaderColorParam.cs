/*
 * Pairs a shader color property name, by default _Color, with a color value; both fields are
 * saved.
 */
using UnityEngine;

[System.Serializable]
public class ShaderColorParam : ManifestResourceData
{
	public string m_ParamName = "_Color";
	public Color m_ParamValue = Color.white;
	
	public override string[] DataSaveMembers()
	{
		return new string[] { "m_ParamName", "m_ParamValue" };
	}
}
