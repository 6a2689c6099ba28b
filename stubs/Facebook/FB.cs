// Stand-in for the Facebook SDK (Facebook.Unity): sign-in that is never logged in. Init succeeds (the SDK is there) and
// calls back at once; a log-in ends cancelled, an app request ends cancelled, a Graph API call ends with an error;
// log-out, app activation and app events are no-ops.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class AppEventName
    {
        public const string ViewedContent = "fb_mobile_content_view";
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; } = new Dictionary<string, object>();
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }

        internal static Result Cancel() => new Result
        {
            Cancelled = true,
            ResultDictionary = new Dictionary<string, object> { { "cancelled", true } },
            RawResult = "{\"cancelled\":true}"
        };

        internal static Result Fail(string error) => new Result { Error = error, RawResult = "" };
    }

    public static class FB
    {
        static FB() { StandIn.Resetting += () => IsInitialized = false; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        /// <summary>
        /// onHideUnity and authResponse are ignored here; in the Facebook SDK, onHideUnity is
        /// called when its dialogs cover or uncover the app.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }
        public static void LogOut() { }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            callback?.Invoke(Result.Cancel());

        public static void AppRequest(string message, IEnumerable<object> filters = null, string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            callback?.Invoke(Result.Cancel());

        /// <summary>
        /// No request is sent and query, method and formData are ignored; the Facebook SDK sends
        /// them to the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null) =>
            callback?.Invoke(Result.Fail("Not logged in to Facebook"));

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }
    }
}

// Namespaces the code names in using directives only.
namespace Facebook.Unity.Mobile
{
    interface IMobileFacebook { }
}

namespace Facebook.MiniJSON
{
    static class Json { }
}
