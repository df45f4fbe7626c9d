// Engine stand-in (not the engine): the frame loop a host drives. One frame runs the actions queued
// for it, Start, Update, coroutines, Invoke, LateUpdate, then the destroys asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static List<Action> later = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		/// <summary>Set while a scene is being built: Awake waits for FinishLoading, as a scene's references are filled first.</summary>
		public static bool loading;
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		/// <summary>Called with the scene name by Application.LoadLevel(Async).</summary>
		public static Action<string> onLoadLevel;
		public static bool quitRequested;

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		/// <summary>Drops every object, queued action, time and (in-memory) preference.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); destroyQueue.Clear(); later.Clear(); pendingAwake.Clear();
			loading = false; quitRequested = false; onLoadLevel = null;
			Time.Reset();
			PlayerPrefs.Load(null);
			Input.Clear();
		}

		/// <summary>Runs <paramref name="a"/> at the start of the next frame.</summary>
		public static void Later(Action a) { lock (later) later.Add(a); }

		public static void FinishLoading()
		{
			loading = false;
			foreach (MonoBehaviour b in pendingAwake.ToArray()) if (b.gameObject.active) Awaken(b);
			pendingAwake.Clear();
		}

		/// <summary>Takes an object and its children out of the scene, as a prefab asset: not updated, found or awoken; Instantiate copies it.</summary>
		public static void MakeAsset(GameObject go)
		{
			go.transform.parent = null;
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				objects.Remove(t.gameObject);
				foreach (Component c in t.gameObject.components) if (c is MonoBehaviour) pendingAwake.Remove((MonoBehaviour)c);
			}
		}

		/// <summary>Destroys every object not kept with DontDestroyOnLoad (all of them here) before a new scene.</summary>
		public static void UnloadScene()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
		}

		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0; t < seconds && !quitRequested; t += dt) Frame(dt);
		}

		public static void Frame(float dt = 1f / 60f)
		{
			Time.Advance(dt);
			List<Action> now;
			lock (later) { now = later; later = new List<Action>(); }
			foreach (Action a in now) a();

			List<MonoBehaviour> live = Live();
			foreach (MonoBehaviour b in live) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in live) if (b.started && Runs(b)) Call(b, "Update");
			foreach (MonoBehaviour b in live)
			{
				// Coroutines of an inactive object are held here and resume once it is active
				// again, whereas Unity stops them when the object is deactivated; a disabled
				// behaviour still runs them, as in Unity.
				if (!b.gameObject.active || b.destroyed) continue;
				foreach (Coroutine co in b.coroutines.ToArray()) if (!co.done && Ready(co)) Step(co);
				b.coroutines.RemoveAll(c => c.done);
				foreach (KeyValuePair<string, float> inv in b.invokes.ToArray())
					if (inv.Value <= Time.time && b.invokes.Remove(inv)) Call(b, inv.Key);
			}
			foreach (MonoBehaviour b in live) if (b.started && Runs(b)) Call(b, "LateUpdate");
			Input.EndFrame();
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
		}

		/// <summary>Sends OnApplicationPause(paused) to every behaviour, as the device does.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Live()) Call(b, "OnApplicationPause", paused);
		}

		static bool Runs(MonoBehaviour b) { return b.enabled && b.gameObject.active && !b.destroyed && b.awoken; }

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		internal static void Awaken(MonoBehaviour b)
		{
			if (b.awoken) return;
			if (loading) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); return; }
			b.awoken = true;
			Call(b, "Awake");
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			MonoBehaviour b = obj as MonoBehaviour;
			if (b != null)
			{
				b.StopAllCoroutines();
				if (b.awoken && b.enabled && b.gameObject.active) Call(b, "OnDisable");
				if (b.awoken) Call(b, "OnDestroy");
			}
			if (comp != null && !(comp is Transform)) comp.gameObject.components.Remove(comp);
			obj.destroyed = true;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitFor;
			if (w is float) return Time.time >= (float)w;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		/// <summary>Runs a coroutine up to its next yield.</summary>
		internal static void Step(Coroutine co)
		{
			while (co.stack.Count > 0 && !co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				// As in the engine, a script's exception is logged and ends only that coroutine.
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFor = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).seconds) : y;
				return;
			}
			co.done = true;
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			lock (methods)
			{
				if (methods.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && found == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
				methods[key] = found;
			}
			return found;
		}

		/// <summary>Calls a method by name (public or private, none or one argument); false when there is none. A script's exception is logged, as the engine does.</summary>
		internal static bool Call(Component target, string name, object value = null)
		{
			MethodInfo m = value == null ? FindMethod(target.GetType(), name, 0) : null;
			object[] args = null;
			if (m == null) { m = FindMethod(target.GetType(), name, 1); args = new object[] { value }; }
			if (m == null) return false;
			if (args != null && value != null)
			{
				Type p = m.GetParameters()[0].ParameterType;
				if (!p.IsInstanceOfType(value)) args[0] = Convert.ChangeType(value, p);
			}
			object result;
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return true; }
			if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			return true;
		}

	}

	/// <summary>Instantiate: a deep copy of an object and its children whose references inside the copy point at the copy.</summary>
	static class Cloner
	{
		public static Object Clone(Object original)
		{
			GameObject root = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = EngineHost.loading;
			EngineHost.loading = true;
			GameObject copy = CopyTree(root, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is MonoBehaviour) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			EngineHost.loading = wasLoading;
			if (!wasLoading) EngineHost.FinishLoading();
			copy.transform.position = root.transform.position;
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.parent = parent;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.localRotation = src.transform.localRotation;
			foreach (Component c in src.components)
			{
				if (c is Transform || map.ContainsKey(c)) continue;
				Component n = dst.GetComponent(c.GetType()) != null && !(c is MonoBehaviour) ? dst.GetComponent(c.GetType()) : dst.AddComponent(c.GetType());
				map[c] = n;
				if (!(c is MonoBehaviour)) CopyFields(c, n, map);
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, dst.transform, map);
			dst.active = src.active;
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Unity leaves out fields of types it cannot serialize, such as a Dictionary,
					// so its copy keeps the value from its own initializer; here such a public
					// field is set to the original's object.
					if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(arr.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Map(item, map));
				return copy;
			}
			// Any other object, including an instance of a [Serializable] class, is shared by the
			// original and the copy, whereas Unity copies such an instance field by field.
			return value;
		}
	}
}
