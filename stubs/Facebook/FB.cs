// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service: initialisation succeeds, but no
// one is ever signed in: a login answers "cancelled", there is no access token, and a canvas payment answers an
// error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IPayResult : IResult
    {
    }

    internal class Result : ILoginResult, IPayResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public string RawResult { get; internal set; }
        public AccessToken AccessToken { get; internal set; }
    }

    /// <summary>The signed-in user's token; there is none here.</summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public string UserId { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] initialized (no user can sign in)");
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>The login dialog cannot be shown, so the result is a cancelled login.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("[Facebook] login refused: cancelled");
            if (callback != null) callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static class Canvas
        {
            /// <summary>Payments are not available; the answer is an error.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Debug.Log("[Facebook] payment refused: " + product);
                if (callback != null) callback(new Result { Error = "Payments are not available", RawResult = "{\"error\":\"Payments are not available\"}" });
            }
        }
    }
}
