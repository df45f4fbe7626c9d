/*
 * Keeps the game's sounds under one object and plays them by name. The first SoundManager becomes
 * the static instance and registers its child AudioSources; any later one hands its sources to the
 * first and destroys itself. Playing sets a source's tag to VolumeBGM or VolumeEFFECT, and the
 * volume setters change only sources with that tag, so a source that was never played keeps its
 * volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public  static SoundManager  m_instance;
	protected Dictionary<string, AudioSource> m_dict = 
					new Dictionary<string, AudioSource>();
	public ArrayList m_audioList = new ArrayList();
	protected float m_bgmVolume = 1.0f;
	protected float m_effVolume = 1.0f;
	
	public static SoundManager instance
    {
        get
        {
            return m_instance;
        }
    }
	
	public void Awake()
	{
		// m_instance is set before AudioAdd, which writes into the instance's dictionary.
		if (m_instance == null)
		{
			m_instance = this;
			AudioAdd();

		}
		else
		{
			AudioAdd();
			this.m_bgmVolume = GameConfig.GetBgmVolume();
			this.m_effVolume = GameConfig.GetEffectVolume();

			Destroy (gameObject);
		}

	}
	
	private void AudioAdd()
	{
		AudioSource[] audios = gameObject.GetComponentsInChildren<AudioSource>();

		foreach(AudioSource audio in audios)
		{
			audio.transform.localPosition = Vector3.zero;
			try
			{
				// A name already registered throws here, and that duplicate source is destroyed.
				m_instance.m_dict.Add(audio.name, audio);
			}
			catch (System.ArgumentException)
			{
				Destroy(audio.gameObject);
				continue;
			}
	
			m_instance.m_audioList.Add(audio.name);
			// Reparenting moves the source onto the first instance before the later object is
			// destroyed.
			audio.gameObject.transform.parent = m_instance.gameObject.transform;
		}
	}

	public void SetVolume(float volume)
	{
		m_effVolume = volume;
		ForEachAudioSource( (AudioSource audio) => { 
			if (audio.tag == "VolumeEFFECT")
				audio.volume = volume; 
		});
	}
	public void SetBGMVolume(float volume)
	{
		m_bgmVolume = volume;
		ForEachAudioSource( (AudioSource audio) => { 
			if (audio.tag == "VolumeBGM")
				audio.volume = volume; 
		});
	}
	
	private void ForEachAudioSource(Action<AudioSource> act) {
		foreach (KeyValuePair<string, AudioSource> item in m_dict) {
			act.Invoke (item.Value);
		}
	}

	public bool PlayBGM(AudioSource audioSource) {
		string name = audioSource.name;
		
		if (m_instance != null)
		{
			AudioSource audio; 
			// Lookup is by name, so any AudioSource with the same name plays the registered one.
			if (!this.m_dict.TryGetValue(name, out audio))
				return false;
			
			// A track already playing keeps going and only takes the current volume.
			if( audio.isPlaying ) {
				audio.volume = GameConfig.GetBgmVolume();
				return true;
			}

			audio.tag = "VolumeBGM";
			audio.volume = GameConfig.GetBgmVolume();
			audio.loop=true;
			audio.Play();
		}
		return true;
	}
	
	public bool Play(AudioSource audioSource)
	{
		string name = audioSource.name;
			
		AudioSource audio; 
		if (!this.m_dict.TryGetValue(name, out audio))
			return false;
		
		// A playing effect is stopped and starts over from the beginning.
		if (audio.isPlaying) Stop (audioSource);
		
		// Any effect volume below 1, not only zero, skips the effect.
		if( GameConfig.GetEffectVolume() < 1)
			return false;

		audio.tag = "VolumeEFFECT";
		audio.volume = GameConfig.GetEffectVolume();
		audio.loop = false;
		audio.Play();
		return true;
	}
	
	
	public bool Play(AudioSource audioSource, bool bLoop)
	{
		string name = audioSource.name;
			
		AudioSource audio; 
		if (!this.m_dict.TryGetValue(name, out audio))
			return false;
		
		if (audio.isPlaying) Stop (audioSource);
	
		// loop is set before the volume check, and a play without it clears it.
		audio.loop = bLoop;
	
		// effectvolume < 1 
		if( GameConfig.GetEffectVolume() < 1)
			return false;
	
		// setting the tage and play sound
		audio.tag = "VolumeEFFECT";
		audio.volume = GameConfig.GetEffectVolume();
		audio.Play();
		return true;
	}
	
	public void Stop(AudioSource audioSource)
	{
		string name = audioSource.name;
		
		if (m_instance != null)
		{
			AudioSource audio;
			if (!this.m_dict.TryGetValue(name, out audio))
				return;
			
			if (audio.isPlaying)
				audio.Stop();
		}
	}
	
	/// <summary>
	/// Stops every registered source, music and effects alike.
	/// </summary>
	public void StopAll()
	{
		if (m_instance != null)
		{
			foreach (KeyValuePair<string, AudioSource> item in this.m_dict)
			{
				if (item.Value.isPlaying)
					item.Value.Stop();
			}
		}
	}
	
	/// <summary>
	/// Both getters return 1 when no instance exists yet.
	/// </summary>
	public static float volume
	{
		get
		{
			return (m_instance == null) ? 1.0f : m_instance.m_effVolume;
		}
	}
	public static float bgmVolume
	{
		get
		{
			return (m_instance == null) ? 1.0f : m_instance.m_bgmVolume;
		}
		
	}
}
