// 2D Toolkit stand-in (not the plug-in): sprites keep their colour and scale; animated sprites play clips
// frame by frame with Time.deltaTime and call the game's completion and frame-event delegates. Clips are
// data in `clips` (the scene's part); a clip name found nowhere there is added as a plain clip of
// DefaultFrames frames at DefaultFps, played once, with an event on its middle frame.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
}

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public bool triggerEvent;
}

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public string name;
	public float fps;     // 0 or less holds the frame shown
	public bool loop;
	public tk2dSpriteAnimationFrame[] frames;
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public const int DefaultFrames = 4;
	public const float DefaultFps = 12f;

	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
	public int clipId;
	public BlockMain blockMain;
	[System.NonSerialized] public AnimationCompleteDelegate animationCompleteDelegate;
	[System.NonSerialized] public AnimationEventDelegate animationEventDelegate;

	int frame;
	float frameTime;
	bool playing;

	/// <summary>Plays the clip from its first frame; the clip already playing goes on undisturbed.</summary>
	public void Play(string name)
	{
		int id = System.Array.FindIndex(clips, c => c.name == name);
		if (id < 0)
		{
			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = name, fps = DefaultFps, frames = new tk2dSpriteAnimationFrame[DefaultFrames] };
			for (int i = 0; i < DefaultFrames; i++) clip.frames[i] = new tk2dSpriteAnimationFrame { triggerEvent = i == DefaultFrames / 2 };
			id = clips.Length;
			System.Array.Resize(ref clips, id + 1);
			clips[id] = clip;
		}
		if (playing && id == clipId) return;
		clipId = id;
		playing = true;
		frameTime = 0;
		EnterFrame(0);
	}

	/// <summary>Stops on the frame shown, without the completion call.</summary>
	public void Stop() { playing = false; }

	public void SetFrame(int n)
	{
		frame = n;
		frameTime = 0;
	}

	public int GetCurrentFrame() { return frame; }

	void Update()
	{
		if (!playing) return;
		frameTime += Time.deltaTime;
		while (playing)
		{
			tk2dSpriteAnimationClip clip = clips[clipId];
			if (clip.fps <= 0 || frameTime < 1f / clip.fps) return;
			frameTime -= 1f / clip.fps;
			if (frame + 1 < clip.frames.Length) EnterFrame(frame + 1);
			else if (clip.loop) EnterFrame(0);
			else
			{
				playing = false;
				if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
			}
		}
	}

	void EnterFrame(int n)
	{
		frame = n;
		tk2dSpriteAnimationClip clip = clips[clipId];
		if (clip.frames[n].triggerEvent && animationEventDelegate != null) animationEventDelegate(this, clip, clip.frames[n], n);
	}
}
