// Stand-in for the Unity engine (UnityEngine.dll), not the real one: rendering, audio and animation parts that hold values and draw or play nothing; rays against box and capsule colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public DepthTextureMode depthTextureMode;
		public float farClipPlane = 1000f, fieldOfView = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (var g in EngineHost.objects)
				{
					var c = g.tag == "MainCamera" && g.activeInHierarchy ? g.GetComponent<Camera>() : null;
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float Tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = p.z * Tan;
			return new Vector3((p.x / (f * aspect) + 1f) * Screen.width / 2f, (p.y / f + 1f) * Screen.height / 2f, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			var d = new Vector3((position.x * 2f / Screen.width - 1f) * Tan * aspect, (position.y * 2f / Screen.height - 1f) * Tan, 1f);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public enum DepthTextureMode { None = 0, Depth = 1 }

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 and writable in this stub; in Unity both are read-only and come from
		/// the window or device.
		/// </summary>
		public static int width = 960, height = 640;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mMaterial;
		Material[] mMaterials;
		public Material material { get { return mMaterial ?? (mMaterial = new Material()); } set { mMaterial = value; } }
		public Material[] materials { get { return mMaterials ?? (mMaterials = new[] { material }); } set { mMaterials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue;
		/// <summary>
		/// Only the _MainTex name is stored in this stub, and other names are ignored; Unity sets
		/// the offset of any texture property the material has.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") mainTextureOffset = offset; }
	}

	public class Shader : Object
	{
		public bool isSupported = true;
		/// <summary>
		/// Any name gives a new shader here, even one that does not exist; Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	// Holds its size and the image bytes it was given; pixels are blank.
	public class Texture2D : Texture
	{
		internal byte[] data;
		internal Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		public Color GetPixel(int x, int y) { return new Color(); }
		public Color32[] GetPixels32() { return new Color32[width * height]; }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }

		// Takes the size from a PNG or JPEG header; anything else gives the engine's 8x8 placeholder and false.
		public bool LoadImage(byte[] data)
		{
			this.data = data;
			width = height = 8;
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return true;
			}
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
				if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
				{
					height = data[i + 5] << 8 | data[i + 6];
					width = data[i + 7] << 8 | data[i + 8];
					return true;
				}
			return false;
		}
	}

	public enum TextureFormat { RGB24 = 3 }

	public class TextMesh : Component
	{
		public Color color = Color.white;
		public string text = "";
	}

	public class Font : Object { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		public float volume = 1f;
		public void Play() { }
	}

	// A box of bounds (center and size in the object's space); a ray from inside it does not hit it, as in the engine.
	public class Collider : Component
	{
		public bool enabled = true;
		public Bounds bounds;

		// The distance along the ray to where it enters the shape, in the shape's own space.
		internal virtual bool Enter(Vector3 o, Vector3 d, out float t) { return Box(o - bounds.center, d, bounds.size * 0.5f, out t); }

		internal static bool Box(Vector3 o, Vector3 d, Vector3 half, out float t)
		{
			float near = float.MinValue, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, h = i == 0 ? half.x : i == 1 ? half.y : half.z;
				if (Math.Abs(di) < 1e-9f)
				{
					if (Math.Abs(oi) > h) { t = 0f; return false; }
					continue;
				}
				float a = (-h - oi) / di, b = (h - oi) / di;
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			t = near;
			return near <= far && near >= 0f && half.x > 0f && half.y > 0f && half.z > 0f;
		}

		internal static bool Sphere(Vector3 o, Vector3 d, float radius, out float t)
		{
			float b = Vector3.Dot(o, d), a = Vector3.Dot(d, d), c = Vector3.Dot(o, o) - radius * radius, q = b * b - a * c;
			t = q < 0f ? 0f : (-b - (float)Math.Sqrt(q)) / a;
			return q >= 0f && c > 0f && t >= 0f;
		}
	}

	// A capsule along the object's X, Y or Z axis (direction 0, 1 or 2): a tube of radius and height, its ends round.
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;

		internal override bool Enter(Vector3 o, Vector3 d, out float t)
		{
			// Turn the axis to X.
			o -= center;
			if (direction == 1) { o = new Vector3(o.y, o.x, o.z); d = new Vector3(d.y, d.x, d.z); }
			if (direction == 2) { o = new Vector3(o.z, o.y, o.x); d = new Vector3(d.z, d.y, d.x); }
			float half = Math.Max(height / 2f - radius, 0f), a = d.y * d.y + d.z * d.z, b = o.y * d.y + o.z * d.z, c = o.y * o.y + o.z * o.z - radius * radius, q = b * b - a * c;
			bool inside = c <= 0f && Math.Abs(o.x) <= half;
			if (a > 1e-12f && q >= 0f && !inside)
			{
				t = (-b - (float)Math.Sqrt(q)) / a;
				if (t >= 0f && Math.Abs(o.x + d.x * t) <= half) return true;
			}
			float t1, t2;
			bool h1 = Sphere(o - new Vector3(half, 0f, 0f), d, radius, out t1), h2 = Sphere(o + new Vector3(half, 0f, 0f), d, radius, out t2);
			t = h1 && (!h2 || t1 < t2) ? t1 : t2;
			return !inside && (h1 || h2) && Math.Abs(o.x + d.x * t) >= half - 1e-4f;
		}
	}

	public class Collision { public Collider collider; }

	// Casts against the enabled colliders of active objects on the mask's layers; the nearest hit within the distance.
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit hit; return Raycast(origin, direction, out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			float best = distance;
			foreach (var g in EngineHost.objects)
				if ((layerMask & 1 << g.layer) != 0 && g.activeInHierarchy)
					foreach (var c in g.comps.OfType<Collider>())
					{
						if (!c.enabled) continue;
						float t;
						var o = g.transform.InverseTransformPoint(origin);
						if (!c.Enter(o, g.transform.InverseTransformPoint(origin + direction) - o, out t) || t > best) continue;
						best = t;
						hitInfo.point = origin + direction * t;
						hitInfo.collider = c;
					}
			return (object)hitInfo.collider != null;
		}
	}

	// Records the clip last asked for; it counts as playing until another is asked for. Unknown clips have length 0.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}
		public bool Play(string animation) { playing = animation; return true; }
		public void CrossFade(string animation) { playing = animation; }
		/// <summary>
		/// Here the queued clip counts as playing at once; Unity starts it only after the clips
		/// before it have finished, so in Unity IsPlaying of the current clip stays true until
		/// then.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation) { playing = animation; return this[animation]; }
		public bool IsPlaying(string name) { return playing == name; }
	}

	public class AnimationState
	{
		public float length, speed = 1f;
	}

	public class Animator : Behaviour
	{
		public string playing;
		public void Play(string stateName) { playing = stateName; }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public static class QualitySettings
	{
		static int level = 1;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public bool isKey, isMouse;
		public int button;
		public static Event current;
	}

	public enum EventType { Used = 12 }

	// Off Android the Java bridge reaches nothing: calls do nothing and return defaults.
	public class AndroidJavaObject : IDisposable
	{
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void Call(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
