/*
 * Mirrors SkeletonPatch for XML, copying each patch's m_OccurenceKey and m_AltTextureAtlasKey with
 * their use flags, rank for rank.
 */
using System;

[Serializable]
public class BonePatchData
{
	public bool m_UseOccurenceKey = false;
	public string m_OccurenceKey = string.Empty;
	public bool m_UseAltTextureAtlas = false;
	public string m_AltTextureAtlasKey = string.Empty;

	public BonePatchData()
	{
	}

	public BonePatchData(BonePatch bonePatch)
	{
		m_UseOccurenceKey = bonePatch.m_UseOccurenceKey;
		m_OccurenceKey = bonePatch.m_OccurenceKey;
		m_UseAltTextureAtlas = bonePatch.m_UseAltTextureAtlas;
		m_AltTextureAtlasKey = bonePatch.m_AltTextureAtlasKey;
	}
}

// Skeleton patch asset (XmlSerializer): one bone patch per bone rank.
[Serializable]
public class SkeletonPatchData
{
	public BonePatchData[] a_BonePatchData;

	public SkeletonPatchData()
	{
	}

	public SkeletonPatchData(SkeletonPatch skeletonPatch)
	{
		if (skeletonPatch != null && skeletonPatch.ma_BonePatch != null)
		{
			int patchCount = skeletonPatch.ma_BonePatch.Length;
			// An empty patch array leaves a_BonePatchData null, and setVars reads that as no
			// patches.
			if (patchCount > 0)
			{
				a_BonePatchData = new BonePatchData[patchCount];
				for (int i = 0; i < patchCount; ++i)
				{
					BonePatch bonePatch = skeletonPatch.ma_BonePatch[i];
					// A null patch leaves a null entry, which setVars turns back into a default
					// BonePatch.
					if (bonePatch != null)
					{
						a_BonePatchData[i] = new BonePatchData(bonePatch);
					}
				}
			}
		}
	}
}
