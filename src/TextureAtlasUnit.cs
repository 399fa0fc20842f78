/*
 * Holds one custom atlas unit: a sub-atlas index, -1 by default, and its corner UVs (three or
 * four). Both are saved.
 */
using UnityEngine;

[System.Serializable]
public class TextureAtlasUnit : ManifestResourceData
{
	public int mi_SubAtlas = -1;
	public Vector2[] ma_UV;
	
	public override string[] DataSaveMembers()
	{
		return new string[] { "mi_SubAtlas", "ma_UV" };
	}
}
