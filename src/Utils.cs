/*
 * Stateless static helpers for curve interpolation (parabola, cosine easing, cubic Bezier),
 * tolerant float and plane comparison, null-tolerant array concatenation and resizing, and vector
 * geometry on lines, planes and triangles. The geometric helpers build on each other.
 * TriangleCenterGet and QuadCenterGet take their point from CoplanarLinesIntersectionGet, which
 * returns a BoolVector pairing a "found" flag with the point. TriangleCenterGet and
 * FaceContiguityTest also use OrthoProjectPointOnLine.
 */
using System;
using System.Collections;
using UnityEngine;

public class Utils
{
 	public Utils ()
	{
	}

	/// <summary>
	/// The result is 0 at x = 0 and x = 1 and peaks at 1 when x = 0.5. For example, x = 0.25 gives
	/// 1 - 0.25 = 0.75.
	/// </summary>
	public static float Parabola (float x)
	{
		float result = 4f * x - 4f * x * x;
		return result;
	}

	public static bool TimeElapsed(float time, float delay)
	{
		return (Time.time - time) > delay;
	}

	/// <summary>
	/// Moves linearly from A to C, pushed sideways by the vector from the AC midpoint to B, scaled
	/// by Parabola(x). At x = 0.5 this gives midpoint + (B - midpoint) = B, so the path passes
	/// through B.
	/// </summary>
	public static Vector3 PosParabola(Vector3 A, Vector3 B, Vector3 C, float x)
	{
		Vector3 m = C - A;
		Vector3 n = A + m / 2.0f;
		Vector3 z = B - n;
		float parabolaValue = Parabola(x);
		Vector3 p = A + m * x + z * parabolaValue;
		
		return p;
	}
	
	public static float SmoothRatio(float ratio)
	{
		if(ratio < 0)	ratio = 0;
		else if(ratio > 1)	ratio = 1;
		
		// Cosine easing: a ratio of 0 gives cos(PI) = -1, so 0. A ratio of 0.5 gives 0.5, and 1
		// gives 1. Speed is lowest at both ends.
		return (Mathf.Cos(Mathf.PI * (1f + ratio)) * 0.5f + 0.5f); 
	}
		
	public static Vector3 CubicBezier(float t, Vector3 A, Vector3 B, Vector3 C, Vector3 D) 
	{ 
		return A * (1f - t) * (1f - t) * (1f - t) + 
				3f * B * t * (1f - t) * (1f - t) + 
				3f * C * t * t * (1f - t) + 
				D * t * t * t; 
	} 
	
	public static Vector3 Bezier(float t, Vector3 StartPos, Vector3 StartDir, Vector3 EndPos, Vector3 EndDir) 
	{ 
		// The inner control points are StartPos + StartDir and EndPos - EndDir, so EndDir points
		// along the direction of travel at the end.
		return CubicBezier(t, StartPos, StartPos + StartDir, EndPos - EndDir, EndPos); 
	} 
	
	/// <summary>
	/// A null array counts as empty. A new array is always returned, so two nulls give a
	/// zero-length array.
	/// </summary>
	public static T[] ArrayConcat<T>(T[] array1, T[] array2)
	{
		int count1 = 0;
		int count2 = 0;

		if(array1 != null)
			count1 = array1.Length;

		if(array2 != null)
			count2 = array2.Length;

		int resultCount = count1 + count2;
		T[] result = new T[resultCount];

		for(int i = 0; i < count1; i++)		result[i] = array1[i];

		for(int i = 0; i < count2; i++)		result[i + count1] = array2[i];

		return result;
	}

	public static System.Array ResizeStaticArray(System.Array array, System.Type eltType, int newSize)
	{
		return ResizeStaticArray(array, eltType, newSize, false, false, string.Empty);
	}

	public static System.Array ResizeStaticArray(System.Array array, System.Type eltType, int newSize, bool fillUpRefArraysWithNewElements)
	{
		return ResizeStaticArray(array, eltType, newSize, fillUpRefArraysWithNewElements, false, string.Empty);
	}

	/// <summary>
	/// A newSize of 0 or less returns null. The same length returns the same instance. Otherwise a
	/// new array keeps the first min(old, new) elements.
	/// </summary>
	public static System.Array ResizeStaticArray(System.Array array, System.Type eltType, int newSize, bool fillUpRefArraysWithNewElements, bool logWarningIfResized, string warningHeader)
	{
		System.Array result = null;

		if(newSize > 0)
		{
			int oldSize = 0;

			if(array != null)
				oldSize = array.Length;

			if(newSize != oldSize)
			{
				if(logWarningIfResized){
					Debug.LogWarning(warningHeader + " Array Resize Warning : " + eltType + " array was " + oldSize + " long, now is " + newSize);
				}
				result = System.Array.CreateInstance(eltType, newSize);
				int copyLength = System.Math.Min(oldSize, newSize);

				//fill new array with old elements
				if(copyLength > 0){
					System.Array.Copy(array, result, copyLength);
				}

				//if the array has become longer and holds references
				if(fillUpRefArraysWithNewElements && (newSize > oldSize)){
					// For example, growing from 3 to 5 fills slots 3 and 4 with new instances
					// built by eltType's parameterless constructor. Without the flag they keep
					// default values.
					for(int i = oldSize ; i < newSize ; i ++){
						result.SetValue(System.Activator.CreateInstance(eltType), i);
					}
				}
			} else {
				result = array;
			}
		} 
		else if(logWarningIfResized && array != null && array.Length > 0)
		{
			Debug.LogWarning(warningHeader + " Array Resize Warning : " + eltType + " array was " + array.Length + " long, now is null");
		}

		return result;
	}

