using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Downloaded pictures kept by URL, so every row showing the same face loads it only once.
/// </summary>
public class PhotoPool {
	private static PhotoPool _instance;
	public static PhotoPool instance { get {
		if( _instance == null )
			_instance = new PhotoPool();
		return _instance;
	}}
	
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// Null for a URL not loaded yet.
	/// </summary>
	public Texture2D getTexture(string url) {
		Texture2D tex;
		textures.TryGetValue(url, out tex);
		return tex;
	}
	
	public void setTexture(string url, Texture2D tex) {
		textures[url] = tex;
	}
}
