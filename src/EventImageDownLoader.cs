/*
 * Downloads one image from url, puts it into a copy of sMat on the attached UITexture, and sizes
 * the object to the image's pixel size. startDownload runs the coroutine, which relies on the
 * material copy made in Start.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof(UITexture) )]
public class EventImageDownLoader : MonoBehaviour {

	public Material sMat;
	public Material mMat;
	
	[HideInInspector]
	public float size;
	
	private Texture2D mTex;
	private UITexture _ut;
	private UITexture ut { get {
		if (_ut == null) {
			_ut = GetComponent<UITexture> ();	
		} 
		return _ut;
	}}

	public static List<EventImageDownLoader> downloadStack = null;

	public static bool isStackDownload;
	public static void init() {
		if( downloadStack == null )
			downloadStack = new List<EventImageDownLoader>();
		downloadStack.Clear();
		isStackDownload = false;
	}
	
	public string url = string.Empty;
	[HideInInspector]
	public int height;
	void Start() {
		if( downloadStack == null )
			downloadStack = new List<EventImageDownLoader>();
		
		// The copy leaves the shared sMat untouched, and OnDestroy frees it.
		mMat = new Material( sMat );
	}
	public void startDownload()
	{
		StartCoroutine( _doDownLoad() );
	}
	
	public System.Collections.IEnumerator _doDownLoad() 
	{
		WWW www = new WWW(url);
		yield return www;

		// Results 30 px wide or narrower are ignored and leave the UITexture as it was. Each read of
		// www.texture makes a new texture, so it is read once.
		mTex = www.texture;
		if( mTex != null && mTex.width > 30 )
		{
			// Images 31 to 100 px wide only enable the UITexture, without swapping in the new
			// texture or changing the scale.
			if( mTex != null && mTex.width > 100 )
			{
				mMat.mainTexture = mTex;
				if (www.isDone)
				{
					height = mTex.height;
					enabled = true;
					ut.material = mMat;
					
					if( size == 0 ) {
						// Scale equals the pixel size, so a 640 by 320 image gives a 640 by 320
						// local scale, and height keeps 320.
						transform.localScale = new Vector3( mTex.width, mTex.height, 1 );
					} else {
						transform.localScale = new Vector3( mTex.width, mTex.height, 1 );
					}
				}
			}
			
			ut.enabled = true;
		}
		
		// unload the www stuff
		www.Dispose();
	}
	
	/// <summary>
	/// Zero x and y scale hides the image without disabling or destroying it.
	/// </summary>
	public void RemoveImage() {
		transform.localScale = new Vector3( 0, 0, 1 );
	}
	
	/// <summary>
	/// Both the material copy and the downloaded texture belong to this component, so they are
	/// freed with it.
	/// </summary>
	private void OnDestroy()
	{
		if( mMat != null )
			DestroyImmediate( mMat );
		if( mTex != null )
			DestroyImmediate( mTex );
	}
}
