// The console host (the engine's part, nothing more): loads scenes, runs frames and carries out typed
// commands: click NAME, tap X Y, back, wait SECONDS, pause, resume, show, quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public class Host
{
	public const float FrameTime = 1f / 60f;
	readonly TextWriter output;
	string levelToLoad;
	/// <summary>Real-time pace (the start); tests step frames as fast as they can.</summary>
	public bool realTime;

	public Host(TextWriter output)
	{
		this.output = output;
		EngineHost.Reset();
		EngineHost.onLoadLevel = name => levelToLoad = name;
	}

	public void Load(string scene)
	{
		output.WriteLine("[scene] " + scene);
		SceneStandIn.Load(scene);
	}

	public void Frame()
	{
		if (levelToLoad != null)
		{
			string scene = levelToLoad;
			levelToLoad = null;
			if (SceneTable.Has(scene)) Load(scene);
			else output.WriteLine("[scene] " + scene + " asked for; it is not part of this build");
		}
		EngineHost.Frame(FrameTime);
	}

	public void Wait(float seconds)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (int n = 1; n <= Math.Round(seconds / FrameTime) && !EngineHost.quitRequested; n++)
		{
			Frame();
			if (realTime) { int ahead = (int)(n * FrameTime * 1000 - clock.ElapsedMilliseconds); if (ahead > 0) Thread.Sleep(ahead); }
		}
	}

	/// <summary>Carries out one command line; false once the run is over.</summary>
	public bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return !EngineHost.quitRequested;
		switch (words[0])
		{
			case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
			case "show": output.Write(Show()); break;
			case "quit": EngineHost.quitRequested = true; break;
			case "back": Input.PressKey(KeyCode.Escape); Frame(); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); break;
			case "tap":
				Input.Touch(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				Frame(); Frame();
				break;
			case "click":
				GameObject go = GameObject.Find(words[1]);
				if (go == null) output.WriteLine("[click] no active object " + words[1]);
				else { go.SendMessage("OnClick"); Frame(); }
				break;
			default: output.WriteLine("[host] commands: click NAME, tap X Y, back, wait SECONDS, pause, resume, show, quit"); break;
		}
		return !EngineHost.quitRequested;
	}

	/// <summary>The objects that are active with all their parents, with label texts, sprite colours and frames, and buttons.</summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder("[show] t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture) + "\n");
		foreach (GameObject go in EngineHost.Objects)
			if (go.transform.parent == null) ShowTree(go, 0, sb);
		return sb.ToString();
	}

	static void ShowTree(GameObject go, int depth, StringBuilder sb)
	{
		// Unity 3.x: an object's own flag decides; the active children of an inactive object are still there.
		if (!go.active) { foreach (Transform child in go.transform) ShowTree(child.gameObject, depth, sb); return; }
		StringBuilder what = new StringBuilder();
		Renderer renderer = go.GetComponent<Renderer>();
		bool drawn = renderer == null || renderer.enabled;
		foreach (Component c in go.GetComponentsInChildren<Component>(true))
		{
			if (c.gameObject != go) continue;
			string text = Member(c, "text") as string;
			if (!string.IsNullOrEmpty(text)) what.Append(" \"" + text.Replace("\n", "\\n") + "\"");
			object color = c.GetType().Name.StartsWith("tk2d") ? Member(c, "color") : null;
			if (color is Color) what.Append(drawn ? " alpha=" + ((Color)color).a.ToString("F2", CultureInfo.InvariantCulture) : " (not drawn)");
			if (c is tk2dAnimatedSprite && drawn) what.Append(" frame=" + ((tk2dAnimatedSprite)c).GetCurrentFrame());
			if (c.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) what.Append(" [button]");
			if (c is UICheckbox) what.Append(((UICheckbox)c).isChecked ? " [checked]" : " [unchecked]");
			UITexture picture = c as UITexture;
			if (picture != null && picture.enabled && picture.material != null && picture.material.mainTexture != null)
				what.Append(" (picture " + picture.material.mainTexture.width + "x" + picture.material.mainTexture.height + ")");
			Rect view = c is Camera ? ((Camera)c).rect : new Rect(0, 0, 1, 1);
			if (view != new Rect(0, 0, 1, 1)) what.Append(string.Format(CultureInfo.InvariantCulture, " (view {0:F2},{1:F2} {2:F2}x{3:F2})", view.x, view.y, view.width, view.height));
			if (c is AudioSource && ((AudioSource)c).isPlaying) what.Append(" (playing, volume " + ((AudioSource)c).volume.ToString(CultureInfo.InvariantCulture) + ")");
		}
		sb.Append(new string(' ', depth * 2)).Append(go.name).Append(what).Append('\n');
		foreach (Transform child in go.transform) ShowTree(child.gameObject, depth + 1, sb);
	}

	static object Member(object o, string name)
	{
		PropertyInfo p = o.GetType().GetProperty(name);
		if (p != null) return p.GetValue(o);
		FieldInfo f = o.GetType().GetField(name);
		return f == null ? null : f.GetValue(o);
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		Host host = new Host(Console.Out) { realTime = true };
		// The device the game runs on (RuntimePlatform name), a setting of the host: Android unless PLATFORM says otherwise.
		if (Environment.GetEnvironmentVariable("PLATFORM") != null) Application.platform = Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("PLATFORM"));
		// The link the messenger launched the game with, a setting of the host: none unless EXECUTE_URL gives one.
		if (Environment.GetEnvironmentVariable("EXECUTE_URL") != null) AndroidActivityStub.executeURL = Environment.GetEnvironmentVariable("EXECUTE_URL");
		PlayerPrefs.Load(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		host.Load("Logo");
		while (!EngineHost.quitRequested)
		{
			string line;
			if (lines.TryTake(out line)) { Console.WriteLine("> " + line); host.Command(line); }
			else if (lines.IsCompleted) break;
			else host.Wait(Host.FrameTime);
		}
		Console.WriteLine("[host] end");
		return 0;
	}
}
