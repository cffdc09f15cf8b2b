// Stand-in for UnityEngine's rendering and physics components (Material, Shader, Mesh, MeshFilter, Renderer and its kinds,
// Camera, ParticleSystem, Cloth, Collider, BoxCollider); nothing is drawn or simulated here, so they keep their state,
// and the geometric parts (bounds, the orthographic camera's screen mapping, particle play time) are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader; only named here.</summary>
	public class Shader : Object
	{
	}

	/// <summary>Shader properties by name: colours, textures and texture offsets, plus the render queue.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { name = string.Empty; }

		/// <summary>A copy of every property of source.</summary>
		public Material(Material source)
		{
			name = source.name;
			foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
			m_RenderQueue = source.m_RenderQueue;
		}

		/// <summary>The "_MainTex" texture.</summary>
		public Texture mainTexture
		{
			get { return m_Textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
			set { m_Textures["_MainTex"] = value; }
		}

		/// <summary>The shader's queue (2000, opaque geometry) until set.</summary>
		public int renderQueue
		{
			get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		/// <summary>A colour never set reads as (0, 0, 0, 0).</summary>
		public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color c) ? c : default(Color); }

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
	}

	/// <summary>Triangle mesh data: vertices, one UV per vertex, triangle indices; normals are computed on request.</summary>
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];
		Vector3[] m_Normals = new Vector3[0];

		public Mesh() { name = string.Empty; }

		/// <summary>Copies in and out, as Unity does.</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				Vector3[] v = value ?? new Vector3[0];
				if (m_Triangles.Length > 0 && MaxIndex(m_Triangles) >= v.Length)
				{
					Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
					return;
				}
				m_Vertices = (Vector3[])v.Clone();
				if (m_UV.Length != m_Vertices.Length) m_UV = new Vector2[0];
				if (m_Normals.Length != m_Vertices.Length) m_Normals = new Vector3[0];
			}
		}

		/// <summary>Must be empty or as long as vertices; otherwise the set is refused with an error, as in Unity.</summary>
		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set
			{
				Vector2[] v = value ?? new Vector2[0];
				if (v.Length != 0 && v.Length != m_Vertices.Length)
				{
					Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
					return;
				}
				m_UV = (Vector2[])v.Clone();
			}
		}

		/// <summary>Three indices a triangle, each below the vertex count; otherwise the set is refused with an error.</summary>
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				if (t.Length > 0 && (MaxIndex(t) >= m_Vertices.Length || Array.Exists(t, i => i < 0)))
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return;
				}
				m_Triangles = (int[])t.Clone();
			}
		}

		/// <summary>Removes all vertex data and triangles.</summary>
		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_UV = new Vector2[0];
			m_Triangles = new int[0];
			m_Normals = new Vector3[0];
		}

		/// <summary>Each vertex normal is the normalized sum of the face normals around it.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				float len = Vector3.Length(face);
				if (len < 1e-12f) continue;
				face = face / len;
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				float len = Vector3.Length(n[i]);
				n[i] = len < 1e-12f ? Vector3.zero : n[i] / len;
			}
			m_Normals = n;
		}

		internal Vector3[] VertexData { get { return m_Vertices; } }

		static int MaxIndex(int[] t)
		{
			int m = -1;
			foreach (int i in t) if (i > m) m = i;
			return m;
		}
	}

	/// <summary>Holds the mesh a MeshRenderer shows.</summary>
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	/// <summary>
	/// Something drawn. Reading material gives this renderer its own copy of the shared material the first time (also
	/// after Instantiate copied the renderer), so changes do not reach other renderers.
	/// </summary>
	public class Renderer : Component
	{
		Material m_SharedMaterial;
		// Marks the renderer that made m_SharedMaterial its own copy. Instantiate copies this field but not the
		// read-only m_Identity, so a clone sees another owner and copies the material again.
		object m_MaterialOwner;
		readonly object m_Identity = new object();

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material material
		{
			get
			{
				if (m_MaterialOwner != m_Identity || ReferenceEquals(m_SharedMaterial, null))
				{
					Material m = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material((Shader)null);
					if (m_SharedMaterial != null) m.name = m_SharedMaterial.name + " (Instance)";
					m_SharedMaterial = m;
					m_MaterialOwner = m_Identity;
				}
				return m_SharedMaterial;
			}
			set
			{
				m_SharedMaterial = value;
				m_MaterialOwner = null;
			}
		}

		/// <summary>
		/// World-space box around the mesh of the object's MeshFilter; an empty box at the object's position when
		/// there is no mesh.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				Vector3[] v = mesh != null ? mesh.VertexData : null;
				if (v == null || v.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Vector3 min = transform.TransformPoint(v[0]), max = min;
				for (int i = 1; i < v.Length; i++)
				{
					Vector3 p = transform.TransformPoint(v[i]);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
	}

	/// <summary>
	/// An orthographic camera: it sees orthographicSize world units from the centre to the top of its viewport rect,
	/// looks along its forward axis, and maps screen pixels (origin bottom-left) to world points and back.
	/// </summary>
	public class Camera : Behaviour
	{
		float m_OrthographicSize = 5f;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.AllObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) return c;
				}
				return null;
			}
		}

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		/// <summary>The viewport in screen fractions, 0..1.</summary>
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		/// <summary>position.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			GetView(out float px, out float py, out float pw, out float ph);
			float halfH = m_OrthographicSize, halfW = m_OrthographicSize * pw / ph;
			var local = new Vector3(((position.x - px) / pw * 2f - 1f) * halfW, ((position.y - py) / ph * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>The result's z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			GetView(out float px, out float py, out float pw, out float ph);
			float halfH = m_OrthographicSize, halfW = m_OrthographicSize * pw / ph;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(px + (local.x / halfW + 1f) * 0.5f * pw, py + (local.y / halfH + 1f) * 0.5f * ph, local.z);
		}

		void GetView(out float px, out float py, out float pw, out float ph)
		{
			px = m_Rect.x * Screen.width;
			py = m_Rect.y * Screen.height;
			pw = Math.Max(m_Rect.width * Screen.width, 1f);
			ph = Math.Max(m_Rect.height * Screen.height, 1f);
		}
	}

	/// <summary>
	/// A particle effect, with play state and play time on the frame clock. A system that does not loop stops by itself
	/// once duration seconds have played. Play, Pause and Stop also act on the particle systems of the children.
	/// </summary>
	public class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		float m_PlayedBefore;
		float m_ResumedAt;

		/// <summary>Seconds one cycle lasts (set by the host for the effect it stands in for).</summary>
		public float duration { get; set; } = 1f;

		/// <summary>Whether the system keeps playing after duration; false means it stops then.</summary>
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused) return false;
				if (!loop && PlayedTime() >= duration) m_Playing = false;
				return m_Playing;
			}
		}

		/// <summary>Starts from the beginning, or resumes a paused system.</summary>
		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.PlaySelf();
		}

		public void Pause()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.PauseSelf();
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.StopSelf();
		}

		void PlaySelf()
		{
			if (m_Playing && m_Paused)
			{
				m_Paused = false;
				m_ResumedAt = Time.time;
				return;
			}
			if (isPlaying) return;
			m_Playing = true;
			m_Paused = false;
			m_PlayedBefore = 0f;
			m_ResumedAt = Time.time;
		}

		void PauseSelf()
		{
			if (!isPlaying) return;
			m_PlayedBefore = PlayedTime();
			m_Paused = true;
		}

		void StopSelf()
		{
			m_Playing = false;
			m_Paused = false;
			m_PlayedBefore = 0f;
		}

		float PlayedTime() { return m_Paused ? m_PlayedBefore : m_PlayedBefore + (Time.time - m_ResumedAt); }
	}

	/// <summary>Cloth simulation settings; kept only.</summary>
	public class Cloth : Component
	{
		public Vector3 externalAcceleration { get; set; }
		public Vector3 randomAcceleration { get; set; }
	}

	/// <summary>A physics shape; here only whether it is enabled (NGUI's input reads it).</summary>
	public class Collider : Component
	{
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	/// <summary>A box by centre and size in local space.</summary>
	public class BoxCollider : Collider
	{
		Vector3 m_Center;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}
}
