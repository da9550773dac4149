// Stand-in for Awesome.Iiko.ViewSession, an outside library for the till's own screens, which no
// registry serves and which is not rebuilt here: it only lets the plug-in start and stop.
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
