// Stand-in for Awesome.Iiko.ViewSession (not served), which hosts the plugin's views inside the terminal.
// The terminal's UI is not rebuilt here, so there is nothing to open or close.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
