/*
 * Keeps a controller hit's point and normal with a bit mask of collision kinds, and draws the
 * normal as a debug ray coloured by that mask, using the bits in EColFlag.
 */
using UnityEngine;

// One ControllerColliderHit, with the collision mask CharacterControllerHelper computes for it.
public class CollisionReport
{
    private ControllerColliderHit m_Hit;
    private Vector3 m_Point;
    private Vector3 m_Normal;
    /// <summary>
    /// Stays zero until SetColMask, so RenderNormal draws white before then.
    /// </summary>
    private int m_ColMask = 0;

    public CollisionReport( ControllerColliderHit hit )
    {
        m_Hit = hit;
        m_Point = hit.point;
        m_Normal = hit.normal;
    }

    public ControllerColliderHit GetHit()
    {
        return m_Hit;
    }

    public Vector3 GetNormal()
    {
        return m_Normal;
    }

    public int GetColMask()
    {
        return m_ColMask;
    }

    public void SetColMask( int colMask )
    {
        m_ColMask = colMask;
    }

    public void RenderNormal()
    {
        Color color = Color.white;
        // The checks run floor, then ceiling, then side, so mask 5 (floor and ceiling) draws
        // green. CEF_ControlledFloor alone (8) matches none of them and draws white.
        if ( ( m_ColMask & EColFlag.CEF_Floor ) != 0 )
            color = Color.green;
        else if ( ( m_ColMask & EColFlag.CEF_Ceiling ) != 0 )
            color = Color.red;
        else if ( ( m_ColMask & EColFlag.CEF_Side ) != 0 )
            color = Color.yellow;
        Debug.DrawRay( m_Point, m_Normal, color );
    }
}

// Collision kinds for CharacterControllerHelper.HasCol, bits of its collision masks.
public static class EColFlag
{
    public const int CEF_Floor = 1;
    public const int CEF_Side = 2;
    public const int CEF_Ceiling = 4;
    public const int CEF_ControlledFloor = 8;
}
