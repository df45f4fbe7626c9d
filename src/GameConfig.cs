using UnityEngine;

public class GameConfig : MonoBehaviour {
	
	/// <summary>
	/// These setters store volumes only as 1 or 0.
	/// </summary>
	public static void BgmOn()
	{
		PlayerPrefs.SetFloat("BgmVolume" ,1.0f);
	}
	
	public static void BgmOff()
	{
		PlayerPrefs.SetFloat("BgmVolume" ,0.0f);
	}
	
	public static void EffectOn()
	{
		PlayerPrefs.SetFloat("EffectVolume" ,1.0f);
	}
	
	public static void EffectOff()
	{
		PlayerPrefs.SetFloat("EffectVolume" ,0.0f);
	}
	
	/// <summary>
	/// Gets the bgm volume.
	/// </summary>
	/// <returns>The bgm volume.</returns>
	public static float GetBgmVolume()
	{
		// A missing key counts as full volume and is written as 1, so later reads find it stored.
		if(PlayerPrefs.HasKey("BgmVolume")) return PlayerPrefs.GetFloat("BgmVolume");
		BgmOn();
		return 1.0f;
	}
	
	/// <summary>
	/// Gets the effect volume.
	/// </summary>
	/// <returns>The effect volume.</returns>
	public static float GetEffectVolume()
	{
		if(PlayerPrefs.HasKey("EffectVolume")) return PlayerPrefs.GetFloat("EffectVolume");
		EffectOn();
		return 1.0f;
	}
	
}
