// Stand-in for the Unity engine: meshes, materials, textures, renderers, cameras, lights and render settings.
// Nothing is drawn: these hold the data the scripts give them. Written from the calls in src/.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential,
		ExponentialSquared
	}

	public enum LightType
	{
		Spot,
		Directional,
		Point
	}

	public enum LightRenderMode
	{
		Auto,
		ForcePixel,
		ForceVertex
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public int[] triangles = new int[0];

		public Vector2[] uv = new Vector2[0];

		public Vector3[] normals = new Vector3[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
		}

		public void RecalculateNormals()
		{
			normals = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]];
				Vector3 n = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
				for (int k = 0; k < 3; k++)
				{
					normals[triangles[i + k]] += n;
				}
			}
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = normals[i].normalized;
			}
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which reorders the mesh data for faster
		/// rendering.
		/// </summary>
		public void Optimize()
		{
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> allVertices = new List<Vector3>();
			List<int> allTriangles = new List<int>();
			List<Vector2> allUV = new List<Vector2>();
			foreach (CombineInstance part in combine)
			{
				if (part.mesh == null)
				{
					continue;
				}
				int offset = allVertices.Count;
				foreach (Vector3 v in part.mesh.vertices)
				{
					allVertices.Add(part.transform.MultiplyPoint3x4(v));
				}
				foreach (int t in part.mesh.triangles)
				{
					allTriangles.Add(offset + t);
				}
				for (int i = 0; i < part.mesh.vertices.Length; i++)
				{
					allUV.Add(i < part.mesh.uv.Length ? part.mesh.uv[i] : Vector2.zero);
				}
			}
			vertices = allVertices.ToArray();
			triangles = allTriangles.ToArray();
			uv = allUV.ToArray();
			RecalculateNormals();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;

		public Matrix4x4 transform;
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		/// <summary>
		/// Gives the shared mesh itself in this stub, so edits also change sharedMesh; Unity gives
		/// the filter its own copy on first access.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Returns a new shader for any name in this stub, unlike Unity, which gives null when no
		/// shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Shader shader;

		public Texture mainTexture;

		internal Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;

		internal int m_Width;

		internal int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		internal void Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		public void SetPixels(Color[] colors)
		{
			m_Pixels = (Color[])colors.Clone();
		}

		public void Apply()
		{
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;

		public Material sharedMaterial;

		/// <summary>
		/// Gives sharedMaterial itself in this stub; Unity gives the renderer its own copy.
		/// </summary>
		public Material material
		{
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class Camera : Behaviour
	{
		public float fov = 60f;

		/// <summary>
		/// Takes the first enabled camera in this stub, ignoring tags; Unity returns the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)o;
					if (camera.enabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2f - 1f) * tan * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * tan;
			Vector3 direction = transform.TransformDirection(new Vector3(x, y, 1f).normalized);
			return new Ray(transform.position, direction);
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;

		public Color color = Color.white;

		public float intensity = 1f;

		public float range = 10f;

		public float spotAngle = 30f;

		public LightShadows shadows;

		public LightRenderMode renderMode;

		public float shadowBias;

		public float shadowSoftness;

		public float shadowSoftnessFade;

		public float shadowStrength;

		public int cullingMask = -1;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;

		public static bool fog;

		public static Color fogColor;

		public static FogMode fogMode = FogMode.ExponentialSquared;

		public static float fogDensity;
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;

		public bool emit = true;

		public bool useWorldSpace;

		public Vector3 localVelocity;

		public Vector3 rndVelocity;

		public Vector3 worldVelocity;

		public float angularVelocity;

		public float rndAngularVelocity;

		public float minEmission;

		public float maxEmission;

		public float minEnergy;

		public float maxEnergy;

		public float minSize;

		public float maxSize;
	}

	public sealed class EllipsoidParticleEmitter : ParticleEmitter
	{
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 force;

		public Vector3 rndForce;

		public float damping;

		public float sizeGrow;
	}

	public sealed class ParticleRenderer : Renderer
	{
	}
}
