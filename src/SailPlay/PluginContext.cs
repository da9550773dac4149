using Resto.Front.Api;

namespace Plugin.SailPlay
{
    /// <summary>
    /// The till's services for the SailPlay part, taken from the host's plugin context.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }
}
