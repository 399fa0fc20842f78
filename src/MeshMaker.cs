/*
 * Builds and refreshes Unity meshes for a map made of triangle and quad faces, and copies the
 * result to each occurrence of that map. UpdateEntry reads the map's change flags and dispatches
 * the work. A full rebuild creates the vertex and triangle arrays and records on each face where
 * its vertices landed. The vertices-only pass and the UV passes reuse that layout. Each pass
 * acknowledges the flags it handled.
 */
using UnityEngine;

public class MeshMaker
{
	public MeshMaker()
	{
	}

	/// <summary>
	/// UpdateGeometry calls the point and UV acknowledge methods itself, so the two checks after it
	/// depend on those calls clearing the flags. Per-occurrence animated UVs are handled last.
	/// </summary>
	public static void UpdateEntry(MapEntry mapEntry)
	{
		Map map = mapEntry.m_Map;

		if( map.geometryHasChanged() )
			UpdateGeometry(mapEntry);

		if( map.HasPointCoordinateChanges() )
			UpdateGeometry_VerticesOnly(mapEntry);

		if( map.UVChanged() )
			UpdateUV(mapEntry);

		for(int i=0, imax=mapEntry.GetOccurenceCount(); i<imax; ++i)
		{
			OccurenceEntry occurenceEntry = mapEntry.GetOccurence(i);
			MapOccurence mapOccurence = occurenceEntry.GetMapOccurence();

			if( mapOccurence.hasAnimUVChanges() )
				UpdateUV(occurenceEntry);
		}
	}

	/// <summary>
	/// Adds the pivot offset to the point's components spread over Unity's right, forward and up
	/// axes, which amounts to pivotOffset + pos. For example, pos (1,2,3) with a zero offset gives
	/// (1,2,3).
	/// </summary>
	private static Vector3 toMeshPosition(Vector3 pivotOffset, Vector3 pos)
	{
		return pivotOffset + pos.x * Vector3.right + pos.z * Vector3.forward + pos.y * Vector3.up;
	}

	/// <summary>
	/// Rewrites positions but keeps the triangle list. It must walk faces and visible sides in the
	/// same order, and skip the same faces, as UpdateGeometry so that each vertex lands on the
	/// index assigned there.
	/// </summary>
	public static void UpdateGeometry_VerticesOnly(MapEntry mapEntry)
	{
		Map map = mapEntry.GetMap();
		int occurenceCount = mapEntry.GetOccurenceCount();

		if( occurenceCount == 0 )
			return;

		Mesh firstMesh = mapEntry.GetOccurence(0).GetMesh();
		// The array is sized from the first occurrence's mesh, and every occurrence receives this
		// same array.
		Vector3[] vertices = new Vector3[firstMesh.vertices.Length];

		int faceCount = 0;
		if( map.ma_Face != null )
			faceCount = map.ma_Face.Count;

		float wallThickness = map.getWallThickness();
		Vector3 pivotOffset = map.getPivotOffset();
		int vertexIndex = 0;

		for(int f=0; f<faceCount; ++f)
		{
			Face face = map.ma_Face[f];
			int pointCount = face.getPointCount();

			// The full rebuild emits no vertices for other point counts either, so skipping them
			// here keeps the indices aligned.
			if( pointCount != 3 && pointCount != 4 )
				continue;

			for(int side=0; side<2; ++side)
			{
				if( !face.getRenderInfo().visibleFrom(side) )
					continue;

				for(int p=0; p<pointCount; ++p)
				{
					vertices[vertexIndex+p] = toMeshPosition( pivotOffset, face.ma_Point[p].getPos() );
				}

				// The same offset is applied to every point of the side. For example, a thickness
				// of 0.1 moves all four points of a quad side by 0.1 times that side's normal.
				if( wallThickness > 0f )
				{
					Vector3 offset = face.getNormal(side) * wallThickness;

					for(int p=0; p<pointCount; ++p)
					{
						vertices[vertexIndex+p] += offset;
					}
				}

				vertexIndex += pointCount;
			}
		}

		map.acknowledgePointCoordinateChange();

		for(int i=0; i<occurenceCount; ++i)
		{
			OccurenceEntry occurenceEntry = mapEntry.GetOccurence(i);
			Mesh mesh = occurenceEntry.GetMesh();

			mesh.vertices = vertices;
			mesh.RecalculateNormals();
			mesh.name = map.getName() + "@" + Time.time;
			mesh.Optimize();

			occurenceEntry.UpdateRenderersMeshes();
		}
	}

	public static void UpdateUV(MapEntry mapEntry)
	{
		for(int i=0, imax=mapEntry.GetOccurenceCount(); i<imax; ++i)
		{
			UpdateUV( mapEntry.GetOccurence(i) );
		}

		mapEntry.GetMap().acknowledgeUV();
	}

