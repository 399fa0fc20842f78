/*
 * Identifies a bone by role plus occurrence index, so several bones sharing one role are told
 * apart.
 */
using System;

[Serializable]
public class BoneId
{
    public BoneRole boneRole;
    public int occurence;

    public BoneId()
    {
    }

    public BoneId(BoneRole _boneRole, int _occurence = 0)
    {
        boneRole = _boneRole;
        occurence = _occurence;
    }

    /// <summary>
    /// Overloads rather than overrides Object.Equals, so == and default hashing still compare
    /// references; the argument must not be null.
    /// </summary>
    public bool Equals(BoneId _boneId)
    {
        return ((_boneId.boneRole == boneRole) && (_boneId.occurence == occurence));
    }

    override public string ToString()
    {
        string boneIdString = boneRole.ToString() + " " + occurence;
        return boneIdString;
    }

    /// <summary>
    /// For occurence 1, ToString gives the role name, a space and 1; this gives the same without
    /// the space.
    /// </summary>
    public string ToCompactString()
    {
        string boneIdString = boneRole.ToString() + occurence;
        return boneIdString;
    }
}
