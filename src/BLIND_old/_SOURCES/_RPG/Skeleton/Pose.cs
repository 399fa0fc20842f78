/*
 * Stores a skeleton pose as an array of nodes, each holding one bone's id, local position and
 * local rotation. snap fills the array from the skeleton's live GameObjects, clone makes an
 * independent copy, and lookups work either by array rank or by bone id. Combine and
 * Anim.blendPose build new poses from clones so their inputs stay unchanged, and scale multiplies
 * every node's position.
 */
using System;
using UnityEngine;

public class Pose
{
    public PoseNode[] a_PoseNode;

    public Pose()
    {
    }

    /// <summary>
    /// Starts from a copy of sourcePose, which must not be null, and moves only bones the skeleton
    /// places in layer toward the node with the same bone id in targetPose; bones outside the
    /// layer, unknown to the skeleton or absent from the target keep their source values.
    /// </summary>
    public static Pose Combine(Skeleton skeleton, Pose sourcePose, Pose targetPose, float ratio, AnimLayer layer)
    {
        Pose combinedPose = sourcePose.clone();
        int nodeCount = sourcePose.getNodeCount();
        for (int i = 0; i < nodeCount; ++i)
        {
            PoseNode srcNode = combinedPose.getNode(i);
            if (srcNode != null)
            {
                BoneId boneId = srcNode.getBoneId();
                Bone lbone = skeleton.getBone(boneId);
                if (lbone != null)
                {
                    if (lbone.IsInLayer(layer))
                    {
                        int trgNodeRank = targetPose.getNodeRank(boneId);
                        if (trgNodeRank != -1)
                        {
                            srcNode.Lerp(targetPose.getNode(trgNodeRank), ratio);
                        }
                    }
                }                
            }        
        } 
        return combinedPose;
    }

    public void resizeNodeArray(int nodeCount)
    {
        a_PoseNode = Utils.ResizeStaticArray(a_PoseNode, typeof(PoseNode), nodeCount, true) as PoseNode[];
    }

    /// <summary>
    /// Node rank i is taken from skeleton.a_Bone[i]; existing nodes are overwritten in place, and
    /// slots whose bone or GameObject is missing keep whatever they held. Does nothing for a
    /// skeleton with no bones.
    /// </summary>
    public void snap(Skeleton skeleton)
    {
        int boneCount = skeleton.getBoneCount();
        if (boneCount > 0)
        {
            a_PoseNode = Utils.ResizeStaticArray(a_PoseNode, typeof(PoseNode), boneCount) as PoseNode[];
            for (int i = 0; i < boneCount; ++i)
            {
                Bone bone = skeleton.a_Bone[i] as Bone;
                if (bone != null)
                {
                    GameObject boneGao = bone.gao;
                    if (boneGao)
                    {
                        if (a_PoseNode[i] == null)
                        {
                            a_PoseNode[i] = new PoseNode();
                        }

                        a_PoseNode[i].SetData(bone.boneId, boneGao.transform.localPosition, boneGao.transform.localRotation);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each node becomes a new PoseNode, so later Slerp or Lerp on the copy leaves this pose alone,
    /// but both share the same BoneId objects. A null or empty array gives a copy with a null
    /// array.
    /// </summary>
    public Pose clone()
    {
        Pose pose = new Pose();
        if (a_PoseNode != null)
        {
            int nodeCount = a_PoseNode.Length;
            if (nodeCount > 0)
            {
                pose.a_PoseNode = new PoseNode[nodeCount];
                for (int i = 0; i < nodeCount; ++i)
                {
                    PoseNode node = a_PoseNode[i];
                    if (node != null)
                    {
                        pose.a_PoseNode[i] = new PoseNode(node.boneId, node.localPosition, node.localRotation);
                    }
                    else
                    {
                        a_PoseNode[i] = null;
                    }
                }
            }
            else
            {
                pose.a_PoseNode = null;
            }
        }
        return pose;
    }

    public int getNodeCount()
    {
        int nodeCount = 0;
        if (a_PoseNode != null)
        {
            nodeCount = a_PoseNode.Length;
        }
        return nodeCount;
    }

    /// <summary>
    /// Returns null for an out-of-range rank or a missing array instead of throwing.
    /// </summary>
    public PoseNode getNode(int rank)
    {
        PoseNode node = null;
        if (a_PoseNode != null)
        {
            if ((rank < a_PoseNode.Length) && (rank >= 0))
            {
                node = a_PoseNode[rank];
            }
        }
        return node;
    }

    /// <summary>
    /// Returns the first matching rank, or -1 when no node has that bone id.
    /// </summary>
    public int getNodeRank(BoneId boneId)
    {
        int rank = -1;
        int nodeCount = getNodeCount();
        for (int i = 0; (i < nodeCount) && (rank == -1); ++i)
        {
            PoseNode node = a_PoseNode[i];
            if ((node != null) && node.boneId.Equals(boneId))
            {
                rank = i;
            }
        }
        return rank;
    }

    public PoseNode getNode(BoneId boneId)
    {
        PoseNode node = null;
        int nodeCount = getNodeCount();
        for (int i = 0; (i < nodeCount) && (node == null); ++i)
        {
            PoseNode currNode = a_PoseNode[i];
            if ((currNode != null) && currNode.boneId.Equals(boneId))
            {
                node = currNode;
            }
        }
        return node;
    }

    /// <summary>
    /// Only positions change; rotations are left as they were.
    /// </summary>
    public void scale(float _scale)
    {
        if (a_PoseNode != null)
        {
            int nodeCount = getNodeCount();
            for (int i = 0; i < nodeCount; ++i)
            {
                PoseNode node = getNode(i);
                if (node != null)
                {
                    node.scale(_scale);
                }
            }
        }
    }
}
