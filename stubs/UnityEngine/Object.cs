// Stand-in for the Unity engine (UnityEngine.dll), not the real one: Object, components, scripts, coroutines, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

#pragma warning disable 660, 661
namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string mName = "";
		public virtual string name { get { return mName; } set { mName = value; } }

		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original)
		{
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)go == null)
			{
				// Unity copies such an object's serialized contents, while MemberwiseClone here
				// leaves arrays, lists and other referenced objects shared with the original.
				var o = (Object)original.MemberwiseClone();
				o.name += "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			var copy = go.CloneTree(null, map);
			copy.name = go.name + "(Clone)";
			copy.transform.localPosition = go.transform.position;
			copy.transform.localRotation = go.transform.rotation;
			foreach (var p in map)
				if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
			copy.Refresh();
			return map[original];
		}

		// Copies what the engine serializes: public and [SerializeField] fields (all fields of engine types), references into the copied tree remapped.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly) && Serializable(f.FieldType))
						f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
			if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(AnimationCurve)
				|| t.IsValueType && t.Assembly == typeof(Object).Assembly
				|| t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			var o = v as Object;
			Object c;
			if ((object)o != null) return map.TryGetValue(o, out c) ? c : v;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			var type = v.GetType();
			var list = v as IList;
			if (list != null)
			{
				var n = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count; i++)
					if (type.IsArray) n[i] = CopyValue(list[i], map, depth); else n.Add(CopyValue(list[i], map, depth));
				return n;
			}
			if (depth > 7) return null;
			var copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : FormatterServices.GetUninitializedObject(type);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null) EngineHost.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { if (obj != null) obj.Kill(); }
		internal virtual void Kill() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }

		internal override void Kill()
		{
			if (destroyed) return;
			var m = this as MonoBehaviour;
			if (m != null && m.awoken)
			{
				if (m.enabledState) { m.enabledState = false; m.Run("OnDisable", null, true); }
				m.Run("OnDestroy", null, true);
			}
			destroyed = true;
			go.comps.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; (this as MonoBehaviour)?.Refresh(); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledState;
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

		// Calls OnEnable/OnDisable when the script's effective state changes.
		internal void Refresh()
		{
			bool on = enabled && awoken && !destroyed && go.scene && go.activeInHierarchy;
			if (on == enabledState) return;
			enabledState = on;
			Run(on ? "OnEnable" : "OnDisable", null, true);
		}

		internal void Wake()
		{
			if (!awoken && go.scene && go.activeInHierarchy)
			{
				awoken = true;
				Run("Awake", null, true);
			}
			Refresh();
		}

		// Finds a script method by name taking no argument or one that fits arg; the one whose arity fits the call wins.
		static MethodInfo Method(Type type, string name, object arg)
		{
			var key = (type, name, arg?.GetType());
			MethodInfo best;
			if (methods.TryGetValue(key, out best)) return best;
			for (var t = type; best == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var p = m.GetParameters();
					if (m.Name != name || p.Length > 1 || p.Length == 1 && (arg == null ? p[0].ParameterType.IsValueType : !p[0].ParameterType.IsInstanceOfType(arg))) continue;
					if (best == null || p.Length == (arg == null ? 0 : 1)) best = m;
				}
			return methods[key] = best;
		}

		object Invoke(MethodInfo m, object arg)
		{
			try { return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { EngineHost.Fail(e.InnerException); return null; }
		}

		// Calls a message or callback; one returning IEnumerator runs as a coroutine. False when there is no such method.
		internal bool Run(string name, object arg, bool callback = false)
		{
			var m = Method(GetType(), name, arg);
			if (m == null || callback && m.GetParameters().Length != (arg == null ? 0 : 1)) return false;
			var r = Invoke(m, arg) as IEnumerator;
			if (r != null) StartCoroutine(r, name);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Method(GetType(), methodName, value);
			if (m != null) return StartCoroutine(Invoke(m, value) as IEnumerator, methodName);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, name = name };
			c.stack.Push(routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in EngineHost.coroutines)
				if (c.owner == this && c.name == methodName) c.done = true;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;

		internal bool Ready(bool endOfFrame)
		{
			if (!done && (owner == null || !owner.go.activeInHierarchy)) done = true;
			if (done || endOfFrame != (wait is WaitForEndOfFrame) || !endOfFrame && frame == Time.frameCount) return false;
			var www = wait as WWW;
			var op = wait as AsyncOperation;
			var co = wait as Coroutine;
			return www != null ? www.isDone : op != null ? op.isDone : co != null ? co.done : Time.time >= until;
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs nested.
		internal void Step()
		{
			frame = Time.frameCount;
			try
			{
				while (!done)
				{
					var top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						done = stack.Count == 0;
						continue;
					}
					var y = top.Current;
					if (y is IEnumerator)
					{
						stack.Push((IEnumerator)y);
						continue;
					}
					wait = y;
					until = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
					return;
				}
			}
			catch (Exception e)
			{
				done = true;
				EngineHost.Fail(e);
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
