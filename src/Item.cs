/*
 * Holds an item's variant prefab paths and description, and names both fields for saving. Once
 * loading finishes it converts the prefab paths. Variant lookups check their bounds, and two
 * static helpers build dotted key strings from a pickup name and a variant number.
 */
using UnityEngine;

[System.Serializable]
public class Item : ManifestResourceData
{
	public string[] ma_VariantPrefab;
	public string m_Description;
	
	
	public Item()
	{ }
	
	public override string[] DataSaveMembers()
	{
		return new string[] { "ma_VariantPrefab", "m_Description" };
	}
	
	public override void AfterLoading()
	{
		AssetPath.ArrayConvert( "UPDG", AssetType.Prefab, ref ma_VariantPrefab );
	}
	
	public int GetVariantCount()
	{
		int count = 0;
		
		if( ma_VariantPrefab != null )
			count = ma_VariantPrefab.Length;
		
		return count;
	}
	
	public string GetVariantPrefab(int variant)
	{
		// A null array counts as zero variants, so any index returns an empty string rather than
		// throwing; with two prefabs, variant 2 or -1 gives empty.
		if( variant >= 0 && variant < GetVariantCount() )
		{
			return ma_VariantPrefab[variant];
		}
		
		return string.Empty;
	}
	
	public static string GetPickupKey(string pickup, int variant)
	{
		return "ROOT.INVENTORY."+pickup+"."+variant;
	}
	
	public static string GetPickupTextKey(string pickup, int variant)
	{
		return "ROOT.TEXT."+pickup+"."+variant;
	}
}
