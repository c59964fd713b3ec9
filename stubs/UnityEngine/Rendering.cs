// Stand-ins for Unity's rendering and particle types (Renderer, Material, Mesh, MeshFilter, Texture,
// Texture2D, Font, FontStyle, ParticleSystem, Particle): they keep their values and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public Material sharedMaterial;
		public int lightmapIndex = -1;
		public Vector4 lightmapTilingOffset;
		Material instance;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Like Unity, the first read makes this renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (instance == null)
				{
					instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					sharedMaterial = instance;
				}
				return instance;
			}
			set { instance = sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Texture mainTexture;

		internal Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			renderQueue = source.renderQueue;
			mainTexture = source.mainTexture;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector4[] tangents = new Vector4[0];
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;

		public Mesh mesh
		{
			get { return m_Mesh ?? (m_Mesh = new Mesh()); }
			set { m_Mesh = value; }
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Always gives an empty array here, where Unity encodes the texture's pixels as PNG bytes.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Font : Object { }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class ParticleSystem : Component
	{
		public int maxParticles = 1000;
		public float startRotation;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Emit and Simulate do nothing in this stub, while in Unity Emit spawns particles and
		/// Simulate advances the system.
		/// </summary>
		public void Emit(int count) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public struct Particle { }
}
