/*
 * Queues form POST requests and runs them strictly one at a time through a coroutine, with state
 * marking the single request in flight. Each request call appends a RequestObject and calls
 * nextRequest, which pops the head only while READY; when _request finishes it sets READY and
 * calls nextRequest again, so the queue drains in order. Every sent form gets a seq field from
 * seqIndex, which advances after each parsed reply without an ERRCODE key and returns to 1 after
 * an AUTH reply. Parsed replies go to the request's RequestComplete callback, while timeouts,
 * transport errors and a missing network go to onServerReqError instead.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class LormevexServerConnecter :  MonoBehaviour
{
	/// <summary>
	/// Receives the command, message, code and level built by ServerError; the level comes from
	/// ErrorMsgString.msgDic and is 0 for codes not listed there.
	/// </summary>
	public delegate void ServerRequestError (string cmd, string msg, int errCode, int errLv);
	public ServerRequestError onServerReqError;

	enum CONNECTER_STATE
	{
		READY,
		BUSY
	}

	CONNECTER_STATE state;

	static LormevexServerConnecter _instance = null;
	/// <summary>
	/// _instance is set in Awake, so reading this before the component has awoken logs an error and
	/// returns null.
	/// </summary>
	public static LormevexServerConnecter instance {
		get {
			if (_instance == null) {
				lormevex.GUIDebug.LogError ("LormevexServerConnecter is null"); 
			}		
			return _instance;
		}
	}

	/// <summary>
	/// Starts at 0 and becomes 1 only through seqInit or an AUTH reply, so requests sent before
	/// either carry seq 0.
	/// </summary>
	int seqIndex = 0;
	/// <summary>
	/// Default timeout in seconds for overloads that take none; _request measures it in 0.3-second
	/// polling steps.
	/// </summary>
	public float severTimeOutDelay = 10;

	List<RequestObject> requestList;

	public void seqInit ()
	{
		seqIndex = 1;
	}

	void Awake ()
	{
		if (requestList == null) {
			requestList = new List<RequestObject> ();
		}
		
		_instance = this;
	}

	//--------------------
	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, int retry)
	{
		request (_cmd, serverURL, form, reqComplete, this.severTimeOutDelay, retry, string.Empty);
	}
	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, float timeout, int retry)
	{
		request (_cmd, serverURL, form, reqComplete, timeout, retry, string.Empty);
	}
	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, string args, int retry)
	{
		request (_cmd, serverURL, form, reqComplete, this.severTimeOutDelay, retry, args);
	}

	//--------------------
	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete)
	{
		// Overloads without a retry count pass 1, which means a single attempt with no retry.
		request (_cmd, serverURL, form, reqComplete, this.severTimeOutDelay, 1, string.Empty);
	}
	
	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, float timeout)
	{
		request (_cmd, serverURL, form, reqComplete, timeout, 1, string.Empty);
	}

	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, string args)
	{
		request (_cmd, serverURL, form, reqComplete, this.severTimeOutDelay, 1, args);
	}

	//---------------------

	public void request (string _cmd, string serverURL, WWWForm form, RequestComplete reqComplete, float timeout, int retryN, string args)
	{
		RequestObject newRequest = new RequestObject (_cmd, serverURL, form, reqComplete);
		newRequest.timeOut = timeout;
		
		newRequest.retryN = retryN;
		
		// A null or empty args leaves arg at string.Empty, the value _request tests before adding
		// an arg entry to the reply.
		if(args != null && args != string.Empty){
			newRequest.arg = args;
		}
		
		requestList.Add (newRequest);
		
		nextRequest ();
	}

	private void nextRequest ()
	{		
		// While BUSY the new request just waits in the list until the running one finishes and
		// calls nextRequest.
		if (state == CONNECTER_STATE.BUSY) {
			return;
		}
		if (requestList.Count <= 0) {
			return;
		}
		
		//--현재 진행중인게 없다면 읽어들이고 시작한다.
		RequestObject reqObj = requestList [0];
		//--요청리스트에 요청 삭제
		requestList.Remove (reqObj);			
		StartCoroutine (_request (reqObj));
	}

	IEnumerator _request (RequestObject reqObj)
	{	
		if (state == CONNECTER_STATE.BUSY) {
			yield break;
		}			

		lormevex.GUIDebug.Log ("-------REQUEST!!!!  " + reqObj.cmd);
		
		// Fails with code 10004 before state is set to BUSY, so no request is marked in flight.
		if (Application.internetReachability == NetworkReachability.NotReachable) { 
			ServerError (reqObj.cmd, 10004);
			yield break;
		}
		
		reqObj.form.AddField ("seq", seqIndex); 
		
		float temTimer = 0;
		WWW www = new WWW (reqObj.url, reqObj.form);
		
		state = CONNECTER_STATE.BUSY;
		
		// temTimer counts polls rather than clock time: with timeOut 10, 33 polls reach 9.9 and a
		// 34th reaches about 10.2, so the wait lasts roughly 10.2 seconds of scaled game time,
		// since WaitForSeconds follows Time.timeScale.
		while (!www.isDone && www.error == null && temTimer < reqObj.timeOut) { 
			temTimer += 0.3f;
			yield return new WaitForSeconds (0.3f);
		}
		
		//--타임아웃일 경우
		if (temTimer >= reqObj.timeOut) {
			lormevex.GUIDebug.Log ("TIMEOUT");
			www.Dispose ();
			// retryN counts total attempts. With retryN 3, the first two timeouts requeue the request
			// at 2 and 1, and the third timeout reports 10001 at 0.
			reqObj.retryN--;
			
			//--RetryCount
			if (reqObj.retryN > 0) {
				lormevex.GUIDebug.Log ("TIMEOUT_Retry");
				// Index 0 makes it the next request sent once state returns to READY below, ahead
				// of anything queued meanwhile.
				requestList.Insert (0, reqObj);
			} 
			else {
				lormevex.GUIDebug.Log ("requestTimeOut_ERR");
				ServerError (reqObj.cmd, 10001);
			}
		}
			//--Error
		else if (www.error != null) { 
			// Transport errors report 10001, the same code as a final timeout, and are never
			// retried whatever retryN holds; the completion callback is not called.
			ServerError (reqObj.cmd, 10001);
			lormevex.GUIDebug.Log (www.error);
			www.Dispose ();
		}
			//--Done!!!
		else if (www.isDone) {
			lormevex.GUIDebug.Log ("DONE");			
			// data is null for an empty body, and the callback below then receives null.
			Dictionary<string, string> data = dataParser (www.text);				
			www.Dispose ();

			if (data != null && !data.ContainsKey ("ERRCODE")) { 
				seqIndex++;
			}
			
			//--AUTH is seqReset
			if (reqObj.cmd == "AUTH") {
				// Runs after the increment above, so an AUTH reply always leaves seqIndex at 1 for
				// the next request.
				seqInit ();
			}
			
			// Dictionary.Add throws if the reply already holds an arg key.
			if (data != null && reqObj.arg != string.Empty) {
				data.Add ("arg", reqObj.arg);
			}
			
			//--데이터 이벤트 처리
			if (reqObj.onReqComplete != null) {
				reqObj.onReqComplete (reqObj.cmd, data);
			}				
		}
		
		state = CONNECTER_STATE.READY;			
		nextRequest ();			
	}

	//--ErrorCode로 처리되는 케이스
	void ServerError (string cmd, int errCode, string _msg)
	{
		// Keeps the caller's message but still takes the level from msgDic when the code is listed
		// there.
		string errMsg = _msg;
		int errLevel = 0;
		if (lormevex.ErrorMsgString.msgDic.ContainsKey (errCode)) {
			errLevel = lormevex.ErrorMsgString.msgDic [errCode].errlevel;
		} 
		
		ServerError (cmd, errMsg, errCode, errLevel);
	}

	void ServerError (string cmd, int errCode)
	{
		// Codes missing from msgDic produce an empty message and level 0.
		string errMsg = string.Empty;
		int errLevel = 0;
		if (lormevex.ErrorMsgString.msgDic.ContainsKey (errCode)) {
			errMsg = lormevex.ErrorMsgString.msgDic [errCode].msg;
			errLevel = lormevex.ErrorMsgString.msgDic [errCode].errlevel;
		} 
		
		ServerError (cmd, errMsg, errCode, errLevel);
	}

	void ServerError (string cmd, string msg)
	{
		// Passes code -1 and level 0 along with the given message.
		ServerError (cmd, msg, -1, 0);
	}

	void ServerError (string cmd, string msg, int errCode, int errLevel)
	{
		//--레퍼런스 처리
		if (this.onServerReqError != null) {
			this.onServerReqError (cmd, msg, errCode, errLevel);
		}
	}

	/// <summary>
	/// Parses a "key=value&amp;key=value" body. An item without '=' (such as the empty one after a
	/// trailing '&amp;') is skipped, a repeated key throws, and anything after a second '=' in an item
	/// is dropped.
	/// </summary>
	Dictionary<string, string> dataParser (string dataStr)
	{
		lormevex.GUIDebug.Log ("dataParser  " + dataStr);
		
		// Example: "RESULT=1&GOLD=50" maps RESULT to 1 and GOLD to 50, while an empty body returns
		// null rather than an empty dictionary.
		if (dataStr == string.Empty) {
			return null;
		}
		
		Dictionary<string, string> _parseData = new Dictionary<string, string> ();
		string[] dataSplit = dataStr.Split ('&');
		foreach (string item in dataSplit) {
			string[] itemSplit = item.Split ('=');
			if (itemSplit.Length < 2) {
				continue;
			}
			_parseData.Add (itemSplit [0], itemSplit [1]);
		}
		
		return _parseData;
	}
	

}

public delegate void RequestComplete (string cmd, Dictionary<string,string> data);

/// <summary>
/// Holds one queued call; the seven-argument request overload overwrites timeOut and retryN, and
/// overwrites arg only when given a non-empty value.
/// </summary>
public class RequestObject
{
	public string url = string.Empty;
	public WWWForm form;
	public RequestComplete onReqComplete;
	public float timeOut = 10.0f;
	public string cmd = string.Empty;
	public string arg = string.Empty;
	public int retryN = 1;

	public RequestObject (string _cmd, string _url, WWWForm _form, RequestComplete reqComplete)
	{
		cmd = _cmd;
		url = _url;
		form = _form;
		onReqComplete = reqComplete;
	}
}
