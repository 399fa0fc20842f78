/*
 * Wraps a Unity CharacterController so that each move also gives a classified collision summary
 * and a measure of how much of the requested move really happened. Move and GravityFreeMove clear
 * the report list and call MoveWithEfficiencyCheck, which records positions around
 * CharacterController.Move. They then label every collected report as ground, ceiling or a wall
 * kind by comparing its normal with gravity, OR the labels into m_CollisionMask and average the
 * normals. Reports arrive only through OnControllerColliderHitCallback, which the owner must
 * forward during the move.
 */
using UnityEngine;
using System.Collections;


public class CharacterControllerHelper
{
    /// <summary>
    /// The three wall masks share bit 2 (130 = 128|2, 258 = 256|2, 514 = 512|2), so HasCol with any
    /// of them also matches the other wall kinds.
    /// </summary>
    private const int	c_ColGround = 1;
    private const int	c_ColCeiling = 4;
    private const int	c_ColWallGroundBit = 128;
    private const int	c_ColWallGround = 130;
    private const int	c_ColWall = 258;
    private const int	c_ColWallCeiling = 514;

    private bool		m_ReportsAreMuted = false;

    public ArrayList	ma_CollisionReport = new ArrayList();

    /// <summary>
    /// Normals whose dot with gravity exceeds 0.75 in magnitude, within about 41 degrees of
    /// vertical, count as ground or ceiling.
    /// </summary>
    private float		c_WallCosinusAngle = 0.75f;

    // Multi purpose tolerance (wall check for tomb raider, for instance)
    private float		c_VerticalWallDotProductNullToler = 0.1f; 

    public CharacterController	m_CharacterController;

    public Vector3		m_Gravity = Vector3.up * (-9.8f);
    /// <summary>
    /// Each average keeps its old value after a move with no matching contacts, and the sums of
    /// unit normals are not renormalised.
    /// </summary>
    public Vector3		m_AvgNormal = Vector3.zero;

    // Used for Sonic ground collision.
    public Vector3		m_AvgGroundNormal = Vector3.zero;
    public Vector3		m_AvgGroundAndWallGroundNormal = Vector3.zero;

    // The actual up vector you want to work with, default is Vector3.up
    public Vector3		m_UpDir = Vector3.up;

    /// <summary>
    /// Appplied to collisions
    /// </summary>
    public int			m_CollisionMask;

    /// <summary>
    /// Unity Collision flag results
    /// </summary>
    public CollisionFlags
                        m_UnityColFlags;

    /// <summary>
    /// Set by Pre/PostMoveEfficiencyComputation; "lateral" values use only the part of the move
    /// kept by the Utils projection along m_UpDir.
    /// </summary>
    public float		m_EfficiencyRatio = 0.0f;
    public Vector3		m_PreMovePos;
    public Vector3		m_PostMovePos;
    public Vector3		m_ExpectedMove;
    public Vector3		m_EffectiveMove;
     // m_PreMovePos + m_ExpectedMove ... for comparison's sake
    public Vector3		m_ExpectedPos;

    public float		m_ExpectedDistance;
    public float		m_EffectiveDistance;

    public Vector3              m_ExpectedLateralMove;
    public Vector3              m_ExpectedLateralPos;
    public float                m_ExpectedLateralDistance;
    public float		m_EffectiveLateralDistance;
    public float		m_LateralEfficiencyRatio = 0.0f;

    /// <summary>
    /// Log collisions
    /// </summary>
    public bool			m_LogCollisions = false;

    public CharacterControllerHelper( CharacterController characterController )
    {
        m_CharacterController = characterController;
    }

    public void SetLogCollisions( bool logEnabled )
    {
        m_LogCollisions = logEnabled;
    }

    public void SetUpDir( Vector3 upDir )
    {
        m_UpDir = upDir;
    }

    // Reorient on current ground col
    public Vector3 ReorientOnCol( Vector3 vector )
    {
        // Removes the component along the average ground normal and then restores the original
        // length, so on flat ground (0,1,0) a velocity (1,-1,0) becomes about (1.414,0,0); a
        // vector parallel to the normal normalises to zero.
        float magnitude = vector.magnitude;
        vector = vector - Vector3.Dot( vector, m_AvgGroundNormal ) * m_AvgGroundNormal;
        vector.Normalize();
        vector *= magnitude;
        return vector;
    }