	/// <summary>
	/// Builds a new UV array sized to the mesh and fills it through the vertex indices each face
	/// stored during the rebuild. Vertices no face reaches keep (0,0).
	/// </summary>
	public static void UpdateUV(OccurenceEntry occurenceEntry)
	{
		Mesh mesh = occurenceEntry.GetMesh();
		MapOccurence mapOccurence = occurenceEntry.GetMapOccurence();
		TextureAtlas atlas = mapOccurence.GetTextureAtlas();
		Map map = mapOccurence.GetMap();

		bool pureProcedural = map.isPureProcedural();

		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		Vector3[] vertices = null;

		if( pureProcedural )
			vertices = mesh.vertices;

		int faceCount = 0;
		if( map.ma_Face != null )
			faceCount = map.ma_Face.Count;

		for(int f=0; f<faceCount; ++f)
		{
			Face face = map.ma_Face[f];
			RenderInfo renderInfo = face.getRenderInfo();

			for(int side=0; side<2; ++side)
			{
				if( !face.getRenderInfo().visibleFrom(side) )
					continue;

				int pointCount = face.getPointCount();

				// Pure procedural maps take UVs from the vertex positions themselves, not from
				// textures.
				if( pureProcedural )
				{
					for(int p=0; p<pointCount; ++p)
					{
						int vertex = face.getVertexInfo(side, p);
						uvs[vertex] = PureProceduralUVGet( vertices[vertex] );
					}
					continue;
				}

				int textureId = renderInfo.getTextureId(side);
				TextureRotate rotate = renderInfo.getTextureRotate(side);
				TextureFlip flip = renderInfo.getTextureFlip(side);
				int animSlot = renderInfo.getFaceAnimSlot(side);

				bool animPlaying = false;
				MapFaceAnimPlayer animPlayer = null;

				// An invalid slot leaves animPlaying false, so the face's own texture id is used.
				if( map.animSlotIsValid(animSlot) )
					animPlaying = mapOccurence.animSlotIsPlaying(animSlot);

				bool blending = false;

				// A playing animation either replaces the texture id with its fixed frame or,
				// while blending, mixes the start and end textures by the ratio at each vertex.
				if( animPlaying )
				{
					animPlayer = mapOccurence.animPlayerGet(animSlot);
					blending = animPlayer.IsBlending();

					if( !blending )
						textureId = animPlayer.GetFixedTexture();
				}

				for(int p=0; p<pointCount; ++p)
				{
					int vertex = face.getVertexInfo(side, p);
					Vector2 localUV = face.getUV(p, side, rotate, flip);

					if( blending )
						uvs[vertex] = atlas.getGlobalBlendedUV( animPlayer.GetBlendingStartTexture(), animPlayer.GetBlendingEndTexture(), animPlayer.GetBlendingRatio(), localUV );
					else
						uvs[vertex] = atlas.getGlobalUV( textureId, localUV );
				}
			}
		}

		mapOccurence.AckAnimUVChanges();
		mesh.uv = uvs;
		occurenceEntry.UpdateRenderersMeshes();
	}

