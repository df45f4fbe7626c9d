/*
 * Connects the game to the current Android activity for store purchases, device info and Kakao
 * login, friends and messages. Awake takes the current Unity activity and picks the StoreInfo that
 * matches _targetStore. Start then sets up billing, asks for device info and, when isUseKakao is
 * set, starts Kakao. Public methods send requests by calling named Java methods on the activity.
 * Results come back as strings through private handlers such as setDeviceInfo,
 * itemPurchase_Complete and kakaoComplete, which nothing in this class calls; they update fields
 * and fire the public delegates.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public enum Ad
{
    ADPOST,
    ADAM,
    ADMOB,
    CAULY
}

public class PandoraManager : MonoBehaviour
{
    // Singleton

    private static PandoraManager _instance = null;

    // PURCHASE CALLBACKS
    public delegate void PurchaseSuccessDelegate(string itemID);
    public delegate void PurchaseFailDelegate(string msg);
    public delegate void PurchaseAuthProgress(string kind, string signedData, string signature);

    // KakaoRequest CALLBACKS
    public delegate void KakaoRequestComplete(KakaoRequest request);
    public delegate void KakaoRequestError(KakaoRequest request, string msg);

    // KakaoRequest
    public enum KakaoRequest
    {
        /// <summary>
        /// kakaoComplete and kakaoError pick one of these values from the text before '^' in the
        /// native message; a "FRIENDS" prefix maps to FRIENDLIST.
        /// </summary>
        LOGINCHECK,
        LOGIN,
        LOGOUT,
        MYINFO,
        FRIENDLIST,
        UNREGISTER,
        SENDMSG,
        EXECURL

    }

    /// <summary>
    /// Has one entry per Store value, and each appID starts as "empty" from StoreInfo. getStoreInfo
    /// returns the first entry whose targetStore equals _targetStore, so only that entry's appID
    /// and item list are used at runtime.
    /// </summary>
    public StoreInfo[] storeinfoList = new StoreInfo[]
    {
        new StoreInfo(Store.AppStore),
        new StoreInfo(Store.GooglePlay),
        new StoreInfo(Store.Tstore),
        new StoreInfo(Store.SamSung)
    };

    public string androidLog = "No Log";

    /// <summary>
    /// Picks the StoreInfo entry and the branch used by every billing call. It is read in Awake, so
    /// changing it later does not change _currentStoreInfo.
    /// </summary>
    public Store _targetStore = Store.Tstore;

    public string _publicKey = String.Empty;
    public string OSversion = "0.0";
    public string DEVICENAME = "UNKNOWN";
    public string MACAddress = string.Empty;
    public string appID = string.Empty;

    /// <summary>
    /// Buffers for the two halves of a billing authorization, which arrive in separate calls. An
    /// empty string means that half has not arrived yet.
    /// </summary>
    private string signedData = string.Empty;
    private string signature = string.Empty;

    public bool isUseKakao = true;
    public string KakaoClientID = string.Empty;
    public string KakaoClientSceret = string.Empty;

    public string kakaoToken = string.Empty;
    private StoreInfo _currentStoreInfo = null;

    /// <summary>
    /// Both dictionaries are keyed by user_id. They are cleared by getKakaoFriends and filled by
    /// kakaoFreindsComplete.
    /// </summary>
    public Dictionary<string, KakaoUser> appFriendDic = new Dictionary<string, KakaoUser>();
    public Dictionary<string, KakaoUser> friendDic = new Dictionary<string, KakaoUser>();

    public KakaoUser localUser = new KakaoUser();

    public string kakaoExecuteURL = string.Empty;

    /// <summary>
    /// Before Awake has run this logs an error and still returns null, so callers must not use it
    /// until the component has awakened.
    /// </summary>
    public static PandoraManager instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogError("NULL Instace..PandoraManager");
            }
            return _instance;
        }
    }

    private AndroidJavaObject _activity;

    public AndroidJavaObject activity
    {
        get
        {
            return _activity;
        }
    }

    public PurchaseSuccessDelegate onPurchaseSuccess;
    public PurchaseFailDelegate onPurchaseFail;
    public PurchaseAuthProgress onPurchaseAuth;

    /// <summary>
    /// Gates tryBillingAuth. While this is false, arriving signature data stays buffered instead of
    /// being handed to onPurchaseAuth.
    /// </summary>
    private bool _isAlbeReceivePurchase = false;

    public KakaoRequestComplete onKakaoReqComplete;
    public KakaoRequestError onKakaoReqError;

    // ================================================================

    public void gotoReview()
    {
        // Needs the store entry because both review URLs are built from its appID.
        if (_currentStoreInfo == null)
        {
            Debug.LogError("_currentStoreInfo is NULL");
            return;
        }
        
        string gotAppURL= string.Empty;

        switch (_targetStore)
        {
            case Store.GooglePlay:
                gotAppURL = "market://details?id=" + _currentStoreInfo.appID;
                break;
            case Store.Tstore:
                gotAppURL = "http://tsto.re/00" + _currentStoreInfo.appID.Substring(2);
                break;
            case Store.AppStore:
            default:
                break;
        }
        // AppStore and SamSung leave the URL empty, so no page is opened for them.
        if (gotAppURL == String.Empty) { return; }

        Application.OpenURL(gotAppURL);
    }

    /// <summary>
    /// Awake runs before any Start, so the activity and store entry are ready before Start uses
    /// them.
    /// </summary>
    void Awake()
    {
        // Init function creates the activity.
        init();
        // The instance is assigned only after init succeeds, so if init throws, the instance
        // property keeps returning null.
        _instance = this;
    }

    /// <summary>
    /// Calls billing setup first, then the device info request, then Kakao. Each call goes to the
    /// activity that Awake obtained.
    /// </summary>
    void Start()
    {
        initIAPStore();

        getDeviceInfo();

        if (isUseKakao)
        {
            kakaoInit();
        }

    }

    /// <summary>
    /// Init the PandoraManager by creating the activity
    /// period.
    /// </summary>
    public void init()
    {
        // Reads the static currentActivity from UnityPlayer. Every later activity.Call depends on
        // this value.
        AndroidJavaClass jc = new AndroidJavaClass(
            "com.unity3d.player.UnityPlayer");
        _activity = jc.GetStatic<AndroidJavaObject>(
            "currentActivity");

        _currentStoreInfo = getStoreInfo();

    }

    /// <summary>
    /// Returns null when the list has no entry for _targetStore. Callers log an error in that case.
    /// </summary>
    StoreInfo getStoreInfo()
    {
        foreach (StoreInfo si in storeinfoList)
        {
            if (si.targetStore == _targetStore)
            {
                return si;
            }
        }

        return null;
    }

    /// <summary>
    /// Does a linear search by configured name and returns the id of the first match. It returns
    /// the string "err" when nothing matches, and callers check for that value.
    /// </summary>
    string getItemID(string name)
    {
        foreach (IPAItemInfo si in _currentStoreInfo._itemID)
        {
            if (si.name == name)
            {
                return si.id;
            }
        }
        return "err";
    }

    /// <summary>
    /// Reverse of getItemID: it maps a store item id back to its configured name, or returns "err".
    /// </summary>
    string getItemName(string itemID)
    {
        foreach (IPAItemInfo si in _currentStoreInfo._itemID)
        {
            if (si.id == itemID)
            {
                return si.name;
            }
        }
        return "err";
    }

    public void getDeviceInfo()
    {
        // Only requests the data. The reply is applied later by setDeviceInfo.
        activity.Call("getDeviceInfo");
    }

    /// <summary>
    /// Records the message in androidLog before forwarding it to the activity's "echoMessage".
    /// </summary>
    public void sendMessage(string message)
    {
        AndroidLog(message);
        Debug.LogWarning("sendMessage");
        activity.Call("echoMessage", message);
    }

    public void showAd()
    {
    }

    public void initIAPStore()
    {
        if (_currentStoreInfo == null)
        {
            Debug.LogError("_currentStoreInfo is NULL");
        }
        Debug.Log(_currentStoreInfo.name + "   " + _currentStoreInfo.targetStore + "   " + _currentStoreInfo.appID);
        // Passes the selected entry's appID as the store-specific billing id.
        initIAPStore(_targetStore, _currentStoreInfo.appID);
    }

    public void initIAPStore(Store store, string id)
    {

        Debug.Log("_publicKey   " + _publicKey);

        // Google Play needs the public key set before its init call. AppStore matches no branch
        // and is not initialized.
        if (store == Store.GooglePlay)
        {
            activity.Call("setMyPublicKey", _publicKey);
            activity.Call("initGoogleIAP", id);
        }
        else if (store == Store.Tstore)
        {
            activity.Call("initTstoreIAP", id);
        }
        else if (store == Store.SamSung)
        {
            activity.Call("initSamsungIAP", id);
        }
    }

    public void inAppBillingAuth(string itemName)
    {
        if (_currentStoreInfo == null)
        {
            Debug.LogError("_currentStoreInfo is NULL");
        }
        string itemID = getItemID(itemName);
        if (itemID == "err")
        {
            Debug.LogError(itemName + " is not found");
        }
        // The item lookup and its logging happen before this check, so a non-Google store still
        // logs a missing item before returning.
        if (_targetStore != Store.GooglePlay)
        {
            Debug.LogError("IAB_Auth is Only Google Play");
            return;
        }

        Debug.Log("=============inAppBillingAuth");
        // Passes the text "true", not a boolean, as the extra argument to the Java method.
        activity.Call("googlePurchaseItem", itemID, "true");
    }

    public void resotreIAP()
    {
        Debug.Log("restoreIAP");
        // Only Google Play sends a restore request. Other stores only log.
        if (_targetStore == Store.GooglePlay)
            activity.Call("restoreIAP", "g");
    }

    public void iapConfirmNotification(string notifyIDs)
    {
        Debug.Log("iapConfirmNotification");
        activity.Call("confirmNotification", notifyIDs);
    }

    public void inAppBilling(string itemName)
    {
        if (_currentStoreInfo == null)
        {
            Debug.LogError("_currentStoreInfo is NULL");
        }
        string itemID = getItemID(itemName);
        if (itemID == "err")
        {
            Debug.LogError(itemName + " is not found");
        }

        Debug.Log(itemName + "  " + _targetStore + "   " + itemID);
        inAppBilling(_targetStore, itemID);
    }

    public void inAppBilling(Store store, string itemID)
    {
        // Converts the store to the one-letter code expected by "purchaseItem". Any store not
        // listed below, including AppStore, keeps "g".
        string targetStore = "g";

        if (store == Store.GooglePlay)
        {
            targetStore = "g";
        }
        else if (store == Store.Tstore)
        {
            targetStore = "t";
        }
        else if (store == Store.SamSung)
        {
            targetStore = "s";
        }

        activity.Call("purchaseItem", targetStore, itemID);
    }

    /// <summary>
    /// The setter does nothing when the value is unchanged. Switching to true immediately flushes a
    /// signature pair that was already buffered.
    /// </summary>
    public bool isAbleReceivePurchase
    {
        set
        {
            if (_isAlbeReceivePurchase == value) return;
            _isAlbeReceivePurchase = value;
            if (_isAlbeReceivePurchase)
            {
                tryBillingAuth();
            }
        }
        get
        {
            return _isAlbeReceivePurchase;
        }
    }

    /// <summary>
    /// The two halves can arrive in either order. Whichever arrives second triggers the hand-off in
    /// tryBillingAuth.
    /// </summary>
    void _SecBillingSignedData(string _signedData)
    {
        signedData = _signedData;
        tryBillingAuth();
    }

    void _SecBillingSignature(string _signature)
    {
        signature = _signature;
        tryBillingAuth();
    }


    void tryBillingAuth()
    {
        // Fires only when both halves are present and receiving is enabled. For example, signature
        // set, signedData empty: nothing happens until signedData arrives.
        if (signature != string.Empty && signedData != string.Empty && isAbleReceivePurchase)
        {
            Debug.Log("signature : " + signature + "\nsignedData : " + signedData);
            if(onPurchaseAuth != null)
            {
                onPurchaseAuth("tryBillingAuth", signedData, signature);    
            }
            // Clears both buffers even when no handler is attached, so each pair is delivered at
            // most once.
            signature = string.Empty;
            signedData = string.Empty;
        }
    }

    void setDeviceInfo(string msg)
    {
        // Expects "deviceName|osVersion|mac". For example, "Nexus|4.1|aa:bb" sets DEVICENAME
        // "Nexus", OSversion "4.1" and MACAddress "aa:bb". Fewer than three parts throws
        // IndexOutOfRangeException.
        string[] doMsg = msg.Split('|');
        OSversion = doMsg[1];
        DEVICENAME = doMsg[0];
        MACAddress = doMsg[2];
        appID = string.Empty;
    }

    void AndroidLog(string newAndroidLog)
    {
        androidLog = newAndroidLog;
    }

    // 결제 성공했을 때 시스템에서 오는 값 처리해 주자.
    void itemPurchase_Complete(string itemID)
    {
        AndroidLog("ItemPurchase :\t" + itemID);

        // Converts the store's item id back to the configured name, or "err" if it is not in the
        // list, before notifying listeners.
        if (onPurchaseSuccess != null)
            onPurchaseSuccess(getItemName(itemID));
    }

    void itemPurchase_Error(string err)
    {
        AndroidLog("itemPurchase_Error :\t" + err);
        if (onPurchaseFail != null)
            onPurchaseFail(err);
    }

    public void kakaoInit()
    {
        // Sends the client id and secret set in the inspector. Start calls this only when
        // isUseKakao is true.
        activity.Call("kakaoInit", KakaoClientID, KakaoClientSceret);
    }

    public void kakaoLogin()
    {
        activity.Call("kakaoLogin");
    }

    public void checkKakaoLogined()
    {
        activity.Call("checkKakaoLogined");
    }

    public void getKakaoFriends()
    {
        // Clears both dictionaries before the request because kakaoFreindsComplete uses Add, which
        // throws on a user_id that is already present.
        appFriendDic.Clear();
        friendDic.Clear();
        activity.Call("getKakaoFriends");
    }

    public void getKakaoMyInfo()
    {
        activity.Call("getMyKakaoInfo");
    }

    public void kakaoLogout()
    {
        activity.Call("kakaoLogout");
    }

    public void kakaoUnregister()
    {
        activity.Call("kakaoUnregister");
    }

    public void kakaoSendMessage(string userID, string msg, string state)
    {
        // The id must be a decimal number that fits in a long. Otherwise long.Parse throws before
        // the activity is called.
        activity.Call("sendKakaoMessage", long.Parse(userID), msg, state);
    }

    public void kakaoSendRoomMessage(string chatroomId, string msg, string state)
    {
        activity.Call("sendKakaoRoomMessage", long.Parse(chatroomId), msg, state);
    }

    public void kakaoGetExecuteStr()
    {
        activity.Call("getExecuteURL");
    }

    private void requestCallback(bool success, KakaoRequest kr)
    {
        requestCallback(success, kr, String.Empty);
    }

    /// <summary>
    /// Success listeners receive only the request kind. The message text reaches only the error
    /// listener.
    /// </summary>
    private void requestCallback(bool success, KakaoRequest kr, string msg)
    {
        if (success)
        {
            if (onKakaoReqComplete != null)
                onKakaoReqComplete(kr);
        }
        else
        {
            if (onKakaoReqError != null)
                onKakaoReqError(kr, msg);
        }
    }

    private void kakaoComplete(string msg)
    {
        // Splits at the first '^'. For "EXECURL^abc", kr is "EXECURL" and str is "abc". A message
        // without '^' makes IndexOf return -1, and Substring(0, -1) throws.
        string kr = msg.Substring(0, msg.IndexOf("^"));
        string str = msg.Substring(msg.IndexOf("^") + 1);

        // An unrecognized prefix falls through the switch and is reported as LOGIN.
        KakaoRequest request = KakaoRequest.LOGIN;

        switch (kr)
        {
            case "MYINFO":
                request = KakaoRequest.MYINFO;
                break;
            case "FRIENDS":
                request = KakaoRequest.FRIENDLIST;
                break;
            case "LOGIN":
                request = KakaoRequest.LOGIN;
                break;
            case "LOGINCHECK":
                request = KakaoRequest.LOGINCHECK;
                break;
            case "LOGOUT":
                request = KakaoRequest.LOGOUT;
                break;
            case "UNREGISTER":
                request = KakaoRequest.UNREGISTER;
                break;
            case "SENDMSG":
                request = KakaoRequest.SENDMSG;
                break;
            case "EXECURL":
                request = KakaoRequest.EXECURL;
                // Only EXECURL keeps its payload. Other kinds pass it on to requestCallback, where
                // the success path drops it.
                kakaoExecuteURL = str;
                break;
        }

        requestCallback(true, request, str);
    }

    private void kakaoError(string msg)
    {
        // Uses the same "KIND^payload" parsing and LOGIN fallback as kakaoComplete, but reports
        // failure with the payload as the error text.
        string kr = msg.Substring(0, msg.IndexOf("^"));
        string str = msg.Substring(msg.IndexOf("^") + 1);

        KakaoRequest request = KakaoRequest.LOGIN;

        switch (kr)
        {
            case "MYINFO":
                request = KakaoRequest.MYINFO;
                break;
            case "FRIENDS":
                request = KakaoRequest.FRIENDLIST;
                break;
            case "LOGIN":
                request = KakaoRequest.LOGIN;
                break;
            case "LOGINCHECK":
                request = KakaoRequest.LOGINCHECK;
                break;
            case "LOGOUT":
                request = KakaoRequest.LOGOUT;
                break;
            case "UNREGISTER":
                request = KakaoRequest.UNREGISTER;
                break;
            case "SENDMSG":
                request = KakaoRequest.SENDMSG;
                break;
            case "EXECURL":
                request = KakaoRequest.EXECURL;
                break;
        }

        requestCallback(false, request, str);
    }

    private void kakaoLoginComplete(string msg)
    {
        LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(msg);
        // The login reply is JSON. Only its access_token field is kept.
        kakaoToken = jsonObj["access_token"].ToString();
        requestCallback(true, KakaoRequest.LOGIN);
    }

    private void kakaoCheckLoginComplete(string msg)
    {
        // Unlike the login reply, the login-check reply is the raw token string, not JSON.
        kakaoToken = msg;
        requestCallback(true, KakaoRequest.LOGINCHECK);
    }

    public void myKakaoInfo(string msg)
    {
        // Saves the raw JSON to PlayerPrefs before parsing it.
        PlayerPrefs.SetString("kakaoMyinfo", msg);
        LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(msg);
        localUser.image_url = jsonObj["profile_image_url"].ToString();
        localUser.nickname = jsonObj["nickname"].ToString();
        localUser.f_Nick = localUser.nickname;
        localUser.userID = jsonObj["user_id"].ToString();
        // The explicit bool conversion throws if message_blocked is not a JSON boolean.
        localUser.messageBlock = (bool)jsonObj["message_blocked"];
        requestCallback(true, KakaoRequest.MYINFO);
    }

    public void kakaoFreindsComplete(string msg)
    {
        PlayerPrefs.SetString("kakaoFreinds", msg);
        LitJson.JsonData jsonObj = LitJson.JsonMapper.ToObject(msg);
        // Both keys must exist in the reply. An entry that is not an array only logs a warning and
        // is skipped.
        LitJson.JsonData appJobj = jsonObj["app_friends_info"];
        LitJson.JsonData Jobj = jsonObj["friends_info"];
        
        if (appJobj.IsArray == false)
        {
            Debug.LogWarning("appFreindList is null");
        }
        if (Jobj.IsArray == false)
        {
            Debug.LogWarning("freindList is null");
        }

        if (appJobj.IsArray)
        {
            for (int i = 0, count = appJobj.Count; i < count; i++)
            {
                KakaoUser kUser = new KakaoUser();

                LitJson.JsonData item = appJobj[i];

                kUser.image_url = item["profile_image_url"].ToString();
                kUser.nickname = item["nickname"].ToString();
                kUser.userID = item["user_id"].ToString();
                kUser.f_Nick = item["friend_nickname"].ToString();
                // An empty friend_nickname falls back to the user's own nickname.
                if (kUser.f_Nick == string.Empty)
                {
                    kUser.f_Nick = kUser.nickname;
                }
                kUser.messageBlock = (bool)item["message_blocked"];


                // A user_id that appears twice in the reply throws ArgumentException here.
                appFriendDic.Add(kUser.userID, kUser);

            }
        }

        if (Jobj.IsArray)
        {
            
            for (int i = 0, count = Jobj.Count; i < count; i++)
            {
                KakaoUser kUser = new KakaoUser();
                
                LitJson.JsonData item = Jobj[i];

                kUser.image_url = item["profile_image_url"].ToString();
                kUser.nickname = item["nickname"].ToString();
                kUser.userID = item["user_id"].ToString();
                kUser.f_Nick = item["friend_nickname"].ToString();
                if (kUser.f_Nick == string.Empty)
                {
                    kUser.f_Nick = kUser.nickname;
                }
                kUser.messageBlock = (bool)item["message_blocked"];
                // Friends are stored separately from app friends, so the same user_id may appear
                // in both dictionaries.
                friendDic.Add(kUser.userID, kUser);

            }
        }

        requestCallback(true, KakaoRequest.FRIENDLIST);
    }

}