    public void PreMoveEfficiencyComputation( Vector3 move )
    {
        m_PreMovePos		= m_CharacterController.transform.position;
        
        // move in relation to the character's vertical plane
        m_ExpectedMove	= move;
        m_ExpectedDistance	= m_ExpectedMove.magnitude;
        m_ExpectedPos		= m_PreMovePos + m_ExpectedMove;

        // The point returned from the start position, m_UpDir, the expected position and -m_UpDir
        // is used as the lateral counterpart of the expected position, and its offset from the
        // start is the lateral move.
        BoolVector	boolvecLateralPos = Utils.LineIntersectionWithPlaneGet(
                                           m_PreMovePos, m_UpDir, m_ExpectedPos, -m_UpDir );
        m_ExpectedLateralPos = boolvecLateralPos.mVector3;
        m_ExpectedLateralMove	= m_ExpectedLateralPos - m_PreMovePos;
        m_ExpectedLateralDistance	= m_ExpectedLateralMove.magnitude;
    }

    public void PostMoveEfficiencyComputation()
    {
        m_PostMovePos		= m_CharacterController.transform.position;
        
        m_EffectiveMove 	= m_PostMovePos - m_PreMovePos;
        m_EffectiveDistance = m_EffectiveMove.magnitude;

        // A zero request gives a ratio of 1 instead of dividing by zero; asking for 2 units and
        // moving 1.5 gives 0.75.
        if ( m_ExpectedDistance == 0.0f )
            m_EfficiencyRatio	= 1.0f;
        else
            m_EfficiencyRatio	= m_EffectiveDistance / m_ExpectedDistance;

        // lateral efficiency
        BoolVector	boolvecLateralPos = Utils.LineIntersectionWithPlaneGet(
                                           m_PreMovePos, m_UpDir, m_PostMovePos, -m_UpDir );
        Vector3		lateralPos = boolvecLateralPos.mVector3;
        // Measured from the pre-move position so that it matches how m_ExpectedLateralDistance was
        // measured.
        m_EffectiveLateralDistance = Vector3.Distance( lateralPos, m_PreMovePos );
        if ( m_ExpectedLateralDistance == 0.0f )
            m_LateralEfficiencyRatio = 1.0f;
        else
            m_LateralEfficiencyRatio = m_EffectiveLateralDistance / m_ExpectedLateralDistance;
    }

    public CollisionFlags MoveWithEfficiencyCheck( Vector3 move )
    {
        // Must run before Move so that m_PreMovePos is the starting position; the post step then
        // compares it with where the controller ended up.
        PreMoveEfficiencyComputation( move );

        CollisionFlags	colFlags = m_CharacterController.Move( move );

        PostMoveEfficiencyComputation();

        return colFlags;
    }

    public Vector3 GetPreviousExpectedPos()
    {
        return m_ExpectedPos;
    }

    public float GetPreviousEfficiencyRatio()
    {
        return m_EfficiencyRatio;
    }

    public float GetPreviousLateralEfficientyRatio()
    {
        return m_LateralEfficiencyRatio;
    }

    public CollisionFlags GravityFreeMove( Vector3 move )
    {
        // Hit callbacks fire during Move and add to this list, so it is emptied first to hold only
        // this move's contacts.
        ma_CollisionReport.Clear();

        m_UnityColFlags = MoveWithEfficiencyCheck( move );

        // Classification must come before averaging, because ComputeAverageNormals reads the masks
        // set here.
        ComputeAllReportInfo();
        ComputeAverageNormals();
        return m_UnityColFlags;
    }

    // input.velocity ... desired speed, including gravity
    public CollisionFlags Move( Vector3 velocity, Vector3 gravityVelocity, float dt )
    {
        // m_CollisionMask still holds the previous move's result here, because it is recomputed
        // only after this move. Only the velocity is slid along the ground, not gravityVelocity.
        if ( HasCol( c_ColGround ) )
        {
            velocity = ReorientOnCol( velocity );
        }

        ma_CollisionReport.Clear();

        // With velocity (2,0,0), gravityVelocity (0,-9.8,0) and dt 0.02, the displacement is
        // (0.04,-0.196,0).
        m_UnityColFlags =  MoveWithEfficiencyCheck( ( velocity + gravityVelocity ) * dt  );

        ComputeAllReportInfo();
        ComputeAverageNormals();
        return m_UnityColFlags;
    }

    ////////////////////////////////////////
    //	Events
    ////////////////////////////////////////

    // Called when hits Collider
    public void OnCollisionEnter( Collision collisionInfo )
    {
        if ( m_LogCollisions )
             Debug.Log( m_CharacterController.gameObject.name + " collides " + collisionInfo.gameObject.name );

    }

