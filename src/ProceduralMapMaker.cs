/*
 * Builds a geodesic sphere of triangles into a Map. It starts from an icosahedron's 20 faces and
 * splits each face recursively until every edge is shorter than maxEdgeLength. The static center,
 * radius and maxEdgeLength are shared by every call, and createGeodesicSphere overwrites radius
 * before the recursion reads it.
 */
using UnityEngine;

public class ProceduralMapMaker
{
	public ProceduralMapMaker()
	{
	}
	
	/// <summary>
	/// Static state is read by midpointOnSphere during the recursion, so overlapping calls with
	/// different radii would interfere.
	/// </summary>
	public static Vector3 center = new Vector3(0f,0f,0f);
	public static float maxEdgeLength = 1f;
	public static float radius = 1f;
	
	public static void createGeodesicSphere(Map map)
	{
		createGeodesicSphere(map,1f);
	}
	
	public static void createGeodesicSphere(Map map,float _radius)
	{
		radius = _radius;
		
		//This is the golden ratio
		float t = (1.0f + Mathf.Sqrt(5.0f)) / 2.0f;

		//These are the vertices of the Icosahedron
		
		//This is the distance in the XY plane from the 
		//midpoint to the vertices of the icosahedron
		float r = Mathf.Sqrt(10 + (2 * Mathf.Sqrt(5.0f))) / (4 * t);
		
		// Scaling by radius/r puts every vertex exactly at distance radius from center, and s/u
		// equals the golden ratio. With radius 1, r is about 0.588 and each edge is about 1.05.
		// That exceeds the default maxEdgeLength of 1, so each face splits once and the sphere
		// gets 80 faces.
		float s = radius / r * 0.5f;
		float u = radius / r / (2.0f * t);

		Vector3 p0 = center + new Vector3( 0,  u, -s);
		Vector3 p1 = center + new Vector3( u,  s,  0);
		Vector3 p2 = center + new Vector3(-u,  s,  0);
		
		Vector3 p3 = center + new Vector3( 0,  u,  s);
		Vector3 p4 = center + new Vector3( 0, -u,  s);
		Vector3 p5 = center + new Vector3(-s,  0,  u);
		
		Vector3 p6 = center + new Vector3( 0, -u, -s);
		Vector3 p7 = center + new Vector3( s,  0,  -u);
		Vector3 p8 = center + new Vector3( s,  0,   u);
		Vector3 p9 = center + new Vector3(-s,  0,  -u);
		
		Vector3 p10 = center + new Vector3( u, -s,  0);
		Vector3 p11 = center + new Vector3(-u, -s,  0);

		// These 20 calls are the icosahedron's faces, each listed by its three vertex points.
		drawIcosahedron(map,p0, p1, p2);
		drawIcosahedron(map,p3, p2, p1);
		drawIcosahedron(map,p3, p4, p5);
		drawIcosahedron(map,p3, p8, p4);
		
		drawIcosahedron(map,p0, p6, p7);
		drawIcosahedron(map,p0, p9, p6);
		drawIcosahedron(map,p4, p10, p11);
		drawIcosahedron(map,p6, p11, p10);
		
		drawIcosahedron(map,p2, p5, p9);
		drawIcosahedron(map,p11, p9, p5);
		drawIcosahedron(map,p1, p7, p8);
		drawIcosahedron(map,p10, p8, p7);
		
		drawIcosahedron(map,p3, p5, p2);
		drawIcosahedron(map,p3, p1, p8);
		drawIcosahedron(map,p0, p2, p9);
		drawIcosahedron(map,p0, p7, p1);
		
		drawIcosahedron(map,p6, p9, p11);
		drawIcosahedron(map,p6, p10, p7);
		drawIcosahedron(map,p4, p11, p5);
		drawIcosahedron(map,p4, p8, p10);
	}
	
	private static void drawIcosahedron(Map map, Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 ab = a - b;
		Vector3 bc = b - c;
		Vector3 ca = c - a;
		
		float distAB = ab.magnitude;
		float distBC = bc.magnitude;
		float distCA = ca.magnitude;
		
		// All three edges must be under the limit before a face is emitted. maxEdgeLength must be
		// positive, or the splitting never ends.
		if( distAB < maxEdgeLength && distBC < maxEdgeLength && distCA < maxEdgeLength )
		{
			drawTriangle(map,a,b,c);
		}
		else
		{
			// Each new midpoint is pushed out to the sphere, so the four child faces bulge outward
			// instead of staying flat on the parent face.
			Vector3 a2 = midpointOnSphere(a, b);
			Vector3 b2 = midpointOnSphere(b, c);
			Vector3 c2 = midpointOnSphere(c, a);
			
			drawIcosahedron(map,a, a2, c2);
			drawIcosahedron(map,a2, b, b2);
			drawIcosahedron(map,c2, b2, c);
			drawIcosahedron(map,a2, b2, c2);
		}
	}
	
	/// <summary>
	/// Normalizing the chord midpoint's direction from center and rescaling it to radius projects
	/// the point back onto the sphere surface.
	/// </summary>
	private static Vector3 midpointOnSphere(Vector3 a, Vector3 b)
	{
		Vector3 midpoint = (a+b) * 0.5f;
		
		Vector3 direction = midpoint - center;
		direction.Normalize();
		
		Vector3 mOnSphere = center + direction * radius;
		return mOnSphere;
	}
	
	private static void drawTriangle(Map map, Vector3 a, Vector3 b, Vector3 c)
	{
		// Passing b before a reverses the vertex order of each triangle given to the map.
		map.addFaceSafe(b,a,c);
	}
}
