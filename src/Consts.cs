/*
 * Holds compile-time constants: the license module id and the project, source and release values
 * that EntryPoint attaches to every Serilog event and Sentry report.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://elk.example";
        public const string ReleaseVersion = "10.11.21";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";

        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
