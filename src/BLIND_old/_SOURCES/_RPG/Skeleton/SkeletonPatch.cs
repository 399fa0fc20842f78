/*
 * Keeps one BonePatch per bone rank of a skeleton. setVars builds the patches from their XML data,
 * Resize sizes them to a bone count and GetPatch reads them by rank. DebugNameBones labels each
 * patch with its bone's id.
 */
using System;

// Per bone changes to a skeleton (occurence key...), patch rank = bone rank.
[Serializable]
public class SkeletonPatch
{
	public BonePatch[] ma_BonePatch;

	public SkeletonPatch()
	{
	}

	public BonePatch GetPatch(int rank)
	{
		BonePatch bonePatch = null;
		if (ma_BonePatch != null && rank >= 0 && rank < ma_BonePatch.Length)
		{
			bonePatch = ma_BonePatch[rank];
		}
		return bonePatch;
	}

	// Keeps the existing patches and creates the new ones.
	public void Resize(int boneCount)
	{
		ma_BonePatch = Utils.ResizeStaticArray(ma_BonePatch, typeof(BonePatch), boneCount, true) as BonePatch[];
	}

	public void DebugNameBones(Skeleton skeleton)
	{
		if (ma_BonePatch != null && skeleton != null)
		{
			int boneCount = skeleton.getBoneCount();
			// Stops at the shorter of the patch array and the skeleton, so extra patches or bones
			// are left unnamed.
			for (int i = 0; i < ma_BonePatch.Length && i < boneCount; ++i)
			{
				Bone bone = skeleton.getBone(i);
				if (ma_BonePatch[i] != null && bone != null && bone.boneId != null)
				{
					ma_BonePatch[i].SetDebugDisplayName(bone.boneId.ToString());
				}
			}
		}
	}

	public void setVars(SkeletonPatchData skeletonPatchData)
	{
		// Cleared first, so null data, a null array or an empty one all leave no patches rather
		// than the old ones.
		ma_BonePatch = null;
		if (skeletonPatchData != null && skeletonPatchData.a_BonePatchData != null)
		{
			int patchCount = skeletonPatchData.a_BonePatchData.Length;
			if (patchCount > 0)
			{
				ma_BonePatch = new BonePatch[patchCount];
				for (int i = 0; i < patchCount; ++i)
				{
					// Each slot gets a fresh patch even where the data entry is null, so GetPatch
					// is non-null for every rank below the data's length.
					ma_BonePatch[i] = new BonePatch();
					BonePatchData bonePatchData = skeletonPatchData.a_BonePatchData[i];
					if (bonePatchData != null)
					{
						ma_BonePatch[i].setVars(bonePatchData);
					}
				}
			}
		}
	}
}
