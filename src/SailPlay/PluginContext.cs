using Resto.Front.Api;

namespace Plugin.SailPlay
{
    /// <summary>
    /// The host service the SailPlay part works through, kept from the terminal's plugin context.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }
}
