/*
 * MoverPose stores a position and rotation, either absolute or relative to a reference pose. Mover
 * reads an integer from a State slot and treats it as a target: 0 means the LevelObject's init
 * pose, and n means a_moverPose[n-1]. When the target changes, Mover snapshots its current pose
 * and interpolates the transform from there to the target over moveTime seconds. Each unpaused
 * frame runs ReadVariables to pick the target, then UpdateLiveEdition to apply any inspector
 * save/load requests, then UpdateMove to move the object.
 */
using UnityEngine;

[System.Serializable]
public class MoverPose : ManifestSerializable
{
    public bool dbg_ReadOnly_IsAbsolute = true;

    public Vector3       position;
    public Quaternion    rotation;

    public bool load = false;
    public bool save = false;

    MoverPose referencePose;

    /// <summary>
    /// Static, so every pose shares it. It is rebuilt just before each use, and any nested
    /// reference calls finish before SetTRS writes it, so no stale value carries over between
    /// calls.
    /// </summary>
    static Matrix4x4 mInitMatrix;

    public override string[] DataSaveMembers()
    {
        return new string[] { "position", "rotation" };
    }

    public void updateInitMatrix()
    {
        // Requires a non-null referencePose. Through getAbsolutePosition this walks up the chain
        // of references.
        Vector3 translation = referencePose.getAbsolutePosition();
        Quaternion rotation = referencePose.getAbsoluteRotation();

        mInitMatrix.SetTRS(translation, rotation, Vector3.one);
    }

    public Vector3 refLocalToWorldPos(Vector3 initLocalPos)
    {
        updateInitMatrix();
        // Applies the reference's rotation and then its translation. For example, an unrotated
        // reference at (10,0,0) maps local (1,2,0) to world (11,2,0).
        Vector3 result = mInitMatrix.MultiplyPoint3x4(initLocalPos);
        return result;
    }

    public Vector3 worldToRefLocalPos(Vector3 worldPos)
    {
        updateInitMatrix();
        // The inverse undoes refLocalToWorldPos, so in the same example world (11,2,0) maps back
        // to (1,2,0).
        Vector3 result = mInitMatrix.inverse.MultiplyPoint3x4(worldPos);
        return result;
    }

    public void setRef(MoverPose _reference)
    {
        this.referencePose = _reference;
    }

    public MoverPose getRef()
    {
        return this.referencePose;
    }

    /// <summary>
    /// Returns the absolute position (if we are root, returns position (which is absolute, else returns localToWorld of position)
    /// </summary>
    /// <returns></returns>
    public Vector3 getAbsolutePosition()
    {
        Vector3 result = position;
        if(referencePose != null)
        {
            result = refLocalToWorldPos(position);
        }

        return result;
    }

    /// <summary>
    /// Returns the absolute rotation (if we are root, returns rotation (which is absolute, else returns rotation relative to refPose)
    /// </summary>
    /// <returns></returns>
    public Quaternion getAbsoluteRotation()
    {
        Quaternion result = rotation;
        if(referencePose != null)
        {
            result = referencePose.rotation * rotation;
        }
        return result;
    }

    public void saveRelativePose(Transform transform)
    {
        position = worldToRefLocalPos(transform.position);
        // This is the inverse of loadRelativePose's referencePose.rotation * rotation, so saving
        // and then loading reproduces the transform's rotation.
        rotation = Quaternion.Inverse(referencePose.rotation) * transform.rotation;
    }

    public void loadRelativePose(Transform transform)
    {
        transform.position = refLocalToWorldPos(position);
        transform.rotation = referencePose.rotation * rotation;
    }

    public void saveAbsolutePose(Transform transform)
    {
        position = transform.position;
        rotation = transform.rotation;
    }

    public void loadAbsolutePose(Transform transform)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    /// <summary>
    /// save and load are one-shot flags that are reset once consumed. Save runs first, so setting
    /// both in the same frame stores the pose and reapplies it. Without a reference, neither flag
    /// is touched.
    /// </summary>
    public void UpdateAsRelative(Transform transform)
    {
        if(referencePose != null)
        {
            dbg_ReadOnly_IsAbsolute = false;
            if (save)
            {
                saveRelativePose(transform);
                save = false;
            }
            if (load)
            {
                loadRelativePose(transform);
                load = false;
            }
        }
    }

    public void UpdateAsAbsolute(Transform transform)
    {
        dbg_ReadOnly_IsAbsolute = true;
        if (save)
        {
            saveAbsolutePose(transform);
            save = false;
        }

        if (load)
        {
            loadAbsolutePose(transform);
            load = false;
        }
    }
}

[RequireComponent(typeof(LevelObject))]
[AddComponentMenu("Manifest/LO Component/Mover")]
public class Mover : LevelObjectComponent
{
    public bool readStateInEditMode;

    public State state;
    public int intRank;

    public MoverPose[] a_moverPose;
    /// <summary>
    /// -1 means no target has been chosen yet, and UpdateMove stays idle while it is -1.
    /// </summary>
    public int targetState = - 1;

    public bool stateReached = false;

    public bool dontUpdateTargetUntilCurrentReached = false;

    public float moveTime = 2f;
    /// <summary>
    /// Seconds elapsed in the current move. It resets to 0 whenever the target changes and is
    /// clamped to moveTime.
    /// </summary>
    private float curMoveTime = -1f;

