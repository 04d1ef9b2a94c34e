/*
 * Holds the plug-in's process-wide state and passes the host's operation and notification services
 * through from the SDK's PluginContext. Initialize loads the config and builds the four SailPlay
 * clients from one shared SailPlayConfig. Config and the clients stay null until Initialize has
 * run. Credentials logs in by the configured PIN on first use and keeps the result.
 */
using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.SailPlayClients.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.Interfaces;
using Serilog;
using System;

namespace SailPlayPlugin
{
    public static class PluginContext
    {
        private static ICredentials _credentials;

        public static IPluginConfig Config { get; private set; }
        public static IUserClient UserClient { get; private set; }
        public static IPurchaseClient PurchaseClient { get; private set; }
        public static ISenderClient SenderClient { get; private set; }
        public static IPromocodeClient PromocodeClient { get; private set; }

        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;
        public static INotificationService Notifications => Resto.Front.Api.PluginContext.Notifications;
        public static Awesome.Iiko.ViewSession.ViewSession ViewSession => Awesome.Iiko.ViewSession.ViewSession.Current;

        public static ICredentials Credentials
        {
            get
            {
                try
                {
                    // ??= stores only a non-null result, so a failed login is retried on every
                    // later read. Any exception, including a NullReferenceException when
                    // Initialize has not run, is logged and gives null, which callers must handle.
                    return _credentials ??= Operations.AuthenticateByPin(Config.PinCode.ToString());
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Не удалось получить учетку плагина по пинкоду: {ErrorMessage}", ex.Message);
                    return null;
                }
            }
        }

        public static void Initialize()
        {
            Config = ConfigLoader.PluginConfigLoad();

            // The numeric config values become strings for the client config; the same PinCode
            // also feeds Credentials.
            var sailPlayConfig = new SailPlayConfig
            {
                Server = Config.SailPlayServer,
                StoreDepartmentId = Config.StoreDepartmentId.ToString(),
                StoreDepartmentKey = Config.StoreDepartmentKey.ToString(),
                PinCode = Config.PinCode.ToString(),
            };

            UserClient = new UserClient(sailPlayConfig);
            PurchaseClient = new PurchaseClient(sailPlayConfig);
            SenderClient = new SenderClient(sailPlayConfig);
            PromocodeClient = new PromocodeClient(sailPlayConfig);
        }
    }
}
