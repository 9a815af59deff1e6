// Stand-in for the Unity engine's rendering types (no renderer here): they keep the values set on them so a job's result can be read.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, RGB565, ARGB4444, ARGB1555, Default }

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// This is always true here, whereas Unity reports whether the shader can run on the
		/// current hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int maximumLOD = -1;
		/// <summary>Every shader name is known here: the same Shader object for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// Unity returns null for a name it has no shader for. This never returns null.
			if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> m_values = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			m_values = new Dictionary<string, object>(source.m_values);
		}
		T get<T>(string key, T def) { object v; return m_values.TryGetValue(key, out v) ? (T)v : def; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return get("_MainTex@scale", Vector2.one); } set { m_values["_MainTex@scale"] = value; } }
		public void SetColor(string key, Color c) { m_values[key] = c; }
		public Color GetColor(string key) { return get(key, Color.white); }
		public void SetFloat(string key, float f) { m_values[key] = f; }
		public float GetFloat(string key) { return get(key, 0f); }
		public void SetVector(string key, Vector4 v) { m_values[key] = v; }
		public void SetTexture(string key, Texture t) { m_values[key] = t; }
		public Texture GetTexture(string key) { return get<Texture>(key, null); }
		public void SetTextureOffset(string key, Vector2 v) { m_values[key + "@offset"] = v; }
		public Vector2 GetTextureOffset(string key) { return get(key + "@offset", Vector2.zero); }
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture { }
	public class RenderTexture : Texture
	{
		public Vector2 texelSize { get { return new Vector2(width == 0 ? 0 : 1f / width, height == 0 ? 0 : 1f / height); } }
		public RenderTexture(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Depth and format are ignored, and each call makes a new texture. Unity pools temporaries
		/// and may hand back one released earlier.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(width, height); }
		/// <summary>
		/// This does nothing here, whereas Unity returns the texture to its pool.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn: the last material blitted with is kept so its values can be read.</summary>
		public static Material lastMaterial;
		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			if (mat != null) lastMaterial = mat;
		}
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures = true, supportsImageEffects = true;
		/// <summary>
		/// These values are fixed to true here, whereas Unity queries the graphics device.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		public bool enabled = true;
		public Material material
		{
			// The shared material itself is returned here. Unity's material getter instead gives
			// this renderer its own copy on first access.
			get { if (m_materials.Length == 0 || m_materials[0] == null) m_materials = new[] { new Material((Shader)null) }; return m_materials[0]; }
			set { if (m_materials.Length == 0) m_materials = new[] { value }; else m_materials[0] = value; }
		}
		/// <summary>
		/// materials and sharedMaterials are the same array here, whereas Unity's materials getter
		/// returns instanced copies.
		/// </summary>
		public Material[] materials { get { return m_materials; } set { m_materials = value; } }
		public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }
		internal override void resetClone()
		{
			m_materials = System.Array.ConvertAll(m_materials, m => m == null ? null : new Material(m));
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		/// <summary>The current pose is the shared mesh here (no skinning): copies it.</summary>
		public void BakeMesh(Mesh mesh)
		{
			mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
			mesh.uv = (Vector2[])sharedMesh.uv.Clone(); mesh.triangles = (int[])sharedMesh.triangles.Clone();
		}
	}
	public class ParticleSystemRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = { Vector3.zero, Vector3.forward };
		internal override void resetClone() { base.resetClone(); positions = (Vector3[])positions.Clone(); }
		public bool useWorldSpace = true;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public int vertexCount { get { return vertices.Length; } }
	}
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1;
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		/// <summary>Plays this system and those of its children.</summary>
		public void Play() { isPlaying = true; foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
	}

	public class Camera : Behaviour
	{
		static List<Camera> s_cameras = new List<Camera>();
		public float fieldOfView = 60, nearClipPlane = 0.3f, orthographicSize = 5;
		public bool orthographic;
		public Rect rect = new Rect(0, 0, 1, 1);

		internal override void attach(GameObject go) { base.attach(go); s_cameras.Add(this); }
		internal override Component cloneComponent() { var c = base.cloneComponent(); s_cameras.Add((Camera)c); return c; }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				s_cameras.RemoveAll(c => c.m_destroyed);
				return s_cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
			}
		}
		public static Camera[] allCameras { get { return s_cameras.FindAll(c => !c.m_destroyed && c.enabled && c.gameObject.activeInHierarchy).ToArray(); } }

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight == 0 ? 1 : pixelWidth / pixelHeight; } }

		/// <summary>World point to viewport (0..1, z = distance along the view): perspective or orthographic.</summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = transform.InverseTransformPoint(p);
			v = Vector3.Scale(v, transform.lossyScale);
			float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			return new Vector3(halfW == 0 ? 0.5f : 0.5f + v.x / (2 * halfW), halfH == 0 ? 0.5f : 0.5f + v.y / (2 * halfH), v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((v.x - 0.5f) * 2 * halfW, (v.y - 0.5f) * 2 * halfH, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0 ? 0 : (p.x - r.x) / r.width, r.height == 0 ? 0 : (p.y - r.y) / r.height, p.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1));
			Vector3 origin = orthographic ? ViewportToWorldPoint(new Vector3(v.x, v.y, 0)) : transform.position;
			return new Ray(origin, orthographic ? transform.forward : (far - origin).normalized);
		}
		/// <summary>Nothing is drawn: a screen-sized source goes through each enabled, started OnRenderImage of this object
		/// into the screen (null), as the player loop renders every camera after LateUpdate.</summary>
		internal void Render()
		{
			RenderTexture source = null;
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
			{
				var m = b.enabled && b.m_started ? PlayerLoop.method(b.GetType(), "OnRenderImage", 2) : null;
				if (m != null) m.Invoke(b, new object[] { source = source ?? new RenderTexture(Screen.width, Screen.height), null });
			}
		}
	}

}
