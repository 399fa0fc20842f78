/*
 * Holds the XML form of an anim: an init pose and steps, each naming a pose with blend and hold
 * durations. SafeConvert rewrites the pose names into full SkeletonPose ids.
 */
using System;

[Serializable]
public class AnimStepData
{
	public string pose = string.Empty;
	public float blendToPoseDuration;
	public float poseDuration;

	public AnimStepData()
	{
	}
}

// Anim asset (XmlSerializer): an init pose, then steps that blend to a pose and hold it.
[Serializable]
public class AnimData
{
	public string initPose = string.Empty;
	public float initPoseDuration;
	public AnimStepData[] a_animStepData;

	public AnimData()
	{
	}

	public void SafeConvert()
	{
		if (initPose == null)
		{
			initPose = string.Empty;
		}
		// Null becomes empty first, and SafeLegacyPathConvert keeps empty as it is. "Idle" becomes
		// UPDG:SkeletonPose:Idle.
		initPose = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonPose, initPose);

		if (a_animStepData != null)
		{
			foreach (AnimStepData animStepData in a_animStepData)
			{
				if (animStepData != null)
				{
					if (animStepData.pose == null)
					{
						animStepData.pose = string.Empty;
					}
					animStepData.pose = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonPose, animStepData.pose);
				}
			}
		}
	}
}
