// Stand-in for the Android host: the small types that the app takes from it, namespace by namespace.
// What a device would show is written as a console line.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Interop
{
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;
        private Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Res.Resources Resources { get; } = new Res.Resources();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; }
        public ICollection<string> Categories { get; } = new List<string>();
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public Intent Target { get; private set; }

        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent("android.intent.action.CHOOSER") { Target = target };

        public override string ToString() =>
            Target != null ? "chooser for " + Target : $"{Action} {string.Join(" ", Categories)} {Type}";
    }
}

namespace Android.Content.PM
{
    public enum Permission { }
    public enum ScreenOrientation { }
}

namespace Android.Content.Res
{
    public class Configuration
    {
    }

    public class Resources
    {
    }
}

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Returns an empty bitmap for any id, while Android decodes the resource and gives null
        /// when it cannot.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap();
    }
}

namespace Android.Views
{
    public enum Keycode { Back = 4, Menu = 82 }
    public enum KeyEventActions { Down = 0 }
    public enum StatusBarVisibility { }

    [Flags]
    public enum SystemUiFlags
    {
        Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024, ImmersiveSticky = 4096
    }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>
        /// The action is dropped here, while Android's KeyEvent keeps it.
        /// </summary>
        public KeyEvent(KeyEventActions action, Keycode code) { KeyCode = code; }
        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }

    public class ViewGroup : View
    {
        public class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }

    public class Window
    {
        public View DecorView { get; } = new Android.Widget.FrameLayout();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }

    public class FrameLayout : Android.Views.View
    {
        private readonly List<Android.Views.View> children = new List<Android.Views.View>();

        public int ChildCount => children.Count;
        /// <summary>
        /// The layout parameters are ignored here, while Android applies them to the child.
        /// </summary>
        public void AddView(Android.Views.View child, LayoutParams layoutParams) => children.Add(child);
        public void RemoveView(Android.Views.View view) => children.Remove(view);

        public class LayoutParams
        {
            public LayoutParams(int width, int height) { }
        }
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;
        private Toast(string text) { this.text = text; }
        /// <summary>
        /// The duration is ignored, and Show only writes a console line instead of displaying a
        /// toast.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Console.WriteLine("toast: " + text);
    }
}
