// The scene stand-in (the host's part, not the engine): scenes are not written. Loading a scene creates
// its root components, then fills every serialized reference the scene would have set with a blank
// object named after the field (and each field of a [System.Serializable] class of the game's with a new one), shares the one instance of each of the game's screen components (the roots
// and the components the roots point at), and adds from SceneTable only what a scene held that the code
// cannot work without.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneStandIn
{
	static readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
	static readonly HashSet<Component> filled = new HashSet<Component>();
	static readonly HashSet<Type> screens = new HashSet<Type>();

	/// <summary>Destroys the scene loaded before, builds scene <paramref name="name"/> and runs Awake on it.</summary>
	public static void Load(string name)
	{
		EngineHost.UnloadScene();
		shared.Clear();
		filled.Clear();
		screens.Clear();
		foreach (Type t in SceneTable.Roots(name))
		{
			screens.Add(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Component).IsAssignableFrom(f.FieldType) && !SceneTable.IsPlugin(f.FieldType)) screens.Add(f.FieldType);
		}
		Application.loadedLevelName = name;
		EngineHost.loading = true;
		List<Component> roots = new List<Component>();
		foreach (Type t in SceneTable.Roots(name)) roots.Add(Instance(t, null, t.Name));
		for (int i = 0; i < roots.Count; i++) Fill(roots[i]);
		SceneTable.AfterLoad(name);
		EngineHost.FinishLoading();
	}

	/// <summary>The one component of a screen type in the scene, made on its own object when first asked for.</summary>
	public static T Get<T>() where T : Component { return (T)Instance(typeof(T), null, typeof(T).Name); }

	static Component Instance(Type t, Transform parent, string objectName)
	{
		Component c;
		return shared.TryGetValue(t, out c) ? c : New(t, parent, objectName, true);
	}

	static Component New(Type t, Transform parent, string objectName, bool share = false)
	{
		GameObject go = new GameObject(objectName);
		go.transform.parent = parent;
		Component c = t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
		if (share) shared[t] = c;
		foreach (Type extra in SceneTable.ComponentsOn(PathOf(go.transform))) if (go.GetComponent(extra) == null) go.AddComponent(extra);
		foreach (Component each in go.GetComponentsInChildren<Component>(true)) if (!SceneTable.IsPlugin(each.GetType())) Fill(each);
		return c;
	}

	static object Blank(Type type, Component owner, string fieldName)
	{
		if (type == typeof(GameObject))
		{
			GameObject go = new GameObject(fieldName);
			go.transform.parent = owner.transform;
			foreach (Type extra in SceneTable.ComponentsOn(PathOf(go.transform))) Fill(go.AddComponent(extra));
			if (SceneTable.IsPrefab(fieldName)) EngineHost.MakeAsset(go);
			return go;
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (screens.Contains(type) && !SceneTable.IsPrefab(fieldName)) return Instance(type, null, type.Name);
			Component c = New(type, owner.transform, fieldName);
			if (SceneTable.IsPrefab(fieldName)) EngineHost.MakeAsset(c.gameObject);
			return c;
		}
		if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsSubclassOf(typeof(Delegate)) && type.Assembly == owner.GetType().Assembly) return Activator.CreateInstance(type);
		return null;
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// <summary>Fills the serialized fields of one component that the scene would have set.</summary>
	public static void Fill(Component c)
	{
		if (c is Transform || SceneTable.IsPlugin(c.GetType()) || !filled.Add(c)) return;
		for (Type t = c.GetType(); t != null && t.Assembly == c.GetType().Assembly && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly) continue;
				object value = f.GetValue(c);
				Type ft = f.FieldType;
				if (SceneTable.Inspector(c, f.Name, ref value)) { }
				else if (ft == typeof(string)) value = value ?? "";
				else if (ft.IsArray && (value == null || ((Array)value).Length == 0))
				{
					int n = SceneTable.Length(t.Name, f.Name);
					Array arr = Array.CreateInstance(ft.GetElementType(), n);
					for (int i = 0; i < n; i++) arr.SetValue(ft.GetElementType() == typeof(string) ? "" : Blank(ft.GetElementType(), c, f.Name + "_" + i), i);
					value = arr;
				}
				else if (value == null) value = Blank(ft, c, f.Name);
				if (value != null || !ft.IsValueType) f.SetValue(c, value);
			}
	}
}
