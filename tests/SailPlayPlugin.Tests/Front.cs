using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.Host;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// PluginContext (the host's and the plug-in's) is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SailPlayPlugin.Tests
{
    // The host (the stand-in's Terminal) with the shipped config laid out in the working folder, pointed at SAILPLAY_URL,
    // and the library's clients that read SailPlay's state back.
    public static class Front
    {
        public const string Guest = "79990000001";
        public static readonly string Url = Environment.GetEnvironmentVariable("SAILPLAY_URL") ?? "http://127.0.0.1:5080/";
        private const string ConfigPath = "Plugins/Resto.Front.Api.SailPlayPlugin/config.json";
        /// <summary>
        /// The same store credentials the library tests use.
        /// </summary>
        private static readonly SailPlayConfig SailPlay = new SailPlayConfig { Server = Url, StoreDepartmentId = "1001", StoreDepartmentKey = "52734", PinCode = "7777" };

        /// <summary>
        /// A new client on every access.
        /// </summary>
        public static UserClient Users => new UserClient(SailPlay);
        public static PurchaseClient Purchases => new PurchaseClient(SailPlay);

        public static Terminal Terminal()
        {
            var config = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigPath)));
            config["SailPlayServer"] = config["UpdateServer"] = Url;
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // The shipped copy is read beside the test assembly but written under the working
            // folder; CreateDirectory does nothing if the folder already exists.
            File.WriteAllText(ConfigPath, config.ToString());
            return new Terminal().Seed();
        }

        // For the rules: the plug-in's context as EntryPoint initializes it, without the rest of the start.
        public static Terminal Context()
        {
            var terminal = Terminal();
            PluginContext.Initialize();
            return terminal;
        }

        public static KeyValuePair<UserIdParam, object> Phone(string phone) => new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, phone);

        public static string NewGuest()
        {
            // "78" plus nine digits, as in the library tests. No lock is needed because tests here
            // run one at a time.
            var phone = "78" + new Random().Next(0, 1000000000).ToString("D9");
            // The create result is not checked.
            Users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone });
            return phone;
        }
    }
}