	/// <summary>
	/// Sizes the arrays from each face's own vertex and triangle counts. It then emits one vertex
	/// per point for each visible side and writes the arrays into every occurrence's mesh.
	/// </summary>
	public static void UpdateGeometry(MapEntry mapEntry)
	{
		Map map = mapEntry.m_Map;
		int occurenceCount = mapEntry.GetOccurenceCount();

		if( occurenceCount == 0 )
			return;

		// Clears the old per-face geometry info before the new indices are recorded.
		map.cleanAllGeometryInfo();

		int totalVertices = 0;
		int totalTriangles = 0;
		float wallThickness = map.getWallThickness();

		int faceCount = 0;
		if( map.ma_Face != null )
			faceCount = map.ma_Face.Count;

		for(int f=0; f<faceCount; ++f)
		{
			Face face = map.ma_Face[f];
			totalTriangles += face.getTriangleCount();
			totalVertices += face.getVertexCount();
		}

		Vector3[] vertices = new Vector3[totalVertices];
		int[] triangles = new int[totalTriangles * 3];

		Vector3 pivotOffset = map.getPivotOffset();
		int vertexIndex = 0;
		int triangleIndex = 0;

		for(int f=0; f<faceCount; ++f)
		{
			Face face = map.ma_Face[f];
			int pointCount = face.getPointCount();

			if( pointCount == 3 || pointCount == 4 )
			{
				for(int side=0; side<2; ++side)
				{
					if( !face.getRenderInfo().visibleFrom(side) )
						continue;

					for(int p=0; p<pointCount; ++p)
					{
						vertices[vertexIndex+p] = toMeshPosition( pivotOffset, face.ma_Point[p].getPos() );
						face.setVertexInfo(p, side, vertexIndex+p);
					}

					if( wallThickness > 0f )
					{
						Vector3 offset = face.getNormal(side) * wallThickness;

						for(int p=0; p<pointCount; ++p)
						{
							vertices[vertexIndex+p] += offset;
						}
					}

					// Side 0 splits the quad along diagonal 1-3 into (0,1,3) and (3,1,2). Side 1
					// splits it along diagonal 0-2 into (1,0,2) and (2,0,3), with the opposite
					// winding, so each side faces its own way.
					if( pointCount == 4 )
					{
						if( side == 0 )
						{
							triangles[triangleIndex]   = vertexIndex;
							triangles[triangleIndex+1] = vertexIndex+1;
							triangles[triangleIndex+2] = vertexIndex+3;
							triangles[triangleIndex+3] = vertexIndex+3;
							triangles[triangleIndex+4] = vertexIndex+1;
							triangles[triangleIndex+5] = vertexIndex+2;
						}
						else
						{
							triangles[triangleIndex]   = vertexIndex+1;
							triangles[triangleIndex+1] = vertexIndex;
							triangles[triangleIndex+2] = vertexIndex+2;
							triangles[triangleIndex+3] = vertexIndex+2;
							triangles[triangleIndex+4] = vertexIndex;
							triangles[triangleIndex+5] = vertexIndex+3;
						}

						// Stores triangle numbers rather than array positions. For example,
						// triangleIndex 6 records triangles 2 and 3.
						face.setGeometryInfo(triangleIndex/3, side, 0);
						face.setGeometryInfo(triangleIndex/3 + 1, side, 1);

						vertexIndex += 4;
						triangleIndex += 6;
					}
					else
					{
						// Side 1 lists the same three vertices in reverse to flip the winding.
						if( side == 0 )
						{
							triangles[triangleIndex]   = vertexIndex;
							triangles[triangleIndex+1] = vertexIndex+1;
							triangles[triangleIndex+2] = vertexIndex+2;
						}
						else
						{
							triangles[triangleIndex]   = vertexIndex+2;
							triangles[triangleIndex+1] = vertexIndex+1;
							triangles[triangleIndex+2] = vertexIndex;
						}

						face.setGeometryInfo(triangleIndex/3, side, 0);

						vertexIndex += 3;
						triangleIndex += 3;
					}
				}
			}

			// Both sides of every face are acknowledged, including faces that were skipped,
			// because UpdateUV below rewrites the UVs of every occurrence.
			for(int side=0; side<2; ++side)
			{
				face.getRenderInfo().ackUVChanged(side);
			}
		}

		for(int i=0; i<occurenceCount; ++i)
		{
			OccurenceEntry occurenceEntry = mapEntry.GetOccurence(i);
			Mesh mesh = occurenceEntry.GetMesh();

			// Clearing first keeps the old triangle indices from referring past the end of a
			// shorter new vertex array.
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.name = map.getName() + "@" + Time.time;

			// UpdateUV needs the vertex indices just recorded and, for pure procedural maps, reads
			// mesh.vertices, so it must run after the assignment.
			UpdateUV(occurenceEntry);

			mesh.Optimize();
		}

		map.acknowledgeGeometry();
		map.acknowledgePointCoordinateChange();
		map.acknowledgeUV();
	}

	/// <summary>
	/// Normalises the position and maps x and y from [-1,1] to [0,1]. For example, (3,0,4) has
	/// length 5 and gives (0.8, 0.5), while the origin gives (0,0).
	/// </summary>
	public static Vector2 PureProceduralUVGet(Vector3 vertex)
	{
		Vector2 uv = new Vector2();

		float length = Mathf.Sqrt( vertex.x * vertex.x + vertex.y * vertex.y + vertex.z * vertex.z );

		if( length > 0f )
		{
			uv.x = (vertex.x / length + 1f) / 2f;
			uv.y = (vertex.y / length + 1f) / 2f;
		}

		return uv;
	}

	/// <summary>
	/// Applies the same mapping as PureProceduralUVGet to every vertex of the given mesh and
	/// replaces its UVs.
	/// </summary>
	public static void ApplySphereUVMapping(Mesh _mesh)
	{
		Vector3[] vertices = _mesh.vertices;
		int count = vertices.Length;
		Vector2[] uvs = new Vector2[count];

		for(int i=0; i<count; ++i)
		{
			Vector2 uv = new Vector2();
			float length = vertices[i].magnitude;

			if( length > 0f )
			{
				uv.x = (vertices[i].x / length + 1f) / 2f;
				uv.y = (vertices[i].y / length + 1f) / 2f;
			}

			uvs[i] = uv;
		}

		_mesh.uv = uvs;
	}
}
