/*
 * For each edge and each of two sides, stores a neighbouring path face, the side of that face it
 * joins on, an angle and a derived transit margin coefficient, all in flat arrays indexed
 * side*edgeCount+edge. Reset sizes and clears them: no face, angle 1000, side 0, coefficient 0.
 * setPath fills entries, and computeTransitMarginCoeffs must run after it for the coefficients to
 * reflect the angles. Lookups outside the arrays return null or 0 and writes there are ignored.
 */
using UnityEngine;

public class PathInfo
{
  public PathInfo(int edgeCount)
  {
    Reset(edgeCount);
  }

  public void Reset(int edgeCount)
  {
    mEdgeCount = edgeCount;
    int nbData = mEdgeCount * 2;
    ma_Path = new Face[nbData];
    ma_PathAngle = new float[nbData];
    ma_PathSide = new int[nbData];
    ma_PathTransitMarginCoeff = new float[nbData];

    for(int i = 0; i < nbData; i++)
    {
      ma_Path[i] = null;
      ma_PathAngle[i] = 1000;
      ma_PathSide[i] = 0;
      ma_PathTransitMarginCoeff[i] = 0;
    }
  }
  private int getDataRank(int side, int edge)
  {
    // With 4 edges, side 1 edge 2 gives rank 6; only the final rank is range-checked, not side and
    // edge separately.
    int rank = side * mEdgeCount + edge;

    if((ma_Path == null) || (rank < 0) || (rank >= ma_Path.Length))
      rank = -1;

    return rank;
  }

  public Face getPath(int side, int edge)
  {
    int rank = getDataRank(side, edge);
    Face retour = null;
    if(rank != -1)
      retour = ma_Path[rank];
    return retour;
  }

  public bool hasPath(int side, int edge)
  {
    return (getPath(side, edge) != null);
  }

  public int getPathFaceSide(int side, int edge)
  {
    int rank = getDataRank(side, edge);
    int retour = 0;
    if(rank != -1)
      retour = ma_PathSide[rank];
    return retour;
  }

  public float getPathAngle(int side, int edge)
  {
    int rank = getDataRank(side, edge);
    float retour = 0;
    if(rank != -1)
      retour = ma_PathAngle[rank];
    return retour;
  }

  /// <summary>
  /// Leaves the transit coefficient untouched, so it keeps its old value until
  /// computeTransitMarginCoeffs runs again.
  /// </summary>
  public void setPath(int side, int edge, Face face, int faceSide, float angle)
  {
    int rank = getDataRank(side, edge);
    if(rank != -1)
    {
      ma_Path[rank] = face;
      ma_PathAngle[rank] = angle;
      ma_PathSide[rank] = faceSide;
    }
  }

  /// <summary>
  /// Coefficient 1 below 90 degrees, falling linearly to 0 at 180 (135 gives 0.5), and 0 at 180 or
  /// more or with no face; negative angles get 1 plus an error log.
  /// </summary>
  public void computeTransitMarginCoeffs()
  {
    if(ma_Path != null)
    {
      for(int i = 0; i < mEdgeCount; i++)
      {
        for (int j = 0; j < 2; j++)
        {
          float transitMargin = 0.0f;

          int rank = getDataRank(j,i);

          if (ma_Path[rank] != null)
          {
            float angle = ma_PathAngle[rank];
            if (angle < 180.0f)
            {
              if (angle < 90.0f)
              {
                transitMargin = 1.0f;
              }
              else
              {
                transitMargin = 1.0f - (angle-90.0f) / 90.0f;
              }
              if (angle < 0.0f)
              {
                Debug.LogError("PathAngle can be inferior to zero ???");
              }
            }
          }
          ma_PathTransitMarginCoeff[rank] = transitMargin;
        }
      }
    }
  }

  public float getTransitMarginCoeff(int side, int edge)
  {
    int rank = getDataRank(side, edge);
    float retour = 0;
    if(rank != -1)
      retour = ma_PathTransitMarginCoeff[rank];
    return retour;
  }

  private Face[] ma_Path;
  private int[] ma_PathSide;
  private float[] ma_PathAngle;
  private float[] ma_PathTransitMarginCoeff;
  private int mEdgeCount;
}
