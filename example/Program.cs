// The host's part without Android: starts the launcher activity, then acts for the page, the user
// and the system, a line of standard input at a time (see README.md).
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

/// <summary>
/// Receives what the app's chrome client hands back to the page and prints it as a "page:" line. Of
/// a file result only the first URI is shown, and anything that is not a URI array, such as null
/// after a cancel, prints "null".
/// </summary>
class Page : Java.Lang.Object, IValueCallback, WebChromeClient.ICustomViewCallback
{
    public void OnReceiveValue(object value) =>
        Console.WriteLine("page: file " + (value is Android.Net.Uri[] files ? files[0] : "null"));
    public void OnCustomViewHidden() => Console.WriteLine("page: left full screen");

    /// <summary>
    /// Picks the first type in the app's assembly whose Activity attribute has MainLauncher set,
    /// builds it with its parameterless constructor and runs its create step; a null state means a
    /// first start, a bundle means recreation.
    /// </summary>
    static Activity Launch(Bundle state)
    {
        var activity = (Activity)Activator.CreateInstance(typeof(LanriRel.Resource).Assembly.GetTypes()
            .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
        activity.PerformCreate(state);
        return activity;
    }

    static void Main()
    {
        var activity = Launch(null);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // At most three parts, so in "js NoticePopup Saved again" the text "Saved again" stays
            // one argument; arg is null for a bare command.
            var words = line.Split(' ', 3);
            var arg = words.ElementAtOrDefault(1);
            // Looked up on every line because "rotate" replaces the activity.
            var web = activity.FindViewById<WebView>(LanriRel.Resource.Id.webview);
            var decor = (FrameLayout)activity.Window.DecorView;
            switch (words[0])
            {
                case "js":
                    var result = web.CallFromPage("Android", arg, words.Skip(2).ToArray());
                    if (result != null) Console.WriteLine("page: " + result);
                    break;
                case "link": web.FollowLink(arg); break;
                case "key":
                    var code = Enum.Parse<Keycode>(arg);
                    Console.WriteLine("handled: " + activity.OnKeyDown(code, new KeyEvent(KeyEventActions.Down, code)));
                    break;
                case "upload":
                    web.WebChromeClient.OnShowFileChooser(web, new Page(), null);
                    // Answers the request the chooser just started; with no path it reports a
                    // cancel with no intent.
                    activity.DispatchActivityResult(activity.StartedForResult.RequestCode, arg == null ? Result.Canceled : Result.Ok,
                        arg == null ? null : new Intent { Data = Android.Net.Uri.Parse(arg) });
                    break;
                case "video":
                case "exitvideo":
                    if (words[0] == "video") web.WebChromeClient.OnShowCustomView(new View(), new Page());
                    else web.WebChromeClient.OnHideCustomView();
                    Console.WriteLine($"decor: {decor.ChildCount} views, flags {(SystemUiFlags)decor.SystemUiVisibility}");
                    break;
                // dynamic because this method belongs to the app's activity type, not to Activity.
                case "next": ((dynamic)activity).SimulateClickNextAsync(); break;
                case "rotate":
                    var state = new Bundle();
                    activity.PerformSaveInstanceState(state);
                    activity = Launch(state);
                    activity.PerformRestoreInstanceState(state);
                    break;
                case "wait": Thread.Sleep(int.Parse(arg)); break;
            }
        }
    }
}