    public bool mb_dbgIsGameRunninWild = false;

    /// <summary>
    /// Start pose of the current move. It has no reference, so its getAbsolute* methods return the
    /// stored world values.
    /// </summary>
    MoverPose moveStartPose = new MoverPose();

    public override string[] ComponentDataSaveMembers()
    {
        return new string[] { "state", "intRank", "a_moverPose", "moveTime", "dontUpdateTargetUntilCurrentReached" };
    }

    public override void AfterLoading(SaveType saveType)
    {
        // A loaded target is marked unreached so that UpdateMove drives the object to it again.
        if (targetState != -1)
        {
            stateReached = false;
        }
    }

    public void SetIntRank(int rank)
    {
        intRank = rank;
    }

    public MoverPose getInitPose()
    {
        var lo = GetComponent<LevelObject>();

        return lo.m_initPose;
    }

    /// <summary>
    /// Update function for live editing
    /// </summary>
    public void UpdateLiveEdition()
    {
        var reference = getInitPose();

        if(a_moverPose != null)
        {
            for (int i = 0; i < a_moverPose.Length; ++i)
            {
                var moverPose = a_moverPose[i];
                if (moverPose != null)
                {
                    if (moverPose.getRef() == null)
                    {
                        moverPose.setRef(reference);
                    }

                    moverPose.UpdateAsRelative(transform);
                }
            }
        }
    }

    public MoverPose move_GetTargetPose()
    {
        if (targetState == 0)
        {
            return getInitPose();
        }
        else
        {
            // States 1 and above index a_moverPose with an offset of one, so state 1 selects
            // a_moverPose[0]. An out-of-range index returns null, and the target then falls back
            // to Vector3.zero and identity.
            var poseIndex = targetState - 1;

            if (poseIndex >= 0 && poseIndex < a_moverPose.Length)
            {
                return a_moverPose[poseIndex];
            }
        }

        return null;
    }

    public Vector3 move_GetTargetPosition()
    {
        var movePose = move_GetTargetPose();
        Vector3 result = Vector3.zero;
        if(movePose != null)
        {
            result = movePose.getAbsolutePosition();
        }

        return result;
    }

    public Quaternion move_GetTargetRotation()
    {
        var movePose = move_GetTargetPose();
        Quaternion result = Quaternion.identity;
        if (movePose != null)
        {
            result = movePose.getAbsoluteRotation();
        }

        return result;
    }

    public void UpdateMove()
    {
        if (targetState != -1 && !stateReached)
        {
            var to = move_GetTargetPosition();

            var qTo = move_GetTargetRotation();

            var from = moveStartPose.getAbsolutePosition();

            var qForm = moveStartPose.getAbsoluteRotation();



            float fRate = 0f;
            if (moveTime > 0)
            {
                // For example, with moveTime 2 and curMoveTime 0.5, fRate is 0.25 and the pose is
                // a quarter of the way along. A moveTime of zero or less snaps straight to the
                // target.
                fRate = curMoveTime / moveTime;
            }
            else
            {
                fRate = 1f;
            }

            Vector3 pos = from + (to - from) * fRate;
            Quaternion rot = Quaternion.Slerp(qForm, qTo, fRate);

            transform.position = pos;
            transform.rotation = rot;

            // curMoveTime is clamped to moveTime below, so the frame after the clamp yields
            // exactly 1 and the move ends there.
            if (fRate >= 1)
            {
                stateReached = true;
            }
            else
            {
                curMoveTime += Time.deltaTime;

                if (curMoveTime > moveTime)
                {
                    curMoveTime = moveTime;
                }
            }
        }
    }

    public void ReadVariables()
    {
        // Any mode other than the editor mode counts as running.
        bool dbgIsGameWildRunning = !(Game.getInstance().getModeType() == typeof(GameMode_Editor));
        mb_dbgIsGameRunninWild = dbgIsGameWildRunning;

        if (state)
        {
            if (dbgIsGameWildRunning || readStateInEditMode)
            {
                var nextInt = state.getInt(intRank);
                if (nextInt != targetState)
                {
                    // The new target is accepted if the current move has finished, if waiting is
                    // not required, or, at runtime, if no target has been set yet.
                    if (stateReached || !dontUpdateTargetUntilCurrentReached || (dbgIsGameWildRunning && targetState == -1))
                    {
                        curMoveTime = 0;
                        targetState = nextInt;
                        stateReached = false;
                        // Snapshotting here makes each new move start from wherever the object
                        // currently is, even in the middle of a previous move.
                        moveStartPose.saveAbsolutePose(transform);
                    }
                }
            }
        }
    }

    public void Update()
    {
        // While a menu is active nothing advances, including curMoveTime, so moves pause.
        if (!Game.getInstance().MenuIsActive())
        {
            ReadVariables();
            UpdateLiveEdition();
            UpdateMove();
        }
    }

    public void Awake()
    {
        var rbody = GetComponent<Rigidbody>();
        if (!rbody)
        {
            // Added only when absent. It is kinematic and ignores gravity so that physics does not
            // fight the transform-driven motion.
            rbody = gameObject.AddComponent<Rigidbody>();
            rbody.useGravity = false;
            rbody.isKinematic = true;
        }

        var lo = GetComponent<LevelObject>();
        // Ensures getInitPose has a pose for target state 0.
        if(!lo.mb_hasInitPose)
        {
            lo.setupInitPose();
        }
    }
}
