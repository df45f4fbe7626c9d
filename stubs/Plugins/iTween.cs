// iTween stand-in (not the plug-in): each tween is a component on its object that waits `delay`, then runs
// for `time` seconds in Update with Time.deltaTime (every ease is linear), and removes itself when done,
// calling `oncomplete` by SendMessage on `oncompletetarget` or its own object. Keys are read in any case.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInExpo, easeOutSine, easeInElastic }

	enum Kind { Value, MoveTo, MoveBy, ScaleTo, RotateTo, PunchScale, PunchPosition }

	static readonly List<iTween> running = new List<iTween>();

	Kind kind;
	Hashtable args = new Hashtable();
	float delay, time, elapsed, from, to;
	Vector3 start, end;
	bool begun, stopped, local;
	string loop;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Calls `onupdate` (on `onupdatetarget` or the object) each frame with a float going from `from` to `to`.</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	/// <summary>Moves to `position`, or to the axes given as `x`, `y`, `z`; `islocal` moves in the parent's space.</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	/// <summary>Moves by the axes given as `x`, `y`, `z`.</summary>
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	/// <summary>Scales to `scale`, or to the axes given.</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	/// <summary>Turns to the angles given as `x`, `y`, `z`.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	/// <summary>Swings the scale out by the axes given and back, dying away, ending where it began.</summary>
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
	/// <summary>Swings the position out by the axes given and back, dying away, ending where it began.</summary>
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }

	/// <summary>Ends every tween on the object at once, without their completion calls.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in running.ToArray()) if (t.gameObject == target) t.Finish();
	}

	static void Launch(GameObject target, Hashtable given, Kind kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		foreach (DictionaryEntry e in given) t.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		t.delay = t.Float("delay", 0);
		t.time = t.Float("time", 1);
		t.local = t.args["islocal"] is bool && (bool)t.args["islocal"];
		t.loop = ("" + t.args["looptype"]).ToLowerInvariant();
		running.Add(t);
	}

	void Update()
	{
		if (stopped) return;
		if (delay > 0) { delay -= Time.deltaTime; return; }
		if (!begun) { begun = true; Begin(); }
		elapsed += Time.deltaTime;
		float p = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
		Apply(p);
		if (stopped || p < 1) return;
		if (loop == "loop" || loop == "pingpong")
		{
			elapsed = 0;
			if (loop == "pingpong") { float f = from; from = to; to = f; Vector3 v = start; start = end; end = v; }
			return;
		}
		Finish();
		Send("oncomplete", null);
	}

	// Start values are taken when the delay is over, so a tween queued behind another starts where that one ends.
	void Begin()
	{
		Vector3 pos = local ? transform.localPosition : transform.position;
		switch (kind)
		{
			case Kind.Value: from = Float("from", 0); to = Float("to", 0); break;
			case Kind.MoveTo: start = pos; end = Target(pos, "position"); break;
			case Kind.MoveBy: start = pos; end = pos + Target(Vector3.zero, "amount"); break;
			case Kind.ScaleTo: start = transform.localScale; end = Target(start, "scale"); break;
			case Kind.RotateTo: start = transform.localEulerAngles; end = Target(start, "rotation"); break;
			case Kind.PunchScale: start = transform.localScale; end = Target(Vector3.zero, "amount"); break;
			case Kind.PunchPosition: start = pos; end = Target(Vector3.zero, "amount"); break;
		}
	}

	void Apply(float p)
	{
		Vector3 v = p >= 1 ? end : start + (end - start) * p;
		// A punch swings three times, shrinking to nothing at the end.
		Vector3 punch = start + end * (p >= 1 ? 0 : Mathf.Sin(p * Mathf.PI * 6) * (1 - p));
		switch (kind)
		{
			case Kind.Value: Send("onupdate", p >= 1 ? to : from + (to - from) * p); break;
			case Kind.MoveTo:
			case Kind.MoveBy: SetPosition(v); break;
			case Kind.ScaleTo: transform.localScale = v; break;
			case Kind.RotateTo: transform.localEulerAngles = v; break;
			case Kind.PunchScale: transform.localScale = punch; break;
			case Kind.PunchPosition: SetPosition(punch); break;
		}
	}

	void SetPosition(Vector3 v)
	{
		if (local) transform.localPosition = v; else transform.position = v;
	}

	// The Vector3 under key, else v with the axes given as x, y, z.
	Vector3 Target(Vector3 v, string key)
	{
		if (args[key] is Vector3) return (Vector3)args[key];
		return new Vector3(Float("x", v.x), Float("y", v.y), Float("z", v.z));
	}

	float Float(string key, float value)
	{
		object o = args[key];
		if (o == null) return value;
		if (o is IConvertible) return Convert.ToSingle(o);
		// The game's guarded numbers (Sint, Sfloat, ...) turn into plain ones through their implicit operator.
		return Convert.ToSingle(o.GetType().GetMethod("op_Implicit", new Type[] { o.GetType() }).Invoke(null, new object[] { o }));
	}

	void Send(string key, object value)
	{
		string method = args[key] as string;
		if (method == null) return;
		GameObject target = args[key + "target"] as GameObject;
		(target != null ? target : gameObject).SendMessage(method, value);
	}

	void Finish()
	{
		stopped = true;
		running.Remove(this);
		Destroy(this);
	}

	void OnDestroy() { running.Remove(this); }
}
