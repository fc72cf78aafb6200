// Stand-in for the Android host: the activity, as the system creates and drives it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
    }

    public class Application : Context
    {
    }

    public class Activity : Context
    {
        private readonly Dictionary<int, View> views = new Dictionary<int, View>();

        public Window Window { get; } = new Window();
        public ScreenOrientation RequestedOrientation { get; set; }
        public (Intent Intent, int RequestCode) StartedForResult { get; private set; }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
        public void PerformRestoreInstanceState(Bundle savedInstanceState) => OnRestoreInstanceState(savedInstanceState);
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void SetContentView(int layoutResID) => views.Clear();

        /// <summary>
        /// A missing id gets a new view that is kept for later lookups, while Android's
        /// FindViewById returns null for an id not in the content view.
        /// </summary>
        public T FindViewById<T>(int id) where T : View, new()
        {
            if (!views.TryGetValue(id, out var view))
                views[id] = view = new T();
            return (T)view;
        }

        /// <summary>
        /// Only records the intent and code and prints them, while Android starts the activity.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartedForResult = (intent, requestCode);
            Console.WriteLine($"activity for result {requestCode}: {intent}");
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