	public static int StaticArraySafeGetLength(System.Array array)
	{
		int result = 0;

		if(array != null)
		{
			result = array.Length;
		}

		return result;
	}

	public static int ArrayFindFirstOccurence(ArrayList array, UnityEngine.Object element)
	{
		// Every element must be a UnityEngine.Object or null, or the cast throws. Returns -1 when
		// the element is absent.
		for(int j = 0, count = array.Count ; j < count ; j ++){
			if((UnityEngine.Object)array[j] == element)
				return j;
		}

		return -1;
	}

	public static int Min(int intA, int intB)
	{
		if(intA < intB){
			return intA;
		} else {
			return intB;
		}
	}

	public static bool FloatEqualToler(float a, float b, float toler)
	{
		// The tolerance band is inclusive at both ends.
		if(a >= b - toler && a <= b + toler)
			return true;
		
		return false;
	}

	public static bool FloatEqualToler(float a, float b)
	{
		return FloatEqualToler(a, b, 0.01f);
	}

	public static Vector3 OrthoProjectPointOnLine(Vector3 _point, Vector3 _linePointA, Vector3 _linePointB)
	{
		Vector3 vectLine = _linePointB - _linePointA;
		Vector3 lineToPoint = _point - _linePointA;

		float dotprod = Vector3.Dot(lineToPoint, vectLine);
		Vector3 result = _linePointA;
		float vectLineMagnitude = vectLine.magnitude;
		float ratio = 0.0f;
		if(dotprod != 0.0f){
			// ratio is the signed distance from A along the line. For A = (0,0,0), B = (2,0,0) and
			// point (1,5,0): dot = 2, magnitude = 2, ratio = 1, result (1,0,0). When A equals B,
			// dot is 0, so no division happens and A is returned.
			ratio = dotprod / vectLineMagnitude;
		}
		if(ratio != 0)
		{
			result = _linePointA + vectLine / vectLineMagnitude * ratio;
		}
		return result;
	}

	public static bool PlaneIsInvert(Vector4 plane1, Vector4 plane2)
	{
		// True only when all four components are negated within 0.01.
		if(FloatEqualToler(plane1.w, -plane2.w) 
		   && FloatEqualToler(plane1.x, -plane2.x)
		   && FloatEqualToler(plane1.y, -plane2.y)
		   && FloatEqualToler(plane1.z, -plane2.z)){
			return true;
		}

		return false;
	}

	public static bool PlaneEquals(Vector4 plane1, Vector4 plane2)
	{
		if(FloatEqualToler(plane1.w, plane2.w) 
		   && FloatEqualToler(plane1.x, plane2.x)
		   && FloatEqualToler(plane1.y, plane2.y)
		   && FloatEqualToler(plane1.z, plane2.z)){
			return true;
		}

		return false;
	}

	public static Vector3 TriangleCenterGet(Vector3 A, Vector3 B, Vector3 C)
	{
		// OA and OB are the altitudes from A and B, so their intersection is the orthocenter.
		// Parallel lines are not flagged here and give Vector3.zero.
		Vector3 OA = OrthoProjectPointOnLine(A, B, C) - A;
		Vector3 OB = OrthoProjectPointOnLine(B, A, C) - B;
		BoolVector intersection = CoplanarLinesIntersectionGet(A, OA, B, OB, false);
		return intersection.mVector3;
	}

	public static bool FaceContiguityTest(Vector3 O, Vector3 A, Vector3 B, Vector3 OANormal, Vector3 OBNormal)
	{
		bool result = false;
		Vector3 normalA = OANormal;
		Vector3 normalB = OBNormal;
		normalA.Normalize();
		normalB.Normalize();

		if(normalA == normalB)
		{
			result = true;
		}
		else if(normalA == -normalB)
		{
			result = false;
		}
		else
		{
			// Each vector runs from a point to its foot on the other edge line. When the two dot
			// products with the other face's normal have the same sign, the faces count as
			// contiguous.
			Vector3 OA = OrthoProjectPointOnLine(A, B, O) - A;
			Vector3 OB = OrthoProjectPointOnLine(B, A, O) - B;
			float OAAngle = Vector3.Dot(OA, OBNormal);
			float OBAngle = Vector3.Dot(OB, OANormal);

			if(OAAngle > 0 && OBAngle > 0 || OAAngle < 0 && OBAngle < 0)
			{
				result = true;
			}
		}

		return result;
	}

