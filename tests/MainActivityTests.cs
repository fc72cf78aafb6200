/*
 * Drives MainActivity through the stubs, starting a fresh activity in each test. Each test acts as
 * the page through the bridge's exported methods, as the user through links and keys, and as the
 * system through lifecycle steps, chooser results and full-screen requests. Checks read the
 * WebView, the decor view, activity fields and the console text captured for the test. Because
 * MainActivity.webView is static, every helper works on the view of the most recently started
 * activity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LanriRel;
using Xunit;

// MainActivity.webView is static: these tests stay in one class, so they never run in parallel.
public class MainActivityTests
{
    const string Site = "https://dravolia.com";

    /// <summary>
    /// Records what the chrome client hands back: each file result in order, and how many times
    /// full screen was left.
    /// </summary>
    class Page : Java.Lang.Object, IValueCallback, WebChromeClient.ICustomViewCallback
    {
        public List<object> Files = new List<object>();
        public int LeftFullScreen;
        public void OnReceiveValue(object value) => Files.Add(value);
        public void OnCustomViewHidden() => LeftFullScreen++;
    }

    static MainActivity Start(Bundle savedInstanceState = null)
    {
        var activity = new MainActivity();
        activity.PerformCreate(savedInstanceState);
        return activity;
    }

    static WebView Web => MainActivity.webView;

    /// <summary>
    /// Calls the method whose Export name matches on the object registered as "Android"; an unknown
    /// name or method throws.
    /// </summary>
    static object Call(string method, params object[] args) => Web.CallFromPage("Android", method, args);

    static bool Key(Activity activity, Keycode code) => activity.OnKeyDown(code, new KeyEvent(KeyEventActions.Down, code));

    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test reads only the output it wrote.
    /// </summary>
    public MainActivityTests() => Console.SetOut(output);

    [Fact]
    public void OpensTheSiteWithScriptAndTheBridge()
    {
        var activity = Start();
        var settings = Web.Settings;
        Assert.Equal(Site, Web.Url);
        Assert.True(settings.JavaScriptEnabled);
        Assert.Contains("Mobile Safari", settings.UserAgentString);
        Assert.Equal(CacheModes.CacheElseNetwork, settings.CacheMode);
        Assert.Equal(false, Call("CheckIsSpeaking"));

        // Created from a saved bundle without a restore step, the activity is expected not to load
        // the site, so the view has no URL.
        var state = new Bundle();
        activity.PerformSaveInstanceState(state);
        Start(state);
        Assert.Null(Web.Url);
    }

    [Fact]
    public void LinksLoadInTheAppAndResetTheCount()
    {
        var activity = Start();
        Call("AddStack");
        Web.FollowLink(Site + "/a");
        Assert.Equal(Site + "/a", Web.Url);
        Assert.Equal(0, activity.AddStacked);
    }

    [Fact]
    public void BackGoesBackAndIsAlwaysConsumed()
    {
        var activity = Start();
        Web.FollowLink(Site + "/a");
        // The first Back leaves /a; the second, on the first page, moves nothing yet still reports
        // the key as handled, while Menu is left to the system.
        Assert.True(Key(activity, Keycode.Back));
        Assert.Equal(Site, Web.Url);
        Assert.True(Key(activity, Keycode.Back));
        Assert.Equal(Site, Web.Url);
        Assert.False(Key(activity, Keycode.Menu));
    }

    [Fact]
    public void SpeechRunsUntilStoppedAndANewOneIsNotBlocked()
    {
        Start();
        // Twenty copies of a 14-character phrase give 280 characters, which the stub speaks for
        // 280 × 60 = 16800 ms.
        var text = string.Concat(System.Linq.Enumerable.Repeat("Good morning. ", 20));
        Call("SpeakTextAndroid", text);
        Assert.Equal(true, Call("CheckIsSpeaking"));
        Call("CheckStopSpeaking");
        Call("CheckStopSpeaking");
        // Stopping twice must not throw, and the flag must clear within 2 s, well before the
        // speech would end on its own.
        Assert.True(SpinWait.SpinUntil(() => !(bool)Call("CheckIsSpeaking"), 2000));

        Call("SpeakTextAndroid", text);
        Assert.Equal(true, Call("CheckIsSpeaking"));
        Call("CheckStopSpeaking");
    }

    [Fact]
    public void AddStackCountsThePagesCalls()
    {
        var activity = Start();
        Call("AddStack");
        Assert.Equal(true, Call("AddStack"));
        Assert.Equal(2, activity.AddStacked);
    }

    [Fact]
    public void NoticePopupShowsAToast()
    {
        Start();
        Call("NoticePopup", "Saved");
        Assert.Contains("toast: Saved", output.ToString());
    }

    [Fact]
    public void FileUploadReachesThePageOnceAndADismissalGivesNull()
    {
        var activity = Start();
        var page = new Page();
        var file = Android.Net.Uri.Parse("content://media/1");
        Assert.True(Web.WebChromeClient.OnShowFileChooser(Web, page, null));
        var (chooser, requestCode) = activity.StartedForResult;
        Assert.Equal(Intent.ActionGetContent, chooser.Target.Action);
        Assert.Contains(Intent.CategoryOpenable, chooser.Target.Categories);
        Assert.Equal("*/*", chooser.Target.Type);
        activity.DispatchActivityResult(requestCode, Result.Ok, new Intent { Data = file });
        // A second result for the same request must not reach the page again: the page holds one
        // entry, an array with the file.
        activity.DispatchActivityResult(requestCode, Result.Ok, new Intent { Data = file });
        Assert.Equal(new object[] { new[] { file } }, page.Files);

        // Reuses the first request code, so the activity is expected to ask with the same code
        // each time; a cancel then gives the page null.
        Web.WebChromeClient.OnShowFileChooser(Web, page, null);
        activity.DispatchActivityResult(requestCode, Result.Canceled, new Intent());
        Assert.Null(page.Files[1]);
    }

    [Fact]
    public void VideoGoesFullScreenAndASecondRequestLeavesIt()
    {
        var activity = Start();
        var page = new Page();
        var chrome = (MainActivity.CustomWebChromeClient)Web.WebChromeClient;
        var decor = (FrameLayout)activity.Window.DecorView;
        var before = decor.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
        var orientation = activity.RequestedOrientation;
        Assert.Null(chrome.getDefaultVideoPoster());

        chrome.OnShowCustomView(new View(), page);
        Assert.Equal(1, decor.ChildCount);
        Assert.True(((SystemUiFlags)decor.SystemUiVisibility).HasFlag(SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky));
        Assert.NotNull(chrome.getDefaultVideoPoster());

        // The orientation changes while in full screen. A second show request is then expected to
        // leave full screen: the view is removed, flags and orientation return to their values
        // from before entering, not the one set meanwhile, and the page is told once.
        activity.RequestedOrientation = (Android.Content.PM.ScreenOrientation)1;
        chrome.OnShowCustomView(new View(), page);
        Assert.Equal(0, decor.ChildCount);
        Assert.Equal(before, decor.SystemUiVisibility);
        Assert.Equal(orientation, activity.RequestedOrientation);
        Assert.Equal(1, page.LeftFullScreen);
        Assert.Null(chrome.getDefaultVideoPoster());
    }

    [Fact]
    public void RecreationKeepsThePageHistory()
    {
        var activity = Start();
        Web.FollowLink(Site + "/a");
        Web.FollowLink(Site + "/b");
        var state = new Bundle();
        activity.PerformSaveInstanceState(state);
        activity = Start(state);
        // Same order as the system: create with the bundle, then restore, after which Back steps
        // to /a.
        activity.PerformRestoreInstanceState(state);
        Assert.Equal(Site + "/b", Web.Url);
        Key(activity, Keycode.Back);
        Assert.Equal(Site + "/a", Web.Url);
    }

    [Fact]
    public void NextClicksTheFirstSwiperButton()
    {
        var activity = Start();
        activity.SimulateClickNextAsync();
        Assert.Contains("script: document.getElementsByClassName('swiper-button-next')[0].click();", output.ToString());
    }
}
