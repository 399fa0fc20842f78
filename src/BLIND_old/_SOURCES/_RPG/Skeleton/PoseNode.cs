/*
 * Holds one bone's local position and rotation within a pose and changes them in place:
 * interpolation toward another node, rotation about a local axis, and position scaling.
 */
using UnityEngine;

public class PoseNode
{
	public PoseNode()
	{
	}

    public PoseNode(BoneId _boneId, Vector3 _localPosition, Quaternion _localRotation)
    {
        SetData(_boneId, _localPosition, _localRotation);
    }

    public void SetData(BoneId _boneId, Vector3 _localPosition, Quaternion _localRotation)
    {
        boneId = _boneId;
        localPosition = _localPosition;
        localRotation = _localRotation;
    }

    /// <summary>
    /// Vector3.Slerp treats the positions as directions, blending angle and length; Unity clamps
    /// the ratio to [0, 1].
    /// </summary>
    public void Slerp(PoseNode _targetNode, float _ratio)
    {
        localPosition = Vector3.Slerp(localPosition, _targetNode.localPosition, _ratio);
        localRotation = Quaternion.Slerp(localRotation, _targetNode.localRotation, _ratio);
    }

    public void Lerp(PoseNode _targetNode, float _ratio)
    {
        localPosition = Vector3.Lerp(localPosition, _targetNode.localPosition, _ratio);
        localRotation = Quaternion.Lerp(localRotation, _targetNode.localRotation, _ratio);
    }

    /// <summary>
    /// Multiplying on the right turns about an axis in the node's own local frame, with the angle
    /// in degrees.
    /// </summary>
    public void Rotate(Vector3 _localAxis, float _angle)
    {
        localRotation *= Quaternion.AngleAxis(_angle, _localAxis);        
    }

    public void scale(float _scale)
    {
        localPosition *= _scale;
    }

    public BoneId getBoneId()
    {
        return boneId;
    }

    public BoneId boneId;
    public Vector3 localPosition;
    public Quaternion localRotation;
}
