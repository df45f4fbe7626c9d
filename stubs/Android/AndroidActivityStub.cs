// Stands in for the Android player activity (com.unity3d.player.UnityPlayer.currentActivity) and the
// plug-ins it carries: messenger sign-in, profile, friends, launch link and messages; device info; the
// store. Each call is answered a frame later, as the plug-in does, by SendMessage to the PandoraManager
// object with the method the plug-in calls back. The profile and friends are the game's own sample
// data (KAKAOTESTDATA). The store answers unpaid; only a test's own AnswerPaidForTest makes it pay.
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class UnityPlayer
{
    public static AndroidActivityStub currentActivity
    {
        get { return AndroidActivityStub.current; }
    }
}

public class AndroidActivityStub
{
    /// <summary>
    /// The link the messenger opened the game with, answered once to getExecuteURL (a launch is handed
    /// over once; later asks get empty until the next launch); empty when the game was started on its
    /// own. A chat-room launch is e.g. "kakao://exec?chatRoomId=123&clientToken=abc&title=Room".
    /// </summary>
    public static string executeURL = string.Empty;

    private static AndroidActivityStub _current;
    private static int paidForTest = 0;
    private static readonly RSA storeKey = RSA.Create(2048);

    private bool loggedIn = false;
    private string accessToken = string.Empty;

    public static AndroidActivityStub current
    {
        get
        {
            if (_current == null) _current = new AndroidActivityStub();
            return _current;
        }
    }

    /// <summary>
    /// A fresh activity (signed out), no launch link, no paid purchase armed.
    /// </summary>
    public static void Reset()
    {
        _current = null;
        executeURL = string.Empty;
        paidForTest = 0;
    }

    /// <summary>
    /// TEST ONLY: the next purchase is answered paid, with signed order data.
    /// </summary>
    public static void AnswerPaidForTest()
    {
        paidForTest++;
    }

    /// <summary>
    /// Checks purchase data against the store's signature (Base64 RSA SHA1), as a game server does.
    /// </summary>
    public static bool VerifyPurchase(string signedData, string signature)
    {
        return storeKey.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature),
            HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
    }

    // ---- messenger

    public void kakaoInit(string clientID, string clientSecret)
    {
        Debug.Log("[activity] kakaoInit " + clientID);
    }

    public void checkKakaoLogined()
    {
        EngineHost.Later(() =>
        {
            if (loggedIn) Send("kakaoCheckLoginComplete", accessToken);
            else Send("kakaoError", "LOGINCHECK^not logged in");
        });
    }

    public void kakaoLogin()
    {
        EngineHost.Later(() =>
        {
            loggedIn = true;
            accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            KakaoToken token = new KakaoToken();
            token.access_token = accessToken;
            Send("kakaoLoginComplete", LitJson.JsonMapper.ToJson(token));
        });
    }

    public void getMyKakaoInfo()
    {
        AnswerLoggedIn("MYINFO", "myKakaoInfo", KAKAOTESTDATA.MYINFO);
    }

    public void getKakaoFriends()
    {
        AnswerLoggedIn("FRIENDS", "kakaoFreindsComplete", KAKAOTESTDATA.FRIENDSDATA);
    }

    public void getExecuteURL()
    {
        string url = executeURL;
        executeURL = string.Empty;
        EngineHost.Later(() => Send("kakaoComplete", "EXECURL^" + url));
    }

    public void sendKakaoMessage(long userID, string msg, string state)
    {
        Debug.Log("[messenger] to user " + userID + " (" + state + "): " + msg);
        AnswerLoggedIn("SENDMSG", "kakaoComplete", "SENDMSG^" + userID);
    }

    public void sendKakaoRoomMessage(long chatroomID, string msg, string state)
    {
        Debug.Log("[messenger] to chat room " + chatroomID + " (" + state + "): " + msg);
        AnswerLoggedIn("SENDMSG", "kakaoComplete", "SENDMSG^" + chatroomID);
    }

    public void kakaoLogout()
    {
        SignOut("LOGOUT");
    }

    public void kakaoUnregister()
    {
        SignOut("UNREGISTER");
    }

    private void SignOut(string request)
    {
        EngineHost.Later(() =>
        {
            loggedIn = false;
            accessToken = string.Empty;
            Send("kakaoComplete", request + "^");
        });
    }

    private void AnswerLoggedIn(string request, string method, string arg)
    {
        EngineHost.Later(() =>
        {
            if (loggedIn) Send(method, arg);
            else Send("kakaoError", request + "^not logged in");
        });
    }

    // ---- device

    public void getDeviceInfo()
    {
        string mac = string.Empty;
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            byte[] b = ni.GetPhysicalAddress().GetAddressBytes();
            if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && b.Length == 6)
            {
                mac = BitConverter.ToString(b).Replace('-', ':');
                break;
            }
        }
        string info = Environment.MachineName + "|" + Environment.OSVersion.Version + "|" + mac;
        EngineHost.Later(() => Send("setDeviceInfo", info));
    }

    public void echoMessage(string message)
    {
        Debug.Log("[activity] " + message);
    }

    // ---- store

    public void setMyPublicKey(string key) { Debug.Log("[store] public key set"); }
    public void initGoogleIAP(string appID) { Debug.Log("[store] init g " + appID); }
    public void initTstoreIAP(string appID) { Debug.Log("[store] init t " + appID); }
    public void initSamsungIAP(string appID) { Debug.Log("[store] init s " + appID); }
    public void restoreIAP(string store) { Debug.Log("[store] restore " + store + ": nothing pending"); }
    public void confirmNotification(string notifyIDs) { Debug.Log("[store] confirmed " + notifyIDs); }

    public void purchaseItem(string store, string itemID)
    {
        bool paid = TakePaid();
        EngineHost.Later(() =>
        {
            if (paid) Send("itemPurchase_Complete", itemID);
            else Send("itemPurchase_Error", "not paid: " + itemID);
        });
    }

    public void googlePurchaseItem(string itemID, string auth)
    {
        bool paid = TakePaid();
        EngineHost.Later(() =>
        {
            if (!paid)
            {
                Send("itemPurchase_Error", "not paid: " + itemID);
                return;
            }
            string data = "{\"orders\":[{\"orderId\":\"" + NewID() + "\",\"notificationId\":\"" + NewID()
                + "\",\"productId\":\"" + itemID + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                + ",\"purchaseState\":0}]}";
            string signature = Convert.ToBase64String(storeKey.SignData(Encoding.UTF8.GetBytes(data),
                HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            Send("_SecBillingSignedData", data);
            Send("_SecBillingSignature", signature);
        });
    }

    private static bool TakePaid()
    {
        if (paidForTest == 0) return false;
        paidForTest--;
        return true;
    }

    private static string NewID()
    {
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
    }

    private static void Send(string method, string arg)
    {
        GameObject go = GameObject.Find("PandoraManager");
        if (go == null)
        {
            Debug.LogWarning("[activity] no PandoraManager for " + method);
            return;
        }
        go.SendMessage(method, arg);
    }
}
