namespace Plugin
{
    /// <summary>
    /// Константы
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Идентификатор лицензионной зоны плагина
        /// </summary>
        public const int PluginLicenseModuleId = 21016318;

        /// <summary>
        /// Sentry DSN
        /// </summary>
        public const string SentryDsn = "https://PUBLIC_KEY@sentry.monitoring.example/1";

        /// <summary>
        /// ELK URL
        /// </summary>
        public const string ElkUrl = "https://logs.monitoring.example";

        /// <summary>
        /// Release Version
        /// </summary>
        public const string ReleaseVersion = "2.0.0.653840765";

        /// <summary>
        /// Release Type
        /// </summary>
        public const string ReleaseType = "dev";

        /// <summary>
        /// Project Name
        /// </summary>
        public const string ProjectName = "iiko-sailplay";

        /// <summary>
        /// Source Name
        /// </summary>
        public const string SourceName = "plugin";

        /// <summary>
        /// Plugin Name for version tracking. Isn't changed and used during RMS version check.
        /// </summary>
        public const string PluginName = @"SailPlayPlugin";
    }
}