    // Called when the Character CHits colliders
    public void OnControllerColliderHitCallback( ControllerColliderHit hit )
    {
        if ( m_ReportsAreMuted )
            return;

        CollisionReport	colReport;
        
        // The report's mask is not set yet; ComputeAllReportInfo assigns it after the move.
        colReport = new CollisionReport( hit );

        ma_CollisionReport.Add( colReport );

        if ( m_LogCollisions )
             Debug.Log( m_CharacterController.gameObject.name + " hits " + hit.gameObject.name );
    }

    //////////////////////////////////////
    //	Normals & Collisions
    //////////////////////////////////////
    
    public void ComputeAverageNormals()
    {
        Vector3	tmp			= Vector3.zero;
        Vector3	tmpGround	= Vector3.zero;
        Vector3	tmpWallGround = Vector3.zero;
        int		nNormals 	= 0;
        int		nGround 	= 0;
        int		nWallGround 	= 0;

        foreach ( CollisionReport colRep in ma_CollisionReport )
        {
            if (colRep == null)
                continue;


            Vector3		colNormal = colRep.GetNormal();

            // Ground contacts feed both the ground average and the ground-plus-wall-ground
            // average, wall-ground contacts feed only the latter, and every contact feeds
            // m_AvgNormal.
            if ( ( colRep.GetColMask() & c_ColGround ) 
                 == c_ColGround )
            {
                tmpGround	+= colNormal;
                nGround++;

                tmpWallGround += colNormal;
                nWallGround++;
            }
            else if ((colRep.GetColMask() & c_ColWallGroundBit)
                == c_ColWallGroundBit)
            {
                tmpWallGround += colNormal;
                nWallGround++;
            }

            nNormals++;
            tmp	+= colNormal;
        }

        if ( nGround > 0 )
            m_AvgGroundNormal	= tmpGround/(float)nGround;

        if (nWallGround > 0)
            m_AvgGroundAndWallGroundNormal = tmpWallGround / (float)nWallGround;

        if ( nNormals > 0 )
            m_AvgNormal	= tmp/(float)nNormals;
    }

    public void ComputeReportInfo( CollisionReport colReport )
    {
        Vector3	hitNormal 		= colReport.GetHit().normal;
        Vector3 gravDir			= m_Gravity;
        gravDir.Normalize();
        // Gravity points down, so a floor normal (0,1,0) gives -1 (ground) and a 60-degree slope
        // gives -0.5 (wall-ground). If m_Gravity is zero, every dot is 0 and every contact becomes
        // a plain wall.
        float cosResult		= Vector3.Dot( gravDir, hitNormal );
        int		colMask;

        // Ranges: above 0.75 ceiling, below -0.75 ground, -0.75 to below -0.1 wall-ground, above
        // 0.1 to 0.75 wall-ceiling, and -0.1 to 0.1 inclusive wall.
        if ( cosResult > c_WallCosinusAngle ){
            colMask = c_ColCeiling;
        }
        else if ( cosResult < -c_WallCosinusAngle ){
            colMask = c_ColGround;
        }
        else if ( cosResult < -c_VerticalWallDotProductNullToler ){
            colMask = c_ColWallGround;
        }
        else if ( cosResult > c_VerticalWallDotProductNullToler ){
            colMask = c_ColWallCeiling;
        }
        else {
            colMask = c_ColWall;
        }
        

        colReport.SetColMask( colMask );
    }

    public void ComputeAllReportInfo()
    {
        // Reset each time, so an empty report list leaves the mask at 0 and HasCol false for every
        // flag.
        m_CollisionMask = 0;

        foreach ( CollisionReport colReport in ma_CollisionReport )
        {
            if (colReport == null)
                continue;

            ComputeReportInfo( colReport );

            int colMask		= colReport.GetColMask();

            m_CollisionMask |= colMask;	        
        }
    }
    
    public void DebugRender()
    {
        RenderColNormals();
    }

    public void RenderColNormals()
    {
        foreach ( CollisionReport colReport in ma_CollisionReport )
        {
            if (colReport == null)
                continue;

            colReport.RenderNormal();
        }
    }

    public Vector3 GetGroundNormal()
    {
        return m_AvgGroundNormal;
    }

    public bool HasCol( int colFlag )
    {
        // True if any bit is shared with colFlag, not only when all of its bits are set.
        int result = m_CollisionMask & colFlag;
        return ( result != 0 );
    }

    // Hax
    public bool HasUnityGroundCol()
    {
        // Reads Unity's own Below flag from the last move, independent of the normal-based
        // classification in m_CollisionMask.
        return ( (int)m_UnityColFlags & (int)CollisionFlags.Below ) == (int)CollisionFlags.Below;
    }

    public void OnGUICallBack()
    {
    }
}
