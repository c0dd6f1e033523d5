// Stand-in for the Unity engine (UnityEngine.dll), not the real one: GameObject and Transform, the object tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool scene, keep;
		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; } = true;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			scene = !EngineHost.building;
			if (scene) EngineHost.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeInHierarchy { get { return activeSelf && ((object)transform.parent == null || transform.parent.go.activeInHierarchy); } }

		void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var t = EngineHost.FindType(className);
			if (t != null) return AddComponent(t);
			Debug.LogError("AddComponent asking for invalid class name " + className);
			return null;
		}
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			(c as MonoBehaviour)?.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps)
				if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return comps.FirstOrDefault(c => c.GetType().Name == type); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>()
		{
			var r = new List<T>();
			Collect(r);
			return r.ToArray();
		}
		void Collect<T>(List<T> r)
		{
			if (!activeInHierarchy) return;
			r.AddRange(comps.OfType<T>());
			foreach (var t in transform.children) t.go.Collect(r);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Refresh();
		}

		// Brings the scripts of this subtree in line with its active state: Awake on first activation, OnEnable/OnDisable.
		internal void Refresh()
		{
			if (!scene || destroyed) return;
			foreach (var c in comps.ToArray()) (c as MonoBehaviour)?.Wake();
			foreach (var t in transform.children.ToArray()) t.go.Refresh();
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var c = new GameObject(name) { activeSelf = activeSelf, layer = layer, tag = tag };
			map[this] = c;
			map[transform] = c.transform;
			c.transform.SetParent(parent);
			c.transform.localPosition = transform.localPosition;
			c.transform.localRotation = transform.localRotation;
			c.transform.localScale = transform.localScale;
			foreach (var comp in comps)
				if (!(comp is Transform))
				{
					var n = (Component)Activator.CreateInstance(comp.GetType(), true);
					c.Attach(n);
					map[comp] = n;
				}
			foreach (var t in transform.children) t.go.CloneTree(c.transform, map);
			return c;
		}

		internal override void Kill()
		{
			if (destroyed) return;
			// Scripts go first, their children still in place, as in the engine.
			foreach (var c in comps.ToArray()) if ((object)c != transform) c.Kill();
			foreach (var t in transform.children.ToArray()) t.go.Kill();
			transform.Kill();
			destroyed = true;
			transform.SetParent(null);
			EngineHost.objects.Remove(this);
		}

		// An inactive object gets no messages.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool got = false;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).Run(methodName, value)) got = true;
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// A name with '/' is a path; a leading '/' starts at a root object.
		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var g in EngineHost.objects.ToArray())
				if (g.name == parts[0] && g.activeInHierarchy && (!name.StartsWith("/") || (object)g.transform.parent == null))
				{
					var t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
		/// UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal Transform() { }

		internal void SetParent(Transform p)
		{
			if ((object)mParent != null) mParent.children.Remove(this);
			mParent = p;
			if ((object)p != null) p.children.Add(this);
		}

		// Keeps the world position, rotation and scale, as the engine does.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 p = position, s = lossyScale;
				var r = rotation;
				SetParent(value);
				position = p;
				rotation = r;
				localScale = (object)value == null ? s : Div(s, value.lossyScale);
				go.Refresh();
			}
		}

		public Transform root { get { return (object)mParent == null ? this : mParent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Walks a copy of the child list, so reparenting children inside a foreach still visits
		/// each of them; Unity walks the live list by index, where moving a child away during the
		/// loop skips the one after it.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 position
		{
			get { return (object)mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return (object)mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}
		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value, Vector3.up); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			var p = localPosition + localRotation * Vector3.Scale(localScale, position);
			return (object)mParent == null ? p : mParent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			var p = (object)mParent == null ? position : mParent.InverseTransformPoint(position);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void Translate(Vector3 translation) { position = position + rotation * translation; }
	}
}
