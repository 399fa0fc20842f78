/*
 * Holds the XML form of a skeleton: bone entries naming a bone, its father and a map file, plus a
 * default pose file. SafeConvert turns legacy names into full Map and SkeletonPose ids.
 * ExportDependencies gathers the non-empty ids, without duplicates, into the list FileIOManager
 * saves.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BoneData
{
	public BoneId boneId = new BoneId();
	public BoneId fatherBoneId = new BoneId();
	public string mapFile = string.Empty;

	public BoneData()
	{
	}
}

// Skeleton asset (XmlSerializer): its bones, fathers before children, and a default pose.
[Serializable]
public class SkeletonData
{
	public BoneData[] a_BoneData;
	public string defaultPoseFile = string.Empty;

	public SkeletonData()
	{
	}

	public int getBoneCount()
	{
		int boneCount = 0;
		if (a_BoneData != null)
		{
			boneCount = a_BoneData.Length;
		}
		return boneCount;
	}

	public BoneData getBoneData(int rank)
	{
		BoneData boneData = null;
		// A null array or an out-of-range rank gives null instead of throwing.
		if (a_BoneData != null && rank >= 0 && rank < a_BoneData.Length)
		{
			boneData = a_BoneData[rank];
		}
		return boneData;
	}

	public void SafeConvert()
	{
		if (a_BoneData != null)
		{
			foreach (BoneData boneData in a_BoneData)
			{
				if (boneData != null)
				{
					if (boneData.mapFile == null)
					{
						boneData.mapFile = string.Empty;
					}
					// "Arm" becomes UPDG:Map:Arm and "PKG:Arm" becomes PKG:Map:Arm, while a full
					// id is kept.
					boneData.mapFile = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.Map, boneData.mapFile);
				}
			}
		}

		if (defaultPoseFile == null)
		{
			defaultPoseFile = string.Empty;
		}
		defaultPoseFile = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonPose, defaultPoseFile);
	}

	public void ExportDependencies(AssetPath dependenciesAssetPath)
	{
		List<string> l_deps = new List<string>();

		if (a_BoneData != null)
		{
			foreach (BoneData boneData in a_BoneData)
			{
				if (boneData != null && boneData.mapFile != null && boneData.mapFile != string.Empty)
				{
					// IndexOf keeps only the first occurrence, so bones sharing a map list it
					// once, in first-bone order. The default pose, if new, comes last.
					if (l_deps.IndexOf(boneData.mapFile) == -1)
					{
						l_deps.Add(boneData.mapFile);
					}
				}
			}
		}

		if (defaultPoseFile != null && defaultPoseFile != string.Empty)
		{
			if (l_deps.IndexOf(defaultPoseFile) == -1)
			{
				l_deps.Add(defaultPoseFile);
			}
		}

		FileIOManager.SaveDependencies(dependenciesAssetPath, l_deps);
	}
}
