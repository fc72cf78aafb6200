/*
 * Application subclass with only a default constructor and no behavior.
 */
namespace LanriRel
{
    public class MyApp : Android.App.Application
    {
        public MyApp() : base()
        {
        }
    }
}
