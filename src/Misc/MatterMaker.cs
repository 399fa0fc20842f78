/*
 * Builds a flat four-vertex quad mesh in code and gives it to the object's MeshFilter and, if one
 * is attached, its MeshCollider. Awake rebuilds the attached object's mesh as a width-by-height
 * rectangle with one corner at the local origin. The static AddUnitPlane builds a 1×1 square
 * centred on the origin for any GameObject, first adding the filter and renderer if they are
 * missing. Both use the same vertex order, UV mapping and triangle list.
 */
using UnityEngine;



[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MatterMaker : MonoBehaviour
{
	public float height = 2;
	public float width = 2;

	public void Awake()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		mesh.Clear();

		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];

		Vector3 Y = new Vector3(0,1,0);
		Vector3 X = new Vector3(1,0,0);

		vertices[0] = Vector3.zero;
		vertices[1] = Y * height;
		vertices[2] = X * width;
		vertices[3] = X * width + Y * height;
		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(0, 1);
		uvs[2] = new Vector2(1, 0);
		uvs[3] = new Vector2(1, 1);
		
		int [] triangles = new int[6];
		
		// Triangles (0,1,2) and (2,1,3) share the diagonal from vertex 1 to vertex 2. With
		// vertices at (0,0), (0,h) and (w,0), the cross product of the first triangle's edges
		// points along -z, and RecalculateNormals derives the normals from this winding.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		
		triangles[3] = 2;
		triangles[4] = 1;
		triangles[5] = 3;

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();

		// MeshCollider is not among the required components, so the collider is only updated when
		// one is already attached.
		MeshCollider collider = GetComponent<MeshCollider>();
		if (collider)
		{
			collider.sharedMesh = mesh;
		}
	}

	public static void AddUnitPlane(GameObject gao)
	{
		MeshFilter filter = gao.GetComponent<MeshFilter>();
		if (filter == null)
			filter = gao.AddComponent<MeshFilter>();

		MeshRenderer renderer = gao.GetComponent<MeshRenderer>();
		if (renderer == null)
			renderer = gao.AddComponent<MeshRenderer>();

		Mesh mesh = filter.mesh;
		if (mesh == null)
			mesh = new Mesh();
		mesh.Clear();

		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];

		// Half-extents of 0.5 put each corner at ±0.5, for example vertex 0 at (-0.5,-0.5,0), so
		// the square spans one unit around the origin.
		Vector3 Y = new Vector3(0,0.5f,0);
		Vector3 X = new Vector3(0.5f,0,0);

		vertices[0] = -Y -X;
		vertices[1] = Y - X;
		vertices[2] = -Y + X;
		vertices[3] = Y + X;
		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(0, 1);
		uvs[2] = new Vector2(1, 0);
		uvs[3] = new Vector2(1, 1);
		
		int [] triangles = new int[6];
		
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		
		triangles[3] = 2;
		triangles[4] = 1;
		triangles[5] = 3;

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();

		MeshCollider collider = gao.GetComponent<MeshCollider>();
		if (collider)
		{
			collider.sharedMesh = mesh;
		}
		filter.sharedMesh = mesh;
	}
}
