// Stand-in for the Android host's WebView: it fetches and draws nothing, writes each page load as a
// console line, and acts for the page (FollowLink, CallFromPage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Views;
using Java.Interop;

namespace Android.Webkit
{
    public enum CacheModes { CacheElseNetwork = 1 }

    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public string UserAgentString { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public CacheModes CacheMode { get; set; }
        /// <summary>
        /// Zoom, multiple-window and app-cache settings are accepted and dropped, unlike Android,
        /// which applies them.
        /// </summary>
        public void SetSupportZoom(bool support) { }
        public void SetSupportMultipleWindows(bool support) { }
        public void SetAppCacheEnabled(bool flag) { }
        public void SetAppCacheMaxSize(long appCacheMaxSize) { }
        public void SetAppCachePath(string appCachePath) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public interface ICustomViewCallback
        {
            void OnCustomViewHidden();
        }

        public class FileChooserParams : Java.Lang.Object
        {
        }

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
    }

    public class WebView : View
    {
        private List<string> history = new List<string>();
        private int current = -1;
        private readonly Dictionary<string, object> interfaces = new Dictionary<string, object>();

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url => current < 0 ? null : history[current];

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void LoadUrl(string url)
        {
            history = history.Take(current + 1).Append(url).ToList();
            current++;
            Console.WriteLine("webview: " + url);
        }

        public void GoBack()
        {
            if (current <= 0) return;
            current--;
            Console.WriteLine("webview: " + Url);
        }

        public void SaveState(Bundle outState) => outState.Values["webview"] = (history.ToList(), current);

        /// <summary>
        /// A bundle without saved state throws here, while Android's RestoreState returns null.
        /// </summary>
        public void RestoreState(Bundle inState)
        {
            (history, current) = ((List<string>, int))inState.Values["webview"];
            Console.WriteLine("webview: " + Url);
        }

        /// <summary>
        /// The script is printed but never run, and the result callback is never called, unlike
        /// Android, which runs it and passes its result.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Console.WriteLine("script: " + script);

        public void FollowLink(string url)
        {
            if (WebViewClient?.ShouldOverrideUrlLoading(this, url) != true) LoadUrl(url);
        }

        // window.<name>.<method>(args) reaches only methods marked [JavascriptInterface] and [Export].
        public object CallFromPage(string name, string method, params object[] args)
        {
            var target = interfaces[name];
            return target.GetType().GetMethods().First(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null
                && m.GetCustomAttribute<ExportAttribute>()?.Name == method).Invoke(target, args);
        }
    }
}
