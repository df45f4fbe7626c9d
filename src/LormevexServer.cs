/*
 * Links the game client to its game server. Most public calls either start a coroutine or hand a
 * form to LormevexServerConnecter; each posts userid, accesstoken and a cmd field, waits for the
 * reply and parses its '&'-separated key=value text into lormevex.GAME_DATA, CoopData, Shop and
 * PlayResult. Every result leaves through onServerReqComplete with the command name, or through
 * onServerReqError with a code and a level taken from ErrorMsgString. Login is a chain:
 * PandoraManager's messenger login, then own info, then friend list, then AUTH against
 * serverDomain, which yields accesstoken and gameServerURL, then INIT. Every later command needs
 * those two values. Store purchases return from PandoraManager as signed data, are confirmed
 * through PAYMENT, and receipts that get no answer are kept in PlayerPrefs for another try.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake stores the instance in the static _instance. With several instances in a scene, the last
/// one to wake is the one that instance returns.
/// </summary>
public class LormevexServer : MonoBehaviour {

	/// <summary>
	/// Names the three server entries that serverList builds, one ServerInfo for each value.
	/// </summary>
	public enum SERVER{
		REAL,
		BETA,
		ALPHA,
	};
	
	/// <summary>
	/// lormevexState is set to one of these values when a coroutine request starts and back to
	/// READY once its wait loop ends, whatever the outcome. PAYMENT, BUYLIFE and BUYCOIN use
	/// BUYITEM. INVITEDLIST, LIFETICK, INVITEFRIEND, SENDLIFE, ACCEPTLIFE, LIFEMSGLIST and EVENT
	/// use ETC. Commands sent through request never change it.
	/// </summary>
	public enum LORMEVEX_STATE{
		READY,
		AUTH,
		INIT,
		START,
		FINISH,
		BUYITEM,
		ETC,
		
	};

	/// <summary>
	/// Start copies this entry's URL, gameCode and version over serverDomain, gameCode and
	/// clientVer, so it must be assigned before Start runs.
	/// </summary>
	public ServerInfo _currentServerInfo;
	public SERVER _targetServer = SERVER.ALPHA;
		
	public ServerInfo[] serverList = new ServerInfo[]{
		new ServerInfo(SERVER.ALPHA),
		new ServerInfo(SERVER.BETA),
		new ServerInfo(SERVER.REAL)
	};
	
	/// <summary>
	/// Base of the two URLs built without a login, serverDomain/gameCode/auth.php and
	/// serverDomain/gameCode/noticemsg.php. Every cmd-based command posts to gameServerURL instead.
	/// </summary>
	public string serverDomain = "http://gameserver.example";
	public string gameCode = "psp";
	/// <summary>
	/// Sent to AUTH with an "A" in front, so "1.0" goes out as "A1.0", and that same prefixed text
	/// goes into the K023 check string.
	/// </summary>
	public string clientVer = "1.0";
	
	private LORMEVEX_STATE lormevexState;
	
	/// <summary>
	/// Stays empty until a successful AUTH sets it from the reply's gameserverurl. Every cmd-based
	/// request, coroutine or connecter, posts here, so those requests belong after AUTH.
	/// </summary>
	private string gameServerURL = string.Empty;
	/// <summary>
	/// Seconds each game-server coroutine waits for its reply. The wait adds Time.deltaTime once
	/// per frame, so it follows Time.timeScale. AUTH uses a fixed 20 seconds and the notice check a
	/// fixed 5 instead.
	/// </summary>
	public float severTimeOutDelay = 10f;
	public delegate void ServerRequsetComplete(string cmd);
	/// <summary>
	/// errLv is the errlevel stored in ErrorMsgString.msgDic for errCode, or 0 when that code is
	/// not listed. Paths that report only a message pass errCode -1.
	/// </summary>
	public delegate void ServerRequestError(string cmd,string msg,int errCode ,int errLv);
	public delegate void ServerState(string msg); 
	/// <summary>
	/// Receives the EVENT reply's K901, K902, K903 and K904 values in that order, before this class
	/// applies K903 itself.
	/// </summary>
	public delegate void EventComplete(string evtcode,string evtdata,string evtresult ,string evtReward);
	/// <summary>
	/// A multicast delegate: AutoLogin and kakaoLogin add serverAutoInit next to any screen
	/// handlers. Listeners tell replies apart by the cmd string, which also takes "kakao_login" and
	/// "kakao_logout" from the login chain.
	/// </summary>
	public ServerRequsetComplete onServerReqComplete;
	public ServerRequestError onServerReqError;
	public ServerState onServerState;
	public EventComplete onEvent;
    
    [HideInInspector]
	public string userID = string.Empty;
	/// <summary>
	/// Set only by a successful AUTH. Every later form sends it, and most K023 check strings
	/// include it.
	/// </summary>
	private string accesstoken = string.Empty;
	/// <summary>
	/// Holds K022 from the last START or COGAMESTART reply. The FINISH K023 code passes it through
	/// SHAstring, so a finish is computed against the most recent start.
	/// </summary>
	private string game_skey = string.Empty;
	
	/// <summary>
	/// kind is the number in the first character of noticemsg.php's reply. A timeout or a transport
	/// error reports kind 0 with empty text.
	/// </summary>
	public delegate void ServerCheck(int kind,string msg);
	public ServerCheck onServerCheck;

	private static LormevexServer _instance;
	/// <summary>
	/// Logs an error when read before any Awake has run, and then still returns null.
	/// </summary>
	public static LormevexServer instance
	{
		get 
		{ 
			if(_instance == null){
                lormevex.GUIDebug.LogError("NULL Instace..LormevexServer");
			}
			return _instance; 
		}
	}
	void Awake(){
		_instance = this;
	}
	
	
	/// <summary>
	/// Runs after every Awake in the scene, so a request started from another object's Awake still
	/// sees the inspector values of serverDomain, gameCode and clientVer, not those of
	/// _currentServerInfo.
	/// </summary>
	void Start(){
		if(_currentServerInfo == null){
			lormevex.GUIDebug.LogError("please set serverInfo");
		}
		serverDomain = _currentServerInfo.URL;
		gameCode = _currentServerInfo.gameCode;
		clientVer = _currentServerInfo.version;
		lormevex.GUIDebug.Log(serverDomain + "   " +  gameCode + "   " + clientVer);
	}
	
	
	#region kakao // lormevexUser

    /// <summary>
    /// True from AutoLogin until finishAutoLogin. It makes a second AutoLogin return at once, and
    /// the handlers call finishAutoLogin only while it is set.
    /// </summary>
    private bool isAutologining = false;
    /// <summary>
    /// Together with lastReq, isCheckKakaoTimeout and kakaoTimeOutDelay, this drives the fallback
    /// in Update. It counts seconds while the own-info or friend-list step waits and restarts at 0
    /// each time a step begins or a cached copy is used.
    /// </summary>
    private float checkKakaoTimeOutCount = 0f;
    /// <summary>
    /// The PandoraManager step the login chain is waiting for. onKakaoComplete skips replies for
    /// any other step.
    /// </summary>
    private PandoraManager.KakaoRequest lastReq;
    private bool isCheckKakaoTimeout = false;
    private float kakaoTimeOutDelay = 10f;

    /// <summary>
    /// Passes through to PandoraManager.isAbleReceivePurchase. serverAutoInit sets it to true once
    /// INIT completes.
    /// </summary>
    public bool isReceivePurchase
    {
        get { return PandoraManager.instance.isAbleReceivePurchase; }
        set { PandoraManager.instance.isAbleReceivePurchase = value; }
    }

    /// <summary>
    /// Holds the friend's id from sendGift until the purchase callback. A second sendGift made
    /// before that callback replaces it.
    /// </summary>
    private string giftTarget = string.Empty;
    /// <summary>
    /// Unsubscribes itself before starting PAYMENT, so each buyItem leads to at most one PAYMENT
    /// for one purchase callback.
    /// </summary>
    private void onPurchaseAuth(string kind, string sData, string signature)
    {
        PandoraManager.instance.onPurchaseAuth -= onPurchaseAuth;
        StartCoroutine(_itemServerAuth(sData, signature));
    }
    /// <summary>
    /// The id has already gone into the coroutine as an argument when giftTarget is cleared, so
    /// clearing it cannot change the gift in flight.
    /// </summary>
    private void onPurchaseAuth_Gift(string kind, string sData, string signature)
    {
        PandoraManager.instance.onPurchaseAuth -= onPurchaseAuth_Gift;
        StartCoroutine(_itemServerAuth(sData, signature, giftTarget));
        giftTarget = string.Empty;
    }

    /// <summary>
    /// Overload for the player's own purchase. An empty target leaves out the GiftTo field.
    /// </summary>
    private IEnumerator _itemServerAuth(string sData, string signature)
    {
        return _itemServerAuth(sData, signature, string.Empty);
    }

    /// <summary>
    /// Sends the store's signed data as K501 and its signature as K502, then maps the server's
    /// answer back to store notification ids. sData is JSON whose orders array holds orderId and
    /// notificationId for each order, and orderDic maps the first to the second. On success K017
    /// refreshes gold, K503 lists the paid orderIds and K504 the failed ones. Notifications for
    /// both lists go to iapConfirmNotification.
    /// </summary>
    private IEnumerator _itemServerAuth(string sData, string signature, string target)
    {
        string cmd = "PAYMENT";
        lormevexState = LORMEVEX_STATE.BUYITEM;
        lormevex.GUIDebug.Log("_itemServerAuth");
        LitJson.JsonData jdata = LitJson.JsonMapper.ToObject(sData);

        LitJson.JsonData orders = jdata["orders"];

        if (!orders.IsArray)
        {
            lormevex.GUIDebug.LogError("none Orders..");
        }

        Dictionary<string, string> orderDic = new Dictionary<string, string>();
        // Each order is added under its orderId, so a repeated orderId in sData makes
        // Dictionary.Add throw and ends the coroutine before anything is sent.
        int n = orders.Count;
        for (int i = 0; i < n; i++)
        {
            LitJson.JsonData orderData = orders[i];
            orderDic.Add(orderData["orderId"].ToString(),
                         orderData["notificationId"].ToString());
        }

        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K501", sData);
        form.AddField("K502", signature);
        // GiftTo is added only for a gift. A receipt kept for an own purchase has an empty target
        // and so sends none when it is retried.
        if (target != string.Empty)
        {
            form.AddField("GiftTo", target);
        }

        lormevex.GUIDebug.Log("============sendServer!!");
        WWW www = new WWW(gameServerURL, form);

        // Polls once per frame until the download finishes, reports an error, or the timer reaches
        // the limit. The timer is tested first below, so a reply that lands on the last counted
        // frame is still handled as a timeout.
        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        // A timeout and a transport error both keep the receipt as "sData|signature|target" for
        // purchaseCheck, because no reply shows whether the payment was recorded. Both report
        // 10001.
        if (temTimer >= severTimeOutDelay)
        {
            keepPurchase(sData + "|" + signature + "|" + target);
            ServerError(cmd, 10001);
            // Dispose releases the unfinished WWW after a timeout. An errored request is left
            // without this call.
            www.Dispose();
        }
        else if (www.error != null)
        {
            keepPurchase(sData + "|" + signature + "|" + target);
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            // A reply that starts with an ERRCODE gets no confirmation, so its notifications stay
            // unconfirmed.
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                List<string> notificationList = new List<string>();
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);

                // A non-empty K503 raises severComplete("PAYMENT"). In either case the K504 list
                // and the confirmation below still run.
                if (data["K503"] != string.Empty) //sucess list
                {
                    // Example: K503 "A,B" with orderDic {A:n1, B:n2, C:n3} adds n1 and n2 to
                    // notificationList. An id missing from orderDic is only logged.
                    string[] orderArr = data["K503"].Split(',');
                    foreach (string orderStr in orderArr)
                    {
                        if (orderDic.ContainsKey(orderStr))
                        {
                            notificationList.Add(orderDic[orderStr]);
                        }
                        else
                        {
                            lormevex.GUIDebug.LogError("orderID: " + orderStr + " is no match Notification");
                        }
                    }
                    severComplete(cmd);
                }
                else
                {
                    // With no order paid, the purchase ends as not completed.
                    ServerError(cmd, 5007);
                }

                // Failed orders are confirmed as well, so the store stops delivering them even
                // though nothing was granted for them here.
                if (data["K504"] != string.Empty) //fail list
                {
                    string[] failArr = data["K504"].Split(',');
                    foreach (string failStr in failArr)
                    {
                        // Only the text before the first ':' is looked up: "C:x" finds C. An entry
                        // without ':' is looked up whole.
                        string[] failOrderID = failStr.Split(':');
                        if (orderDic.ContainsKey(failOrderID[0]))
                        {
                            notificationList.Add(orderDic[failOrderID[0]]);
                        }
                        else
                        {
                            lormevex.GUIDebug.LogError("failOrderID: " + failOrderID[0] + " is no match Notification");
                        }
                    }
                    
                }

                // Runs even when both lists are empty, and then passes an empty string.
                PandoraManager.instance.iapConfirmNotification(string.Join(",", notificationList.ToArray()));
            }
        }
    }

    /// <summary>
    /// Receipts of paid purchases whose PAYMENT got no answer, kept in PlayerPrefs as
    /// "signedData|signature|giftTarget" lines until purchaseCheck sends them again.
    /// </summary>
    public List<string> getPuchasedList()
    {
        List<string> list = new List<string>();
        // Entries are split on '\n' and empty pieces are dropped, so nothing stored gives an empty
        // list.
        foreach (string receipt in PlayerPrefs.GetString("PurchasedList").Split('\n'))
        {
            if (receipt != string.Empty) list.Add(receipt);
        }
        return list;
    }

    /// <summary>
    /// Appends by rewriting the whole stored string. The same receipt kept twice appears twice.
    /// </summary>
    private void keepPurchase(string receipt)
    {
        List<string> list = getPuchasedList();
        list.Add(receipt);
        PlayerPrefs.SetString("PurchasedList", string.Join("\n", list.ToArray()));
    }

    /// <summary>
    /// Sends one kept receipt as a PAYMENT again. It leaves the list now and is kept again if this
    /// attempt gets no answer either.
    /// </summary>
    public void purchaseCheck(string receipt)
    {
        List<string> list = getPuchasedList();
        // List.Remove drops only the first equal entry, so a duplicate stays for a later call. The
        // receipt leaves storage before the retry, and _itemServerAuth keeps it again only on a
        // timeout or transport error.
        list.Remove(receipt);
        PlayerPrefs.SetString("PurchasedList", string.Join("\n", list.ToArray()));
        // Finding the last two '|' from the end lets sData hold '|'. Example: "J|S|T" gives
        // targetAt 3 and signatureAt 1, so sData "J", signature "S" and target "T". A kept own
        // purchase ends in '|' and gives an empty target.
        int targetAt = receipt.LastIndexOf('|');
        int signatureAt = receipt.LastIndexOf('|', targetAt - 1);
        StartCoroutine(_itemServerAuth(receipt.Substring(0, signatureAt), receipt.Substring(signatureAt + 1, targetAt - signatureAt - 1), receipt.Substring(targetAt + 1)));
    }

    /// <summary>
    /// A gift of gold from the player's own gold to a friend, who finds it among the gifts at login.
    /// </summary>
    public void sendGift(string uid, int gold)
    {
        // Goes through request, so the reply lands in onReply's GIFTGOLDTO case, which refreshes
        // gold from K017.
        request("GIFTGOLDTO", "K042", uid, "K033", gold.ToString());
    }

    /// <summary>
    /// Buys itemName through PandoraManager's billing for friend uid. Removing the handler before
    /// adding it leaves exactly one subscription however often this is called.
    /// </summary>
    public void sendGift(string itemName, string uid)
    {
        giftTarget = uid;
        PandoraManager.instance.onPurchaseAuth -= onPurchaseAuth_Gift;
        PandoraManager.instance.onPurchaseAuth += onPurchaseAuth_Gift;
        PandoraManager.instance.inAppBillingAuth(itemName);
    }

    /// <summary>
    /// Same single-subscription pattern as the gift overload. The purchase data arrives later
    /// through onPurchaseAuth.
    /// </summary>
    public void buyItem(string itemName)
    {
        PandoraManager.instance.onPurchaseAuth -= onPurchaseAuth;
        PandoraManager.instance.onPurchaseAuth += onPurchaseAuth;
        PandoraManager.instance.inAppBillingAuth(itemName);
    }

    public void serverCheck()
    {
        StartCoroutine(_serverCheck());
    }

    /// <summary>
    /// Needs no login data. With no network it reports 10004 under an empty cmd and stops without
    /// calling onServerCheck. Otherwise it waits a fixed 5 seconds.
    /// </summary>
    public IEnumerator _serverCheck()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ServerError(string.Empty, 10004);
            yield break;
        }
        WWW www = new WWW(serverDomain + "/" + gameCode + "/noticemsg.php");

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < 5)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }

        if (temTimer >= 5)
        {
            if (onServerCheck != null)
            {
                onServerCheck(0, string.Empty);
            }
            www.Dispose();
        }
        else if (www.error != null)
        {
            if (onServerCheck != null)
            {
                onServerCheck(0, string.Empty);
            }
        }
        else if (www.isDone)
        {
            // The first character must be a digit, and the second is skipped whatever it is. "2
            // text" gives kind 2 and "text". A reply starting with a non-digit makes int.Parse
            // throw, and a one-character reply makes Substring(2) throw.
            int kind = int.Parse(www.text.Substring(0, 1));
            if (onServerCheck != null)
            {
                onServerCheck(kind, www.text.Substring(2));
            }
        }
    }



    #endregion

    #region lormevexServer auth
    /// <summary>
    /// With an empty user id or token it only logs. Neither delegate fires, so a caller waiting for
    /// AUTH hears nothing.
    /// </summary>
    public void getAuth(string _userID, string kakaoToken, string[] friendIDs)
    {
        if (_userID == string.Empty || kakaoToken == string.Empty)
        {
            lormevex.GUIDebug.LogError("Empty info userID : " + _userID + "  kakaoToken empty : " + (kakaoToken == string.Empty));
            return;
        }

        StartCoroutine(_getAuth(_userID, kakaoToken, friendIDs));
    }

    /// <summary>
    /// Posts the login to serverDomain/gameCode/auth.php and waits a fixed 20 seconds. Success
    /// stores accesstoken and gameServerURL, which every later command posts with or to, and raises
    /// AUTH. serverAutoInit then continues with INIT.
    /// </summary>
    public IEnumerator _getAuth(string _userID, string kakaoToken, string[] friendIDs)
    {
        lormevexState = LORMEVEX_STATE.AUTH;
        lormevex.GUIDebug.Log("LormevexServer    getAuth   " + _userID + "    " + clientVer);

        string appClientVer = string.Empty;
        appClientVer = "A";
        appClientVer += clientVer;

        // userID is stored before the request, so it keeps this id even when AUTH fails.
        userID = _userID;

        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("kakaotoken", kakaoToken);
        form.AddField("clientversion", appClientVer);
        // Each part is wrapped in '*' and the parts are joined with '_'. For user u, token t,
        // version "1.0" and friends f1 and f2, the text passed to SHAstring is
        // "*u*_*t*_*A1.0*_*f1,f2*".
        form.AddField("K023", SecurityData.SHAstring("*" + userID + "*_*" + kakaoToken + "*_*" + appClientVer + "*_*" + string.Join(",", friendIDs) + "*"));

        if (friendIDs != null)
        {
            form.AddField("friends", string.Join(",", friendIDs));
        }
        form.AddField("devicename", PandoraManager.instance.DEVICENAME);
        form.AddField("osinfo", PandoraManager.instance.OSversion);
        form.AddField("macaddr", PandoraManager.instance.MACAddress);
        form.AddField("appid", PandoraManager.instance.appID);


        WWW auth = new WWW(serverDomain + "/" + gameCode + "/auth.php", form);

        float temTimer = 0;
        while (!auth.isDone && auth.error == null && temTimer < 20)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= 20)
        {
            ServerError("AUTH", 10001);
            auth.Dispose();
        }
        else if (auth.error != null)
        {
            ServerError("AUTH", 10001);
        }
        else if (auth.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(auth.text);
            // noticeMsg is cleared first so a K001 from an earlier login does not remain. A K001
            // that arrives alongside an ERRCODE is still kept.
            lormevex.GAME_DATA.noticeMsg = string.Empty;
            if (data != null && data.ContainsKey("K001"))
            {
                lormevex.GAME_DATA.noticeMsg = data["K001"];
            }

            if (data == null)
            {
                ServerError("AUTH", 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError("AUTH", int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError("AUTH", int.Parse(data["ERRCODE"]));
                }

            }
            else if (!data.ContainsKey("accesstoken"))
            {
                ServerError("AUTH", -1);
            }
            else
            {
                accesstoken = data["accesstoken"];
                lormevex.GUIDebug.Log("accesstoken received");
                gameServerURL = data["gameserverurl"];
                severComplete("AUTH");
            }


        }
        else
        {
            ServerError("AUTH", 100);
        }
    }
    #endregion
    
    #region lormevexServer INIT
    /// <summary>
    /// Reports GAME_SEVER_INIT through onServerState before posting. serverAutoInit calls this when
    /// AUTH completes.
    /// </summary>
    public void sendInit()
    {
        if (onServerState != null) onServerState(lormevex.ServerStateMsg.GAME_SEVER_INIT);
        StartCoroutine(_sendInit());
    }

    /// <summary>
    /// Loads the whole player state after AUTH, then raises INIT. This covers event mode, life and
    /// its timer, scores, experience, currencies, counters, texts set on the server, checked game
    /// options, shop prices, the app friend list, events and waiting gifts. Every key except K911,
    /// K003 and K048 is read directly. A reply missing one throws inside the coroutine before INIT
    /// is raised.
    /// </summary>
    private IEnumerator _sendInit()
    {

        string cmd = "INIT";

        lormevexState = LORMEVEX_STATE.INIT;
        WWWForm form = new WWWForm();
        
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);

        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError("INIT", int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError("INIT", int.Parse(data["ERRCODE"]));
                }

            }
            else
            {
                /*
                 * Event 관련 데이타
                 */
                lormevex.GAME_DATA.eventMode = int.Parse(data["K910"]);
                // K911 is read only when eventMode is above 0. Otherwise eventMsg keeps its
                // earlier value.
                if (lormevex.GAME_DATA.eventMode > 0)
                {
                    lormevex.GAME_DATA.eventMsg = data["K911"];
                }

                /*
                 * 유저 데이타
                 */
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                // Every handler that sets lifeTime also stamps lifeTimeRefreshDate with
                // DateTime.Now, which pairs the server's value with the moment the reply arrived.
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                lormevex.GAME_DATA.localUser.highScore = int.Parse(data["K011"]);
                lormevex.GAME_DATA.localUser.recentScore = int.Parse(data["K019"]);

                // Picture, nickname, id and message block come from PandoraManager's local user,
                // not from the server reply. f_Nick takes the nickname here.
                KakaoUser ku = PandoraManager.instance.localUser;
                lormevex.GAME_DATA.localUser.image_url = ku.image_url;
                lormevex.GAME_DATA.localUser.nickname = ku.nickname;
                lormevex.GAME_DATA.localUser.f_Nick = ku.nickname;
                lormevex.GAME_DATA.localUser.userID = ku.userID;
                lormevex.GAME_DATA.localUser.isKakaoBlock = ku.messageBlock;

                // K014 is three '|'-separated numbers. "100|150|300" sets startExp 100, exp 150
                // and endExp 300.
                string[] expArr = data["K014"].Split('|');
                lormevex.GAME_DATA.startExp = int.Parse(expArr[0]);
                lormevex.GAME_DATA.exp = int.Parse(expArr[1]);
                lormevex.GAME_DATA.endExp = int.Parse(expArr[2]);
                lormevex.GAME_DATA.localUser.level = int.Parse(data["K015"]);

                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);

                lormevex.GAME_DATA.msgCount = int.Parse(data["K060"]);

                lormevex.GAME_DATA.rcmClientVer = data["K070"];
                lormevex.GAME_DATA.rcmClientMsg = data["K071"];
                lormevex.GAME_DATA.resetLiftTime = int.Parse(data["K047"]);
                lormevex.GAME_DATA.resetLiftDate = System.DateTime.Now;
                lormevex.GAME_DATA.premiumHeartN = int.Parse(data["K099"]);
                lormevex.GAME_DATA.localUser.lastWeekScore = int.Parse(data["K018"]);
                lormevex.GAME_DATA.kakaoMsgN = int.Parse(data["K078"]);
                // Only the exact text "Y" counts as agreed. Any other value, including an empty
                // one, is false.
                lormevex.GAME_DATA.isAgreed = data["K073"] == "Y";
                // K079 is empty unless a new week began since the last login.
                lormevex.GAME_DATA.resetRecordMsg = data["K079"];

                /*
                 * Texts and links the screens show, set on the server
                 */
                lormevex.GAME_DATA.todayTip = data["K072"];
                lormevex.GAME_DATA.policyURL = data["K074"];
                lormevex.GAME_DATA.couponURL = data["K075"];
                lormevex.GAME_DATA.exitPopUp = data["K076"];
                lormevex.GAME_DATA.invitePopupText = data["K077"];
                lormevex.GAME_DATA.imageNoticeId = data["K080"];
                lormevex.GAME_DATA.imageNoticeURL = data["K081"];
                lormevex.GAME_DATA.imageNoticeAlarmDay = data["K082"];
                lormevex.GAME_DATA.topSlotData = data["K083"];
                lormevex.GAME_DATA.topSlotPopUp = data["K084"];
                lormevex.GAME_DATA.seasonGiftEvent = data["K085"];
                lormevex.GAME_DATA.seasonGiftPopUpText = data["K086"];
                lormevex.GAME_DATA.chatRoomInviteMsg = data["K087"];
                lormevex.GAME_DATA.chatRoomInvitePopUp = data["K088"];
                lormevex.GAME_DATA.chatRoomKakaoPopUp = data["K089"];
                lormevex.GAME_DATA.chatRoomExitPopUp = data["K090"];
                lormevex.GAME_DATA.chatRoomResultPopUp = data["K091"];
                lormevex.GAME_DATA.chatRoomNomalGamePopup = data["K092"];

                if (data.ContainsKey("K003"))
                {
                    // Options are applied only after K023 matches a check built from K015 and
                    // K003, as gameOptionParsing shows.
                    gameOptionParsing(data["K003"], data["K015"], data["K023"]);
                }

                itemPriceParse(data["K002"]);

                string flist = data["K050"];
            
                // INIT clears appFriendDic first, so friends absent from K050 drop out. FINISH and
                // CHATROOMREFRESH call updateFriendList without clearing, and those calls only add
                // or replace entries.
                lormevex.GAME_DATA.appFriendDic.Clear();
                updateFriendList(flist);

                // Entries are "key:value". The dictionary is cleared only when K048 has content,
                // so an empty K048 keeps the earlier EventDatas. A repeated key throws.
                if (data.ContainsKey("K048") && data["K048"] != string.Empty)
                {
                    string[] evtArr = data["K048"].Split(',');
                    lormevex.GAME_DATA.EventDatas.Clear();
                    foreach (string evtStr in evtArr)
                    {
                        string[] dataArr = evtStr.Split(':');
                        lormevex.GAME_DATA.EventDatas.Add(dataArr[0], dataArr[1]);
                    }
                }

                // K066 lists the gifts waiting at login (gold from friends, the game's own gifts) in
                // the message format of K061. It is read after the friend list so senders are known.
                lormevex.GAME_DATA.goldGiftMsgList.Clear();
                // With an empty K066 the list stays empty after the Clear above.
                if (data["K066"] != string.Empty)
                {
                    foreach (string str in data["K066"].Split(','))
                    {
                        lormevex.GAME_DATA.goldGiftMsgList.Add(new lormevex.MsgData(str));
                    }
                }

                severComplete("INIT");
            }
        }
        else
        {
            ServerError("INIT", 109);
        }
    }

    /// <summary>
    /// The INVITEDLIST reply's K034 is a comma list of ids. updateInvitedFriendList marks them in
    /// friendDic and sets invitedCount.
    /// </summary>
    public void getInvitedList()
    {
        StartCoroutine(_getInvitedList());
    }

    private IEnumerator _getInvitedList()
    {
        string cmd = "INVITEDLIST";
        
        lormevexState = LORMEVEX_STATE.ETC;
        
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);

        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }

            }
            else
            {
                updateInvitedFriendList(data["K034"]);

                severComplete(cmd);
            }


        }

    }

    #endregion

    #region lormevexServer Start
    /// <summary>
    /// Sends no items, so K020 is left out of the form.
    /// </summary>
    public void sendStart()
    {
        sendStart(null);
    }
    public void sendStart(string[] items)
    {
        StartCoroutine(_sendStart("START", items));
    }

    /// <summary>
    /// Starts a play of the current co-op game (CoopData.lastCoGameData); the reply is that of START.
    /// </summary>
    public void sendCoopStart(string[] items)
    {
        StartCoroutine(_sendStart("COGAMESTART", items));
    }

    /// <summary>
    /// Clears PlayResult before sending, so a failed START leaves no results from the previous
    /// play. START and COGAMESTART share this body, and only the K101 field differs.
    /// </summary>
    private IEnumerator _sendStart(string cmd, string[] items)
    {
        lormevex.PlayResult.clearData();
        lormevexState = LORMEVEX_STATE.START;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        // The co-op game id comes from CoopData.lastCoGameData, which must be set before a co-op
        // start.
        if (cmd == "COGAMESTART")
        {
            form.AddField("K101", lormevex.CoopData.lastCoGameData.gameID);
        }
        if (items != null)
        {
            form.AddField("K020", string.Join(",", items));
        }

        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                game_skey = data["K022"];
                string temLife = data["K012"];
                string temNextTime = data["K013"];
                string templayItem = data["K021"];
                string temRandom = data["K026"];

                // The text "*userID*_*accesstoken*_*K012*_*K013*_*K021*_*K026*" passed through
                // SHAstring must equal K022. On a mismatch nothing is applied and 10002 is raised,
                // but game_skey already holds the new K022.
                if (SecurityData.SHAstring("*" + userID + "*_*" + accesstoken + "*_*" + temLife + "*_*" + temNextTime + "*_*" + templayItem + "*_*" + temRandom + "*") == game_skey)
                {
                    lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                    lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                    lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                    lormevex.GAME_DATA.usingItems = data["K021"];
                    lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                    // K027 "1" asks for the play check report with FINISH.
                    lormevex.GAME_DATA.playcheck = data["K027"];

                    // GAME_NOTICE is reset to empty when K004 is absent, so a notice from an
                    // earlier start does not show again.
                    if (data.ContainsKey("K004"))
                    {
                        lormevex.GAME_DATA.GAME_NOTICE = data["K004"];
                    }
                    else
                    {
                        lormevex.GAME_DATA.GAME_NOTICE = string.Empty;
                    }
                    severComplete(cmd);
                }
                else
                {
                    ServerError(cmd, 10002);
                }
            }
        }
        else
        {
            ServerError(cmd, -1);
        }
    }

    #endregion

    #region lormevexServer Finish
    /// <summary>
    /// getMoney defaults to 0 and playCheck to an empty string. An empty playCheck leaves K027 out
    /// of the form.
    /// </summary>
    public void sendFinish(int score)
    {
        sendFinish(score, 0);
    }
    public void sendFinish(int score, int getMoney)
    {
        StartCoroutine(_sendFinish("FINISH", score, getMoney, string.Empty));
    }
    /// <summary>
    /// playCheck is the game's play report (GameData.badUser), sent as K027.
    /// </summary>
    public void sendFinish(int score, int getMoney, string playCheck)
    {
        StartCoroutine(_sendFinish("FINISH", score, getMoney, playCheck));
    }
    /// <summary>
    /// Ends a play of the current co-op game; the reply is that of FINISH with the game's record.
    /// </summary>
    public void sendCoopFinish(int score, int getMoney, string playCheck)
    {
        StartCoroutine(_sendFinish("COGAMEFINISH", score, getMoney, playCheck));
    }
    /// <summary>
    /// Builds the K023 code by passing game_skey through SHAstring, placing that inside
    /// "*userID*_*score*_*getMoney*_*...*", and passing the whole text through SHAstring again. For
    /// user u, score 1200 and money 30, the outer text starts "*u*_*1200*_*30*_*".
    /// </summary>
    private IEnumerator _sendFinish(string cmd, int score, int getMoney, string playCheck)
    {
        return _sendFinish(cmd, score.ToString(), getMoney.ToString(), SecurityData.SHAstring("*" + userID + "*_*" + score.ToString() + "*_*" + getMoney.ToString() + "*_*" + SecurityData.SHAstring(game_skey) + "*"), playCheck);

    }
    /// <summary>
    /// Score and money go out as text. Success refreshes life, scores, experience, level,
    /// currencies, message count and friends, checks and applies K003 options, and fills PlayResult
    /// from K046. For COGAMEFINISH it also replaces CoopData.lastCoGameData from K101 and K102.
    /// </summary>
    private IEnumerator _sendFinish(string cmd, string score, string getMoney, string code, string playCheck)
    {
        lormevexState = LORMEVEX_STATE.FINISH;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K024", score);
        form.AddField("K025", getMoney);
        form.AddField("K023", code);
        if (playCheck != string.Empty)
        {
            form.AddField("K027", playCheck);
        }
        if (cmd == "COGAMEFINISH")
        {
            form.AddField("K101", lormevex.CoopData.lastCoGameData.gameID);
        }
        lormevex.GUIDebug.Log(score + "   " + code);
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                lormevex.GAME_DATA.localUser.highScore = int.Parse(data["K011"]);
                lormevex.GAME_DATA.localUser.recentScore = int.Parse(data["K019"]);

                string[] expArr = data["K014"].Split('|');
                lormevex.GAME_DATA.startExp = int.Parse(expArr[0]);
                lormevex.GAME_DATA.exp = int.Parse(expArr[1]);
                lormevex.GAME_DATA.endExp = int.Parse(expArr[2]);
                lormevex.GAME_DATA.localUser.level = int.Parse(data["K015"]);

                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);

                lormevex.GAME_DATA.msgCount = int.Parse(data["K060"]);

                updateFriendList(data["K050"]);

                if (data.ContainsKey("K003"))
                {
                    gameOptionParsing(data["K003"], data["K015"], data["K023"]);
                }
                // An empty K046 leaves PlayResult as the START call cleared it.
                setPlaterResult(data["K046"]);
                if (cmd == "COGAMEFINISH")
                {
                    setCoGame(data);
                }

                severComplete(cmd);
            }
        }
        else
        {
            ServerError(cmd, "sendFinish Err");
        }
    }

    #endregion

    #region lormevexServer custom
    /// <summary>
    /// LIFETICK refreshes only life and the life timer.
    /// </summary>
    public void checkLifeTick()
    {
        StartCoroutine(sendLifeTick());
    }
    private IEnumerator sendLifeTick()
    {
        string cmd = "LIFETICK";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                severComplete(cmd);
            }
        }
        else
        {
            ServerError(cmd, "checkLifeTick Err");
        }
    }


    /// <summary>
    /// Invites friend uid. Success also updates life, money and the invite reward table, then sends
    /// the server's invitation text to uid through PandoraManager.kakaoSendMessage with "invite" as
    /// the third argument.
    /// </summary>
    public void inviteFriend(string uid)
    {
        StartCoroutine(_inviteFriend(uid));

    }

    private IEnumerator _inviteFriend(string uid)
    {
        string cmd = "INVITEFRIEND";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K042", uid);
        // The text passed to SHAstring is "*userID*_*accesstoken*_*uid*".
        form.AddField("K023", SecurityData.SHAstring("*" + userID + "*_*" + accesstoken + "*_*" + uid + "*"));
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                // invitedReward is cleared before K063 and K064 are read. A reply that throws
                // part-way leaves it empty or partly filled.
                lormevex.GAME_DATA.invitedReward.Clear();
                lormevex.GAME_DATA.invitedCount = int.Parse(data["K063"]);
                // K064 is "key:count" pairs separated by commas. An empty value means no rewards.
                string[] temArr = data["K064"].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (string str in temArr)
                {
                    string[] dataArr = str.Split(':');
                    lormevex.GAME_DATA.invitedReward.Add(dataArr[0], int.Parse(dataArr[1]));
                }



                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                lormevex.GAME_DATA.money = int.Parse(data["K016"]);

                string sendMsg = data["K062"];
                // "DEFAULT" takes the built-in text. The placeholders {to}, {from} and {score} are
                // filled with the friend's nickname, the local nickname and the local recentScore.
                if (sendMsg == "DEFAULT")
                {
                    sendMsg = lormevex.MsgString.INVITE_DEFAULT;
                }
                sendMsg = sendMsg.Replace("{to}", lormevex.GAME_DATA.getUser(uid).nickname);
                sendMsg = sendMsg.Replace("{from}", lormevex.GAME_DATA.localUser.nickname);
                sendMsg = sendMsg.Replace("{score}", lormevex.GAME_DATA.localUser.recentScore.ToString());
                PandoraManager.instance.kakaoSendMessage(uid, sendMsg, "invite");

                severComplete(cmd);
            }



        }
    }

    public void winSendLife(string uid)
    {
        StartCoroutine(_sendLife(uid, true));
    }
    public void sendLife(string uid)
    {
        StartCoroutine(_sendLife(uid, false));
    }
    /// <summary>
    /// winSendLife sends K065 "Y" and sendLife "N". The reply is used only when its K023 matches
    /// the check below.
    /// </summary>
    private IEnumerator _sendLife(string uid, bool isWinning)
    {
        string cmd = "SENDLIFE";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);

        form.AddField("K042", uid);
        if (isWinning)
        {
            form.AddField("K065", "Y");
        }
        else
        {
            form.AddField("K065", "N");
        }
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                string sendMsg = data["K062"];
                // K023 must equal SHAstring of "*userID*_*accesstoken*_*K043*_*K062*". A mismatch
                // raises 10002 and changes nothing.
                if (data["K023"] != SecurityData.SHAstring("*" + userID + "*_*" + accesstoken + "*_*" + data["K043"] + "*_*" + sendMsg + "*"))
                {
                    ServerError(cmd, 10002);
                }
                else
                {
                    // An empty K062 sends no message, but premiumHeartN and the friend's
                    // next-message data are still updated. K043 becomes kakaoSendMessage's third
                    // argument.
                    if (sendMsg != string.Empty)
                    {
                        if (sendMsg == "DEFAULT")
                        {
                            sendMsg = lormevex.MsgString.SENDLIFE_DEFAULT;
                        }
                        sendMsg = sendMsg.Replace("{to}", lormevex.GAME_DATA.getUser(uid).nickname);
                        sendMsg = sendMsg.Replace("{from}", lormevex.GAME_DATA.localUser.nickname);
                        sendMsg = sendMsg.Replace("{score}", lormevex.GAME_DATA.localUser.recentScore.ToString());

                        PandoraManager.instance.kakaoSendMessage(uid, sendMsg, data["K043"]);
                    }
                    lormevex.GAME_DATA.premiumHeartN = int.Parse(data["K099"]);
                    // An unknown friend is only logged, and completion is still raised.
                    if (!lormevex.GAME_DATA.appFriendDic.ContainsKey(uid))
                    {
                        lormevex.GUIDebug.LogError("Unkown Friend  : " + uid);
                    }
                    else
                    {
                        lormevex.GAME_DATA.appFriendDic[uid].nextMessage = int.Parse(data["K045"]);
                        lormevex.GAME_DATA.appFriendDic[uid].nextMessageDate = System.DateTime.Now;
                    }

                    severComplete(cmd);

                }

            }
        }
    }

    /// <summary>
    /// Accepts the life message msgCode (sent as K043). The reply refreshes life and its timer.
    /// </summary>
    public void acceptLife(string msgCode)
    {
        StartCoroutine(_acceptLife(msgCode));
    }


    private IEnumerator _acceptLife(string msgCode)
    {
        string cmd = "ACCEPTLIFE";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K043", msgCode);
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                severComplete(cmd);
                // During AutoLogin, a completed ACCEPTLIFE also ends the login, after listeners
                // have seen the completion.
                if (isAutologining)
                {
                    finishAutoLogin();
                }
            }
        }
    }

    /// <summary>
    /// messageParser replaces messageList from the reply's K061.
    /// </summary>
    public void getMessages()
    {
        StartCoroutine(_getMessages());
    }

    private IEnumerator _getMessages()
    {
        string cmd = "LIFEMSGLIST";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                /*
                * 게임 후원 메시지
                */
                messageParser(data["K061"]);

                severComplete(cmd);
            }
        }
    }
    #endregion

    #region lormevexServer buy
    /// <summary>
    /// Sends the count v as K031. The reply refreshes life, its timer and gold.
    /// </summary>
    public void buyLife(int v)
    {
        StartCoroutine(_buyLife(v));
    }

    private IEnumerator _buyLife(int v)
    {
        string cmd = "BUYLIFE";
        lormevexState = LORMEVEX_STATE.BUYITEM;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K031", v.ToString());
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;

                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);

                severComplete(cmd);
            }
        }
    }

    /// <summary>
    /// Sends the count v as K032. The reply refreshes money and gold.
    /// </summary>
    public void buyCoin(int v)
    {
        StartCoroutine(_buyCoin(v));
    }

    private IEnumerator _buyCoin(int v)
    {
        string cmd = "BUYCOIN";
        lormevexState = LORMEVEX_STATE.BUYITEM;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K032", v.ToString());
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {

                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);
                severComplete(cmd);
            }
        }
    }
    #endregion

    public void goMarket()
    {
        PandoraManager.instance.gotoReview();
    }

    /// <summary>
    /// Reports EVT_REVIEW with data "1" and opens the same page as goMarket without waiting for the
    /// event's reply.
    /// </summary>
    public void goReview()
    {
        sendEvent("EVT_REVIEW", "1");
        PandoraManager.instance.gotoReview();
    }
    public void sendEvent(string eventCode, string eventData)
    {
        StartCoroutine(_sendEvent(eventCode, eventData));
    }
    /// <summary>
    /// K023 is SHAstring of "*userID*_*accesstoken*_*eventCode*_*eventData*". On success this
    /// raises no completion, so onEvent is the only success signal.
    /// </summary>
    private IEnumerator _sendEvent(string eventCode, string eventData)
    {
        string cmd = "EVENT";
        lormevexState = LORMEVEX_STATE.ETC;
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        form.AddField("K901", eventCode);
        form.AddField("K902", eventData);
        form.AddField("K023", SecurityData.SHAstring("*" + userID + "*_*" + accesstoken + "*_*" + eventCode + "*_*" + eventData + "*"));
        WWW www = new WWW(gameServerURL, form);

        float temTimer = 0;
        while (!www.isDone && www.error == null && temTimer < severTimeOutDelay)
        {
            temTimer += Time.deltaTime;
            yield return 0;
        }
        lormevexState = LORMEVEX_STATE.READY;
        if (temTimer >= severTimeOutDelay)
        {
            ServerError(cmd, 10001);
            www.Dispose();
        }
        else if (www.error != null)
        {
            ServerError(cmd, 10001);
        }
        else if (www.isDone)
        {
            lormevexState = LORMEVEX_STATE.READY;
            Dictionary<string, string> data = dataParser(www.text);
            if (data == null)
            {
                ServerError(cmd, 10000);
            }
            else if (data.ContainsKey("ERRCODE"))
            {
                if (data.ContainsKey("ERRMSG"))
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
                }
                else
                {
                    ServerError(cmd, int.Parse(data["ERRCODE"]));
                }
            }
            else
            {
                // Listeners get the raw fields before life or money change below.
                if (onEvent != null)
                {
                    onEvent(data["K901"], data["K902"], data["K903"], data["K904"]);
                }

                // K903 is a comma list of "NAME:value". "LIFE:5,MONEY:900" sets life 5 and money
                // 900, NEXTLIFETIME also stamps the refresh date, and other names are ignored.
                string[] evtArr = data["K903"].Split(',');

                foreach (string evtData in evtArr)
                {
                    string[] evtResult = evtData.Split(':');
                    switch (evtResult[0])
                    {
                        case "LIFE":
                            lormevex.GAME_DATA.life = int.Parse(evtResult[1]);
                            break;
                        case "NEXTLIFETIME":
                            lormevex.GAME_DATA.lifeTime = int.Parse(evtResult[1]);
                            lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                            break;
                        case "MONEY":
                            lormevex.GAME_DATA.money = int.Parse(evtResult[1]);
                            break;
                    }

                }

            }
        }
    }

    #region lormevexServer lobby
    /*
     * The lobby's other commands. They go one at a time through LormevexServerConnecter with the
     * same fields as the commands above, and onReply reads each reply.
     */
    public void acceptGift(string msgCode)
    {
        // ACCEPTGOLD refreshes gold from K017 in onReply.
        request("ACCEPTGOLD", "K043", msgCode);
    }

    public void acceptSystemGift(string msgCode)
    {
        request("SYSTEMGIFT", "K043", msgCode);
    }

    /// <summary>
    /// Leaves the game: the server removes the player's data and the messenger account is let go.
    /// </summary>
    public void unregister()
    {
        // On a clean reply, onReply calls PandoraManager.kakaoUnregister before raising
        // completion.
        request("REMOVEDATA");
    }

    /// <summary>
    /// The reply's K073 sets isAgreed in onReply.
    /// </summary>
    public void sendAgree()
    {
        request("AGREE");
    }

    /// <summary>
    /// Tells the server that a gold purchase is about to start.
    /// </summary>
    public void sendAccount()
    {
        // ACCOUNT has no case in onReply, so a clean reply only raises completion.
        request("ACCOUNT");
    }

    /// <summary>
    /// EXIT has no case in onReply either. Only the completion or an error follows.
    /// </summary>
    public void exitGame()
    {
        request("EXIT");
    }

    public void sendChatroomRefresh()
    {
        // The reply's K050 updates friends in place without clearing appFriendDic first.
        request("CHATROOMREFRESH", "K036", lormevex.GAME_DATA.chatroomId);
    }

    /*
     * Co-op games. A game's id is "requesterID:friendID:number"; the commands without an id act on
     * CoopData.lastCoGameData, which each reply with a game record (K101 id, K102 record) replaces.
     */
    public void getCoGameList()
    {
        // onReply replaces leftCount, reqIDs and coGameDataList from K103, K104 and K105.
        request("COGAMELIST");
    }

    public void createCoGame()
    {
        // The reply becomes lastCoGameData and refreshes leftCount, money and gold.
        request("COGAMECREATE");
    }

    /// <summary>
    /// Asks friend uid to play the current co-op game too.
    /// </summary>
    public void reqCoGame(string uid)
    {
        // Sends an empty K101 when no co-op game is current. The reply replaces lastCoGameData and
        // reqIDs.
        request("COGAMEREQUEST", "K101", lormevex.CoopData.lastCoGameData == null ? string.Empty : lormevex.CoopData.lastCoGameData.gameID, "K042", uid);
    }

    /// <summary>
    /// The friend takes on the co-op game gameID.
    /// </summary>
    public void resCoGame(string gameID)
    {
        // The reply's game record replaces lastCoGameData.
        request("COGAMERESPOND", "K101", gameID);
    }

    public void retryCoGame()
    {
        request("COGAMERETRY", "K101", lormevex.CoopData.lastCoGameData.gameID);
    }

    /// <summary>
    /// Closes the current co-op game; when the two scores reach the goal both players get the reward.
    /// </summary>
    public void resultCoGame()
    {
        // The reply replaces lastCoGameData and refreshes money from K016.
        request("COGAMERESULT", "K101", lormevex.CoopData.lastCoGameData.gameID);
    }

    /// <summary>
    /// The requester hurries the friend of co-op game gameID.
    /// </summary>
    public void sendReqMsg(string gameID)
    {
        request("COGAMEMSGREQ", "K101", gameID);
    }

    /// <summary>
    /// fields are name, value, name, value, ... after the usual userid, accesstoken and cmd.
    /// </summary>
    private void request(string cmd, params string[] fields)
    {
        // fields must come in name and value pairs, because an odd count makes fields[i + 1] run
        // past the end. lormevexState is left unchanged for these commands.
        WWWForm form = new WWWForm();
        form.AddField("userid", userID);
        form.AddField("accesstoken", accesstoken);
        form.AddField("cmd", cmd);
        // request("GIFTGOLDTO", "K042", uid, "K033", "500") adds K042=uid and K033=500 after the
        // three standard fields.
        for (int i = 0; i < fields.Length; i += 2)
        {
            form.AddField(fields[i], fields[i + 1]);
        }

        // The connecter is added on first use and then reused. Its error delegate is pointed at
        // ServerError only when this method adds it.
        LormevexServerConnecter connecter = GetComponent<LormevexServerConnecter>();
        if (connecter == null)
        {
            connecter = gameObject.AddComponent<LormevexServerConnecter>();
            connecter.onServerReqError = ServerError;
        }
        connecter.request(cmd, gameServerURL, form, onReply);
    }

    /// <summary>
    /// Applies the same reply rules as the coroutines: null gives 10000, and ERRCODE gives that
    /// code with ERRMSG when present. Otherwise the command's case updates state, and every
    /// command, listed or not, ends in severComplete.
    /// </summary>
    private void onReply(string cmd, Dictionary<string, string> data)
    {
        if (data == null)
        {
            ServerError(cmd, 10000);
            return;
        }
        if (data.ContainsKey("ERRCODE"))
        {
            if (data.ContainsKey("ERRMSG"))
            {
                ServerError(cmd, int.Parse(data["ERRCODE"]), data["ERRMSG"]);
            }
            else
            {
                ServerError(cmd, int.Parse(data["ERRCODE"]));
            }
            return;
        }

        // Keys are read directly, so a clean reply missing one throws before severComplete.
        switch (cmd)
        {
            case "GIFTGOLDTO":
            case "ACCEPTGOLD":
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);
                break;
            case "SYSTEMGIFT":
                lormevex.GAME_DATA.life = int.Parse(data["K012"]);
                lormevex.GAME_DATA.lifeTime = int.Parse(data["K013"]);
                lormevex.GAME_DATA.lifeTimeRefreshDate = System.DateTime.Now;
                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);
                break;
            case "REMOVEDATA":
                PandoraManager.instance.kakaoUnregister();
                break;
            case "AGREE":
                lormevex.GAME_DATA.isAgreed = data["K073"] == "Y";
                break;
            case "CHATROOMREFRESH":
                updateFriendList(data["K050"]);
                break;
            case "COGAMELIST":
                // K103 is the free co-op games left, K104 the friends already asked and K105 the
                // open games as "gameID@record" separated by '|'.
                lormevex.CoopData.leftCount = int.Parse(data["K103"]);
                setReqIDs(data["K104"]);
                lormevex.CoopData.coGameDataList.Clear();
                // "g1@r1|g2@r2" makes two CoGameData, each built from the text before '@', filled
                // by setData with the text after it, and added under its gameID.
                if (data["K105"] != string.Empty)
                {
                    foreach (string str in data["K105"].Split('|'))
                    {
                        string[] game = str.Split('@');
                        lormevex.CoGameData cg = new lormevex.CoGameData(game[0]);
                        cg.setData(game[1]);
                        lormevex.CoopData.coGameDataList.Add(cg.gameID, cg);
                    }
                }
                break;
            case "COGAMECREATE":
                setCoGame(data);
                lormevex.CoopData.leftCount = int.Parse(data["K103"]);
                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                lormevex.GAME_DATA.gold = int.Parse(data["K017"]);
                break;
            case "COGAMEREQUEST":
                setCoGame(data);
                setReqIDs(data["K104"]);
                break;
            case "COGAMERESULT":
                setCoGame(data);
                lormevex.GAME_DATA.money = int.Parse(data["K016"]);
                break;
            case "COGAMERESPOND":
            case "COGAMERETRY":
            case "COGAMEMSGREQ":
                setCoGame(data);
                break;
        }
        severComplete(cmd);
    }

    /// <summary>
    /// Builds a fresh CoGameData each time, so anything that kept the previous lastCoGameData still
    /// holds the old record.
    /// </summary>
    private void setCoGame(Dictionary<string, string> data)
    {
        lormevex.CoGameData cg = new lormevex.CoGameData(data["K101"]);
        cg.setData(data["K102"]);
        lormevex.CoopData.lastCoGameData = cg;
    }

    /// <summary>
    /// Replaces the whole list. An empty id string leaves it empty.
    /// </summary>
    private void setReqIDs(string ids)
    {
        lormevex.CoopData.reqIDs.Clear();
        if (ids != string.Empty)
        {
            lormevex.CoopData.reqIDs.AddRange(ids.Split(','));
        }
    }
    #endregion

    #region lormevexServer util
    
    /// <summary>
    /// K002 is a comma list of "SECTION@entries". ITEM, LIFE, COIN and GOLD each go to their
    /// parser, and other names are skipped. Each parser clears its own list, so a section absent
    /// from K002 keeps its earlier prices.
    /// </summary>
    private void itemPriceParse(string data)
    {
        string[] itemhopList = data.Split(',');
        foreach (string shopData in itemhopList)
        {
            string[] shopTitle = shopData.Split('@');
            switch (shopTitle[0])
            {
                case "ITEM":
                    itemParsing(shopTitle[1]);
                    break;
                case "LIFE":
                    lifeParsing(shopTitle[1]);
                    break;
                case "COIN":
                    coinParsing(shopTitle[1]);
                    break;

                case "GOLD":
                    goldParsing(shopTitle[1]);
                    break;

            }

        }
    }

    /// <summary>
    /// Entries are '|'-separated, each a ';' list of "KEY:value". I, M, G, ICON, DC and U fill
    /// name, money, gold, icon, dc and use, and amount is fixed at 1. "I:bomb;M:300" gives an item
    /// named bomb with money 300.
    /// </summary>
    private void itemParsing(string data)
    {
        lormevex.Shop.itemPriceList.Clear();
        string[] shopData = data.Split('|');
        foreach (string dataStr in shopData)
        {
            string[] datas = dataStr.Split(';');
            lormevex.ItemPrice item = new lormevex.ItemPrice();
            item.amount = 1;
            foreach (string ss in datas)
            {
                string[] keyValue = ss.Split(':');

                switch (keyValue[0])
                {
                    case "I":
                        item.name = keyValue[1];
                        break;
                    case "M":
                        item.money = int.Parse(keyValue[1]);
                        break;
                    case "G":
                        item.gold = int.Parse(keyValue[1]);
                        break;
                    case "ICON":
                        item.icon = keyValue[1];
                        break;
                    case "DC":
                        item.dc = keyValue[1];
                        break;
                    case "U":
                        item.use = int.Parse(keyValue[1]);
                        break;
                }
            }
            lormevex.Shop.itemPriceList.Add(item);
        }

    }
    /// <summary>
    /// L sets both the amount and the name: "L:5;G:10" gives amount 5, name "LIFE_5" and gold 10.
    /// </summary>
    private void lifeParsing(string data)
    {
        lormevex.Shop.lifePriceList.Clear();
        string[] shopData = data.Split('|');
        foreach (string dataStr in shopData)
        {
            string[] datas = dataStr.Split(';');
            lormevex.ItemPrice item = new lormevex.ItemPrice();
            foreach (string ss in datas)
            {
                string[] keyValue = ss.Split(':');

                switch (keyValue[0])
                {
                    case "L":
                        item.amount = int.Parse(keyValue[1]);
                        item.name = "LIFE_" + keyValue[1];
                        break;
                    case "M":
                        item.money = int.Parse(keyValue[1]);
                        break;
                    case "G":
                        item.gold = int.Parse(keyValue[1]);
                        break;
                    case "ICON":
                        item.icon = keyValue[1];
                        break;
                    case "DC":
                        item.dc = keyValue[1];
                        break;
                }
            }
            lormevex.Shop.lifePriceList.Add(item);
        }
    }

    /// <summary>
    /// P sets the name. No key sets amount here, so it keeps ItemPrice's default.
    /// </summary>
    private void goldParsing(string data)
    {
        lormevex.Shop.goldPriceList.Clear();
        string[] shopData = data.Split('|');
        foreach (string dataStr in shopData)
        {
            string[] datas = dataStr.Split(';');
            lormevex.ItemPrice item = new lormevex.ItemPrice();
            foreach (string ss in datas)
            {
                string[] keyValue = ss.Split(':');

                switch (keyValue[0])
                {
                    case "P":
                        item.name = keyValue[1];
                        break;
                    case "G":
                        item.gold = int.Parse(keyValue[1]);
                        break;
                    case "ICON":
                        item.icon = keyValue[1];
                        break;
                    case "DC":
                        item.dc = keyValue[1];
                        break;
                }
            }
            lormevex.Shop.goldPriceList.Add(item);
        }

    }

    /// <summary>
    /// C sets both the amount and the name: "C:100;G:20" gives amount 100, name "COIN_100" and gold
    /// 20.
    /// </summary>
    private void coinParsing(string data)
    {
        lormevex.Shop.moneyPriceList.Clear();
        string[] shopData = data.Split('|');
        foreach (string dataStr in shopData)
        {
            string[] datas = dataStr.Split(';');
            lormevex.ItemPrice item = new lormevex.ItemPrice();
            foreach (string ss in datas)
            {
                string[] keyValue = ss.Split(':');

                switch (keyValue[0])
                {
                    case "C":
                        item.amount = int.Parse(keyValue[1]);
                        item.name = "COIN_" + keyValue[1];
                        break;
                    case "G":
                        item.gold = int.Parse(keyValue[1]);
                        break;
                    case "ICON":
                        item.icon = keyValue[1];
                        break;
                    case "DC":
                        item.dc = keyValue[1];
                        break;
                }
            }
            lormevex.Shop.moneyPriceList.Add(item);
        }

    }
    /// <summary>
    /// Clears gameOptions first, so a failed check leaves no options. The text
    /// "*userID*_*accesstoken*_*lv*_*data*" passed through SHAstring must equal sData, the reply's
    /// K023. A mismatch is reported under "INIT" even when FINISH calls this. Accepted data is
    /// comma-separated "key:value" pairs, and a repeated key throws.
    /// </summary>
    private void gameOptionParsing(string data, string lv, string sData)
    {
        lormevex.GAME_DATA.gameOptions.Clear();

        if (SecurityData.SHAstring("*" + userID + "*_*" + accesstoken + "*_*" + lv + "*_*" + data + "*") != sData)
        {
            ServerError("INIT", 10002);
            return;
        }

        string[] temArr = data.Split(',');
        foreach (string val in temArr)
        {
            string[] optArr = val.Split(':');
            lormevex.GAME_DATA.gameOptions.Add(optArr[0], optArr[1]);
        }
    }

    /// <summary>
    /// All successful replies pass through here, including those that come from onReply.
    /// </summary>
    private void severComplete(string cmd)
    {
        lormevex.GUIDebug.Log(cmd + " complete");
        if (onServerReqComplete != null)
            onServerReqComplete(cmd);
    }
    /// <summary>
    /// Keeps the server's own message and takes only the level from msgDic.
    /// </summary>
    private void ServerError(string cmd, int errCode, string _msg)
    {
        int temLevel = 0;

        if (lormevex.ErrorMsgString.msgDic.ContainsKey(errCode))
        {
            temLevel = lormevex.ErrorMsgString.msgDic[errCode].errlevel;
        }

        ServerError(cmd, _msg, errCode, temLevel);
    }

    /// <summary>
    /// Message and level both come from msgDic. An unlisted code gets an empty message and level 0.
    /// </summary>
    private void ServerError(string cmd, int errCode)
    {
        string temMsg = string.Empty;
        int temLevel = 0;

        if (lormevex.ErrorMsgString.msgDic.ContainsKey(errCode))
        {
            temMsg = lormevex.ErrorMsgString.msgDic[errCode].msg;
            temLevel = lormevex.ErrorMsgString.msgDic[errCode].errlevel;
        }

        ServerError(cmd, temMsg, errCode, temLevel);
    }


    /// <summary>
    /// Used when no code exists. The listener gets code -1 and level 0.
    /// </summary>
    private void ServerError(string cmd, string msg)
    {
        ServerError(cmd, msg, -1, 0);
    }

    /// <summary>
    /// Every error path ends here: it logs, then calls onServerReqError when it is set.
    /// </summary>
    private void ServerError(string cmd, string msg, int errCode, int errLevel)
    {
        lormevex.GUIDebug.LogError("LormevexServer Err  \n" + msg);
        if (onServerReqError != null)
            onServerReqError(cmd, msg, errCode, errLevel);
    }

    /// <summary>
    /// Turns "a=1&amp;b=2" into {a:1, b:2} with no unescaping of values.
    /// </summary>
    private Dictionary<string, string> dataParser(string dataStr)
    {
        lormevex.GUIDebug.Log("dataParser  " + dataStr);
        // Only a completely empty reply gives null, which every caller reports as 10000.
        if (dataStr == string.Empty)
        {
            return null;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();
        string[] temArr = dataStr.Split('&');
        foreach (string val in temArr)
        {
            string[] datas = val.Split('=');
            // An item without '=' (such as the empty one after a trailing '&') is skipped. A
            // repeated key throws, and anything after a second '=' in a value is dropped.
            if (datas.Length < 2)
            {
                continue;
            }
            dic.Add(datas[0], datas[1]);
        }
        return dic;
    }

    /// <summary>
    /// An empty input empties messageList but returns before msgCount is set, so msgCount keeps its
    /// earlier value.
    /// </summary>
    private void messageParser(string dataStr)
    {
        lormevex.GAME_DATA.messageList.Clear();
        if (dataStr == string.Empty)
        {
            return;
        }

        string[] temArr = dataStr.Split(',');

        foreach (string str in temArr)
        {
            lormevex.GAME_DATA.messageList.Add(new lormevex.MsgData(str));
        }
        lormevex.GAME_DATA.msgCount = lormevex.GAME_DATA.messageList.Count;
    }
    /// <summary>
    /// Only sets isInvited to true and never clears it. invitedCount counts every listed id,
    /// including ids not in friendDic. An empty list changes nothing.
    /// </summary>
    private void updateInvitedFriendList(string fData)
    {
        if (fData == string.Empty)
        {
            return;
        }

        string[] temArr = fData.Split(',');



        foreach (string str in temArr)
        {
            if (lormevex.GAME_DATA.friendDic.ContainsKey(str))
            {
                lormevex.GAME_DATA.friendDic[str].isInvited = true;
            }
        }
        lormevex.GAME_DATA.invitedCount = temArr.Length;
        lormevex.GUIDebug.Log("GAME_DATA.invitedCount" + lormevex.GAME_DATA.invitedCount);
    }

    /// <summary>
    /// K046 is a comma list of "NAME:value". LEVELUP and REFRESHWEEKRECORD are true only for "Y",
    /// the other names are parsed as numbers, and unknown names are skipped.
    /// </summary>
    private void setPlaterResult(string pData)
    {
        if (pData == string.Empty)
        {
            return;
        }

        lormevex.PlayResult.clearData();
        string[] temArr = pData.Split(',');
        foreach (string str in temArr)
        {
            string[] keyValue = str.Split(':');

            switch (keyValue[0])
            {
                case "NEXTLVBONUS":
                    lormevex.PlayResult.NEXTLVBONUS = int.Parse(keyValue[1]);
                    break;
                case "LEVELBONUS":
                    lormevex.PlayResult.LEVELBONUS = int.Parse(keyValue[1]);
                    break;
                case "BONUSSCORE":
                    lormevex.PlayResult.BONUSSCORE = int.Parse(keyValue[1]);
                    break;
                case "FINALSCORE":
                    lormevex.PlayResult.FINALSCORE = int.Parse(keyValue[1]);
                    break;
                case "ADDEXP":
                    lormevex.PlayResult.ADDEXP = int.Parse(keyValue[1]);
                    break;
                case "LEVELUP":
                    lormevex.PlayResult.LEVELUP = keyValue[1] == "Y";
                    break;
                case "LVUPGOLD":
                    lormevex.PlayResult.LVUPGOLD = int.Parse(keyValue[1]);
                    break;
                case "LVUPMONEY":
                    lormevex.PlayResult.LVUPMONEY = int.Parse(keyValue[1]);
                    break;
                case "NEWHIGHSCORE":
                    lormevex.PlayResult.NEWHIGHSCORE = int.Parse(keyValue[1]);
                    break;
                case "NEWRECENTSCORE":
                    lormevex.PlayResult.NEWRECENTSCORE = int.Parse(keyValue[1]);
                    break;
                case "REFRESHWEEKRECORD":
                    lormevex.PlayResult.REFRESHWEEKRECORD = keyValue[1] == "Y";
                    break;
            }
        }
    }

    /// <summary>
    /// Entries are comma-separated, each a '|' list of "KEY:value" that must hold LV, ID, HS, RS
    /// and NM. "ID:a|LV:3|HS:900|RS:400|NM:0" gives user a at level 3 with high score 900.
    /// </summary>
    private void updateFriendList(string fData)
    {
        if (fData == string.Empty)
        {
            return;
        }
       
        string[] temArr = fData.Split(',');

      
        foreach (string str in temArr)
        {
            string[] temCodeArr = str.Split('|');
            Dictionary<string, string> dataDic = new Dictionary<string, string>();

            foreach (string tarr in temCodeArr)
            {
                string[] datatarr = tarr.Split(':');
                // A key repeated inside one entry throws, which stops the remaining friends from
                // loading.
                dataDic.Add(datatarr[0], datatarr[1]);
            }

            lormevex.GameUser user = new lormevex.GameUser();
            user.level = int.Parse(dataDic["LV"]);
            user.userID = dataDic["ID"];
            user.highScore = int.Parse(dataDic["HS"]);
            user.recentScore = int.Parse(dataDic["RS"]);
            // LW, last week's score, is optional.
            if (dataDic.ContainsKey("LW")) user.lastWeekScore = int.Parse(dataDic["LW"]);

            user.nextMessage = int.Parse(dataDic["NM"]);
            user.nextMessageDate = System.DateTime.Now;

            // Profile fields come from PandoraManager.appFriendDic only when it knows the id.
            // Otherwise the user keeps GameUser's default nickname and picture.
            if (PandoraManager.instance.appFriendDic.ContainsKey(user.userID))
            {
                KakaoUser ku = PandoraManager.instance.appFriendDic[user.userID];
                user.image_url = ku.image_url;
                user.nickname = ku.nickname;
                user.f_Nick = ku.f_Nick;
                user.isKakaoBlock = ku.messageBlock;
            }

            if (lormevex.GAME_DATA.appFriendDic.ContainsKey(user.userID))
            {
                lormevex.GAME_DATA.appFriendDic[user.userID] = user;

            }
            else
            {
                lormevex.GAME_DATA.appFriendDic.Add(user.userID, user);
            }
        }
    }
    #endregion

    #region auto login

    /// <summary>
    /// Starts the login chain. It hooks serverAutoInit and serverAutoErr to this class's delegates
    /// and onKakaoComplete and onKakaoErr to PandoraManager, removing each before adding so repeats
    /// do not stack, then asks whether a login already exists. finishAutoLogin ends the chain after
    /// INIT, an AUTH or INIT error, ACCEPTLIFE, or a failed login check.
    /// </summary>
    public void AutoLogin()
    {
        if (isAutologining)
        {
            lormevex.GUIDebug.Log("----Already AutoLogin.. please wait---");
            return;
        }

        lormevex.GUIDebug.Log("LormevexServer==== AutoLogin");
        isAutologining = true;
        onServerReqComplete -= serverAutoInit;
        onServerReqComplete += serverAutoInit;

        onServerReqError -= serverAutoErr;
        onServerReqError += serverAutoErr;

        PandoraManager.instance.onKakaoReqComplete -= onKakaoComplete;
        PandoraManager.instance.onKakaoReqComplete += onKakaoComplete;

        PandoraManager.instance.onKakaoReqError -= onKakaoErr;
        PandoraManager.instance.onKakaoReqError += onKakaoErr;

        if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_LOGIN_CHECK);
        PandoraManager.instance.checkKakaoLogined();
    }

    /// <summary>
    /// Wires the same four handlers but leaves isAutologining false. The AUTH then INIT chain still
    /// runs, but the guarded finishAutoLogin calls do nothing, so the handlers stay attached
    /// afterwards.
    /// </summary>
    public void kakaoLogin()
    {
        if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_LOGIN);
        onServerReqComplete -= serverAutoInit;
        onServerReqComplete += serverAutoInit;

        onServerReqError -= serverAutoErr;
        onServerReqError += serverAutoErr;

        PandoraManager.instance.onKakaoReqComplete -= onKakaoComplete;
        PandoraManager.instance.onKakaoReqComplete += onKakaoComplete;

        PandoraManager.instance.onKakaoReqError -= onKakaoErr;
        PandoraManager.instance.onKakaoReqError += onKakaoErr;

        PandoraManager.instance.kakaoLogin();
    }

    /// <summary>
    /// The handler removes itself once LOGOUT completes. Other completions pass through it
    /// unchanged.
    /// </summary>
    public void kakaoLogout()
    {
        PandoraManager.instance.onKakaoReqComplete -= onKakaologoutComplete;
        PandoraManager.instance.onKakaoReqComplete += onKakaologoutComplete;
        PandoraManager.instance.kakaoLogout();
    }

    /// <summary>
    /// Returns at once unless an AutoLogin is running. Otherwise it unhooks all four handlers that
    /// AutoLogin added.
    /// </summary>
    private void finishAutoLogin()
    {
        if (!isAutologining)
        {
            return;
        }
        lormevex.GUIDebug.Log("LormevexServer==== FinishAutoLogin");
        isAutologining = false;
        onServerReqComplete -= serverAutoInit;
        onServerReqError -= serverAutoErr;

        PandoraManager.instance.onKakaoReqComplete -= onKakaoComplete;
        PandoraManager.instance.onKakaoReqError -= onKakaoErr;
    }


    /// <summary>
    /// AUTH leads to INIT. INIT ends any AutoLogin and sets isReceivePurchase. Other commands are
    /// ignored.
    /// </summary>
    private void serverAutoInit(string cmd)
    {
        switch (cmd)
        {
            case "AUTH":
                sendInit();
                break;

            case "INIT":
                if (isAutologining) finishAutoLogin();
                isReceivePurchase = true;
                break;
        }
    }

    /// <summary>
    /// Only AUTH and INIT errors end an AutoLogin. Errors from other commands leave it running.
    /// </summary>
    private void serverAutoErr(string cmd, string msg, int errCode, int errLv)
    {
        switch (cmd)
        {
            case "AUTH":
                if (isAutologining) finishAutoLogin();
                break;
            case "INIT":
                if (isAutologining) finishAutoLogin();
                break;
        }
    }

    /// <summary>
    /// Raises "kakao_logout" through onServerReqComplete and then the KAKAO_LOGOUT state.
    /// </summary>
    private void onKakaologoutComplete(PandoraManager.KakaoRequest req)
    {
        switch (req)
        {
            case PandoraManager.KakaoRequest.LOGOUT:
                if (onServerReqComplete != null)
                    onServerReqComplete("kakao_logout");
                if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_LOGOUT);
                PandoraManager.instance.onKakaoReqComplete -= onKakaologoutComplete;
                break;
        }
    }

    /// <summary>
    /// Fallback for a slow own-info or friend-list step. When the awaited step has a PlayerPrefs
    /// copy ("kakaoMyinfo" or "kakaoFreinds") and kakaoTimeOutDelay passes, the copy is handed to
    /// PandoraManager as though it were the reply. The counter restarts, so this repeats every
    /// delay while the step is still awaited. Without a copy no time is counted.
    /// </summary>
    void Update()
    {
        if (isCheckKakaoTimeout)
        {
            if (lastReq == PandoraManager.KakaoRequest.MYINFO && PlayerPrefs.HasKey("kakaoMyinfo"))
            {
                checkKakaoTimeOutCount += Time.deltaTime;
                if (checkKakaoTimeOutCount > kakaoTimeOutDelay)
                {
                    checkKakaoTimeOutCount = 0;
                    lormevex.GUIDebug.Log("onLocalData   kakaoMyinfo");
                    PandoraManager.instance.myKakaoInfo(PlayerPrefs.GetString("kakaoMyinfo"));
                }
            }
            else if (lastReq == PandoraManager.KakaoRequest.FRIENDLIST && PlayerPrefs.HasKey("kakaoFreinds"))
            {
                checkKakaoTimeOutCount += Time.deltaTime;
                if (checkKakaoTimeOutCount > kakaoTimeOutDelay)
                {
                    checkKakaoTimeOutCount = 0;
                    lormevex.GUIDebug.Log("onLocalData   kakaoFreinds");
                    PandoraManager.instance.kakaoFreindsComplete(PlayerPrefs.GetString("kakaoFreinds"));
                }
            }
        }
    }

    /// <summary>
    /// Moves one step per reply: login or existing login leads to own info, own info to the friend
    /// list, and the friend list to AUTH. A reply for a step already passed falls through, so a
    /// real reply arriving after the cached copy was used is not handled twice.
    /// </summary>
    private void onKakaoComplete(PandoraManager.KakaoRequest req)
    {
        switch (req)
        {
            case PandoraManager.KakaoRequest.LOGINCHECK:
            case PandoraManager.KakaoRequest.LOGIN:
                lormevex.GUIDebug.Log("LormevexServer==== getKakaoMyInfo");
                if (onServerReqComplete != null)
                    onServerReqComplete("kakao_login");
                if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_GET_MYINFO);
                PandoraManager.instance.getKakaoMyInfo();
                PandoraManager.instance.kakaoGetExecuteStr();
                isCheckKakaoTimeout = true;
                checkKakaoTimeOutCount = 0;
                lastReq = PandoraManager.KakaoRequest.MYINFO;
                break;
            case PandoraManager.KakaoRequest.MYINFO:
                // lastReq changes to FRIENDLIST here, which is what makes a second MYINFO reply
                // fall through.
                if (lastReq != PandoraManager.KakaoRequest.MYINFO)
                {
                    break; //전에 온 정보는 버린다.
                }
                lormevex.GUIDebug.Log("LormevexServer==== getKakaoFreids");
                if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_GET_FREINDS_LIST);
                PandoraManager.instance.getKakaoFriends();
                checkKakaoTimeOutCount = 0;
                lastReq = PandoraManager.KakaoRequest.FRIENDLIST;
                break;
            case PandoraManager.KakaoRequest.FRIENDLIST:
                if (lastReq != PandoraManager.KakaoRequest.FRIENDLIST)
                {
                    break; //전에 온 정보는 버린다.
                }
                // friendDic is rebuilt from PandoraManager's full friend list. AUTH receives only
                // the keys of appFriendDic.
                lormevex.GAME_DATA.friendDic.Clear();
                foreach (KeyValuePair<string, KakaoUser> item in PandoraManager.instance.friendDic)
                {
                    KakaoUser user = item.Value;
                    lormevex.GameUser gu = new lormevex.GameUser();
                    gu.f_Nick = user.f_Nick;
                    gu.image_url = user.image_url;
                    gu.nickname = user.nickname;
                    gu.userID = user.userID;
                    lormevex.GAME_DATA.friendDic.Add(gu.userID, gu);
                }
                
                // getAuth joins these ids with ',' for both the friends field and the K023 check.
                string[] keyarr = new string[PandoraManager.instance.appFriendDic.Count];
                PandoraManager.instance.appFriendDic.Keys.CopyTo(keyarr, 0);

                if (onServerState != null) onServerState(lormevex.ServerStateMsg.GAME_SEVER_AUTH);

                getAuth(PandoraManager.instance.localUser.userID, PandoraManager.instance.kakaoToken, keyarr);
                isCheckKakaoTimeout = false;
                break;
        }
    }
    /// <summary>
    /// A failed login check ends any AutoLogin, reports KAKAO_LOGOUT, and raises an error named
    /// "kakao_loginCekck" with message "false" and codes 0.
    /// </summary>
    private void onKakaoErr(PandoraManager.KakaoRequest req, string msg)
    {
        switch (req)
        {
            case PandoraManager.KakaoRequest.LOGINCHECK:
                if (isAutologining) finishAutoLogin();
                if (onServerState != null) onServerState(lormevex.ServerStateMsg.KAKAO_LOGOUT);
                if (onServerReqError != null)
                    onServerReqError("kakao_loginCekck", "false", 0, 0);
                break;
            case PandoraManager.KakaoRequest.MYINFO:
            case PandoraManager.KakaoRequest.FRIENDLIST:
                // While a cached copy exists, Update answers with it in time. Without one, the
                // failed request ends the login as a failed login check does.
                if (!isCheckKakaoTimeout || lastReq != req || PlayerPrefs.HasKey(req == PandoraManager.KakaoRequest.MYINFO ? "kakaoMyinfo" : "kakaoFreinds"))
                {
                    break;
                }
                // Clearing the flag before the shared LOGINCHECK path stops Update from later
                // feeding a cached copy into a login that has already ended.
                isCheckKakaoTimeout = false;
                goto case PandoraManager.KakaoRequest.LOGINCHECK;
        }
    }
    #endregion
}
