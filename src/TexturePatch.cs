/*
 * Links a texture id to per-texture flags, with only a climbable flag so far. TextureAtlas looks
 * patches up by this id.
 */
using UnityEngine;

[System.Serializable]
public class TexturePatch : ManifestResourceData
{
	public int m_TextureId;
	public bool m_FlagClimbable;

	public TexturePatch()
	{ }
	
	public int getId()
	{
		return m_TextureId;
	}
	
	public bool testFlag(TextureFlag flag)
	{
		bool value = false;
		
		// Climbable is the only flag handled here; any other TextureFlag returns false.
		switch( flag )
		{
		case TextureFlag.Climbable:
			value = m_FlagClimbable;
			break;
		}
		
		return value;
	}
	
	public override string[] DataSaveMembers()
	{
		return new string[] { "m_TextureId", "m_FlagClimbable" };
	}
}
