/*
 * Shows a friend's face picture on the attached UITexture, taking it from PhotoPool when it is
 * cached and downloading it otherwise. All faces share one static queue and one static busy flag,
 * so downloads are started one after another. addStack either applies a cached picture or queues
 * the face, and nextDown starts the head of the queue when nothing is running. stackDownload
 * checks the pool again before downloading, and the coroutine stores the result in the pool,
 * applies it and calls nextDown to hand the turn on. Pictures are scaled to size, or to 78 by 78
 * when size is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UITexture))]
public class FaceDownLoadTexture : MonoBehaviour {
	public Material sMat;
	public Material mMat;
	
	[HideInInspector]
	public float size;
	
	private Texture2D mTex;
	private bool isDownLoad;
	private UITexture _ut;
	private UITexture ut { get {
			if (_ut == null) {
				_ut = GetComponent<UITexture> ();	
			} 
		return _ut;
	}}
	
	/// <summary>
	/// Faces waiting for their turn; shared by every instance and emptied by init.
	/// </summary>
	public static List<FaceDownLoadTexture> downloadStack = null;
	
	/// <summary>
	/// True while a queued download runs; isDownLoad marks the face that owns it.
	/// </summary>
	public static bool isStackDownload;
	public static void init() {
		if( downloadStack == null )
			downloadStack = new List<FaceDownLoadTexture>();
		downloadStack.Clear();
		isStackDownload = false;
	}
	
	public string url = string.Empty;
	
	void Start() {
		if( downloadStack == null )
			downloadStack = new List<FaceDownLoadTexture>();
		
		mMat = new Material( sMat );
		if( url != null && url != string.Empty )
		{
			addStack();
		}
	}
	
	/// <summary>
	/// Hides the texture, then shows it again only when the pool already holds this url; it never
	/// downloads.
	/// </summary>
	public void ready() {
		ut.enabled = false;
		if( PhotoPool.instance.getTexture(url) != null )
		{
			if( mMat == null )
				mMat = new Material( sMat );
			// set up the cached texture	
			mMat.mainTexture = PhotoPool.instance.getTexture(url);
			ut.material = mMat;
			if( size == 0 ) {
				transform.localScale = new Vector3( 78, 78, 1 );	
			} else {
				transform.localScale = new Vector3( size, size, 1 );	
			}
			ut.enabled = true;
		}
	}
	
	public void addStack() {
		if( downloadStack == null )
			downloadStack = new List<FaceDownLoadTexture>();
		if( url == null || url == string.Empty ) {
			nextDown();	
		}
		
		Texture2D tex = PhotoPool.instance.getTexture(url);
		// Cached pictures 30 px wide or narrower count as missing, and the face is queued instead.
		if( tex != null && tex.width > 30 )
		{
			if( mMat == null )
				mMat = new Material( sMat );
			// set up the cached texture	
			mMat.mainTexture = PhotoPool.instance.getTexture(url);
			ut.material = mMat;
			if( size == 0 ) {
				transform.localScale = new Vector3( 78, 78, 1 );	
			} else {
				transform.localScale = new Vector3( size, size, 1 );	
			}
			ut.enabled = true;
			nextDown();
		} else {
			// nextDown is called on both paths, so an idle queue is started by the face that just
			// arrived.
			if( url != string.Empty )
				downloadStack.Add(this);	
			nextDown();
		}
	}
	
	public void nextDown() {
		if( downloadStack.Count <= 0 ) return;
		
		if( !isStackDownload ) {
			// Takes the head of the queue; entries that are destroyed or have no url are dropped
			// and the next one is tried.
			FaceDownLoadTexture ex = downloadStack[0];
			downloadStack.Remove(ex);
			
			if( ex == null || ex.url == string.Empty ) {
		   		nextDown();
			} else {
				ex.stackDownload();				
			}
		}
	}
	public void stackDownload() {
		// Another face may have downloaded the same url while this one waited, so the pool is
		// checked again.
		if( PhotoPool.instance.getTexture(url) != null )
		{
			if( mMat == null )
				mMat = new Material( sMat );
			// set up the cached texture	
			mMat.mainTexture = PhotoPool.instance.getTexture(url);
			ut.material = mMat;
			if( size == 0 ) {
				transform.localScale = new Vector3( 78, 78, 1 );	
			} else {
				transform.localScale = new Vector3( size, size, 1 );	
			}
			ut.enabled = true;
			nextDown();
		} else {
			StartCoroutine( _doDownLoad() );
		}
	}
	
	public System.Collections.IEnumerator _doDownLoad() 
	{
		isStackDownload = isDownLoad = true;
		
		WWW www = new WWW(url);
		yield return www;
		
		// When the finished request reports a url other than the current field, the result is
		// dropped and the face queues itself again with its current url.
		if( www.url != url ) {
			www.Dispose();
			isStackDownload = isDownLoad = false;
			addStack();
		} else {
			// Each read of www.texture makes a new texture, so it is read once. A kept texture belongs
			// to the pool, which faces share, so no face destroys it.
			mTex = www.texture;
			if( mTex != null && mTex.width > 30 )
			{
				// Pictures 31 to 100 px wide are pooled too, though only wider ones are put on the
				// material.
				PhotoPool.instance.setTexture(url, mTex);
				if( mTex != null && mTex.width > 100 )
				{
					mMat.mainTexture = mTex;
					if (www.isDone)
					{
						ut.material = mMat;
						
						if( size == 0 ) {
							transform.localScale = new Vector3( 78, 78, 1 );
						} else {
							transform.localScale = new Vector3( size, size, 1 );
						}
					}
				}
				
				ut.enabled = true;
				
				// unload the www stuff
				www.Dispose();
				
				isStackDownload = isDownLoad = false;
				nextDown();
			} else {
				// A rejected texture is not pooled, so it is destroyed here.
				DestroyImmediate( mTex );
				www.Dispose();
				isStackDownload = isDownLoad = false;
				nextDown();
			}
		}
	}
	
	// Deactivating the face stops its download coroutine. The queue is freed then, and the face queues
	// its url again when enabled, or passes the turn on when destroyed.
	private void OnDisable()
	{
		if( isDownLoad )
			isStackDownload = false;
	}
	
	private void OnEnable()
	{
		if( isDownLoad ) {
			isDownLoad = false;
			addStack();
		}
	}
	
	private void OnDestroy()
	{
		if( mMat != null )
			DestroyImmediate( mMat );
		// OnDisable has already run and cleared the busy flag, so nextDown can start the next
		// face.
		if( isDownLoad ) {
			downloadStack.Remove(this);
			nextDown();
		}
	}
}
