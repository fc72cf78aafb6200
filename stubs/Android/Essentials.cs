// Stand-in for Xamarin.Essentials, whose package does not work outside Android. Speech writes its
// text as a console line and lasts about as long as saying it.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity;

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            if (Platform.CurrentActivity == null)
                throw new InvalidOperationException("Platform.Init was not called.");
            Console.WriteLine("speech: " + text);
            return Task.Delay(text.Length * 60, cancelToken);
        }
    }
}
