// Engine stand-in (not the engine): time, application, screen, input, preferences, log, physics
// picking, the built-in components and the attributes the game's scripts call. No device, no rendering.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		internal static void Reset() { time = deltaTime = 0; frameCount = 0; timeScale = 1f; }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone = true;
	}

	public static class Application
	{
		/// <summary>A setting of the host; Android by default, as the plug-in is Android's.</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		public static string loadedLevelName = "";
		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
		public static void Quit()
		{
			EngineHost.quitRequested = true;
			foreach (GameObject go in EngineHost.Objects)
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) EngineHost.Call(c, "OnApplicationQuit");
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (EngineHost.onLoadLevel != null) EngineHost.onLoadLevel(name);
			// The operation reports done at once, and the scene is only handed to
			// EngineHost.onLoadLevel; in Unity isDone stays false until the load finishes.
			return new AsyncOperation();
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		/// <summary>
		/// These are fixed sizes that the host may set, whereas Unity reports the actual screen or
		/// window.
		/// </summary>
		public static int width = 640, height = 960;
		public static int sleepTimeout;
	}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>Set by the host's commands for one frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		static Touch[] mTouches = new Touch[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Touch[] touches { get { return mTouches; } }
		public static int touchCount { get { return mTouches.Length; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		public static void PressKey(KeyCode key) { keys.Add(key); }
		/// <summary>A touch that begins this frame at a screen point; it ends the next frame.</summary>
		public static void Touch(Vector2 point)
		{
			mousePosition = point;
			mTouches = new Touch[] { new Touch { phase = TouchPhase.Began, position = point } };
		}
		internal static void EndFrame()
		{
			keys.Clear();
			if (mTouches.Length > 0 && mTouches[0].phase == TouchPhase.Began) mTouches[0].phase = TouchPhase.Ended;
			else mTouches = new Touch[0];
		}
		internal static void Clear() { keys.Clear(); mTouches = new Touch[0]; }
	}

	/// <summary>Kept in a file when the host names one, so settings survive a restart; in memory otherwise.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		public static void Load(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
			}
		}
		static void Set(string key, string value)
		{
			values[key] = value;
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(file, lines);
		}
		static string Get(string key) { string v; return values.TryGetValue(key, out v) ? v : null; }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return Get(key) ?? ""; }
		public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int i; return int.TryParse(Get(key), out i) ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue)
		{
			float f;
			return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		/// <summary>
		/// This does nothing because each Set already writes the whole file when one was named;
		/// Unity writes to disk on Save.
		/// </summary>
		public static void Save() { }
	}

	public static class Debug
	{
		/// <summary>Log lines go to standard error, so the host's screen on standard output stays readable.</summary>
		public static bool quiet;
		public static void Log(object message) { if (!quiet) Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { if (!quiet) Console.Error.WriteLine("[warning] " + message); }
		public static void LogError(object message) { if (!quiet) Console.Error.WriteLine("[error] " + message); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
	}

	public class GUIStyle { public int fontSize; }
	public class GUISkin { public GUIStyle box = new GUIStyle(); }
	/// <summary>Immediate-mode GUI: nothing is drawn, OnGUI is not called.</summary>
	public static class GUI
	{
		public static Color color;
		public static GUISkin skin = new GUISkin();
		public static void Box(Rect position, string text) { }
	}

	public static class Physics
	{
		/// <summary>Hits the nearest active object with a BoxCollider whose box holds the ray's point in x and y.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			// The ray's direction and the distance argument are ignored here, unlike Unity, which
			// casts along the direction and stops at distance.
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in EngineHost.Objects)
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (!go.active || box == null || !box.enabled) continue;
				Vector3 c = go.transform.position + box.center;
				if (Math.Abs(ray.origin.x - c.x) > box.size.x / 2 || Math.Abs(ray.origin.y - c.y) > box.size.y / 2 || c.z >= best) continue;
				best = c.z;
				hit.transform = go.transform;
				hit.point = new Vector3(ray.origin.x, ray.origin.y, c.z);
			}
			return hit.transform != null;
		}
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	/// <summary>An orthographic camera: a screen point maps to the world around the camera's position.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 480;
		public Rect rect = new Rect(0, 0, 1, 1);
		/// <summary>
		/// This returns the first active object with a camera, whatever its tag or enabled state;
		/// Unity returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { foreach (GameObject go in EngineHost.Objects) if (go.active && go.camera != null) return go.camera; return null; } }
		public Ray ScreenPointToRay(Vector3 p)
		{
			float unit = orthographicSize * 2 / Screen.height;
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z), new Vector3(0, 0, 1));
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			float unit = orthographicSize * 2 / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z - c.z);
		}
	}

	public class GUIText : Behaviour { public string text = ""; }

	public class AudioClip : Object { }

	/// <summary>No sound device: it keeps only its playing state.</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool loop;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, even for a clip that is not looped; in Unity it turns
		/// false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public byte[] bytes;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>Reads the size from a PNG header; other data keeps the size it has.</summary>
		public bool LoadImage(byte[] data)
		{
			bytes = data;
			// Only PNG is read here, and other data gives false, while Unity also loads JPG.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Material() { }
		/// <summary>
		/// Only the texture and name are copied, unlike Unity, which copies every property of the
		/// source material.
		/// </summary>
		public Material(Material source) { if (source != null) { mainTexture = source.mainTexture; name = source.name; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
