// Stand-in for the till's licence server, which is not rebuilt here: it always refuses.
namespace Stubs
{
    public static class LicenseServer
    {
        public static bool HoldsModule(int moduleId)
        {
            return false;
        }
    }
}
