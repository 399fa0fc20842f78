/*
 * Collects the outcome of one move computation over a face with a given edge count: per-edge
 * unsafe-zone flags with a move multiplier and optional path face, side and angle, positions in
 * and over the start face, an optional target in the same face, and optional edge-crossing data. A
 * new instance has no unsafe zones, all multipliers 1, no same-face target and no edge crossing.
 * Setters store values as given and getters return them; nothing is derived here.
 */
using UnityEngine;


public class PathMoveResult
{
  public bool[] mInEdgeUnsafeZone;

  /// <summary>
  /// Per-edge multiplier, kept at 1 for edges never marked unsafe.
  /// </summary>
  public float[] mToEdgeSafetyMoveMultiplier;

  public Face[] mUnsafeZonePathFace;

  public int[] mUnsafeZonePathSide;

  public float[] mUnsafeZonePathAngle;

  public Vector3 mPosInStartFace = Vector3.zero;

  public Vector3 mDistantPosOverStartFace = Vector3.zero;

  public bool mTargetInSameFace;

  public Vector3 mTargetPosInSameFace = Vector3.zero;

  public Vector3 mTargetDistantPosInSameFace = Vector3.zero;

  public bool mCanCrossEdge;

  public Face mEdgeCrossedPathFace;

  public int mEdgeCrossedPathSide;

  public float mEdgeCrossedPathAngle;

  public Vector3 mEdgeAxis = Vector3.zero;

  public Vector3 mEdgeCrossedIntermediateDistantPos = Vector3.zero;

  public Vector3 mEdgeCrossedPosInFace = Vector3.zero;

  public Vector3 mEdgeCrossedDistantPos = Vector3.zero;

  public Vector3 mEdgeCrossedDistantPosDistantFace = Vector3.zero;
  /// <summary>
  /// Every per-edge array has edgeCount entries; mUnsafeZonePathSide keeps the array default of 0.
  /// </summary>
  public PathMoveResult(int edgeCount)
  {
    mInEdgeUnsafeZone = new bool[edgeCount];
    mUnsafeZonePathFace = new Face[edgeCount];
    mUnsafeZonePathSide = new int[edgeCount];
    mUnsafeZonePathAngle = new float[edgeCount];
    mToEdgeSafetyMoveMultiplier = new float[edgeCount];
    for (int i = 0; i < edgeCount; i++)
    {
      mInEdgeUnsafeZone[i] = false;
      mUnsafeZonePathFace[i] = null;
      mUnsafeZonePathAngle[i] = 0f;
      mToEdgeSafetyMoveMultiplier[i] = 1f;
    }
  }

  public void setPosInStartFace(Vector3 posInStartFace)
  {
    mPosInStartFace = posInStartFace;
  }

  public Vector3 getPosInStartFace()
  {
    return mPosInStartFace;
  }

  public void setDistantPosOverStartFace(Vector3 distantPos)
  {
    mDistantPosOverStartFace = distantPos;
  }

  public Vector3 getDistantPosOverStartFace()
  {
    return mDistantPosOverStartFace;
  }

  /// <summary>
  /// Leaves the edge's path face, side and angle as they were; an edge outside 0 to edgeCount-1
  /// throws IndexOutOfRangeException.
  /// </summary>
  public void addUnsafeZone(int edge, float safetyMoveMultiplier)
  {
    mInEdgeUnsafeZone[edge] = true;
    mToEdgeSafetyMoveMultiplier[edge] = safetyMoveMultiplier;
  }

  public void addUnsafeZone(int edge, float safetyMoveMultiplier, Face pathFace, int pathFaceSide, float pathAngle)
  {
    mInEdgeUnsafeZone[edge] = true;
    mUnsafeZonePathFace[edge] = pathFace;
    mUnsafeZonePathSide[edge] = pathFaceSide;
    mUnsafeZonePathAngle[edge] = pathAngle;
    mToEdgeSafetyMoveMultiplier[edge] = safetyMoveMultiplier;
  }
  /// <summary>
  /// Storing crossing data also sets mCanCrossEdge; setCanCrossEdge(false) later clears only the
  /// flag, not this data.
  /// </summary>
  public void setEdgeCrossedPath(Face face, int side, float angle,
          Vector3 axis, Vector3 posInFace, Vector3 distantPos, Vector3 distantPosDistantFace,
          Vector3 intermediateDistantPos)
  {
    mCanCrossEdge = true;
    mEdgeAxis = axis;
    mEdgeCrossedPathFace = face;
    mEdgeCrossedPathSide = side;
    mEdgeCrossedPathAngle = angle;
    mEdgeCrossedPosInFace = posInFace;
    mEdgeCrossedDistantPos = distantPos;
    mEdgeCrossedDistantPosDistantFace = distantPosDistantFace;
    mEdgeCrossedIntermediateDistantPos = intermediateDistantPos;
  }

  public void setCanCrossEdge(bool canCross)
  {
    mCanCrossEdge = canCross;
  }

  public bool canCrossEdge()
  {
    return mCanCrossEdge;
  }

  public Vector3 getEdgeCrossedAxis()
  {
    return mEdgeAxis;
  }

  public Face getEdgeCrossedPathFace()
  {
    return mEdgeCrossedPathFace;
  }

  public int getEdgeCrossedPathSide()
  {
    return mEdgeCrossedPathSide;
  }

  public float getEdgeCrossedPathAngle()
  {
    return mEdgeCrossedPathAngle;
  }

  public Vector3 getEdgeCrossedPosInFace()
  {
    return mEdgeCrossedPosInFace;
  }

  public Vector3 getEdgeCrossedDistantPos()
  {
    return mEdgeCrossedDistantPos;
  }

  public Vector3 getEdgeCrossedDistantPosDistantFace()
  {
    return mEdgeCrossedDistantPosDistantFace;
  }

  public Vector3 getEdgeCrossedIntermediateDistantPos()
  {
    return mEdgeCrossedIntermediateDistantPos;
  }

  /// <summary>
  /// Sets the flag for good; nothing here clears it again.
  /// </summary>
  public void setTargetPosInSameFace(Vector3 pos, Vector3 distantPos)
  {
    mTargetInSameFace = true;
    mTargetPosInSameFace = pos;
    mTargetDistantPosInSameFace = distantPos;
  }

  public bool hasTargetPosInSameFace()
  {
    return mTargetInSameFace;
  }

  public Vector3 getTargetPosInSameFace()
  {
    return mTargetPosInSameFace;
  }

  public Vector3 getTargetDistantPosInSameFace()
  {
    return mTargetDistantPosInSameFace;
  }
}
