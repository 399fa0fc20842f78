using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 414


public class BoolVector
{
	public bool mBoolean;
	public Vector3 mVector3 = Vector3.zero;

	public BoolVector()
	{
	}

	public BoolVector(bool b, Vector3 vector)
	{
		mBoolean = b;
		mVector3 = vector;
	}
}

#pragma warning restore 219


/**
 * \brief Segment between two points
 */

public class Edge
{
	public Point[] ma_Point = new Point[2];					///< point of the edge
	public List<Face> ma_Face = new List<Face>();			///< reference to faces it belongs to

	/**
	  * \brief constructor
	  */

	public Edge()
	{
	}

	/**
	  * \brief constructor
	  * \param point1 : first point
	  * \param point2 : second point
	  */

	public Edge(Point point1, Point point2)
	{
		ma_Point[0] = point1;
		ma_Point[1] = point2;
	}

	/**
	  * \brief point and otherPoint match the edge's points
	  * \param point : first point to test
	  * \param otherPoint : second point to test
	  * \return true if there is a match false if not
	  */

	public bool matches(Point point, Point otherPoint)
	{
		// if first test matches, or second, return true
		if((ma_Point[0] == point && ma_Point[1] == otherPoint)
			|| (ma_Point[0] == otherPoint && ma_Point[1] == point))
		{
			return true;
		}

		return false;
	}

	/**
	  * \brief point matches one of the edge's points
	  * \param point : first point to test
	  * \return true if there is a match false if not
	  */

	public bool matches(Point point)
	{
		// if one the edge's point matches test then return true
		if(ma_Point[0] == point || ma_Point[1] == point)
			return true;

		return false;
	}

	/**
	  * \brief sets reference to the linked face
	  * \param face : the face linked to the edge
	  */

	public void addFaceReference(Face face)
	{
		ma_Face.Add(face);
	}

	/**
	  * \brief gets number of linked faces
	  * \return the number of faces the edge is linked to
	  */

	public int getFaceReferenceCount()
	{
		return ma_Face.Count;
	}

	/**
	  * \brief gets reference to the linked face
	  * \param rank : faceRef number from 0 to getFaceReferenceCount() - 1
	  * \return the face the edge is linked to
	  */

	public Face getFaceReference(int rank)
	{
		Face result = null;
		if(rank >= 0 && rank < ma_Face.Count)
			result = ma_Face[rank];
		return result;
	}

	/// <summary>
	/// Rank counts only faces other than faceToIgnore, so with faces A, B, C and B ignored, rank 1
	/// gives C. Rank is still checked against the full count, so a rank with no matching face
	/// returns null.
	/// </summary>
	public Face getFaceReference(int rank, Face faceToIgnore)
	{
		Face result = null;
		if(rank >= 0 && rank < ma_Face.Count)
		{
			if(faceToIgnore != null)
			{
				int testedRank = 0;
				// The loop stops at the first hit because result is no longer null. Every copy of
				// faceToIgnore in the list is skipped.
				for(int i = 0 ; i < ma_Face.Count && result == null ; i ++)
				{
					if(ma_Face[i] != faceToIgnore)
					{
						if(testedRank == rank)
							result = ma_Face[i];

						testedRank ++;
					}
				}
			}
			else
			{
				result = ma_Face[rank];
			}
		}
		return result;
	}

	/// <summary>
	/// Counts linked faces whose first normal is parallel to the given one, in either direction.
	/// Unity's Vector3 equality is approximate, so nearly equal normals also count.
	/// </summary>
	public int getFaceReferenceCountWithNormal(Vector3 normal)
	{
		int faceCount = getFaceReferenceCount();
		int result = 0;
		for(int i = 0 ; i < faceCount ; i ++)
		{
			Face face = getFaceReference(i);
			Vector3 faceNormal = face.getNormal(0);
			
			if(faceNormal == normal || faceNormal == -normal)
			{
				result ++;
				Debug.Log(i + " face ref Normal: " + faceNormal + " == " + normal); 
			}
			else
			{
				Debug.Log(i + " face ref Normal: " + faceNormal + " != " + normal); 
			}
		}
		return result;
	}

	public int getFaceReferenceCountWithSameNormal(Face _face)
	{
		int result = 0;

		int faceCount = getFaceReferenceCount();
		Vector3 normal = _face.getNormal(0);

		// Runs Count - 1 times on the assumption that _face is itself one of this edge's
		// references, so that the ignored face leaves exactly Count - 1 others.
		for(int i = 0 ; i < faceCount - 1 ; i ++)
		{
			Face face = getFaceReference(i, _face);
			Vector3 faceNormal = face.getNormal(0);
			
			if(faceNormal == normal || faceNormal == -normal)
			{
				result ++;
			}
		}

		return result;
	}


	/**
	  * \brief get the other point of the edge (not the one passed as parameter)
	  * \param point : one of the edge's points
	  * \return the other point of the edge
	  */

	public Point getOtherPoint(Point point)
	{
		// return the vertex we don't match with the edge, same as swaping
		if(ma_Point[0] == point)
		{
			return ma_Point[1];
		}
		else if(ma_Point[1] == point)
		{
			return ma_Point[0];
		}

		return null;
	}

	/**
	  * \brief get one of the two point of the edge
	  * \param rank : rank of the point intoo     the edge (0 or 1)
	  * \return the point at parameter 'rank'
	  */

	public Point getPoint(int rank)
	{
		// Rank must be 0 or 1; anything else throws IndexOutOfRangeException.
		return ma_Point[rank];
	}
}