	public static float Vector2DAngle(Vector3 v1, Vector3 v2)
	{
		// Angles are measured from the +y axis using only x and y. The difference is in radians
		// and is not wrapped, so it lies in (-2PI, 2PI).
		return Mathf.Atan2(v1.x, v1.y) - Mathf.Atan2(v2.x, v2.y);
	}

	public static float FaceAngleGet(Vector3 OA, Vector3 Normal, Vector3 OB)
	{
		float angle = Vector3.Angle(OA, OB);
		float NormalCheck = Vector3.Dot(OB, Normal);

		// Vector3.Angle gives 0 to 180 degrees, and this extends the range to 360. For example, 90
		// degrees with OB behind Normal becomes 270.
		if(NormalCheck < 0)
			angle = 360 - angle;

		return angle;
	}

	public static Vector3 Vector3Rotate(Vector3 vector, Vector3 axis, float angle)
	{
		float cosinus = Mathf.Cos(Mathf.Deg2Rad * angle);
		float sinus = Mathf.Sin(Mathf.Deg2Rad * angle);

 		// This is Rodrigues' rotation with the angle in degrees, and axis must be unit length.
 		Vector3 vectorRot = cosinus * vector 
						+ (1.0f - cosinus) * Vector3.Dot(vector, axis) * axis
						+ sinus * Vector3.Cross(axis, vector); 

		return vectorRot;
	}

	public static Vector3 QuadCenterGet(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
	{
		BoolVector intersection = CoplanarLinesIntersectionGet(A, C - A, B, D - B, false);
		return intersection.mVector3;
	}

	public static Vector3 ReorientDirectionInPlane(Vector3 direction, Vector3 normal)
	{
		float magn = direction.magnitude;
		// Removes the normal component, which assumes a unit normal, then restores the original
		// length. A direction parallel to the normal ends up as zero.
		direction -= Vector3.Dot(direction, normal) * normal;
		direction.Normalize();
		direction *= magn;

		return direction;
	}

	public static float GetSignedDistanceToPlane(Vector3 posInPlane, Vector3 planeNormal, Vector3 point)
	{
		// The sign is positive when point lies behind the normal. A point at posInPlane + 2 * unit
		// normal gives -2.
		float signedDist = Vector3.Dot(posInPlane - point, planeNormal);

		return signedDist;
	}

	public static BoolVector LineIntersectionWithPlaneGet(Vector3 posInPlane, Vector3 planeNormal, Vector3 lineOrigin, Vector3 lineDir)
	{
		float lineDotNorm = Vector3.Dot(lineDir, planeNormal);
		BoolVector result = new BoolVector();
		result.mBoolean = (lineDotNorm != 0.0f);

		if(result.mBoolean)
		{
			// Solves for the line parameter. With plane y = 0, normal up, origin (0,2,0) and
			// direction (0,-1,0): t = -2 / -1 = 2, which gives (0,0,0).
			lineDotNorm = -Vector3.Dot(lineOrigin - posInPlane, planeNormal) / lineDotNorm;
			result.mVector3 = lineOrigin + lineDotNorm * lineDir;
		}

		return result;
	}

	public static BoolVector CoplanarLinesIntersectionGet(Vector3 A, Vector3 U, Vector3 B, Vector3 V, bool checkIntersectionInSegmentsAAPlusUBBPlusV)
	{
		Vector3 crossUV = Vector3.Cross(U, V);
		Vector3 crossABV = Vector3.Cross(B - A, V);
		float smallS = 0.0f;
		bool linesCross = (crossUV != Vector3.zero);
		BoolVector result = new BoolVector(linesCross, Vector3.zero);

		if(linesCross)
		{
			// s = |(B-A) x V| / |U x V|, and its sign comes from whether the two cross products
			// agree. For A = 0, U = (2,0,0), B = (1,-1,0) and V = (0,2,0): s = 2 / 4 = 0.5, which
			// gives (1,0,0). Lines that are not coplanar are not handled.
			smallS = crossABV.magnitude / crossUV.magnitude;

			float dot = Vector3.Dot(crossUV, crossABV);
			if(dot < 0){
				smallS = -smallS;
			}

			result.mVector3 = A + smallS * U;

			if(checkIntersectionInSegmentsAAPlusUBBPlusV)
			{
				Vector3 crossABU = Vector3.Cross(B - A, U);
				float smallT = crossABU.magnitude / crossUV.magnitude;
				if(Vector3.Dot(crossUV, crossABU) < 0){
					smallT = -smallT;
				}
				// s and t must both lie in [0,1] for the point to fall inside both segments;
				// otherwise the flag is cleared but the point is kept.
				if(smallS < 0 || smallS > 1 || smallT < 0 || smallT > 1)
				{
					result.mBoolean = false;
				}
			}
		}
		
		return result;
	}

}
