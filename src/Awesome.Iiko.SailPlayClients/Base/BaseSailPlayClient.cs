/*
 * Base for the API clients: the constructor builds a RestClient for the configured server with a
 * 5000 ms timeout, at most one redirect and Newtonsoft JSON. It also sets an authenticator that
 * adds the token and creates a per-instance cache that subclasses pass to their cached calls.
 */
using Awesome.Iiko.SailPlayClients.Models;
using LazyCache;
using Polly;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Net;

namespace Awesome.Iiko.SailPlayClients.Base
{
    public abstract class BaseSailPlayClient
    {
        public RestClient RestClient { get; private set; }

        public SailPlayConfig SailPlayConfig { get; private set; }

        public IAppCache AppCache { get; private set; }

        protected BaseSailPlayClient( SailPlayConfig sailPlayConfig )
        {
            SailPlayConfig = sailPlayConfig;
            // Process-wide setting for ServicePointManager connections, not only for this client.
            ServicePointManager.UseNagleAlgorithm = false;

            var url = new Uri(SailPlayConfig.Server);
            // With ThrowOnDeserializationError off, a body that fails to parse leaves Data null
            // instead of throwing.
            var options = new RestClientOptions()
            {
                BaseUrl = url,
                MaxTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 1,
                ThrowOnDeserializationError = false
            };

            RestClient = new RestClient(options)
            {
                Authenticator = new SailPlayAuthenticator(sailPlayConfig),
            };
            RestClient.UseNewtonsoftJson();

            AppCache = new CachingService();
        }
    }
}
