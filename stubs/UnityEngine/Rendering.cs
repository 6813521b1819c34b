// Stand-in for Unity's engine (stubs/UnityEngine): the rendering, GUI and audio values the scripts set
// and read back. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public int renderQueue = 2000;

		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			renderQueue = source.renderQueue;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float v;
			return floats.TryGetValue(propertyName, out v) ? v : 0;
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		/// <summary>
		/// A texture set by ID is stored under its own "#"-prefixed key, so GetTexture or
		/// mainTexture by name never finds it. In Unity, an ID from Shader.PropertyToID and its
		/// name reach the same property.
		/// </summary>
		public void SetTexture(int nameID, Texture texture)
		{
			textures["#" + nameID] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color32[] colors32 = new Color32[0];

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", vertices = (Vector3[])vertices.Clone(), colors32 = (Color32[])colors32.Clone() };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		internal bool owned;

		public Mesh mesh
		{
			get
			{
				if (!owned && sharedMesh != null)
				{
					sharedMesh = sharedMesh.Copy();
					owned = true;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				owned = false;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] mats = new Material[1];
		internal bool[] owned = new bool[1];

		Material Own(int i)
		{
			if (mats[i] != null && !owned[i])
			{
				mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
				owned[i] = true;
			}
			return mats[i];
		}

		public Material material
		{
			get { return Own(0); }
			set { sharedMaterial = value; }
		}

		public Material sharedMaterial
		{
			get { return mats[0]; }
			set
			{
				mats[0] = value;
				owned[0] = false;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++)
					Own(i);
				return (Material[])mats.Clone();
			}
			set { sharedMaterials = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set
			{
				mats = (Material[])value.Clone();
				owned = new bool[mats.Length];
			}
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Bounds b = new Bounds(transform.position, Vector3.zero);
				if (mf == null || mf.sharedMesh == null || mf.sharedMesh.vertices.Length == 0)
					return b;
				b = new Bounds(transform.TransformPoint(mf.sharedMesh.vertices[0]), Vector3.zero);
				foreach (Vector3 v in mf.sharedMesh.vertices)
					b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public int positionCount
		{
			get { return positions.Length; }
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		public int eventMask = -1;
		public RenderTexture targetTexture;

		public float aspect
		{
			get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		float HalfHeight(float depth)
		{
			return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			return new Vector3(0.5f + p.x / (h * aspect) * 0.5f, 0.5f + p.y / h * 0.5f, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = position.x / Screen.width * 2 - 1;
			float y = position.y / Screen.height * 2 - 1;
			Quaternion r = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + r * new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane), r * Vector3.forward);
			float h = HalfHeight(1);
			Vector3 dir = r * new Vector3(x * h * aspect, y * h, 1);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10;
		public bool isPlaying = true;
		public bool isPaused;

		public void Play()
		{
			isPlaying = true;
			isPaused = false;
		}

		public void Pause()
		{
			isPlaying = false;
			isPaused = true;
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
		internal string state;
		internal int stateHash;
		internal float normalizedTime;

		public void Play(string stateName)
		{
			state = stateName;
			normalizedTime = 0;
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			stateHash = stateNameHash;
			this.normalizedTime = normalizedTime;
		}

		public void StopPlayback()
		{
		}
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// Does nothing in this stub, whereas Unity combines the given objects' meshes under the
		/// root for static batching.
		/// </summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;

		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			Rect r = new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			return r.Contains(screenPosition);
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float time;
		public bool isPlaying;
		float vol = 1;

		public float volume
		{
			get { return vol; }
			set { vol = Mathf.Clamp01(value); }
		}

		public void Play()
		{
			isPlaying = true;
			time = 0;
		}

		public void Pause()
		{
			isPlaying = false;
		}
	}
}
