/*
 * Represents one skeleton bone: its id, its parent's id, the GameObject whose local transform
 * Pose.snap reads, a map file, a handle, and the animation layers it belongs to. Pose.Combine
 * blends a bone only when IsInLayer reports it in the layer being combined.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Bone
{
    public BoneId boneId;
    public BoneId fatherBoneId;

    public GameObject gao;
    
    public string mapFile = string.Empty;
    /// <summary>
    /// Stays -1 unless the constructor sets it.
    /// </summary>
    public int mrHandle = -1;

    public List<AnimLayer> ma_Layer = new List<AnimLayer>();

    public Bone(BoneId _boneId, BoneId _fatherBoneId, GameObject _gao, string _mapFile, int _mrHandle)
    {
        boneId = _boneId;
        fatherBoneId = _fatherBoneId;
        gao = _gao;
        mapFile = _mapFile;
        mrHandle = _mrHandle;
    }

    override public string ToString()
    {
        string desc = boneId.ToString() + " : " + mapFile;
        foreach (AnimLayer layer in ma_Layer)
        {
            desc += " inLayer(" + layer + ")";        
        }
        return desc;
    }

    public GameObject GetGao()
    {
        return gao;
    }

    public BoneId GetFatherId()
    {
        return fatherBoneId;
    }

    /// <summary>
    /// Linear scan over ma_Layer comparing with ==.
    /// </summary>
    public bool IsInLayer(AnimLayer layer)
    {
        for (int i = 0; i < ma_Layer.Count; ++i)
        {
            if (layer == ma_Layer[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps each layer at most once in ma_Layer; a repeat only logs a warning.
    /// </summary>
    public void AddToLayer(AnimLayer layer)
    {
        if (IsInLayer(layer))
        {
            Debug.LogWarning("Trying to add bone " + this + " to layer " + layer + " twice.");
        }
        else
        {
            ma_Layer.Add(layer);
        }
    }
}
