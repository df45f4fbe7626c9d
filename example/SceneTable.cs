// The one short table of what the scenes held that the code cannot work without (the scene stand-in
// fills the rest with blank objects): each scene's roots, components that sit on referenced objects,
// prefabs, array lengths where the code loops over Length, and inspector values.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SceneTable
{
	static readonly Dictionary<string, Type[]> roots = new Dictionary<string, Type[]>
	{
		{ "Logo", new[] { typeof(Logo) } },
	};

	/// <summary>Components on an object the scene names (a field's blank object carries the field's name).</summary>
	static readonly Dictionary<string, Type[]> components = new Dictionary<string, Type[]>
	{
	};

	/// <summary>Fields that point at a prefab asset rather than at an object of the scene.</summary>
	static readonly HashSet<string> prefabs = new HashSet<string>
	{
	};

	/// <summary>Array lengths, by "Class.field"; an array not named here gets DefaultLength blank elements.</summary>
	static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
	{
	};
	const int DefaultLength = 0;

	public static bool Has(string scene) { return roots.ContainsKey(scene); }
	public static Type[] Roots(string scene) { return roots[scene]; }
	public static IEnumerable<Type> ComponentsOn(string objectName)
	{
		Type[] types;
		return components.TryGetValue(objectName, out types) ? types : new Type[0];
	}
	public static bool IsPrefab(string fieldName) { return prefabs.Contains(fieldName); }
	public static int Length(string className, string fieldName)
	{
		int n;
		return lengths.TryGetValue(className + "." + fieldName, out n) ? n : DefaultLength;
	}

	/// <summary>The engine's and the plug-ins' own components: blank, never filled or shared.</summary>
	public static bool IsPlugin(Type t)
	{
		return t.Namespace == "UnityEngine" || t.Name.StartsWith("UI") || t.Name.StartsWith("tk2d") || t.Name == "iTween";
	}

	/// <summary>Inspector values; true where the scene set the field.</summary>
	public static bool Inspector(Component owner, string field, ref object value)
	{
		return false;
	}

	public static void AfterLoad(string scene) { }
}
