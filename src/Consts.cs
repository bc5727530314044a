/*
 * Fixed values the plugin reads at startup: the license module id, Sentry and log endpoints, and
 * release and project names used to tag every log event.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://YOUR_SENTRY_KEY@sentry.example/15";
        public const string ElkUrl = "https://logs.example";

        public const string ReleaseVersion = "10.8.10";
        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";

        public const string PluginName = "Plugin.SailPlay";
    }
}
