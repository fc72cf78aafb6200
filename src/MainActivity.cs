/*
 * Hosts one WebView that loads a fixed site and gives its pages a JavaScript bridge named
 * "Android" for text-to-speech, toasts, a counter and stopping speech. OnCreate configures the
 * view. It installs a WebViewClient that loads intercepted URLs in the same view and resets the
 * counter, and a WebChromeClient that handles fullscreen video and file inputs. The file picker
 * flow spans two objects: the chrome client stores the page's callback in mUploadMessage and
 * starts a chooser, then OnActivityResult delivers the picked URI and clears it. Speech state
 * lives in SpeakTASK and SpeechTokenSource, which are replaced on each speak call.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using System.Threading;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace LanriRel
{
    [Activity(Label = "@string/app_name",  Icon = "@mipmap/favicon", Theme = "@style/Theme.Design.NoActionBar", MainLauncher = true, Name = "dravolia.com.mainactivity")]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Static so WebClient can reach it through the class; it holds the view of whichever
        /// instance last ran OnCreate.
        /// </summary>
        public static WebView webView;
        /// <summary>
        /// Incremented from page script through AddStack and reset to zero by WebClient on each
        /// intercepted navigation.
        /// </summary>
        public int AddStacked = 0;
        public bool Speaking = false;
        private Task SpeakTASK;

        /// <summary>
        /// Pending file chooser callback, set in OnShowFileChooser and consumed once in
        /// OnActivityResult.
        /// </summary>
        public IValueCallback mUploadMessage;
        /// <summary>
        /// Shared by the chooser launch in the chrome client and the request code check in
        /// OnActivityResult.
        /// </summary>
        static int FILECHOOSER_RESULTCODE = 1;

        /// <summary>
        /// Replaced with a fresh source on each speak, so StopSpeaking cancels only the latest
        /// utterance.
        /// </summary>
        public CancellationTokenSource SpeechTokenSource = new CancellationTokenSource();


        /// <summary>
        /// Registered under the name "Android", so page script calls these members as
        /// Android.SpeakTextAndroid(...) and so on; only members marked JavascriptInterface are
        /// reachable from script.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            public MainActivity mainActivity;

            public WebAppInterface(MainActivity activity)
            {
                mainActivity = activity;
            }

            [Android.Webkit.JavascriptInterface]
            [Export("SpeakTextAndroid")]
            public void SpeakTextAndroid(string Message)
            {
                // Returns right after speech starts, since the task is not awaited; script can
                // poll CheckIsSpeaking to learn when it ends.
                mainActivity.SpeakNowDefaultSettings(Message.ToString());
            }

            [Android.Webkit.JavascriptInterface]
            [Export("CheckIsSpeaking")]
            public bool CheckIsSpeaking()
            {
                return mainActivity.IsSpeaking();
            }

            [Android.Webkit.JavascriptInterface]
            [Export("AddStack")]
            public bool AddStack()
            {
                mainActivity.AddStacked = mainActivity.AddStacked + 1;
                return true;
            }

            [Android.Webkit.JavascriptInterface]
            [Export("NoticePopup")]
            public void NoticePopup(string Notice)
            {
                // Shows the page-supplied text as a short toast over the activity.
                Toast.MakeText(mainActivity, Notice, ToastLength.Short).Show();
            }

            public bool IsSpeakingSpeakTextAndroid(string Text) { return true; }

            [Android.Webkit.JavascriptInterface]
            [Export("CheckStopSpeaking")]
            public void CheckStopSpeaking()
            {
                mainActivity.StopSpeaking();
            }
        }
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back is always consumed and sent to the WebView's history. Other keys return false
            // without calling the base handler.
            if (e.KeyCode == Keycode.Back)
            {
                webView.GoBack();
                return true;
            }
            return false;
        }
        public bool IsSpeaking()
        {
            // Before any speech has started this reports false; afterwards it reports true until
            // the task completes by finishing, cancellation or error.
            if (SpeakTASK == null) { return false; }
            return !SpeakTASK.IsCompleted;
        }
        public void StopSpeaking()
        {
            try
            {
                // Returns early when already cancelled, so repeated stop calls do nothing more;
                // exceptions from Cancel are swallowed.
                if (SpeechTokenSource == null) { return; }
                if (SpeechTokenSource.IsCancellationRequested) { return; }
                SpeechTokenSource.Cancel();
            }
            catch { }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // WebView history goes into the same bundle that OnCreate and OnRestoreInstanceState
            // later receive.
            webView.SaveState(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        public void SimulateClickNextAsync()
        {
            // If the page has no element with this class, indexing gives undefined and the click
            // fails inside the page; no result comes back because the callback is null.
            var script = "document.getElementsByClassName('swiper-button-next')[0].click();";
            webView.EvaluateJavascript(script, null);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Restores the history saved above after OnCreate has built the view without loading
            // the site.
            webView.RestoreState(savedInstanceState);
            base.OnRestoreInstanceState(savedInstanceState);
        }
        public void SpeakNowDefaultSettings(string Message)
        {
            // The previous source is replaced without being cancelled.
            SpeechTokenSource = new CancellationTokenSource();
            Speaking = true;
            // The task is kept so IsSpeaking can check whether it has completed.
            SpeakTASK = TextToSpeech.SpeakAsync(Message, SpeechTokenSource.Token);
            Speaking = false;
        }
        void loadWebsite()
        {
            webView.LoadUrl("https://dravolia.com");
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must run before Essentials APIs such as TextToSpeech are used from the bridge.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);


            SetContentView(Resource.Layout.activity_main);
            webView = FindViewById<WebView>(Resource.Id.webview);
            webView.Settings.JavaScriptEnabled = true;
            // Replaces the WebView's default user agent for every request.
            webView.Settings.UserAgentString = "Mozilla/5.0 (Linux; Android 8.0.0;) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/80.0.3987.99 Mobile Safari/537.36";
            // Installed before loadWebsite, so link navigations from the first page already reach
            // ShouldOverrideUrlLoading.
            webView.SetWebViewClient(new WebClient(this));

            // Uses the MainActivity overload, so WebViewActivity is set; the Context-only
            // constructor leaves it null.
            CustomWebChromeClient customWebChromeClient = new CustomWebChromeClient(this);
            webView.SetWebChromeClient(customWebChromeClient);
            webView.Settings.SetSupportZoom(true);
            webView.Settings.SetSupportMultipleWindows(false);
            webView.Settings.AllowFileAccess = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.AllowContentAccess = true;
            webView.Settings.AllowFileAccessFromFileURLs = false;
            webView.Settings.SetAppCacheEnabled(true);
            // Cached resources are used when present, even if expired, and the network only
            // otherwise.
            webView.Settings.CacheMode = CacheModes.CacheElseNetwork;
            webView.Settings.AllowUniversalAccessFromFileURLs = false;
            webView.Settings.SetAppCacheMaxSize(8388608);
            webView.Settings.SetAppCachePath("/data/data/com.dravolia/cache");
            webView.Settings.SetAppCacheEnabled(true);
            // Added before the first load so the site's script can see the bridge.
            webView.AddJavascriptInterface(new WebAppInterface(this), "Android");
            // On recreation the saved history is restored in OnRestoreInstanceState instead of
            // reloading the site.
            if (savedInstanceState == null)
            {
                loadWebsite();
            }

        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == FILECHOOSER_RESULTCODE)
            {
                // A result with no pending callback is ignored.
                if (null == mUploadMessage)
                    return;
                // A cancelled pick or missing intent delivers null, which tells the WebView no
                // file was chosen; otherwise the single picked URI is sent.
                Android.Net.Uri[] result = data == null || resultCode != Result.Ok ? null : new Android.Net.Uri[] { data.Data };
                try
                {
                    mUploadMessage.OnReceiveValue(result);
                }
                catch { }
                // Cleared so a later result cannot reach a callback that was already answered.
                mUploadMessage = null;
            }
            base.OnActivityResult(requestCode, resultCode, data);

        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards permission results so Essentials can finish its pending permission
            // requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Shows fullscreen HTML video by attaching the supplied view to the activity's decor view,
        /// and answers file inputs with a system chooser.
        /// </summary>
        public class CustomWebChromeClient : WebChromeClient
        {
            private MainActivity WebViewActivity;
            /// <summary>
            /// Non-null while a fullscreen view is shown; show and hide both use it as the state
            /// flag.
            /// </summary>
            private View mCustomView;
            private ICustomViewCallback mCustomViewCallback;
            protected FrameLayout mFullscreenContainer;
            private Android.Content.PM.ScreenOrientation mOriginalOrientation;
            private StatusBarVisibility mOriginalSystemUiVisibility;
            Context activity;
            public CustomWebChromeClient(Context activiy)
            {
                activity = activiy;
            }
            /// <summary>
            /// Returns null when no fullscreen view is shown, otherwise decodes the video_poster
            /// drawable.
            /// </summary>
            public Bitmap getDefaultVideoPoster()
            {
                if (mCustomView == null)
                {
                    return null;
                }
                return BitmapFactory.DecodeResource(activity.Resources, Resource.Drawable.video_poster);
            }
            public override void OnHideCustomView()
            {
                ((FrameLayout)WebViewActivity.Window.DecorView).RemoveView(this.mCustomView);
                this.mCustomView = null;
                // Puts back the system UI flags and orientation captured in OnShowCustomView, then
                // tells the WebView the view is gone.
                WebViewActivity.Window.DecorView.SystemUiVisibility = mOriginalSystemUiVisibility;
                WebViewActivity.RequestedOrientation = this.mOriginalOrientation;
                this.mCustomViewCallback.OnCustomViewHidden();
                this.mCustomViewCallback = null;
            }

            public override void OnShowCustomView(View paramView, ICustomViewCallback paramCustomViewCallback)
            {
                // A second show request while a view is up hides the current view and does not
                // show the new one.
                if (this.mCustomView != null)
                {
                    OnHideCustomView();
                    return;
                }
                this.mCustomView = paramView;
                // Saved before anything changes so OnHideCustomView can restore them.
                this.mOriginalSystemUiVisibility = WebViewActivity.Window.DecorView.SystemUiVisibility;
                this.mOriginalOrientation = WebViewActivity.RequestedOrientation;
                this.mCustomViewCallback = paramCustomViewCallback;
                ((FrameLayout)WebViewActivity.Window.DecorView).AddView(this.mCustomView, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                // Hides the status and navigation bars and lets the layout extend under them;
                // immersive sticky brings the bars back only briefly after a swipe.
                WebViewActivity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky);
            }


            /// <summary>
            /// OnCreate passes a MainActivity, so this overload sets WebViewActivity, and activity
            /// through the Context overload.
            /// </summary>
            public CustomWebChromeClient(MainActivity activity) : this((Context)activity)
            {
                this.WebViewActivity = activity;
            }
            public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
            {
                // Overwrites any earlier pending callback; OnActivityResult answers it under
                // FILECHOOSER_RESULTCODE.
                WebViewActivity.mUploadMessage = filePathCallback;
                var i = new Intent(Intent.ActionGetContent);
                i.AddCategory(Intent.CategoryOpenable);
                // Accepts any MIME type; the accept types and other options in fileChooserParams
                // are not applied.
                i.SetType("*/*");
                WebViewActivity.StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), FILECHOOSER_RESULTCODE);
                // True tells the WebView this client will invoke the callback later.
                return true;
            }
        }
        public class WebClient : WebViewClient
        {
            private MainActivity mainActivity;

            public WebClient(MainActivity activity)
            {
                this.mainActivity = activity;
            }
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Every intercepted URL resets the counter and is loaded in the same view through
                // the static field, so no other app handles it.
                mainActivity.AddStacked = 0;
                MainActivity.webView.LoadUrl(url);
                return true;
            }
        }
        /// <summary>
        /// Holds a Context and defines no members that script can call.
        /// </summary>
        public class JavaScriptInterface : Java.Lang.Object
        {
            Context activity;
            public JavaScriptInterface(Context activiy)
            {
                activity = activiy;
            }
        }
    }
}
