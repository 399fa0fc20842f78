using System.Collections.Generic;
using UnityEngine;


public class Point : ManifestResourceData
{
  public Vector3 m_Pos;

  // Extension is an offset added to the position when accessing it from outside the Point.
  // When this is not zero, the Point acts as if it was located at a different position from its actual position
  // Its value changes over time when m_ExtensionTarget is different from it
  private Vector3 m_Extension = Vector3.zero;

  // When this is not zero, the Point will animate its extension toward this value.
  private Vector3 m_ExtensionTarget = Vector3.zero;

  // This value is multiplied by Time.deltaTime when updating m_Extension.
  // So higher values mean faster blending
  private float m_ExtensionBlendSpeed = 1.0f;

  /// <summary>
  /// Null until cleanCookedData runs; getEdge, getEdgeCount and addEdge throw before then.
  /// </summary>
  private List<Edge> ma_Edge;
  private Vector3 mv_Normal = Vector3.zero;
  private int mi_NormalDivider;

  // The index used when serializing the Point, -1 when unset.

  private int m_SerializationIndex = -1;

  public Point()
  {
  }

  public Point(Vector3 v_Pos)
  {
    m_Pos = v_Pos;
  }

  public void SetSerializationIndex(int index)
  {
    m_SerializationIndex = index;
  }

  public int GetSerializationIndex()
  {
    return m_SerializationIndex;
  }

  public void ClearSerializationIndex()
  {
    m_SerializationIndex = -1;
  }

  /// <summary>
  /// Only the raw position is saved; extension, edges and normals are rebuilt at runtime.
  /// </summary>
  public override string[] DataSaveMembers()
  {
    return new string[] { "m_Pos" };
  }

  public void setPos(Vector3 v_Pos)
  {
    m_Pos = v_Pos;
  }

  public Vector3 getPos()
  {
    return m_Pos + m_Extension;
  }

  public Vector3 getRawPos()
  {
    return m_Pos;
  }

  public Vector3 getExtension()
  {
    return m_Extension;
  }

  public void setExtensionBlendSpeed(float speed)
  {
    m_ExtensionBlendSpeed = speed;
  }

  public void setExtensionTarget(Vector3 v_ExtensionTarget)
  {
    m_ExtensionTarget = v_ExtensionTarget;
  }

  /// <summary>
  /// The lerp approaches the target geometrically and never lands on it exactly. With speed 1 and
  /// deltaTime 0.02 it closes 2% of the remaining gap per call. Vector3.Lerp clamps t at 1, so
  /// speed * deltaTime &gt;= 1 snaps to the target.
  /// </summary>
  public void updateExtensionFromTarget()
  {
    m_Extension = Vector3.Lerp(m_Extension, m_ExtensionTarget, Time.deltaTime * m_ExtensionBlendSpeed);
  }

  public void setExtension(Vector3 v_Extension)
  {
    m_Extension = v_Extension;
  }

  public void cleanExtension()
  {
    m_Extension = Vector3.zero;
    m_ExtensionTarget = Vector3.zero;
  }

  /// <summary>
  /// Uses the extended position, mapped from the renderer's local space to world space.
  /// </summary>
  public Vector3 getGlobalPos(MapRenderer _mapRenderer)
  {
    Vector3 mypos = getPos();
    return _mapRenderer.gameObject.transform.TransformPoint(mypos);

  }

  public void cleanCookedData()
  {// clean références aux edges
    if (ma_Edge != null)
    {
      ma_Edge.Clear();
    }
    else
    {
      ma_Edge = new List<Edge>();
    }
  }

  public Edge getEdge(int rank)
  {
    Edge retour = null;
    if((rank >= 0) && (rank < ma_Edge.Count))
      retour = ma_Edge[rank];
    return retour;
  }

  public int getEdgeCount()
  {
    return ma_Edge.Count;
  }

  public void addEdge(Edge edge)
  {
    ma_Edge.Add(edge);
  }

  public void cleanNormalInfo()
  {// initialise les champs relatifs au calcul de la normal
    mv_Normal = Vector3.zero;
    mi_NormalDivider = 0;
  }

  public void addNormal(Vector3 v_Normal)
  {
    mv_Normal += v_Normal;
    mi_NormalDivider++;
  }

  /// <summary>
  /// Turns the sum into an unnormalized average and sets the divider to 1, so a second call does
  /// not divide again. Example: (0,1,0) + (1,0,0) gives (0.5,0.5,0).
  /// </summary>
  public void finalizeNormalComputation()
  {// mis à jour de la normale
    if ( mi_NormalDivider > 1 )
    {
      mv_Normal /= mi_NormalDivider;
      mi_NormalDivider = 1;
    }
  }

  /// <summary>
  /// Returns zero unless the divider is exactly 1: no normals added, or several added but not yet
  /// finalized.
  /// </summary>
  public Vector3 getNormal()
  {// calcul du nouveau vecteur normal
    Vector3 v_Normal = Vector3.zero;
    if (mi_NormalDivider == 1)
    {
      v_Normal = mv_Normal;
    }
    return v_Normal;
  }

}
