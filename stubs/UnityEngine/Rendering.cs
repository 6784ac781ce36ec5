// Stand-in for the engine's rendering data (UnityEngine): meshes, renderers, materials, textures
// and cameras keep what the scripts give them; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Mesh arrays are copied on every get and set, and setting vertices refits the bounds that
	/// Renderer.bounds maps into world space; Camera builds its projection from its own settings
	/// and the screen size.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];

		public Bounds bounds;
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			bounds = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
			foreach(Vector3 v in _vertices)
				bounds.Encapsulate(v);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored here.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[x + y * width] = color; }
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(x, 0, width - 1) + Mathf.Clamp(y, 0, height - 1) * width]; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
		/// <summary>
		/// Both Apply overloads do nothing here, unlike Unity, where Apply uploads the pixels to
		/// the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;

		/// <summary>
		/// The contents string is ignored here; the material keeps white and no texture.
		/// </summary>
		public Material(string contents) { }
		internal Material(Material source) { color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; }
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled = true;
		public Material sharedMaterial;

		/// <summary>This renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if(_material == null || !ReferenceEquals(_material, sharedMaterial))
					sharedMaterial = _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material("Default");
				return _material;
			}
			set { sharedMaterial = _material = value; }
		}

		/// <summary>The world box around the mesh drawn.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh mesh = f == null ? null : f.sharedMesh;
				return mesh == null ? new Bounds(transform.position, Vector3.zero) : Bounds.Transformed(mesh.bounds, transform.localToWorldMatrix);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class Camera : Behaviour
	{
		Matrix4x4? _projection;
		float? _aspect;

		public float depth { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		internal float pixelWidth { get { return Screen.width; } }
		internal float pixelHeight { get { return Screen.height; } }

		/// <summary>The screen's width over height unless set.</summary>
		public float aspect { get { return _aspect ?? (float)Screen.width / Screen.height; } set { _aspect = value; } }

		/// <summary>From the camera's settings unless set.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if(_projection.HasValue)
					return _projection.Value;
				if(orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { _projection = value; }
		}

		/// <summary>Camera space looks down -z.</summary>
		internal Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix; } }

		/// <summary>Pixels from the lower left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) * 0.5f * pixelWidth, (clip.y / clip.w + 1f) * 0.5f * pixelHeight, -view.z);
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach(Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if(c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}
	}
}
