using System.Collections;
using UnityEngine;

// Runtime skeleton of an AnimatedActor: its bones in data (rank) order.
public class Skeleton
{
	public ArrayList a_Bone = new ArrayList();

	// Body aware head tilt: the arms follow the first person camera pitch.
	private bool mb_BodyAwareHeadTiltCompensation = false;
	private float m_BodyAwareHeadTilt = 0.0f;
	private Vector3 m_BodyAwareHeadBoneToCameraOffset = Vector3.zero;

	public Skeleton()
	{
	}

	// Bones -----------------------------------------------------------------

	public int getBoneCount()
	{
		int boneCount = 0;
		if (a_Bone != null)
		{
			boneCount = a_Bone.Count;
		}
		return boneCount;
	}

	public Bone getBone(int rank)
	{
		Bone bone = null;
		if (a_Bone != null && rank >= 0 && rank < a_Bone.Count)
		{
			bone = a_Bone[rank] as Bone;
		}
		return bone;
	}

	// BoneId has no Equals(object) override, so this is a plain search.
	public Bone getBone(BoneId boneId)
	{
		Bone foundBone = null;
		if (boneId != null)
		{
			int boneCount = getBoneCount();
			for (int i = 0; (i < boneCount) && (foundBone == null); ++i)
			{
				Bone bone = a_Bone[i] as Bone;
				if ((bone != null) && (bone.boneId != null) && bone.boneId.Equals(boneId))
				{
					foundBone = bone;
				}
			}
		}
		return foundBone;
	}

	public void pushBone(Bone bone)
	{
		if (a_Bone == null)
		{
			a_Bone = new ArrayList();
		}
		a_Bone.Add(bone);
	}

	// Layers ----------------------------------------------------------------

	// A layer holds its root bones and every bone that descends from one of them.
	public void computeLayers(AnimLayer layer)
	{
		BoneRole rootRole = getLayerRootRole(layer);
		int boneCount = getBoneCount();
		for (int i = 0; i < boneCount; ++i)
		{
			Bone bone = a_Bone[i] as Bone;
			if (bone != null && !bone.IsInLayer(layer))
			{
				if (boneDescendsFromRole(bone, rootRole))
				{
					bone.AddToLayer(layer);
				}
			}
		}
	}

	private static BoneRole getLayerRootRole(AnimLayer layer)
	{
		BoneRole rootRole = BoneRole.Root;
		if (layer == AnimLayer.Arms)
		{
			rootRole = BoneRole.Arm;
		}
		return rootRole;
	}

	private bool boneDescendsFromRole(Bone bone, BoneRole role)
	{
		bool descends = false;
		Bone currentBone = bone;
		int guard = getBoneCount();
		while (currentBone != null && !descends && guard >= 0)
		{
			BoneId fatherId = currentBone.GetFatherId();
			if (currentBone.boneId != null && currentBone.boneId.boneRole == role)
			{
				descends = true;
			}
			else if (fatherId == null)
			{
				currentBone = null;
			}
			else if (fatherId.boneRole == role)
			{
				descends = true;
			}
			else
			{
				currentBone = getBone(fatherId);
			}
			--guard;
		}
		return descends;
	}

	// Body aware head tilt --------------------------------------------------

	// Offset from the head bone to the camera, in the actor's space.
	public void setBodyAwareHeadBoneToCameraOffset(Vector3 offset)
	{
		m_BodyAwareHeadBoneToCameraOffset = offset;
	}

	public void activateBodyAwareHeadTiltCompensation(bool active)
	{
		mb_BodyAwareHeadTiltCompensation = active;
	}

	public bool bodyAwareHeadTiltCompensationIsActive()
	{
		return mb_BodyAwareHeadTiltCompensation;
	}

	// Tilt in degrees, around the actor's left axis (as the camera pitch).
	public void setBodyAwareHeadTilt(float tilt)
	{
		m_BodyAwareHeadTilt = tilt;
	}

	// Turns the arms chains around the camera, after the layered pose is written.
	// The pose rewrites the local transforms every frame, so this does not add up.
	public void bodyAwareArmsTilt()
	{
		Bone headBone = getBone(new BoneId(BoneRole.Head, 0));
		Transform rootTransform = getRootTransform();
		if (headBone != null && headBone.gao && rootTransform)
		{
			Vector3 pivot = headBone.gao.transform.position + rootTransform.TransformDirection(m_BodyAwareHeadBoneToCameraOffset);
			Vector3 axis = rootTransform.TransformDirection(Vector3.left);

			int boneCount = getBoneCount();
			for (int i = 0; i < boneCount; ++i)
			{
				Bone bone = a_Bone[i] as Bone;
				if (bone != null && bone.gao && bone.IsInLayer(AnimLayer.Arms))
				{
					Bone fatherBone = getBone(bone.GetFatherId());
					bool isChainRoot = (fatherBone == null) || !fatherBone.IsInLayer(AnimLayer.Arms);
					if (isChainRoot)
					{
						bone.gao.transform.RotateAround(pivot, axis, m_BodyAwareHeadTilt);
					}
				}
			}
		}
	}

	// The actor's transform: the parent of a bone fathered by the root.
	private Transform getRootTransform()
	{
		Transform rootTransform = null;
		int boneCount = getBoneCount();
		for (int i = 0; (i < boneCount) && (rootTransform == null); ++i)
		{
			Bone bone = a_Bone[i] as Bone;
			if (bone != null && bone.gao)
			{
				BoneId fatherId = bone.GetFatherId();
				if (fatherId != null && fatherId.boneRole == BoneRole.Root)
				{
					rootTransform = bone.gao.transform.parent;
				}
			}
		}
		return rootTransform;
	}
}
